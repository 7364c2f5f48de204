// Stand-in for the host's SDK (segments and their XML form): written from what the plug-in calls, not the real SDK.
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using MemoQ.Addins.Common.DataStructures;

namespace MemoQ.Addins.Common.DataStructures
{
    public enum InlineTagTypes { Open, Close, Empty }

    /// <summary>
    /// A tag such as &lt;b&gt;, standing before the character of the plain text at Position.
    /// </summary>
    public class InlineTag
    {
        public InlineTagTypes TagType;
        public string TagName;
        public string Attributes = "";
        public int Position;
    }

    /// <summary>
    /// Text without tags, and its inline tags.
    /// </summary>
    public class Segment
    {
        public string PlainText = "";
        public InlineTag[] ITags = new InlineTag[0];
    }
}

namespace MemoQ.Addins.Common.Utils
{
    /// <summary>
    /// A segment's XML form is its escaped text with the tags as XML elements: "Click &lt;b&gt;here&lt;/b&gt; &amp;amp; go".
    /// </summary>
    public static class SegmentXMLConverter
    {
        public static string ConvertSegment2Xml(Segment segment, bool includeTags, bool escapeText)
        {
            StringBuilder sb = new StringBuilder();
            int pos = 0;
            foreach (InlineTag tag in segment.ITags.OrderBy(t => t.Position))
            {
                sb.Append(Text(segment.PlainText.Substring(pos, tag.Position - pos), escapeText));
                pos = tag.Position;
                if (includeTags)
                    sb.Append(tag.TagType == InlineTagTypes.Close ? "</" + tag.TagName + ">"
                        : "<" + tag.TagName + tag.Attributes + (tag.TagType == InlineTagTypes.Empty ? "/>" : ">"));
            }
            return sb.Append(Text(segment.PlainText.Substring(pos), escapeText)).ToString();
        }

        /// <summary>
        /// Each tag takes the attributes of the first unused tag in tags with its name and type.
        /// </summary>
        public static Segment ConvertXML2Segment(string xml, InlineTag[] tags)
        {
            List<InlineTag> unused = tags == null ? new List<InlineTag>() : tags.ToList();
            List<InlineTag> found = new List<InlineTag>();
            StringBuilder text = new StringBuilder();
            int pos = 0;
            foreach (Match m in Regex.Matches(xml, @"<(/?)([\p{L}_][^\s/>]*)([^>]*?)(/?)>"))
            {
                text.Append(WebUtility.HtmlDecode(xml.Substring(pos, m.Index - pos)));
                InlineTag tag = new InlineTag
                {
                    TagType = m.Groups[1].Length > 0 ? InlineTagTypes.Close : m.Groups[4].Length > 0 ? InlineTagTypes.Empty : InlineTagTypes.Open,
                    TagName = m.Groups[2].Value,
                    Attributes = m.Groups[3].Value,
                    Position = text.Length
                };
                InlineTag original = unused.FirstOrDefault(t => t.TagName == tag.TagName && t.TagType == tag.TagType);
                if (original != null)
                {
                    unused.Remove(original);
                    tag.Attributes = original.Attributes;
                }
                found.Add(tag);
                pos = m.Index + m.Length;
            }
            text.Append(WebUtility.HtmlDecode(xml.Substring(pos)));
            return new Segment { PlainText = text.ToString(), ITags = found.ToArray() };
        }

        private static string Text(string text, bool escape)
        {
            return escape ? text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;") : text;
        }
    }
}
