/*
 * Checks that a director given a host environment reports its identity and 16-pixel icons, accepts
 * any language pair, and builds a TortaliaMTEngine from a PluginSettings whose two texts are both
 * null.
 */
using System.Drawing;
using MemoQ.MTInterfaces;
using Xunit;

namespace DraviRio.Tests
{
    public class DirectorTests
    {
        [Fact]
        public void HostReadsIdentityIconsAndCreatesAnEngineFromEmptySettings()
        {
            DraviRioDirector director = new DraviRioDirector { Environment = new HostEnvironment() };

            Assert.Equal("Tortalia MT", director.PluginID);
            Assert.Equal("Tortalia MT Plugin", director.FriendlyName);
            Assert.True(director.IsLanguagePairSupported(new LanguagePairSupportedParams()));
            using (Image icon = director.DisplayIcon)
                Assert.Equal(16, icon.Width);

            // A new PluginSettings is the first-use case with nothing stored, and the engine must
            // still be created from it.
            IEngine2 engine = director.CreateEngine(new CreateEngineParams { SourceLangCode = "eng", TargetLangCode = "ger", PluginSettings = new PluginSettings() });
            Assert.IsType<TortaliaMTEngine>(engine);
            using (Image icon = engine.SmallIcon)
                Assert.Equal(16, icon.Height);
        }
    }
}
