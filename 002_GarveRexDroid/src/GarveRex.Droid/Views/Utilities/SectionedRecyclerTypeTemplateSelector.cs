/*
 * Picks a recycler row layout from each item's runtime type, and both group types share the
 * section-head layout.
 */
using System;
using System.Collections.Generic;
using GarveRex.Portable.ViewModel;
using MvvmCross.Droid.Support.V7.RecyclerView.ItemTemplates;
using GarveRex.Portable.Model;

namespace GarveRex.Droid.Views.Utilities
{
    public class SectionedRecyclerTypeTemplateSelector : IMvxTemplateSelector
    {
        private readonly Dictionary<Type, int> _typeMapping;

        public SectionedRecyclerTypeTemplateSelector()
        {
            _typeMapping = new Dictionary<Type, int>
            {
                {typeof (RunKeyGroup<Run>), Resource.Layout.listitem_section_head},
                {typeof (Run), Resource.Layout.listitem_run},
                
                {typeof (IntervalTrainingGroup), Resource.Layout.listitem_section_head},
                {typeof (IntervalSessionViewModel), Resource.Layout.listitem_interval_session}
            };

        }

        /// <summary>
        /// The layout id itself serves as the view type, so GetItemLayoutId returns it unchanged.
        /// The lookup matches only the exact runtime type, so an unmapped type or a subclass throws
        /// KeyNotFoundException.
        /// </summary>
        public int GetItemViewType(object forItemObject)
        {
            return _typeMapping[forItemObject.GetType()];
        }

        public int GetItemLayoutId(int fromViewType)
        {
            return fromViewType;
        }
    }
}
