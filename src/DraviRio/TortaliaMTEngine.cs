using System.Reflection;

namespace DraviRio
{
    /// <summary>
    /// This is the main entry point into a MT Plugin for memoQ.
    /// The object name can be anything, as long as it implements MTEngine interface
    /// and is not abstract. memoQ expects that your app has such a class, and creates it for itself.
    /// </summary>
    public class TortaliaMTEngine : MemoQ.MTInterfaces.EngineBase
    {
        private readonly string srcLangCode;
        private readonly string trgLangCode;
        private readonly TortaliaMTOptions options;

        public TortaliaMTEngine(string srcLangCode, string trgLangCode, TortaliaMTOptions options)
        {
            this.srcLangCode = srcLangCode;
            this.trgLangCode = trgLangCode;
            this.options = options;

            // Logging is set up with these options before any session is created.
            Log.InitializeLog(options);
        }

        //This method is used to initiate a translation session.
        public override MemoQ.MTInterfaces.ISession CreateLookupSession()
        {
            return new TortaliaMTSession(srcLangCode, trgLangCode, options);
        }

        //This engine does not have editable settings.
        public override void SetProperty(string name, string value)
        {
            // Any call throws, because the engine has no editable properties.
            throw new System.NotSupportedException();
        }

        public override System.Drawing.Image SmallIcon
        {
            get
            {
                // The resource name must match the embedded file's namespace-qualified name. If it
                // does not, strm is null and FromStream throws.
                System.IO.Stream strm = Assembly.GetExecutingAssembly().GetManifestResourceStream("DraviRio.Icon.bmp");
                System.Drawing.Image image = System.Drawing.Image.FromStream(strm);
                return image;
            }
        }

        public override bool SupportsFuzzyCorrection
        {
            get
            {
                return false;
            }
        }

        //This method is used to initiate a translation storing session.
        public override MemoQ.MTInterfaces.ISessionForStoringTranslations CreateStoreTranslationSession()
        {
            // The storing session uses the same session class and settings as lookup.
            return new TortaliaMTSession(srcLangCode, trgLangCode, options);
        }

        public override void Dispose()
        {   // Nothing to clean up, as our resources are light and always closed.
        }
    }
}
