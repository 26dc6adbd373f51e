/*
 * Splits session view models into two groups by IsCustom, in the fixed order of Keys, and maps a
 * group name back to its position in that order.
 */
using System.Collections.Generic;
using System.Linq;
using GarveRex.Portable.Model;

namespace GarveRex.Portable.ViewModel
{
    /// <summary>
    /// A section of the interval training list: the preset trainings, then the user's own.
    /// </summary>
    public class IntervalTrainingGroup : RunKeyGroup<IntervalSessionViewModel>
    {
        private static readonly List<string> Keys = new List<string> { "PRESET TRAININGS", "MY CUSTOM TRAININGS" };

        public IntervalTrainingGroup(string name) : base(name)
        {
        }

        public static IEnumerable<IntervalTrainingGroup> CreateIntervalGroups(List<IntervalSessionViewModel> sessions)
        {
            var presets = new IntervalTrainingGroup(Keys[0]);
            presets.AddRange(sessions.Where(s => !s.IsCustom));
            var custom = new IntervalTrainingGroup(Keys[1]);
            custom.AddRange(sessions.Where(s => s.IsCustom));
            // Both groups are returned even when empty, so index 0 is always presets and index 1
            // custom, matching Keys.
            return new List<IntervalTrainingGroup> { presets, custom };
        }

        public static int GetGroupIndex(string key)
        {
            // A name that is not in Keys gives -1.
            return Keys.IndexOf(key);
        }
    }
}
