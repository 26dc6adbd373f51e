/*
 * Gives dialog subclasses OK and cancel callbacks that the showing code sets, and each subclass
 * chooses when to invoke them.
 */
using System;

using Android.OS;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Support.V4;

namespace GarveRex.Droid.Views.Fragments
{
    public abstract class CustomDialogFragmentBase : MvxDialogFragment
    {
        public Action OkCallback { get; set; }
        public Action CancelCallback { get; set; }
    }
}
