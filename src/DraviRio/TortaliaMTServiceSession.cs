/*
 * Drives one remote translation of an XLIFF file through the service helper in a fixed order:
 * create a project, upload into it, trigger, wait and download. Each step feeds the next: the
 * project id goes into the upload, and the upload id goes into the later steps.
 */
namespace DraviRio
{
    /// <summary>
    /// Runs the remote steps for one file. tortaliaProjectID keeps the last created project so
    /// cleanup can find it.
    /// </summary>
    class TortaliaMTServiceSession
    {
        private readonly TortaliaMTOptions options;
        private TortaliaMTServiceHelper globMTServiceHelper;
        private LanguageHelper languageHelper;
        /// <summary>
        /// -1 means no project has been created, in which case cleanup is skipped.
        /// </summary>
        internal int tortaliaProjectID = -1;

        public TortaliaMTServiceSession(TortaliaMTOptions options, LanguageHelper languageHelper, TortaliaMTServiceHelper globMTServiceHelper)
        {
            this.options = options;
            this.globMTServiceHelper = globMTServiceHelper;
            this.languageHelper = languageHelper;
        }

        /// <summary>
        /// Returns the downloaded file name, or an empty string when any step throws; the error is
        /// logged rather than rethrown. Cleanup runs after success and failure alike, but it sits
        /// outside the try, so an exception from it reaches the caller.
        /// </summary>
        public string Translate(string xliffFile)
        {
            string resFileName = "";

            try
            {
                tortaliaProjectID = globMTServiceHelper.CreateTortaliaProject();
                Log.AddLog("Tortalia project created. (" + tortaliaProjectID.ToString() + ")", false);

                string uploadedID = globMTServiceHelper.UploadTranslationFile(xliffFile, tortaliaProjectID);
                Log.AddLog("The xliff file is uploaded to Tortalia. (" + tortaliaProjectID.ToString() + ")", false);

                globMTServiceHelper.TriggerTranslation(uploadedID);
                Log.AddLog("Translation is triggered. (" + tortaliaProjectID.ToString() + ")", false);

                globMTServiceHelper.WaitForTranslationComplete(uploadedID, tortaliaProjectID);
                Log.AddLog("Translation is finished. (" + tortaliaProjectID.ToString() + ")", false);

                resFileName = globMTServiceHelper.DownloadTranslationFile(uploadedID);
                Log.AddLog("Translation is downloaded from Tortalia. (" + tortaliaProjectID.ToString() + ")", false);
            }
            catch (System.Exception e)
            {
                Log.AddLog("Error while translating in Tortalia: " + e.Message + " Project cleanup is attempted. (" + tortaliaProjectID + ")", true);
            }

            // attempt to clean up the project in Tortalia
            if (tortaliaProjectID != -1)
                globMTServiceHelper.CleanUpTortaliaProject(tortaliaProjectID);

            return resFileName;
        }

        /// <summary>
        /// Passes the check straight to the service helper; the session adds nothing to it.
        /// </summary>
        internal bool ValidateEngine(string srcLangCode, string trgLangCode)
        {
            return globMTServiceHelper.ValidateEngine(srcLangCode, trgLangCode);
        }
    }
}
