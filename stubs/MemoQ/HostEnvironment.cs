// Stand-in for the host's side: the environment that the host program hands to the plug-in.
using System.Text.RegularExpressions;
using MemoQ.Addins.Common.DataStructures;
using MemoQ.Addins.Common.Utils;

namespace MemoQ.MTInterfaces
{
    public class HostEnvironment : IEnvironment
    {
        /// <summary>
        /// How often the plug-in said that its availability changed.
        /// </summary>
        public int AvailabilityChanges;

        public void PluginAvailabilityChanged()
        {
            AvailabilityChanges++;
        }

        public string WriteTMXSeg(Segment segment)
        {
            return "<seg>" + SegmentXMLConverter.ConvertSegment2Xml(segment, true, true) + "</seg>";
        }

        public Segment ParseTMXSeg(string tmxSegment)
        {
            return SegmentXMLConverter.ConvertXML2Segment(Regex.Replace(tmxSegment, "^<seg>|</seg>$", ""), null);
        }
    }
}
