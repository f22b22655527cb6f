/*
 * Checks phrase lookup after initialization through both the extension and the static call, and
 * that selecting French still yields English text.
 */
using TheBridge.GameElements;
using Xunit;

namespace TheBridge.Tests
{
    public class StringManagerTests
    {
        [Fact]
        public void GetString_ReturnsThePhrasesLineOfTheEnglishFile()
        {
            StringManager.Initiallize();

            Assert.Equal("Return to Hallway", Phrase.ReturnToHallway.GetString());
            Assert.Equal("World 1 Level 1", StringManager.GetString(Phrase.W1L1Title));
        }

        [Fact]
        public void GetString_KeepsEnglishForALanguageWithoutAFile()
        {
            // Each test initializes on its own, so neither depends on the other running first.
            StringManager.Initiallize();
            Phrase.Pause.GetString();

            StringManager.CurrentLanguageIndex = StringManager.French;

            // The expected value stays English even though French is now the selected language.
            Assert.Equal("Resume", Phrase.Resume.GetString());
        }
    }
}
