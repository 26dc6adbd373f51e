// Stand-in for MvvmCross 4's MvvmCross.Binding.ExtensionMethods: Count and ElementAt of an untyped IEnumerable.
using System.Collections;

namespace MvvmCross.Binding.ExtensionMethods
{
    public static class MvxEnumerableExtensions
    {
        public static int Count(this IEnumerable enumerable)
        {
            if (enumerable == null)
            {
                return 0;
            }
            if (enumerable is ICollection collection)
            {
                return collection.Count;
            }
            var count = 0;
            foreach (var item in enumerable)
            {
                count++;
            }
            return count;
        }

        public static object ElementAt(this IEnumerable enumerable, int position)
        {
            if (enumerable is IList list)
            {
                return list[position];
            }
            foreach (var item in enumerable)
            {
                if (position-- == 0)
                {
                    return item;
                }
            }
            return null;
        }
    }
}
