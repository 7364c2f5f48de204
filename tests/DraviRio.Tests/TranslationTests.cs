/*
 * Drives the engine against the service replacement in the way the host does. Settings come from
 * Service.Options, and the engine and lookup session come from the director with host codes such
 * as "eng" and "ger". Each test then checks the translated segments, the per-segment errors or the
 * log lines. Other tests call TortaliaMTServiceHelper and LanguageHelper directly to check engine
 * choice and language matching, and the last one checks how the log file is written, switched off
 * and archived.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using MemoQ.MTInterfaces;
using Xunit;

namespace DraviRio.Tests
{
    public class TranslationTests
    {
        /// <summary>
        /// Follows the host's order of calls: a director with an environment, an engine from the
        /// serialized settings, then one batch lookup with no TM sources or targets.
        /// </summary>
        private static TranslationResult[] Translate(TortaliaMTOptions options, string source, string target, params string[] segments)
        {
            DraviRioDirector director = new DraviRioDirector { Environment = new HostEnvironment() };
            IEngine2 engine = director.CreateEngine(new CreateEngineParams { SourceLangCode = source, TargetLangCode = target, PluginSettings = options.GetSerializedSettings() });
            using (ISession session = engine.CreateLookupSession())
                return session.TranslateCorrectSegment(Service.Segments(segments), null, null);
        }

        [Fact]
        public void FixedEngineTranslatesSegmentsWithTheirTagsAndCleansUpOldTemporaryProjects()
        {
            using (Service service = new Service())
            {
                // A project with the session's temporary name is created through the API first;
                // its id, cut from the JSON answer, must survive the session's clean-up below.
                string recent = Regex.Match(service.Call("POST", "projects", "{\"name\": \"memoQTranslationProject\", \"source-language\": \"en\", \"target-language\": \"de\", \"group\": 2, \"engine\": 11}"), @"""id"":(\d+)").Groups[1].Value;

                TranslationResult[] results = Translate(service.Options(2, 11, "en", "de"), "eng", "ger",
                    "Hello world", "Click <b>here</b> to open the <a href=\"f.txt\">file</a>&amp;<br/>");

                // The service replaces each run of letters found in the glossary and leaves
                // everything else, so word order stays English while inline tags and the escaped
                // ampersand come back unchanged.
                Assert.Equal(new[] { "Hallo Welt", "Klicken <b>hier</b> um öffnen die <a href=\"f.txt\">Datei</a>&amp;<br/>" }, results.Select(r => Service.Xml(r.Translation)));
                Assert.All(results, r => Assert.Null(r.Exception));
                // The session's project and the old temporary one (7) are gone; the other name (8)
                // and the recent temporary project stay.
                Assert.Equal(new[] { "8", recent }, Regex.Matches(service.Call("GET", "projects"), @"""id"":(\d+)").Cast<Match>().Select(m => m.Groups[1].Value));
                Assert.Contains("Translation has been completed", service.Log);
            }
        }

        [Fact]
        public void StockEngineTranslatesWithTheStockEnginesLanguages()
        {
            using (Service service = new Service())
            {
                // Engine -2 is the stock choice and has no saved language pair, yet the output is
                // French; the capital "The" still becomes "le" because the glossary lookup ignores
                // case.
                TranslationResult[] results = Translate(service.Options(2, -2), "eng", "fre", "The file is ready");

                Assert.Equal("le fichier est prêt", Service.Xml(results[0].Translation));
            }
        }

        [Fact]
        public void LanguagePairEnginePrefersAStrictMatchToALooseOneAndNeedsAReadyEngine()
        {
            using (Service service = new Service())
            {
                // Engine -3 asks for a group engine that matches the project's language pair.
                // ValidateEngine writes the engine it picks back into the options, which is why
                // the id is reset to -3 before each further check.
                TortaliaMTOptions options = service.Options(2, -3);
                TortaliaMTServiceHelper helper = new TortaliaMTServiceHelper(options);
                helper.languageHelper = new LanguageHelper(options, helper);

                // en > de (11) comes first, but en-us > de-de (12) matches eng-US > ger-DE strictly.
                Assert.True(helper.ValidateEngine("eng-US", "ger-DE"));
                Assert.Equal(12, options.GeneralSettings.TortaliaEngine.EngineID);
                Assert.Equal("de-de", options.GeneralSettings.TortaliaEngine.TargetLanguage);

                options.GeneralSettings.TortaliaEngine.EngineID = -3;
                Assert.True(helper.ValidateEngine("eng-GB", "ger-AT"));
                Assert.Equal(11, options.GeneralSettings.TortaliaEngine.EngineID);

                // The only en > fr engine of the group (13) is not ready.
                options.GeneralSettings.TortaliaEngine.EngineID = -3;
                // Assert.Throws requires the exact type, so the failure must be a plain Exception
                // and not a subclass.
                Exception e = Assert.Throws<Exception>(() => helper.ValidateEngine("eng", "fre"));
                Assert.StartsWith("Language pair engine validation error: There is no engine", e.Message);
            }
        }

        [Fact]
        public void FixedEngineOfAnotherLanguagePairGivesNoResults()
        {
            using (Service service = new Service())
            {
                // The settings are fixed to an en > de engine while the host asks for eng > fre.
                // The test expects one null result per segment, no exceptions, and a mismatch line
                // in the log.
                TranslationResult[] results = Translate(service.Options(2, 11, "en", "de"), "eng", "fre", "Hello", "world");

                Assert.Equal(new TranslationResult[2], results);
                Assert.Contains("Target language of memoQ project and Globalese engine are mismatched.", service.Log);
            }
        }

        [Fact]
        public void ServiceErrorGivesEachSegmentAnException()
        {
            using (Service service = new Service())
            {
                // Engine 13 is not ready, so the service refuses the project.
                TranslationResult[] results = Translate(service.Options(2, 13, "en", "fr"), "eng", "fre", "Hello", "world");

                Assert.All(results, r => Assert.Equal("Translation in Tortalia was unsuccessful, check log file for details", r.Exception.Message));
                Assert.Contains("Error while translating in Tortalia", service.Log);
            }
        }

        [Fact]
        public void SingleSegmentIsNotSupportedAndStoringAnswersOne()
        {
            using (Service service = new Service())
            {
                TortaliaMTEngine engine = new TortaliaMTEngine("eng", "ger", service.Options(2, 11, "en", "de"));

                // A single segment gives a result with a null translation and an exception rather
                // than a throw; storing two units is expected to answer the one-element array 1.
                TranslationResult result = engine.CreateLookupSession().TranslateCorrectSegment(Service.Segments("Hello")[0], null, null);
                Assert.Null(result.Translation);
                Assert.Equal("Translating single segment is not supported.", result.Exception.Message);
                Assert.Equal(new[] { 1 }, engine.CreateStoreTranslationSession().StoreTranslation(new TranslationUnit[2]));
            }
        }

        [Fact]
        public void LanguageHelperMatchesExactlyOrByBaseLanguage()
        {
            using (Service service = new Service())
            {
                TortaliaMTOptions options = service.Options(2, 11);
                LanguageHelper languages = new LanguageHelper(options, new TortaliaMTServiceHelper(options));

                Assert.True(languages.initSuccess);
                // The third argument asks for a strict match. "ENG-us" against "en-US" passes
                // despite the case difference. "eng-GB" against "en-us" fails strictly but passes
                // when only the base languages must agree. "fre" against "de" fails either way.
                Assert.True(languages.ValidateLanguagesAreMatching("ENG-us", "en-US", true));
                Assert.False(languages.ValidateLanguagesAreMatching("eng-GB", "en-us", true));
                Assert.True(languages.ValidateLanguagesAreMatching("eng-GB", "en-us", false));
                Assert.False(languages.ValidateLanguagesAreMatching("fre", "de", false));
                Assert.Equal("de-de", languages.GetLanguageBymemoQLang("GER-de").TortaliaCode);
                // GetLanguageBymemoQLang needs an exact regional code, so "ger-CH" gives null. The
                // matching-list call falls back to the languages that share the base "de". For
                // "ita" it gives null, not an empty list.
                Assert.Null(languages.GetLanguageBymemoQLang("ger-CH"));
                Assert.Equal(new[] { "de", "de-de", "de-at" }, languages.GetMatchingLanguageListBymemoQLang("ger-CH").Select(l => l.TortaliaCode));
                Assert.Null(languages.GetMatchingLanguageListBymemoQLang("ita"));

                // With a wrong key the language list request fails, and a new LanguageHelper
                // reports this through initSuccess and a log line instead of throwing.
                options.SecureSettings.ApiKey = "wrong";
                Assert.False(new LanguageHelper(options, new TortaliaMTServiceHelper(options)).initSuccess);
                Assert.Contains("Language list initialization error", service.Log);
            }
        }

        [Fact]
        public void LogWritesWhenEnabledAndArchivesPast100KB()
        {
            using (Service service = new Service())
            {
                TortaliaMTOptions options = service.Options(-1, -1);
                string logFile = Path.Combine(service.LogPath, "DraviRio_Log.txt");
                // Options above pointed the log at LogPath with logging on, so both lines land
                // there, and the error flag makes the second line start with "!!!".
                Log.AddLog("plain");
                Log.AddLog("failure", true);

                string[] lines = File.ReadAllLines(logFile);
                Assert.Matches("^" + Log.sessionID + " - .+ - plain$", lines[0]);
                Assert.StartsWith("!!!" + Log.sessionID + " - ", lines[1]);

                options.GeneralSettings.logEnabled = false;
                Log.InitializeLog(options);
                Log.AddLog("not written");
                Assert.Equal(2, File.ReadAllLines(logFile).Length);

                // Pushing the file past 100 KB makes the next InitializeLog move it to a
                // timestamped archive in the temp folder, even with logging now off. Files that
                // already existed are excluded, so only the new archive is found.
                File.AppendAllText(logFile, new string('x', 100000));
                string[] before = Directory.GetFiles(Path.GetTempPath(), "DraviRio_Log*-*.txt");
                Log.InitializeLog(options);
                string archive = Directory.GetFiles(Path.GetTempPath(), "DraviRio_Log*-*.txt").Except(before).Single();
                File.Delete(archive);
                Assert.False(File.Exists(logFile));
                Assert.Matches(@"DraviRio_Log\d{4}-\d\d-\d\d_\d\d-\d\d\.txt$", archive);
            }
        }
    }
}
