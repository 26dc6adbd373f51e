using GarveRex.Portable.Resources;
using GarveRex.Portable.Utilities;
using Xunit;

namespace GarveRex.Tests
{
    [Collection("Phone")]
    public class ResourceTests
    {
        [Fact]
        public void TextsComeFromTheEmbeddedResources()
        {
            Phone.Start();
            Assert.Equal("Are you sure you wish to delete {0}?", AppResources.DeletePromptText);
            Assert.Equal(new[] { "male", "female" }, Globals.Settings.SexSettingValues);
            Assert.Equal("Great Job! keep going", string.Format(AppResources.ProgessCheerText, "keep going"));
        }
    }
}
