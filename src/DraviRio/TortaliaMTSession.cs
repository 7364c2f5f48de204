/*
 * Runs a batch of memoQ segments through a Tortalia machine translation service and turns the
 * reply back into memoQ results. The constructor links the service helper and the language helper
 * to each other. The batch method first checks the engine for the language pair, then builds an
 * XLIFF 1.2 document from the segments, sends it to be translated, and parses the returned XLIFF
 * in order. The flag isConvertXMLValid is shared by the building and parsing steps, so both sides
 * use the same tag encoding. Storing translations and single-segment translation do no real work.
 */
using MemoQ.Addins.Common.DataStructures;
using MemoQ.Addins.Common.Utils;
using MemoQ.MTInterfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Text.RegularExpressions;
using System.Text;
using System.Security;

namespace DraviRio
{
	/// <summary>
	/// A memoQ MT session that also accepts stored translations.
	/// </summary>
	public class TortaliaMTSession : ISession, IDisposable, ISessionForStoringTranslations
	{
		private readonly string srcLangCode;
		private readonly string trgLangCode;
		private readonly TortaliaMTOptions options;
		private TortaliaMTServiceHelper globMTServiceHelper;
		private LanguageHelper languageHelper;
		/// <summary>
		/// Starts true and is set to false for the rest of this session's life the first time the
		/// tag conversion throws. After that, both building and parsing use the TMX segment form.
		/// </summary>
		private bool isConvertXMLValid = true;
		/// <summary>
		/// Copied from the language helper at construction. When false, batch translation returns
		/// without calling the service.
		/// </summary>
		private readonly bool initSucces = true;

		public TortaliaMTSession(string srcLangCode, string trgLangCode, TortaliaMTOptions options)
		{
			this.srcLangCode = srcLangCode;
			this.trgLangCode = trgLangCode;
			this.options = options;
			// The service helper is created first, because the language helper needs it. The
			// helper then gets a reference back to the language helper, so each one can use the
			// other.
			this.globMTServiceHelper = new TortaliaMTServiceHelper(this.options);
			this.languageHelper = new LanguageHelper(options, globMTServiceHelper);
			this.globMTServiceHelper.languageHelper = languageHelper;
			initSucces = languageHelper.initSuccess;
		}

		public TranslationResult TranslateCorrectSegment(MemoQ.Addins.Common.DataStructures.Segment segm, MemoQ.Addins.Common.DataStructures.Segment tmSource, MemoQ.Addins.Common.DataStructures.Segment tmTarget)
		{
			TranslationResult translationResult = new TranslationResult();
			// The single-segment path never translates. It only returns a result that carries an
			// exception.
			translationResult.Exception = new MTException("Translating single segment is not supported.", "Translating single segment is not supported.");
			return translationResult;
		}

