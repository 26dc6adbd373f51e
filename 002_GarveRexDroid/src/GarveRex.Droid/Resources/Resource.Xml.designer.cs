#pragma warning disable 1591

namespace GarveRex.Droid
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public partial class Resource
	{
		public partial class Style
		{
			
			static Style()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style()
			{
			}
		}
		
		public partial class Xml
		{
			
			// aapt resource value: 0x7f060000
			public const int filepaths = 2131099648;
			
			// aapt resource value: 0x7f060001
			public const int main_settings = 2131099649;
			
			// aapt resource value: 0x7f060002
			public const int profile_settings = 2131099650;
			
			// aapt resource value: 0x7f060003
			public const int quick_settings_interval_pacer = 2131099651;
			
			// aapt resource value: 0x7f060004
			public const int quick_settings_standard = 2131099652;
			
			static Xml()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Xml()
			{
			}
		}
	}
}
#pragma warning restore 1591
