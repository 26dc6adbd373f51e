// Stand-in for the list Android shows a preference screen in (android:id/list): one line per preference.
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Preferences;
using Android.Widget;

namespace StandIn.Droid
{
    public class PreferenceListView : ListView
    {
        public PreferenceListView(Context context, PreferenceGroup group) : base(context)
        {
            Id = Android.Resource.Id.List;
            Group = group;
        }

        public PreferenceGroup Group { get; }

        public override string DescribeState() => string.Join("", Lines(Group, "\n    "));

        static IEnumerable<string> Lines(PreferenceGroup group, string indent)
        {
            for (var i = 0; i < group.PreferenceCount; i++)
            {
                var preference = group.GetPreference(i);
                yield return indent + (preference.Key ?? "-") + " " + preference.GetType().Name + " " + preference.Describe();
                if (preference is PreferenceCategory category)
                {
                    foreach (var line in Lines(category, indent + "  "))
                    {
                        yield return line;
                    }
                }
            }
        }
    }
}
