/*
 * Turns the service's engine and language records into the plugin's own types and answers language
 * questions from them. TortaliaEngine copies the fields of one EngineItem and builds the label
 * shown in engine lists. LanguageHelper fetches the language list once, in its constructor,
 * through the service helper. It then matches memoQ codes against that list, either exactly or by
 * base language, ignoring case throughout. The lookup methods read Languages directly, so they
 * rely on that fetch having succeeded, which initSuccess reports.
 */
using System.Collections.Generic;
using System.Linq;

namespace DraviRio
{
    public class TortaliaEngine
    {
        /// <summary>
        /// Read only in the constructor, for the group value; the other properties are copied
        /// straight from the parameter.
        /// </summary>
        private EvraDor.EngineItem ei;
        public int EngineID { get; set; }
        public int GroupID { get; set; }
        public string Name { get; set; }
        public string SourceLanguage { get; set; }
        public string TargetLanguage { get; set; }

        public TortaliaEngine()
        {
            // To generate engine list as combo box items
            this.EngineID = -1; // No Engine
        }

        public TortaliaEngine(EvraDor.EngineItem ei)
        {
            this.ei = ei;
            this.EngineID = ei.id;
            this.SourceLanguage = ei.source_language;
            this.TargetLanguage = ei.target_language;
            this.GroupID = this.ei.group;
            this.Name = ei.name;
        }

        public string DisplayName
        {
            get
            {
                // The language pair is appended only when SourceLanguage is non-empty, and
                // TargetLanguage is not checked. Example: Name "General" with "en" and "de" gives
                // "General (en > de)", while with no source language the result is just "General".
                return this.Name + (string.IsNullOrEmpty(SourceLanguage) ? "" : $" ({SourceLanguage} > {TargetLanguage})");
            }
        }
    }

    public class Language
    {
        public string MemoQCode { get; set; }
        public string TortaliaCode { get; set; }
    }

    class LanguageHelper
    {
        /// <summary>
        /// Null until Initialize fetches the list; if the copy loop fails partway, it may hold only
        /// some entries.
        /// </summary>
        internal List<Language> Languages;

        private TortaliaMTOptions options;
        private TortaliaMTServiceHelper globMTServiceHelper;

        internal bool initSuccess;

        public LanguageHelper(TortaliaMTOptions options, TortaliaMTServiceHelper globMTServiceHelper)
        {
            this.options = options;
            this.globMTServiceHelper = globMTServiceHelper;

            // Initialize languages only once
            initSuccess = Initialize();
        }

        private bool Initialize()
        {
            // Check if it has been initialized already
            if (Languages != null)
                return true;

            // Any failure, from the fetch or from the copy, is logged and turned into a false
            // result instead of being thrown.
            try
            {
                // Retrieve the languages
                List<EvraDor.TortaliaLanguage> langs = globMTServiceHelper.GetLanguages();

                Languages = new List<Language>();

                foreach (EvraDor.TortaliaLanguage gl in langs)
                {
                    Language gmtl = new Language()
                    {
                        TortaliaCode = gl.id,
                        MemoQCode = gl.memoq
                    };
                    Languages.Add(gmtl);
                }
                return true;
            }
            catch (System.Exception e)
            {
                Log.AddLog("Language list initialization error: " + e.Message, true);
                return false;
            }
        }

        /// <summary>
        /// In exact mode, a single entry must have both codes equal to the arguments, ignoring
        /// case. Otherwise both arguments are cut at the first hyphen and compared as prefixes.
        /// Example: "eng-US" and "en-us" become "eng" and "en", which an entry with codes "eng-GB"
        /// and "en-GB" satisfies. Trimming changes only this method's copies of the arguments.
        /// </summary>
        internal bool ValidateLanguagesAreMatching(string memoQlang, string tortaliaLang, bool isExactMacth)
        {
            List<Language> results;
            if (isExactMacth)
            {
                results = Languages.Where(x =>
                        !string.IsNullOrEmpty(x.TortaliaCode) && x.TortaliaCode.ToLower() == tortaliaLang.ToLower()
                        && !string.IsNullOrEmpty(x.MemoQCode) && x.MemoQCode.ToLower() == memoQlang.ToLower())
                    .ToList();
            }
            else
            {
                // Trim sub-languages
                TrimSublanguage(ref memoQlang);
                TrimSublanguage(ref tortaliaLang);

                results = Languages.Where(x =>
                        !string.IsNullOrEmpty(x.TortaliaCode) && x.TortaliaCode.ToLower().StartsWith(tortaliaLang.ToLower())
                        && !string.IsNullOrEmpty(x.MemoQCode) && x.MemoQCode.ToLower().StartsWith(memoQlang.ToLower()))
                    .ToList();
            }

            if (results.Count == 0)
            {
                return false;
            }
            else return true;
        }

        /// <summary>
        /// Keeps the text before the first hyphen: "pt-BR" becomes "pt" and "zh-Hant-TW" becomes
        /// "zh"; a code without a hyphen is left as it is.
        /// </summary>
        private void TrimSublanguage(ref string langCode)
        {
            if (langCode.Contains('-'))
                langCode = langCode.Substring(0, langCode.IndexOf('-'));
        }

        /// <summary>
        /// Returns the first entry, in the order the service listed them, whose memoQ code equals
        /// the argument ignoring case, or null when none does.
        /// </summary>
        internal Language GetLanguageBymemoQLang(string memoQlang)
        {
            List<Language> results = Languages.Where(x =>
                    !string.IsNullOrEmpty(x.MemoQCode) && x.MemoQCode.ToLower() == memoQlang.ToLower())
                .ToList();
            if (results.Count == 0)
            {
                return null;
            }
            return results[0];
        }

        /// <summary>
        /// Uses the same base-language prefix match as the non-exact validation, but on the memoQ
        /// code alone, and returns null rather than an empty list when nothing matches.
        /// </summary>
        internal List<Language> GetMatchingLanguageListBymemoQLang(string memoQlang)
        {
            TrimSublanguage(ref memoQlang);

            List<Language> results = Languages.Where(x =>
                    !string.IsNullOrEmpty(x.MemoQCode) && x.MemoQCode.ToLower().StartsWith(memoQlang.ToLower()))
                .ToList();
            if (results.Count == 0)
            {
                return null;
            }
            return results;
        }
    }
}
