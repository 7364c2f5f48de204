/*
 * Runs the service replacement for one test on a free loopback port, with a fresh temporary log
 * folder. It builds saved plug-in settings that point at that service, and offers helpers to call
 * the REST API directly, read the plug-in's log, and convert segments to and from XML. Dispose
 * closes the listener and deletes the log folder, so each test holds a Service in a using block.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using MemoQ.Addins.Common.DataStructures;
using MemoQ.Addins.Common.Utils;
using Xunit;

// Log and LocalizationHelper are static, so no two tests run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DraviRio.Tests
{
    /// <summary>
    /// The service replacement on a free port of 127.0.0.1 with its shipped data, and a log folder
    /// of its own.
    /// </summary>
    sealed class Service : IDisposable
    {
        public readonly string BaseURL;
        public readonly string LogPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private readonly TortaliaService.Server server;

        public Service()
        {
            // Binding port 0 makes the system pick a free port, which is read back and released so
            // that the server can listen on it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            server = new TortaliaService.Server(port);
            BaseURL = "http://127.0.0.1:" + port;
            Directory.CreateDirectory(LogPath);
        }

        /// <summary>
        /// Saved settings for the demo account, with logging on into LogPath.
        /// </summary>
        public TortaliaMTOptions Options(int groupID, int engineID, string source = "", string target = "", string apiKey = "demo-key")
        {
            TortaliaMTGeneralSettings general = new TortaliaMTGeneralSettings
            {
                BaseURL = BaseURL,
                GroupID = groupID,
                TortaliaEngine = new TortaliaEngine { EngineID = engineID, GroupID = groupID, Name = "Saved", SourceLanguage = source, TargetLanguage = target },
                logEnabled = true,
                logPath = LogPath
            };
            TortaliaMTOptions options = new TortaliaMTOptions(general, new TortaliaMTSecureSetting { UserName = "demo", ApiKey = apiKey });
            // Pointing the static log at this folder here is what lets a test later read the
            // plug-in's messages through the Log property.
            DraviRio.Log.InitializeLog(options);
            return options;
        }

        public string Log
        {
            get
            {
                // A log that was never written gives an empty string, so Contains assertions fail
                // cleanly instead of throwing on a missing file.
                string path = Path.Combine(LogPath, "DraviRio_Log.txt");
                return File.Exists(path) ? File.ReadAllText(path) : "";
            }
        }

        public string Call(string method, string route, string body = "")
        {
            using (WebClient client = new WebClient { Encoding = Encoding.UTF8 })
            {
                // Sends the same demo credentials that Options saves, as Basic authorization,
                // which the server checks against its accounts; any method other than GET goes
                // through UploadString with the body.
                client.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("demo:demo-key"));
                return method == "GET" ? client.DownloadString(BaseURL + "/api/v2.1/" + route) : client.UploadString(BaseURL + "/api/v2.1/" + route, method, body);
            }
        }

        public static Segment[] Segments(params string[] xml)
        {
            return xml.Select(x => SegmentXMLConverter.ConvertXML2Segment(x, null)).ToArray();
        }

        public static string Xml(Segment segment)
        {
            return SegmentXMLConverter.ConvertSegment2Xml(segment, true, true);
        }

        public void Dispose()
        {
            server.Dispose();
            Directory.Delete(LogPath, true);
        }
    }
}
