using System.Collections.Generic;
using Utilities.ApplicationSettings;
using Xunit;

namespace ControlLibrary.Tests
{
    public class ModulesSettingsTests
    {
        [Fact]
        public void GetGivesTheSameObjectForOneNameAndAnotherForASecondName()
        {
            var settings = new ModulesSettings();

            var first = settings.Get<List<string>>("grid");
            first.Add("kept");

            Assert.Same(first, settings.Get<List<string>>("grid"));
            Assert.NotSame(first, settings.Get<List<string>>("other"));
            Assert.Empty(settings.Get<List<string>>("other"));
        }
    }
}
