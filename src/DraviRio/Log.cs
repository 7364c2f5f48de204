/*
 * Appends timestamped lines to a text log that is off by default. InitializeLog must run first: it
 * takes the folder and the on/off flag from the options and archives an oversized file. After
 * that, AddLog writes each message with a per-process session tag.
 */
using System;
using System.IO;

namespace DraviRio
{
    class Log
    {
        /// <summary>
        /// The first 8 characters of a new GUID, fixed for the life of the process, so lines from
        /// separate runs that share one file can be told apart.
        /// </summary>
        public static string sessionID = Guid.NewGuid().ToString().Substring(0, 8);
        private static string logFileName = "DraviRio_Log.txt";
        private static string logPath = Path.Combine(Path.GetTempPath(), logFileName);
        public static bool isLog = false;

        public static void InitializeLog(TortaliaMTOptions options)
        {
            logPath = Path.Combine(options.GeneralSettings.logPath, logFileName);
            isLog = options.GeneralSettings.logEnabled;

            // Above 100000 bytes the current file is moved into the temp folder with a date and
            // hour-minute suffix, so the next AddLog starts a fresh file.
            if (File.Exists(logPath) && new FileInfo(logPath).Length > 100000)
            {
                //archive
                File.Move(logPath, Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(logPath) + DateTime.Now.ToString("yyyy-MM-dd") + "_" + DateTime.Now.ToString("HH-mm") + ".txt"));
            }
        }

        public static void AddLog(string logMessage, bool type = false)
        {
            if (isLog)
            {
                logMessage = sessionID + " - " + DateTime.Now.ToString() + " - " + logMessage;

                // Write failures such as a locked file are swallowed, so logging never throws to
                // the caller.
                try
                {
                    using (StreamWriter w = File.AppendText(logPath))
                    {
                        // A true type prefixes the line with "!!!", which callers pass for error
                        // entries.
                        w.WriteLine((type ? "!!!" : "") + logMessage);
                    }
                }
                catch
                {
                }

            }
        }
    }
}
