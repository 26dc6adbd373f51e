/*
 * Lazily creates one AppResources instance, kept in a static field that every ResourceService
 * shares.
 */
using GarveRex.Portable.Resources;

namespace GarveRex.Portable.Services
{
	public class ResourceService
	{
		public static AppResources Resources;

		public AppResources LocalizedResources
		{
			get { return Resources ?? (Resources = new AppResources()); }
		}
	}
}
