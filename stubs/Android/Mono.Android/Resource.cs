// Stand-in for Android's own resource ids (android.R) that the app names as Android.Resource.
namespace Android
{
    public sealed class Resource
    {
        public sealed class Id
        {
            public const int Content = 16908290;
            public const int List = 16908298;
            public const int Home = 16908332;
        }
    }
}
