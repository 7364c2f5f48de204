/*
 * Wraps the REST API of the remote MT service. Every request is built by GetRequest, which targets
 * the host of the configured base URL and adds either an apikey header or Basic authorization. A
 * translation run goes ValidateEngine, CreateTortaliaProject, UploadTranslationFile,
 * TriggerTranslation, WaitForTranslationComplete, DownloadTranslationFile and then
 * CleanUpTortaliaProject, and the project and file ids returned by one step are passed into the
 * next. ValidateEngine and GetStockEngineByLanguage write the chosen engine id and the service
 * language codes back into the shared options, which the project and upload requests then read, so
 * validation must come first. The login-window methods work from a LoginResult rather than the
 * saved options. Responses are read either with JavaScriptSerializer or with regular expressions
 * that pull out a single field.
 */
using System;
using System.Net;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Web.Script.Serialization;
using EvraDor;

namespace DraviRio
{
    class TortaliaMTServiceHelper
    {
        private TortaliaMTOptions options;
        /// <summary>
        /// Not set by the constructor; it must be assigned before ValidateEngine, because every
        /// branch there dereferences it.
        /// </summary>
        internal LanguageHelper languageHelper;

        public TortaliaMTServiceHelper(TortaliaMTOptions options)
        {
            this.options = options;
        }

