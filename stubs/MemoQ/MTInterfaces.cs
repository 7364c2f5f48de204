// Stand-in for the host's SDK (MT plug-in interfaces): written from what the plug-in calls, not the real SDK.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using MemoQ.Addins.Common.DataStructures;

namespace MemoQ.MTInterfaces
{
    /// <summary>
    /// Declares the contract between a host and an MT plug-in. The host passes an IEnvironment to a
    /// PluginDirectorBase and gets engines from CreateEngine, whose CreateEngineParams carry the
    /// language pair and the stored PluginSettings. Each engine opens lookup sessions that
    /// translate single segments or arrays, and storing sessions that take translation units.
    /// PluginSettingsObject converts the two text parts of PluginSettings to typed objects with
    /// XmlSerializer, and back again.
    /// </summary>
    public interface IEnvironment
    {
        void PluginAvailabilityChanged();
        string WriteTMXSeg(Segment segment);
        Segment ParseTMXSeg(string tmxSegment);
    }

    public class LanguagePairSupportedParams
    {
    }

    public class CreateEngineParams
    {
        public string SourceLangCode;
        public string TargetLangCode;
        public PluginSettings PluginSettings;
    }

    /// <summary>
    /// Settings as the host stores them: both parts as text.
    /// </summary>
    public class PluginSettings
    {
        public string GeneralSettings;
        public string SecureSettings;
    }

    /// <summary>
    /// Typed settings that make a round trip through PluginSettings' text as XML.
    /// </summary>
    public class PluginSettingsObject<TGeneral, TSecure> where TGeneral : new() where TSecure : new()
    {
        public TGeneral GeneralSettings { get; private set; }
        public TSecure SecureSettings { get; private set; }

        public PluginSettingsObject(PluginSettings serializedSettings)
        {
            GeneralSettings = Read<TGeneral>(serializedSettings?.GeneralSettings);
            SecureSettings = Read<TSecure>(serializedSettings?.SecureSettings);
        }

        public PluginSettingsObject(TGeneral generalSettings, TSecure secureSettings)
        {
            GeneralSettings = generalSettings;
            SecureSettings = secureSettings;
        }

        public PluginSettings GetSerializedSettings()
        {
            return new PluginSettings { GeneralSettings = Write(GeneralSettings), SecureSettings = Write(SecureSettings) };
        }

        private static T Read<T>(string text) where T : new()
        {
            // An empty or missing stored text gives new defaults.
            if (string.IsNullOrEmpty(text))
                return new T();
            return (T)new XmlSerializer(typeof(T)).Deserialize(new StringReader(text));
        }

        private static string Write<T>(T value)
        {
            StringWriter writer = new StringWriter();
            new XmlSerializer(typeof(T)).Serialize(writer, value);
            return writer.ToString();
        }
    }

    public abstract class PluginDirectorBase
    {
        public abstract IEnvironment Environment { set; }
        public abstract bool IsLanguagePairSupported(LanguagePairSupportedParams args);
        public abstract IEngine2 CreateEngine(CreateEngineParams args);
        public abstract string PluginID { get; }
        public abstract string FriendlyName { get; }
        public abstract string CopyrightText { get; }
        public abstract Image DisplayIcon { get; }
        public abstract bool InteractiveSupported { get; }
        public abstract bool BatchSupported { get; }
        public abstract bool StoringTranslationSupported { get; }
        public abstract PluginSettings EditOptions(IWin32Window parentForm, PluginSettings settings);
    }

    public interface IEngine2 : IDisposable
    {
        ISession CreateLookupSession();
        ISessionForStoringTranslations CreateStoreTranslationSession();
        void SetProperty(string name, string value);
        Image SmallIcon { get; }
        bool SupportsFuzzyCorrection { get; }
    }

    public abstract class EngineBase : IEngine2
    {
        public abstract ISession CreateLookupSession();
        public abstract ISessionForStoringTranslations CreateStoreTranslationSession();
        public abstract void SetProperty(string name, string value);
        public abstract Image SmallIcon { get; }
        public abstract bool SupportsFuzzyCorrection { get; }
        public abstract void Dispose();
    }

    public interface ISession : IDisposable
    {
        TranslationResult TranslateCorrectSegment(Segment segm, Segment tmSource, Segment tmTarget);
        TranslationResult[] TranslateCorrectSegment(Segment[] segs, Segment[] tmSources, Segment[] tmTargets);
    }

    public interface ISessionForStoringTranslations : IDisposable
    {
        void StoreTranslation(TranslationUnit transunit);
        int[] StoreTranslation(TranslationUnit[] transunits);
    }

    public class TranslationUnit
    {
    }

    public class TranslationResult
    {
        public Segment Translation;
        public MTException Exception;
    }

    public class MTException : Exception
    {
        public MTException(string message, string messageForUser) : base(message)
        {
        }
    }
}
