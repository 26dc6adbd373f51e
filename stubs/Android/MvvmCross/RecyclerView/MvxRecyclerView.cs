// Stand-in for MvvmCross 4's RecyclerView support (MvvmCross.Droid.Support.V7.RecyclerView): MvxRecyclerView, its adapter and templates.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Input;
using Android.Content;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.ExtensionMethods;
using MvvmCross.Droid.Support.V7.RecyclerView.ItemTemplates;
using StandIn;
using StandIn.Droid;

namespace MvvmCross.Droid.Support.V7.RecyclerView.ItemTemplates
{
    public interface IMvxTemplateSelector
    {
        int GetItemViewType(object forItemObject);

        int GetItemLayoutId(int fromViewType);
    }
}

namespace MvvmCross.Droid.Support.V7.RecyclerView
{
    using RecyclerView = Android.Support.V7.Widget.RecyclerView;

    // local:MvxItemTemplate="@layout/x" or local:MvxTemplateSelector="Namespace.Type,Assembly" choose the item views.
    public class MvxRecyclerView : RecyclerView
    {
        public MvxRecyclerView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            var adapter = new MvxRecyclerAdapter();
            var template = attrs.GetAttributeValue(null, "MvxItemTemplate");
            if (template != null)
            {
                adapter.ItemTemplateId = AppResources.ResolveId(template);
            }
            var selector = attrs.GetAttributeValue(null, "MvxTemplateSelector");
            if (selector != null)
            {
                var type = Type.GetType(selector) ?? AppResources.App.GetType(selector.Split(',')[0].Trim(), true);
                adapter.TemplateSelector = (IMvxTemplateSelector)Activator.CreateInstance(type);
            }
            SetLayoutManager(new LinearLayoutManager(context));
            Adapter = adapter;
        }

        // A new adapter takes over the old one's template, commands and items.
        public MvxRecyclerAdapter Adapter
        {
            get { return GetAdapter() as MvxRecyclerAdapter; }
            set
            {
                var existing = Adapter;
                if (existing == value)
                {
                    return;
                }
                if (existing != null && value != null)
                {
                    value.ItemTemplateId = value.ItemTemplateId != 0 ? value.ItemTemplateId : existing.ItemTemplateId;
                    value.TemplateSelector = value.TemplateSelector ?? existing.TemplateSelector;
                    value.ItemClick = existing.ItemClick;
                    value.ItemLongClick = existing.ItemLongClick;
                    value.ItemsSource = existing.ItemsSource;
                }
                SetAdapter(value);
            }
        }

        public IEnumerable ItemsSource
        {
            get { return Adapter.ItemsSource; }
            set { Adapter.ItemsSource = value; }
        }

        public ICommand ItemClick
        {
            get { return Adapter.ItemClick; }
            set { Adapter.ItemClick = value; }
        }

        public ICommand ItemLongClick
        {
            get { return Adapter.ItemLongClick; }
            set { Adapter.ItemLongClick = value; }
        }
    }

    public class MvxRecyclerAdapter : RecyclerView.Adapter
    {
        IEnumerable _itemsSource;
        INotifyCollectionChanged _observed;

        public int ItemTemplateId { get; set; }

        public IMvxTemplateSelector TemplateSelector { get; set; }

        public ICommand ItemClick { get; set; }

        public ICommand ItemLongClick { get; set; }

        public virtual IEnumerable ItemsSource
        {
            get { return _itemsSource; }
            set { SetItemsSource(value); }
        }

        protected virtual void SetItemsSource(IEnumerable value)
        {
            if (_observed != null)
            {
                _observed.CollectionChanged -= OnItemsSourceCollectionChanged;
            }
            _itemsSource = value;
            _observed = value as INotifyCollectionChanged;
            if (_observed != null)
            {
                _observed.CollectionChanged += OnItemsSourceCollectionChanged;
            }
            NotifyDataSetChanged();
        }

        void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            MainLoop.Run(() => NotifyDataSetChanged(e));
        }

        /// <summary>
        /// This stub ignores the event's arguments and always redraws the whole list. MvvmCross's
        /// adapter instead uses the action to send matching item-range notifications (inserted,
        /// removed, moved or changed) and falls back to a full refresh only on a reset.
        /// </summary>
        public virtual void NotifyDataSetChanged(NotifyCollectionChangedEventArgs e)
        {
            NotifyDataSetChanged();
        }

        public override int ItemCount => _itemsSource.Count();

        public virtual object GetItem(int position)
        {
            return _itemsSource.ElementAt(position);
        }

        public override int GetItemViewType(int position)
        {
            return TemplateSelector?.GetItemViewType(GetItem(position)) ?? ItemTemplateId;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var bindingContext = new MvxAndroidBindingContext(() => parent.Context);
            var layoutId = TemplateSelector?.GetItemLayoutId(viewType) ?? ItemTemplateId;
            var holder = new MvxRecyclerViewHolder(bindingContext.BindingInflate(layoutId, parent, false), bindingContext);
            holder.ItemView.Click += (sender, e) => Execute(ItemClick, holder.DataContext);
            holder.ItemView.LongClick += (sender, e) => e.Handled = Execute(ItemLongClick, holder.DataContext);
            return holder;
        }

        static bool Execute(ICommand command, object item)
        {
            if (command != null && command.CanExecute(item))
            {
                command.Execute(item);
            }
            return command != null;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            ((MvxRecyclerViewHolder)holder).DataContext = GetItem(position);
        }

        public override void OnViewRecycled(Java.Lang.Object holder)
        {
            ((MvxRecyclerViewHolder)holder).BindingContext.ClearAllBindings();
        }
    }

    public class MvxRecyclerViewHolder : RecyclerView.ViewHolder, IMvxBindingContextOwner
    {
        public MvxRecyclerViewHolder(View itemView, IMvxAndroidBindingContext bindingContext) : base(itemView)
        {
            BindingContext = bindingContext;
        }

        public IMvxBindingContext BindingContext { get; set; }

        public object DataContext
        {
            get { return BindingContext.DataContext; }
            set { BindingContext.DataContext = value; }
        }
    }
}