		/// <summary>
		/// Returns one result per input segment. Results stay null if initialisation failed, if the
		/// engine check fails, or if an exception reaches the outer handler.
		/// </summary>
		public TranslationResult[] TranslateCorrectSegment(MemoQ.Addins.Common.DataStructures.Segment[] segs, MemoQ.Addins.Common.DataStructures.Segment[] tmSources, MemoQ.Addins.Common.DataStructures.Segment[] tmTargets)
		{
			TranslationResult[] translationResultArray = new TranslationResult[segs.Length];

			if (initSucces)
			{
				try
				{
					// A new service session is built for every batch, using the shared options and
					// helpers.
					TortaliaMTServiceSession mTServiceSession = new TortaliaMTServiceSession(options, languageHelper, globMTServiceHelper);
					
					if (mTServiceSession.ValidateEngine(srcLangCode, trgLangCode))
					{
						string translatationFile = CreateTranslationFile(segs);
						string translatedXliff = mTServiceSession.Translate(translatationFile);

						translationResultArray = ParseTranslation(translatedXliff, segs);
						Log.AddLog("Translation has been completed (" + mTServiceSession.tortaliaProjectID + ")");
					}
				}
				catch (Exception e)
				{
					// Errors are written to the log when logging is on. Otherwise they are shown
					// in a message box, and the caller still gets the array of nulls.
					if (Log.isLog)
						Log.AddLog("Main exception handler: " + e.Message, true);
					else
						MessageBox.Show("Execution failed: " + e.Message, "MT error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
			}

			return translationResultArray;
		}

		/// <summary>
		/// Builds the whole XLIFF as one string. Trans-unit ids run 1, 2, 3… in segment order, and
		/// each target starts out empty.
		/// </summary>
		private string CreateTranslationFile(MemoQ.Addins.Common.DataStructures.Segment[] segs)
		{
			string xliff = string.Format("<?xml version=\"1.0\" encoding=\"UTF-8\"?>" + Environment.NewLine +
				"<xliff version=\"1.2\" xmlns=\"urn:oasis:names:tc:xliff:document:1.2\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:schemaLocation=\"urn:oasis:names:tc:xliff:document:1.2 xliff-core-1.2-transitional.xsd\">" +
				Environment.NewLine + "<file source-language=\"{0}\" target-language=\"{1}\"><body>" + Environment.NewLine, options.GeneralSettings.TortaliaEngine.SourceLanguage, options.GeneralSettings.TortaliaEngine.TargetLanguage);

			try
			{
				int seg_id = 1;

				foreach (var seg in segs)
				{
					xliff += "<trans-unit id=\"" + seg_id + "\"><source>";
					seg_id++;
					string segment = "";
					try
					{
						// If one segment fails to convert, that segment and every later one fall
						// back to the TMX writer.
						if (isConvertXMLValid)
							segment = ConvertXmlToXliff(seg);
						else
							segment = LocalizationHelper.Instance.environment.WriteTMXSeg(seg);
					}
					catch
					{
						isConvertXMLValid = false;
						segment = LocalizationHelper.Instance.environment.WriteTMXSeg(seg); 
					}

					// Removes the TMX wrapper: "<seg>" is 5 characters and "</seg>" is 6, so only
					// the inner content goes into the source element.
					if (segment.StartsWith("<seg>"))
						segment = segment.Substring(5);
					if (segment.EndsWith("</seg>"))
						segment = segment.Substring(0, segment.Length - 6);

					xliff += segment;
					xliff += "</source><target state=\"new\"></target></trans-unit>" + Environment.NewLine;
				}
				xliff += "</body></file></xliff>";
			}
			catch (Exception e)
			{
				throw new Exception("Unexpected error while generating xliff: " + e.Message);
			}

			return xliff;
		}

		/// <summary>
		/// Returns results in the same order as the segments. Any failure that affects the whole
		/// batch produces an error result for every segment instead.
		/// </summary>
		private TranslationResult[] ParseTranslation(string translatedXliff, MemoQ.Addins.Common.DataStructures.Segment[] segs)
		{
			List<TranslationResult> results = new List<TranslationResult>();
			try
			{
				if (!String.IsNullOrEmpty(translatedXliff))
				{
					XmlDocument doc = new XmlDocument();
					// With no resolver set, loading the response does not fetch external DTDs or
					// entities.
					doc.XmlResolver = null;
					doc.LoadXml(translatedXliff);
					// Matches body by local name, so the XLIFF namespace is ignored. If there is
					// no body, the null leads to the outer catch.
					XmlNodeList transUnitsList = doc.DocumentElement.SelectSingleNode("//*[local-name() = 'body']").ChildNodes;
					// Units are matched to segments by position only. If the counts differ, no
					// results are added, and the count check at the end turns them all into
					// errors.
					if (transUnitsList.Count == segs.Length)
					{
						int i = 0;
						foreach (XmlNode transunit in transUnitsList)
						{
							TranslationResult translationUnit = new TranslationResult();
							try
							{
								// Exactly one target child is required. Zero or several targets
								// count as invalid data.
								List<XmlElement> target = transunit.ChildNodes.OfType<XmlElement>()
														.Where<XmlElement>(x => x.Name == "target").ToList();
								if (target.Count == 1)
								{
									if (isConvertXMLValid)
									{
										string trgsegment = ConvertXliffToXML(target[0].InnerXml);
										// Changes the `" />` spacing in self-closing tags to `"/>`
										// before the XML is turned back into a segment.
										trgsegment = trgsegment.Replace("\" />","\"/>");
										// The source segment's inline tags are passed in so the
										// converter can map them onto the translated XML.
										translationUnit.Translation = GetTranslationFromXml(trgsegment, segs[i].ITags);
									}
									else
									{
										// Puts the wrapper back on, because the TMX parser expects
										// a whole seg element.
										string seg = "<seg>" + target[0].InnerXml + "</seg>";
										translationUnit.Translation = LocalizationHelper.Instance.environment.ParseTMXSeg(seg);
									}
								}

								// Also covers the case where the converter returned null without
								// throwing.
								if (translationUnit.Translation == null || target.Count != 1)
								{
									translationUnit.Exception = new MTException("System failure. Invalid xliff data.", "System failure. Invalid xliff data.");
								}
							}
							catch (Exception ex)
							{
								translationUnit.Exception = new MTException("Error while parsing the Tortalia response: " + ex.Message, "Error while parsing the Tortalia response: " + ex.Message);
							}

							results.Add(translationUnit);
							i++;
						}
					}
				}
				else
				{
					Log.AddLog("Empty translation response", true);
					for (int i = 0; i < segs.Length; i++)
					{
						TranslationResult translationUnit = new TranslationResult();
						translationUnit.Exception = new MTException("Translation in Tortalia was unsuccessful, check log file for details", "Translation in Tortalia was unsuccessful, check log file for details");
						results.Add(translationUnit);
					}
				}
			}
			catch (Exception e)
			{
				Log.AddLog("Error while parsing the translation" + e.Message, true);
				// Any results already collected are thrown away, so every segment gets the same
				// parse error.
				results = new List<TranslationResult>();
				for (int i = 0; i < segs.Length; i++)
				{
					TranslationResult translationUnit = new TranslationResult();
					translationUnit.Exception = new MTException("Error while parsing the translation", "Error while parsing the translation: " + e.Message);
					results.Add(translationUnit);
				}
			}

			// Only a result list of exactly the same length as segs is returned as it is.
			if (results.Count == segs.Length)
				return results.ToArray();
			else
			{
				List<TranslationResult> errors = new List<TranslationResult>();
				for (int i = 0; i < segs.Length; i++)
				{
					TranslationResult translationUnit = new TranslationResult();
					translationUnit.Exception = new MTException("Invalid number of segments returned from Tortalia", "Invalid number of segments returned from Tortalia");
					errors.Add(translationUnit);
				}

				Log.AddLog("Invalid number of segments returned from Tortalia", true);
				return errors.ToArray();
			}
		}

		private MemoQ.Addins.Common.DataStructures.Segment GetTranslationFromXml(string translation, InlineTag[] tags)
		{
			return MemoQ.Addins.Common.Utils.SegmentXMLConverter.ConvertXML2Segment(translation, tags);
		}

		/// <summary>
		/// Converts MemoQ tags to XLIFF format
		/// </summary>
		/// <param name="seg">MemoQ segment</param>
		/// <returns>XLIFF string</returns>
		private string ConvertXmlToXliff(MemoQ.Addins.Common.DataStructures.Segment seg)
		{
			string segment = MemoQ.Addins.Common.Utils.SegmentXMLConverter.ConvertSegment2Xml(seg, true, true);
			// Finds every start, end or self-closing tag whose name begins with a letter.
			MatchCollection tagmatches = Regex.Matches(segment, @"</?\p{L}[^>]*>");

			StringBuilder sb = new StringBuilder("");
			int prevTagIndex = 0;
			int numTag = 1;

			foreach (Match m in tagmatches)
			{
				string tag = m.Value;
				string newTag = "";

				// Opening tag not ending in "/>", wrapped in bpt. For example, "a<b>x</b>" becomes
				// "a<bpt id="1">&lt;b&gt;</bpt>x<ept id="2">&lt;/b&gt;</ept>". Ids go up by one
				// for every tag and are not paired.
				if (Regex.IsMatch(tag, @"^<\p{L}[^>]*(?<!/)>$"))
				{
					newTag = "<bpt id=\"" + numTag + "\">" + SecurityElement.Escape(tag) + "</bpt>";
				}
				else if (Regex.IsMatch(tag, @"^</\p{L}[^>]*>$"))
				{
					newTag = "<ept id=\"" + numTag + "\">" + SecurityElement.Escape(tag) + "</ept>";
				}
				else if (Regex.IsMatch(tag, @"^<\p{L}[^>]*(?<=/)>$"))
				{
					newTag = "<ph id=\"" + numTag + "\">" + SecurityElement.Escape(tag) + "</ph>";
				}
				else
				{
					throw new Exception("Unexpected tag format.");
				}

				// Copies the plain text between the previous tag and this one.
				if (prevTagIndex < m.Index)
				{
					try
					{
						sb.Append(segment.Substring(prevTagIndex, m.Index - prevTagIndex));
					}
					catch (Exception ex)
					{
						Log.AddLog("Tag length overflow: " + ex.Message);
					}
				}

				sb.Append(newTag);

				prevTagIndex = m.Index + m.Length;
				numTag++;
			}

			// Adds any text after the last tag. A segment with no tags passes through unchanged.
			if (prevTagIndex < segment.Length)
			{
				sb.Append(segment.Substring(prevTagIndex, segment.Length - prevTagIndex));
			}

			return sb.ToString();
		}

		/// <summary>
		/// Converts XLIFF inline tags back into segment XML tags
		/// </summary>
		/// <param name="xliff">XLIFF target content</param>
		/// <returns>Segment XML string</returns>
		private string ConvertXliffToXML(string xliff)
		{
			// Matches bpt, ept or ph elements whose content contains no '<'. That content is the
			// escaped original tag.
			MatchCollection tagmatches = Regex.Matches(xliff, @"<(?<tag>ph|ept|bpt)[^>]*>(?<htmlTag>[^<]*)</\k<tag>>");

			foreach (Match m in tagmatches)
			{
				string currentTag = m.Value;
				string htmlTagValue = System.Web.HttpUtility.HtmlDecode(m.Groups["htmlTag"].Value);
				// Decodes the escaped tag and puts it back wherever that exact element text
				// occurs, so repeated identical elements are all replaced by the first match.
				xliff = xliff.Replace(currentTag, htmlTagValue);
			}

			return xliff;
		}

		public void StoreTranslation(TranslationUnit transunit)
		{ }

		public int[] StoreTranslation(TranslationUnit[] transunits)
		{
			// Returns a one-element array no matter how many units are passed in.
			return new int[] { 1 };
		}

		public void Dispose()
		{ }
	}
}
