/*
 * Tests the text forms of HotKey: the display string built from modifiers and key, and the XML
 * string that FromXmlString reads back.
 */
using System.Windows.Input;
using ControlLibrary.TextBoxExtensions;
using Xunit;

namespace ControlLibrary.Tests
{
    public class HotKeyTests
    {
        [Fact]
        public void ToStringJoinsModifiersAndKey()
        {
            var hotKey = new HotKey { Key = Key.S, Modifiers = ModifierKeys.Control | ModifierKeys.Shift };

            // Modifier names come first, then the key, all joined by " + ".
            Assert.Equal("Control + Shift + S", hotKey.ToString());
        }

        [Fact]
        public void ToStringOfALoneModifierKeyNamesOnlyTheModifier()
        {
            var hotKey = new HotKey { Key = Key.LeftCtrl, Modifiers = ModifierKeys.Control };

            // When the key is the modifier's own key, it is not repeated after the modifier name.
            Assert.Equal("Control", hotKey.ToString());
        }

        [Fact]
        public void XmlStringRoundTripsKeyAndModifiers()
        {
            var hotKey = new HotKey { Key = Key.F5, Modifiers = ModifierKeys.Alt | ModifierKeys.Control };

            HotKey read = HotKey.FromXmlString(hotKey.ToXmlString());

            Assert.Equal(Key.F5, read.Key);
            Assert.Equal(ModifierKeys.Alt | ModifierKeys.Control, read.Modifiers);
        }

        [Theory]
        [InlineData("")]
        [InlineData("<HotKey Key=\"F5\" />")]
        public void FromXmlStringWithoutAKeyAndModifiersGivesNull(string xml)
        {
            // Both an empty string and XML with a Key but no Modifiers give null.
            Assert.Null(HotKey.FromXmlString(xml));
        }
    }
}
