using System.Collections.Generic;
using GarveRex.Portable.ViewModel;
using Xunit;

namespace GarveRex.Tests
{
    public class LogRunTests
    {
        [Fact]
        public void AnEntryWithoutDistanceOrDurationIsRefusedWithAMessage()
        {
            // refused before any service is called
            var viewModel = new LogRunViewModel(null, null);
            var messages = new List<string>();
            viewModel.InvalidEntryEvent += (sender, e) => messages.Add(e.Description);

            viewModel.Duration = "45:00";
            viewModel.SaveCommand.Execute();
            viewModel.Distance = "5";
            viewModel.Duration = "45 minutes";
            viewModel.SaveCommand.Execute();

            Assert.Equal(new[] { "Please enter the distance of your run.", "Please enter the duration of your run, e.g. 45:00 or 1:05:30." }, messages);
        }
    }
}
