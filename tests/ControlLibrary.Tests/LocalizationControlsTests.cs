/*
 * Tests that the static LocalizationControls.MainLanguage raises MainLanguageChanged only on a
 * real change. Because the property is static, the test sets First before subscribing and restores
 * First at the end.
 */
using ControlLibrary.SpecialControls;
using Xunit;

namespace ControlLibrary.Tests
{
    public class LocalizationControlsTests
    {
        [Fact]
        public void MainLanguageChangedIsRaisedOnlyWhenTheValueChanges()
        {
            int raised = 0;
            LocalizationControls.MainLanguage = E_VisibleLanguage.First;
            LocalizationControls.MainLanguageChanged += (sender, e) => raised++;

            LocalizationControls.MainLanguage = E_VisibleLanguage.Second;
            // Assigning the same value a second time must not raise the event again.
            LocalizationControls.MainLanguage = E_VisibleLanguage.Second;

            Assert.Equal(1, raised);
            LocalizationControls.MainLanguage = E_VisibleLanguage.First;
        }
    }
}
