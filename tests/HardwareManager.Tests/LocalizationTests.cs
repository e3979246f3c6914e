/*
 * Checks the fallback order of Localization.Get through the shared static language: a known
 * language's text, then English for an unknown language, then the key itself.
 */
using Xunit;

namespace HardwareManager.Tests {
    public class LocalizationTests {
        [Fact]
        public void Get_GivesLanguageTextThenEnglishThenKey() {
            try {
                Localization.CurrentLanguage = "IT";
                Assert.Equal("ESCI", Localization.Get("Exit"));

                Localization.CurrentLanguage = "XX";
                Assert.Equal("EXIT", Localization.Get("Exit"));

                Assert.Equal("NoSuchKey", Localization.Get("NoSuchKey"));
            } finally {
                // Restores English so other tests that read the static language are unaffected.
                Localization.CurrentLanguage = "EN";
            }
        }
    }
}
