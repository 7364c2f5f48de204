/*
 * Wraps the plugin's general and secure settings for memoQ. When built from serialized settings,
 * it trims the service address down to its origin and starts logging.
 */
using MemoQ.MTInterfaces;
using System;

namespace DraviRio
{
    public class TortaliaMTOptions : PluginSettingsObject<TortaliaMTGeneralSettings, TortaliaMTSecureSetting>
    {
        public TortaliaMTOptions(PluginSettings serializedSettings) : base(serializedSettings)
        {
            // An empty address, as before a first login, is kept as it is.
            if (!string.IsNullOrEmpty(GeneralSettings.BaseURL))
            {
                // Throws if the stored address is not an absolute URI; keeping scheme plus
                // authority retains host and port and drops any path, query or trailing slash.
                Uri urlTemp = new Uri(GeneralSettings.BaseURL);
                GeneralSettings.BaseURL = urlTemp.Scheme + "://" + urlTemp.Authority;
            }

            Log.InitializeLog(this);
        }

        /// <summary>
        /// This overload skips the address trimming and the log setup.
        /// </summary>
        public TortaliaMTOptions(TortaliaMTGeneralSettings generalSettings, TortaliaMTSecureSetting secureSettings) : base(generalSettings, secureSettings)
        {
        }
    }
}
