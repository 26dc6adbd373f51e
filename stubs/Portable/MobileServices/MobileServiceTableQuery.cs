// Stand-in for the Azure Mobile Apps client's table query: Where, order and Take evaluated in memory over the
// items of the local table.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices.Sync;

namespace Microsoft.WindowsAzure.MobileServices
{
    public interface IMobileServiceTableQuery<T>
    {
        IMobileServiceTableQuery<T> Where(Expression<Func<T, bool>> predicate);
        IMobileServiceTableQuery<T> Take(int count);
        Task<List<T>> ToListAsync();
    }

    class MobileServiceTableQuery<T> : IMobileServiceTableQuery<T>
    {
        readonly Func<IEnumerable<T>, IEnumerable<T>> _apply;

        public MobileServiceTableQuery(MobileServiceSyncTable<T> table, Func<IEnumerable<T>, IEnumerable<T>> apply)
        {
            Table = table;
            _apply = apply;
        }

        public MobileServiceSyncTable<T> Table { get; }

        public bool Matches(T item)
        {
            return _apply(new[] { item }).Any();
        }

        public IMobileServiceTableQuery<T> Where(Expression<Func<T, bool>> predicate)
        {
            // The predicate is compiled and run in memory, so any predicate works, whereas the
            // client library translates it to an OData query and rejects expressions it cannot
            // translate.
            var test = predicate.Compile();
            return Then(items => items.Where(test));
        }

        public IMobileServiceTableQuery<T> Take(int count)
        {
            return Then(items => items.Take(count));
        }

        public Task<List<T>> ToListAsync()
        {
            return Task.FromResult(_apply(Table.ReadAll()).ToList());
        }

        MobileServiceTableQuery<T> Then(Func<IEnumerable<T>, IEnumerable<T>> next)
        {
            var apply = _apply;
            return new MobileServiceTableQuery<T>(Table, items => next(apply(items)));
        }
    }
}
