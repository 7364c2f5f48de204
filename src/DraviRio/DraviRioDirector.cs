using System;
using System.Windows.Forms;
using System.Drawing;

using MemoQ.Addins.Common.Framework;
using MemoQ.MTInterfaces;

namespace DraviRio
{
    public class DraviRioDirector: PluginDirectorBase, IModule
    {
        /// <summary>
        /// This constant differs from the PluginID value returned below.
        /// </summary>
        public const string PluginId = "Tortalia_MT";

        /// <summary>
        /// Gets/sets the global memoQ environment
        /// </summary>
        private IEnvironment environment;

        public DraviRioDirector()
        {
        }

        #region IModule methods

        public void Cleanup()
        {
        }

        public void Initialize(MemoQ.Addins.Common.Framework.IModuleEnvironment env)
        {
        }

        public bool IsActivated
        {
            get
            {
                return true;
            }
        }

        #endregion

        #region PluginDirectorBase methods

        /// <summary>
        /// Receives environment settings
        /// </summary>
        public override IEnvironment Environment
        {
            // Only a setter is provided; the environment is kept here because EditOptions needs it
            // for the dialog and the refresh call.
            set
            {
                environment = value;

                // Init localization for the UI contained in this plugin
                LocalizationHelper.Instance.SetEnvironment(value);
            }
        }

        /// <summary>
        /// Determines if the specified language pair is supported
        /// </summary>
        /// <param name="args">Language pair</param>
        /// <returns>True if the language pair is supported, false otherwise</returns>
        public override bool IsLanguagePairSupported(LanguagePairSupportedParams args)
        {
            // Every language pair is reported as supported.
            return true;
        }

        /// <summary>
        /// Create a new MT engine
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public override IEngine2 CreateEngine(CreateEngineParams args)
        {
            // The engine receives its own options object built from the stored settings, so the
            // dialog's copy does not affect it.
            return new TortaliaMTEngine(args.SourceLangCode, args.TargetLangCode, new TortaliaMTOptions(args.PluginSettings));
        }

        /// <summary>
        /// Plugin ID, which should be the same as settings ProviderUniqueName.
        /// </summary>
        public override string PluginID
        {
            // The host matches this value against the settings' ProviderUniqueName, so changing it
            // detaches previously stored settings.
            get { return "Tortalia MT"; }
        }

        /// <summary>
        /// Plugin name, like Microsoft Translator Text API.
        /// </summary>
        public override string FriendlyName
        {
            get { return "Tortalia MT Plugin"; }
        }

        /// <summary>
        /// Plugin copyright.
        /// </summary>
        public override string CopyrightText
        {
            get { return "(C) Tortalia GmbH http://www.tortalia.example"; }
        }

        /// <summary>
        /// Plugin icon
        /// </summary>
        public override Image DisplayIcon
        {
            // A new Image is read from the embedded resource on every get; the name must match the
            // embedded file's manifest name or the stream is null and FromStream throws.
            get { return Image.FromStream(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("DraviRio.Icon.bmp")); }
        }

        /// <summary>
        /// Plugin options.
        /// </summary>
        public override bool InteractiveSupported
        {
            get { return false; }
        }

        /// <summary>
        /// Plugin options.
        /// </summary>
        public override bool BatchSupported
        {
            get { return true; }
        }

        /// <summary>
        /// Plugin options.
        /// </summary>
        public override bool StoringTranslationSupported
        {
            get { return false; }
        }

        /// <summary>
        /// Edit plugin settings
        /// </summary>
        /// <param name="parentForm">Dialog parent window</param>
        /// <param name="settings">Settings to edit</param>
        /// <returns>Edited settings</returns>
        public override PluginSettings EditOptions(IWin32Window parentForm, PluginSettings settings)
        {
            TortaliaMTOptionsForm dlg = new TortaliaMTOptionsForm(this.environment);
            dlg.options = new TortaliaMTOptions(settings);
            // The using block disposes the dialog even when ShowDialog throws, so the form is
            // released on every path.
            using (dlg)
            {
                // Availability is refreshed only on OK, so cancelling leaves the engine lists
                // untouched.
                if (dlg.ShowDialog(parentForm) == DialogResult.OK)
                {
                    // Refresh the engine lists, because something may have changed
                    environment.PluginAvailabilityChanged();
                }

                // Settings are serialized on every exit, including Cancel; edits made to options
                // before cancelling are returned as well.
                return dlg.options.GetSerializedSettings();
            }
        }

        #endregion
    }
}
