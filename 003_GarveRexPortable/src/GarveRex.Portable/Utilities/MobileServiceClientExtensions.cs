/*
 * Sync helpers for Azure Mobile Services offline tables of any BaseEntity type. GetLatestAsync
 * finds the newest local row by UpdatedAt, PullLatestAsync uses that row to limit what is pulled
 * from the server, and PurgeLocalTable clears the local copy. Each helper uses the table's type
 * name as the query id, so pulls and purges of one table share that id.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices;
using Microsoft.WindowsAzure.MobileServices.Sync;
using System.Linq.Expressions;
using GarveRex.Portable.Model;

namespace GarveRex.Portable.Utilities
{
    public static class MobileServiceClientExtensions
    {
        public static async Task PullLatestAsync<TTable>(this IMobileServiceClient client) where TTable : BaseEntity
        {
            // An empty local table returns null here, which leads to a full pull below.
            TTable mostRecent = await GetLatestAsync<TTable>(client);

            if (mostRecent != null)
            {
                var maxTimestamp = mostRecent.UpdatedAt.AddMilliseconds(1); // add 1 ms to avoid getting the last item again
                // For example, if the newest row has UpdatedAt 10:00:00.000, the filter keeps
                // every other row, and keeps that same row only if it changed after 10:00:00.001.
                await client.GetSyncTable<TTable>().PullAsync(typeof(TTable).Name, client.GetSyncTable<TTable>().CreateQuery().Where(x => x.Id != mostRecent.Id || x.UpdatedAt > maxTimestamp));
            }
            else
            {
                await client.GetSyncTable<TTable>().PullAsync(typeof(TTable).Name, client.GetSyncTable<TTable>().CreateQuery());
            }
        }

        public static async Task<TTable> GetLatestAsync<TTable>(this IMobileServiceClient client) where TTable : BaseEntity
        {
            // Ordering newest first and taking one leaves at most one row. SingleOrDefault
            // therefore never sees two rows and returns null when the table is empty.
            return (await client.GetSyncTable<TTable>().OrderByDescending(x => x.UpdatedAt).Take(1).ToListAsync()).SingleOrDefault();
        }

        public static async Task PurgeLocalTable<TTable>(this IMobileServiceClient client) where TTable : BaseEntity
        {
            // The unfiltered query matches every local row of the table, and the token cannot
            // cancel the purge.
            await client.GetSyncTable<TTable>().PurgeAsync(typeof(TTable).Name, client.GetSyncTable<TTable>().CreateQuery(), System.Threading.CancellationToken.None);
        }
    }
}
