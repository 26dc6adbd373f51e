// Stand-in for MvvmCross 4's Android binding context (MvvmCross.Binding.Droid.BindingContext, .Views): BindingInflate binds local:MvxBind.
using System;
using System.Runtime.CompilerServices;
using Android.Content;
using Android.Support.V7.Widget;
using Android.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Bindings;
using MvvmCross.Binding.Droid.Views;

namespace MvvmCross.Binding.Droid.BindingContext
{
    public interface IMvxAndroidBindingContext : IMvxBindingContext
    {
        View BindingInflate(int resourceId, ViewGroup viewGroup, bool attachToRoot);
    }

    public class MvxAndroidBindingContext : MvxBindingContext, IMvxAndroidBindingContext
    {
        readonly Func<Context> _context;

        // The context is asked for when a layout is inflated (a fragment has its activity only once attached).
        public MvxAndroidBindingContext(Func<Context> context, object dataContext = null) : base(dataContext)
        {
            _context = context;
        }

        public View BindingInflate(int resourceId, ViewGroup viewGroup, bool attachToRoot)
        {
            // Inflates without attaching, binds the finished tree, then attaches. MvvmCross
            // instead binds each view as its inflater factory creates it.
            var view = LayoutInflater.From(_context()).Inflate(resourceId, viewGroup, false);
            MvxAndroidViewBinder.BindTree(view, this);
            if (attachToRoot && viewGroup != null && view != viewGroup)
            {
                viewGroup.AddView(view);
                return viewGroup;
            }
            return view;
        }
    }

    public static class MvxBindingContextOwnerExtensions
    {
        public static View BindingInflate(this IMvxBindingContextOwner owner, int resourceId, ViewGroup viewGroup)
        {
            return owner.BindingInflate(resourceId, viewGroup, viewGroup != null);
        }

        public static View BindingInflate(this IMvxBindingContextOwner owner, int resourceId, ViewGroup viewGroup, bool attachToRoot)
        {
            return ((IMvxAndroidBindingContext)owner.BindingContext).BindingInflate(resourceId, viewGroup, attachToRoot);
        }
    }
}

namespace MvvmCross.Binding.Droid.Views
{
    public static class MvxAndroidViewBinder
    {
        static readonly ConditionalWeakTable<View, object> Bound = new ConditionalWeakTable<View, object>();

        // Binds the view and its children once each; a recycler view's items are bound to their own items.
        public static void BindTree(View view, IMvxBindingContext context)
        {
            foreach (var attribute in view.InflatedAttributes)
            {
                if ((attribute.Key == "MvxBind" || attribute.Key.EndsWith(":MvxBind")) && Bound.TryAdd(view, context))
                {
                    foreach (var description in MvxSwissBindingParser.Parse(attribute.Value))
                    {
                        context.RegisterBinding(view, new MvxFullBinding(view, description));
                    }
                }
            }
            if (view is ViewGroup group && !(view is RecyclerView))
            {
                for (var i = 0; i < group.ChildCount; i++)
                {
                    BindTree(group.GetChildAt(i), context);
                }
            }
        }
    }
}
