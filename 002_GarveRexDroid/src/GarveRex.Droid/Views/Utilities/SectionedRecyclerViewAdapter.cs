/*
 * Flattens a source of groups into one list of FlatItem rows, each group header followed by its
 * items, and hands that list to the base adapter. The raw source is kept so that any collection
 * change rebuilds the whole flat list from it. GetItem unwraps the rows, so callers receive the
 * group or item itself.
 */
using MvvmCross.Binding.ExtensionMethods;
using MvvmCross.Droid.Support.V7.RecyclerView;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Specialized;

namespace GarveRex.Droid.Views.Utilities
{
    public class SectionedRecyclerViewAdapter : MvxRecyclerAdapter
    {
        private IEnumerable _itemsSource;

        public override void NotifyDataSetChanged(NotifyCollectionChangedEventArgs e)
        {
            FlattenAndSetSource(_itemsSource);
        }

        private void FlattenAndSetSource(IEnumerable value)
        {
            var grouped = value.Cast<object>().SelectMany(g => FlattenHierachy(g));
            base.SetItemsSource(grouped.ToList());
        }

        protected override void SetItemsSource(IEnumerable value)
        {
            _itemsSource = value;

            if (value != null)
            {
                FlattenAndSetSource(value);
            }
            else
            {
                base.SetItemsSource(null);
            }
        }

        private IEnumerable<object> FlattenHierachy(object group)
        {
            var grp = group as ICollection;
            // Groups that are not collections, or are empty, add no rows at all. For [[a, b], [],
            // [c]] the rows are header, a, b, header, c.
            if (grp != null && grp.Count > 0)
            {
                yield return new FlatItem() { IsGroup = true, Item = group };

                var grpBase = group as IEnumerable;
                if (grpBase != null)
                {
                    foreach (var subitem in grpBase)
                    {
                        yield return new FlatItem() { IsGroup = false, Item = subitem };
                    }
                }
            }
        }

        public override object GetItem(int position)
        {
            // A header row returns its group object, and any other row returns its item.
            return (this.ItemsSource.ElementAt(position) as FlatItem).Item;
        }
    }
}
