/*
 * Describes a fragment by title and type, with subclasses that carry either a view model or a
 * split item.
 */
using System;
using MvvmCross.Core.ViewModels;
using GarveRex.Portable.Model;

namespace GarveRex.Droid.Views.Utilities
{
	public abstract class FragmentInfo
	{
		public string Title { get; set;}
		public Type FragmentType { get; set; }
	}

	public class MainPageFragmentInfo: FragmentInfo
	{
		public IMvxViewModel ViewModel { get; set; }
	}

	public class SplitFragmentInfo: FragmentInfo
	{
		public SplitsPivotListItem Split { get; set; }
	}
}
