/*
 * Maps an item's runtime type to a layout id and uses that id as the view type, so GetItemLayoutId
 * returns its argument unchanged.
 */
using System;
using System.Collections.Generic;
using MvvmCross.Droid.Support.V7.RecyclerView.ItemTemplates;
using GarveRex.Portable.Model;

namespace GarveRex.Droid.Views.Utilities
{
    public class StandardTypeTemplateSelector : IMvxTemplateSelector
    {
        private readonly Dictionary<Type, int> _typeMapping;

        public StandardTypeTemplateSelector()
        {
            _typeMapping = new Dictionary<Type, int>
                {
                    {typeof(Gear), Resource.Layout.gearlistitem}
                };
        }

        public int GetItemViewType(object forItemObject)
        {
            // Only items whose exact type is Gear are mapped, and any other type, subclasses
            // included, throws KeyNotFoundException.
            return _typeMapping[forItemObject.GetType()];
        }

        public int GetItemLayoutId(int fromViewType)
        {
            return fromViewType;
        }
    }
}
