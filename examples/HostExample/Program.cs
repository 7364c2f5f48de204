// Example host: does memoQ's part and no more. It opens the plug-in's options dialog, creates an
// engine from the settings for the language pair on its command line (for example "eng ger"), and
// batch-translates the lines of standard input, one segment in its XML form a line.
using System;
using System.Collections.Generic;
using DraviRio;
using MemoQ.Addins.Common.DataStructures;
using MemoQ.Addins.Common.Utils;
using MemoQ.MTInterfaces;

namespace HostExample
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            DraviRioDirector director = new DraviRioDirector { Environment = new HostEnvironment() };
            PluginSettings settings = director.EditOptions(null, new PluginSettings());
            IEngine2 engine = director.CreateEngine(new CreateEngineParams { SourceLangCode = args[0], TargetLangCode = args[1], PluginSettings = settings });

            List<Segment> segments = new List<Segment>();
            for (string line = Console.ReadLine(); line != null; line = Console.ReadLine())
                segments.Add(SegmentXMLConverter.ConvertXML2Segment(line, null));

            using (ISession session = engine.CreateLookupSession())
            {
                foreach (TranslationResult result in session.TranslateCorrectSegment(segments.ToArray(), null, null))
                {
                    if (result == null)
                        Console.WriteLine("error: no result, see the plug-in's log");
                    else if (result.Exception != null)
                        Console.WriteLine("error: " + result.Exception.Message);
                    else
                        Console.WriteLine(SegmentXMLConverter.ConvertSegment2Xml(result.Translation, true, true));
                }
            }
        }
    }
}