        #region Globalese betöltések
        /// <summary>
        /// Returns true or throws. EngineID -2 searches for a stock engine. -3 picks a ready engine
        /// from the group and stores its id and languages. Any other id checks the fixed engine's
        /// languages. Each branch rethrows its failures with a branch-specific prefix, e.g. "Stock
        /// engine validation error: ...".
        /// </summary>
        public bool ValidateEngine(string srcLangCode, string trgLangCode)
        {
            if (options.GeneralSettings.TortaliaEngine.EngineID == -2) //stock engine
            {
                try
                {
                    // Tries the direct language mapping first. If either lookup yields null, the
                    // resulting exception goes to the catch below, and the fallback search is
                    // skipped.
                    string glSourceLang = languageHelper.GetLanguageBymemoQLang(srcLangCode).TortaliaCode;
                    string glTargetLang = languageHelper.GetLanguageBymemoQLang(trgLangCode).TortaliaCode;
                    if (!string.IsNullOrEmpty(glSourceLang) && !string.IsNullOrEmpty(glTargetLang) && GetStockEngineByLanguage(glSourceLang, glTargetLang))
                        return true;

                    // The fallback tries every source/target combination from the matching lists
                    // and makes one HTTP request each until a stock engine turns up. For example,
                    // 2 source and 3 target candidates mean up to 6 requests.
                    List<Language> matchingLangSource = languageHelper.GetMatchingLanguageListBymemoQLang(srcLangCode);
                    List<Language> matchingLangTarget = languageHelper.GetMatchingLanguageListBymemoQLang(trgLangCode);
                    if (matchingLangSource != null && matchingLangTarget != null)
                    {
                        foreach (Language mSrc in matchingLangSource)
                        {
                            foreach (Language mTrg in matchingLangTarget)
                            {
                                if (GetStockEngineByLanguage(mSrc.TortaliaCode, mTrg.TortaliaCode))
                                    return true;
                            }
                        }
                    }

                    // Reached only when no combination succeeded; the catch below prefixes this
                    // message as well.
                    throw new Exception("Globalese doesn't have a stock engine to be used: " + srcLangCode + " > " + trgLangCode);
                }
                catch (Exception ex)
                {
                    throw new Exception("Stock engine validation error: " + ex.Message);
                }
            }
            else if (options.GeneralSettings.TortaliaEngine.EngineID == -3) //language pair engine
            {
                try
                {
                    // Lists every engine in the configured group, ready or not; readiness is
                    // filtered below.
                    using (WebResponse webResponse = GetRequestByOptions("GET", String.Format("/api/v2.1/engines?groups={0}", options.GeneralSettings.GroupID)).GetResponse())
                    {
                        using (StreamReader res = new StreamReader(webResponse.GetResponseStream()))
                        {
                            string strResponse = res.ReadToEnd();
                            List<EngineItem> engines = new JavaScriptSerializer().Deserialize<List<EngineItem>>(strResponse);

                            //Only validates utlisable engines
                            IEnumerable<EngineItem> foundEngines = engines.Where(x => languageHelper.ValidateLanguagesAreMatching(srcLangCode, x.source_language, true) &&
                                                                                       languageHelper.ValidateLanguagesAreMatching(trgLangCode, x.target_language, true) && x.ready);
                            //If validation above fails, try to find engine between equal languages
                            if (foundEngines.Count() == 0)
                            {
                                // The second pass passes false instead of true to
                                // ValidateLanguagesAreMatching, a different matching mode, and
                                // still requires ready engines.
                                foundEngines = engines.Where(x => languageHelper.ValidateLanguagesAreMatching(srcLangCode, x.source_language, false) &&
                                                                   languageHelper.ValidateLanguagesAreMatching(trgLangCode, x.target_language, false) && x.ready);

                            }
                            // Where is lazy, so each Count() call and the ToList below re-run the
                            // matching over the engine list.
                            if (foundEngines.Count() == 0)
                                throw new Exception("There is no engine in the specified group that supports this language pair and is ready for translation.");

                            // The first match in the service's list order wins. Because EngineID
                            // is overwritten with a real id, a later ValidateEngine call on the
                            // same options takes the single-engine branch instead of -3.
                            EngineItem engine = foundEngines.ToList()[0];
                            options.GeneralSettings.TortaliaEngine.EngineID = engine.id;
                            options.GeneralSettings.TortaliaEngine.SourceLanguage = engine.source_language;
                            options.GeneralSettings.TortaliaEngine.TargetLanguage = engine.target_language;
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception("Language pair engine validation error: " + ex.Message);
                }
            }
            else //For one engine
            {
                try
                {
                    // For a single engine, its stored source and target languages must match the
                    // project pair, using the false matching mode.
                    if (!languageHelper.ValidateLanguagesAreMatching(srcLangCode, options.GeneralSettings.TortaliaEngine.SourceLanguage, false))
                        throw new Exception("Source language of memoQ project and Globalese engine are mismatched.");
                    if (!languageHelper.ValidateLanguagesAreMatching(trgLangCode, options.GeneralSettings.TortaliaEngine.TargetLanguage, false))
                        throw new Exception("Target language of memoQ project and Globalese engine are mismatched.");
                }
                catch (Exception ex)
                {
                    throw new Exception("Specific engine validation error: " + ex.Message);
                }
            }
            return true;
        }

        /// <summary>
        /// Returns whether the service lists an engine with id "stock" for the given service
        /// language codes. On success it overwrites the options' source and target languages with
        /// that engine's codes, which CreateTortaliaProject later sends.
        /// </summary>
        internal bool GetStockEngineByLanguage(string glSourceLang, string glTargetLang)
        {
            using (WebResponse webResponse = GetRequestByOptions("GET", String.Format("/api/v2.1/engines?source={0}&target={1}", glSourceLang, glTargetLang)).GetResponse())
            {
                using (StreamReader res = new StreamReader(webResponse.GetResponseStream()))
                {
                    string strResponse = res.ReadToEnd();
                    // Only entries whose id is exactly "stock" count; other engines for the same
                    // pair are ignored.
                    IEnumerable<StockEngineItem> stockEngine = new JavaScriptSerializer().Deserialize<List<StockEngineItem>>(strResponse).Where(x => x.id == "stock");
                    if (stockEngine.Count() != 0)
                    {
                        options.GeneralSettings.TortaliaEngine.SourceLanguage = stockEngine.ToList()[0].source_language;
                        options.GeneralSettings.TortaliaEngine.TargetLanguage = stockEngine.ToList()[0].target_language;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Creates a project for the configured languages, group and engine and returns its numeric
        /// id. For EngineID -2 the engine field is sent as the JSON string "stock", otherwise as a
        /// bare number: -2 gives "engine": "stock", while 57 gives "engine": 57.
        /// </summary>
        internal int CreateTortaliaProject()
        {
            HttpWebRequest webRequest = GetRequestByOptions("POST", "/api/v2.1/projects");
            webRequest.ContentType = "application/json; charset=utf-8";
            webRequest.Accept = "application/json";

            //There is an issue, if the engine id is omitted from the request, then the stock engine is used
            string data = String.Format("{{\"name\": \"memoQTranslationProject\"," + Environment.NewLine +
                                          "\"source-language\": \"{0}\"," + Environment.NewLine +
                                          "\"target-language\": \"{1}\"," + Environment.NewLine +
                                          "\"group\": {2}," + Environment.NewLine +
                                          "\"engine\": {3}}}",
                                        options.GeneralSettings.TortaliaEngine.SourceLanguage,
                                        options.GeneralSettings.TortaliaEngine.TargetLanguage,
                                        options.GeneralSettings.GroupID.ToString(),
                                        options.GeneralSettings.TortaliaEngine.EngineID == -2 ? "\"stock\"" : options.GeneralSettings.TortaliaEngine.EngineID.ToString());


            // Content length is the UTF-8 byte count, and it must be set before GetRequestStream
            // opens the body.
            byte[] postBytes = Encoding.UTF8.GetBytes(data);
            webRequest.ContentLength = postBytes.Length;
            using (Stream requestWriter = webRequest.GetRequestStream())
                requestWriter.Write(postBytes, 0, postBytes.Length);

            using (WebResponse webResponse = webRequest.GetResponse())
            {
                using (StreamReader res = new StreamReader(webResponse.GetResponseStream()))
                {
                    // Takes the first digits after "id": that are followed by a comma, so {"id":
                    // 812, ...} gives 812. With no match, the empty string makes Convert.ToInt32
                    // throw FormatException.
                    return Convert.ToInt32(Regex.Match(res.ReadToEnd(), @"(?<=""id"":\s*)\d+(?=,)").Value);
                }
            }
        }

        /// <summary>
        /// Uploads in two steps. First a JSON request registers a file under the project and
        /// returns a string id, then the XLIFF text is posted to that id. The returned id is what
        /// TriggerTranslation, WaitForTranslationComplete and DownloadTranslationFile take.
        /// </summary>
        public string UploadTranslationFile(string xliffFile, int globaleseProjectID)
        {
            string fileID = "";

            HttpWebRequest webRequest = GetRequestByOptions("POST", "/api/v2.1/translation-files");
            webRequest.ContentType = "application/json; charset=utf-8";
            webRequest.Accept = "application/json";

            string data = string.Format("{{\"project\": {0}," + Environment.NewLine +
                                          "\"name\": \"New file.xliff\"," + Environment.NewLine +
                                          "\"source-language\": \"{1}\"," + Environment.NewLine +
                                          "\"target-language\": \"{2}\"}}",
                                        globaleseProjectID,
                                        options.GeneralSettings.TortaliaEngine.SourceLanguage,
                                        options.GeneralSettings.TortaliaEngine.TargetLanguage);

            byte[] postBytes = Encoding.UTF8.GetBytes(data);
            webRequest.ContentLength = postBytes.Length;
            using (Stream requestWriter = webRequest.GetRequestStream())
                requestWriter.Write(postBytes, 0, postBytes.Length);

            using (WebResponse webResponse = webRequest.GetResponse())
            {
                using (StreamReader res = new StreamReader(webResponse.GetResponseStream()))
                {
                    // File ids are quoted strings, unlike the numeric project id, so this pattern
                    // takes the text between the quotes after "id":. For example, "id": "a1b2"
                    // gives a1b2.
                    fileID = Regex.Match(res.ReadToEnd(), @"(?<=""id"":\s*"")[^""]+(?="")").Value;
                }
            }

            // An empty id means the pattern found nothing. Stopping here keeps the content from
            // being posted to the bare collection URL.
            if (string.IsNullOrEmpty(fileID))
                throw new Exception("Translation content upload could not be initiated.");

            webRequest = GetRequestByOptions("POST", @"/api/v2.1/translation-files/" + fileID);
            webRequest.ContentType = "application/xml; charset=utf-8";
            webRequest.Accept = "text/html";

            postBytes = Encoding.UTF8.GetBytes(xliffFile);
            webRequest.ContentLength = postBytes.Length;
            using (Stream requestWriter = webRequest.GetRequestStream())
                requestWriter.Write(postBytes, 0, postBytes.Length);

            using (WebResponse webResponse = webRequest.GetResponse())
            {
                // Only 201 Created counts as success here. GetResponse already throws WebException
                // for error statuses, so this check rejects any other non-error code.
                if (((HttpWebResponse)webResponse).StatusCode != HttpStatusCode.Created)
                    throw new Exception("Translation content could not be uploaded.");
            }

            return fileID;
        }

        /// <summary>
        /// Starts translation of an uploaded file. The POST has no body, so ContentLength is 0, and
        /// any status other than 200 OK counts as failure.
        /// </summary>
        public void TriggerTranslation(string fileID)
        {
            HttpWebRequest webRequest = GetRequestByOptions("POST", string.Format(@"/api/v2.1/translation-files/{0}/translate", fileID));
            webRequest.ContentType = "application/json; charset=utf-8";
            webRequest.ContentLength = 0;
            webRequest.Accept = "application/json";
            using (WebResponse webResponse = webRequest.GetResponse())
            {
                if (((HttpWebResponse)webResponse).StatusCode != HttpStatusCode.OK)
                    throw new Exception("Translation could not be triggered.");
            }
        }

        /// <summary>
        /// Polls the file status until it reads "translated", sleeping before each check: 30 s
        /// until the service first reports "translating", then 15 s. Failures are tallied, a 404
        /// counting 5 and any other error 1, and the wait aborts at 20 points, e.g. four 404s or
        /// twenty other errors. It also aborts after 24 hours. globaleseProjectID appears only in
        /// log lines.
        /// </summary>
        public void WaitForTranslationComplete(string fileID, int globaleseProjectID)
        {
            bool isTranslated = false;
            int errorCount = 0;
            DateTime startDateTime = DateTime.Now;
            int interval = 30; //30 seconds first
            while (!isTranslated)
            {
                // The first status check happens only after the initial 30-second sleep.
                Thread.Sleep(1000 * interval);

                try
                {
                    //Getting the status of the translation
                    HttpWebRequest webRequest = GetRequestByOptions("GET", "/api/v2.1/translation-files/" + fileID);
                    // A timed-out status call throws and counts as one error instead of blocking
                    // the loop.
                    webRequest.Timeout = 10000;//10 seconds
                    using (WebResponse webResponse = webRequest.GetResponse())
                    {
                        using (StreamReader res = new StreamReader(webResponse.GetResponseStream()))
                        {
                            // Any other status, or an empty string when the field is missing,
                            // keeps polling at the current interval.
                            string status = Regex.Match(res.ReadToEnd(), @"(?<=""status"":\s*"")[^""]+(?="")").Value;
                            if (status == "translated")
                                isTranslated = true;
                            else if (status == "translating" && interval > 15)
                            {
                                Log.AddLog("Globalese reported translation is in progress. (" + globaleseProjectID + ")");
                                interval = 15;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    //404 errors are counted with a higher weight
                    if (ex.Message.Contains("(404) Not Found."))
                        errorCount += 5;
                    else
                        errorCount++;
                    // The tally is never reset by a successful poll, so errors add up over the
                    // whole wait.
                    if (errorCount >= 20)
                        throw new Exception("Too many errors while waiting for translation to be completed. " + ex.Message);

                    // Logged with the error flag, and polling continues.
                    Log.AddLog("Waiting operation got an exception (" + globaleseProjectID + "): " + ex.Message, true);
                }

                //1 day is hardcoded for long translations
                if (DateTime.Now - startDateTime > new TimeSpan(24, 00, 00))
                    throw new Exception("Waiting operation timed out after 1 day.");
            }
        }

        /// <summary>
        /// Returns the whole response body, the translated XLIFF, as one string for the caller to
        /// parse.
        /// </summary>
        public string DownloadTranslationFile(string fileID)
        {
            //State is translated, to remove not translated segments on memoQ side, so in case of some segment is missing after translation, it can be translated on memoQ stock engine.
            HttpWebRequest webRequest = GetRequestByOptions("GET", string.Format(@"/api/v2.1/translation-files/{0}/download?state=translated", fileID));
            webRequest.Accept = "application/xml";

            using (WebResponse webResponse = webRequest.GetResponse())
            {
                using (StreamReader res = new StreamReader(webResponse.GetResponseStream()))
                {
                    return res.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// Deletes the given project and any stale temporary ones, and logs problems instead of
        /// throwing. If listing old projects fails, the outer catch skips every delete, including
        /// the current project. A failed delete skips only that one project.
        /// </summary>
        public void CleanUpTortaliaProject(int globaleseProjectID)
        {

            try
            {
                //Search for older temp projects in Globalese
                List<int> projectIDs = new List<int>() { globaleseProjectID };
                projectIDs.AddRange(GetOldTempProjects());

                foreach (int projID in projectIDs)
                {
                    try
                    {
                        using (WebResponse webResponse = GetRequestByOptions("DELETE", string.Format("/api/v2.1/projects/{0}", projID)).GetResponse())
                        {
                            // Any other success code, such as 204 No Content, is logged as a
                            // failed delete; error statuses throw and reach the catch below.
                            if (((HttpWebResponse)webResponse).StatusCode == HttpStatusCode.OK)
                                Log.AddLog("Clean up projects on Globalese server is completed. (" + projID + ")");
                            else
                                Log.AddLog("Temporary Globalese project couldn't be deleted. Please check Globalese projects manually. Project ID in Globalese: " + projID, true);
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.AddLog("Error while deleting temporary Globalese project: " + ex.Message + " Please check Globalese projects manually. Project ID in Globalese: " + projID, true);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.AddLog("Error while cleaning up temporary Globalese projects: " + ex.Message + " Please check Globalese projects manually. (" + globaleseProjectID + ")", true);
            }
        }

        /// <summary>
        /// Lists every project visible to the saved credentials and returns the ids of the stale
        /// temporary ones.
        /// </summary>
        private List<int> GetOldTempProjects()
        {
            using (WebResponse webResponse = GetRequestByOptions("GET", "/api/v2.1/projects").GetResponse())
            {
                using (StreamReader res = new StreamReader(webResponse.GetResponseStream()))
                {
                    string strResponse = res.ReadToEnd();
                    List<GlProject> projects = new JavaScriptSerializer().Deserialize<List<GlProject>>(strResponse);

                    // A project counts as old when it has the fixed name given in
                    // CreateTortaliaProject and is more than 2 days old, measured against local
                    // time.
                    return projects.Where(x => x.name == "memoQTranslationProject" &&
                                               DateTime.Now - x.created_at > new TimeSpan(2, 00, 00, 00)).Select(x => x.id).ToList();
                }
            }
        }
        #endregion

        #region Login windowon belüli hívások
        /// <summary>
        /// Checks credentials against the API root. LoginResult is passed by ref and its
        /// LoginSuccessful flag carries the outcome. An HTTP error status makes GetResponse throw
        /// WebException, which reaches the caller without the flag being set.
        /// </summary>
        internal void Login(ref LoginResult loginResult)
        {
            using (WebResponse webResponse = GetRequestByLoginResult("GET", loginResult, "/api/v2.1/").GetResponse())
            {
                // Success is set first, so that a status other than OK or a body marks a failure.
                loginResult.LoginSuccessful = true;
                // ContentLength is -1 when no length header is sent, so only a 200 OK with a
                // declared empty body counts as success.
                if (((HttpWebResponse)webResponse).StatusCode != HttpStatusCode.OK || webResponse.ContentLength != 0)
                {
                    loginResult.LoginSuccessful = false;
                }
            }
        }

        /// <summary>
        /// Maps group id to name; when an id repeats, the first name seen is kept.
        /// </summary>
        internal Dictionary<int, string> GetGroups(LoginResult loginResult)
        {
            Dictionary<int, string> groups = new Dictionary<int, string>();
            using (WebResponse webResponse = GetRequestByLoginResult("GET", loginResult, "/api/v2.1/groups").GetResponse())
            {
                using (StreamReader res = new StreamReader(webResponse.GetResponseStream()))
                {
                    string strResponse = res.ReadToEnd();
                    List<GroupItem> serializedResult = new JavaScriptSerializer().Deserialize<List<GroupItem>>(strResponse);
                    foreach (GroupItem group in serializedResult)
                    {
                        if (!groups.ContainsKey(group.id))
                            groups.Add(group.id, group.name);
                    }
                }
            }
            return groups;
        }

        /// <summary>
        /// Returns the selected group's engines in response order, wrapped as TortaliaEngine, with
        /// no readiness or language filtering.
        /// </summary>
        internal List<TortaliaEngine> GetEngines(LoginResult loginResult, int selectedGroupID)
        {
            List<TortaliaEngine> result = new List<TortaliaEngine>();
            using (WebResponse webResponse = GetRequestByLoginResult("GET", loginResult, "/api/v2.1/engines?groups=" + selectedGroupID.ToString()).GetResponse())
            {
                using (StreamReader res = new StreamReader(webResponse.GetResponseStream()))
                {
                    string strResponse = res.ReadToEnd();
                    List<EngineItem> serializedResult = new JavaScriptSerializer().Deserialize<List<EngineItem>>(strResponse);
                    foreach (EngineItem engine in serializedResult)
                    {
                        TortaliaEngine newEngine = new TortaliaEngine(engine);
                        result.Add(newEngine);
                    }
                }
            }
            return result;
        }

        internal List<EvraDor.TortaliaLanguage> GetLanguages()
        {
            List<EvraDor.TortaliaLanguage> result = new List<EvraDor.TortaliaLanguage>();
            // Unlike the other login-window calls, this uses the saved options' URL and
            // credentials, not a LoginResult.
            using (WebResponse webResponse = GetRequest("GET", options.GeneralSettings.BaseURL, "/api/v2.1/languages", options.SecureSettings.UserName, options.SecureSettings.ApiKey).GetResponse())
            {
                using (StreamReader res = new StreamReader(webResponse.GetResponseStream()))
                {
                    string strResponse = res.ReadToEnd();
                    // The deserialized list replaces the empty one created above.
                    result = new JavaScriptSerializer().Deserialize<List<EvraDor.TortaliaLanguage>>(strResponse);                   
                }
            }
            return result;
        }
        #endregion

        #region Globalese helper functions

        private HttpWebRequest GetRequestByLoginResult(string restMethod, LoginResult loginResult, string callEndpoint)
        {
            // Both wrappers call GetRequest and differ only in where the URL and credentials come
            // from.
            return GetRequest(restMethod, loginResult.BaseURL, callEndpoint, loginResult.UserName, loginResult.ApiKey);
        }

        private HttpWebRequest GetRequestByOptions(string restMethod, string callEndpoint)
        {            
            return GetRequest(restMethod, options.GeneralSettings.BaseURL, callEndpoint, options.SecureSettings.UserName, options.SecureSettings.ApiKey);
        }

        private HttpWebRequest GetRequest(string restMethod, string callURL, string callEndpoint, string userName, string apiKey)
        {
            // A relative or malformed base URL makes the Uri constructor throw UriFormatException.
            Uri url = new Uri(callURL);
            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(url.Scheme + "://" + url.Authority + callEndpoint);

            //there are two kinds of authentication. If the username is nem given, we must use an apikey
            if (string.IsNullOrEmpty(userName))
            {
                // The key is sent as-is in a custom apikey header, with no scheme prefix.
                webRequest.Headers.Add("apikey", apiKey);
            }
            else
            {
                // The value is Base64 of "user:key" encoded with Encoding.Default. For example,
                // user "a" and key "k" give "Basic YTpr".
                webRequest.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.Default.GetBytes(userName + ":" + apiKey));
            }

            //Agent is given to Globalese, versions are sent 
            string agent = "memoq-file-based-plugin /" + Assembly.GetExecutingAssembly().GetName().FullName;
            // FullName includes the assembly name, version, culture and public key token, so the
            // agent string carries the plugin version.
            webRequest.UserAgent = agent;

            webRequest.Method = restMethod;
            return webRequest;
        }
        #endregion
    }
}
