/*
 * Serves the English UI texts for the plugin's settings window and messages from one shared
 * instance that every caller reaches through Instance. SetEnvironment stores the host environment
 * on that instance, but GetResourceString reads only the built-in key/text table.
 */
using System.Collections.Generic;
using MemoQ.MTInterfaces;

namespace DraviRio
{
    internal class LocalizationHelper
    {
        #region Singleton
        private LocalizationHelper() { }
        /// <summary>
        /// Created eagerly when the type is first touched, so Instance never returns null.
        /// </summary>
        private static LocalizationHelper instance = new LocalizationHelper();
        public static LocalizationHelper Instance { get { return instance; } }
        #endregion

        public IEnvironment environment;
        private Dictionary<string, string> defaultTexts = new Dictionary<string, string>()
        {
            { "BaseURLLabelText", "Base URL"},
            { "GroupLabelText", "Group"},
            { "EngineLabelText", "Engine"},            
            { "OptionsFormCaption", "Globalese MT plugin settings" },          
            { "UserNameLabelText", "User name" },
            { "PasswordLabelText", "API-key" },
            { "RetrieveLanguagesLinkText", "Check login"},           
            { "OkButtonText", "OK" },            
            { "CancelButtonText", "Cancel" },
            { "CommunicationErrorCaption", "Login error" },
            { "CommunicationErrorText", "There was an error during the communication with the service. {0}" },            
            { "InvalidUserNameCaption", "Login error" },
            { "InvalidUserNameText", "Invalid user name or password." },
            { "SuccessfulLoginCaption", "Login successful" },
            { "SuccessfulLoginText", "Credentials successfully verified." },
            { "NetworkError", "A network error occured ({0})" },
            { "chLogEnabledText","Logging to file is enabled" },

        };

        public void SetEnvironment(IEnvironment environment)
        {
            this.environment = environment;
        }

        public string GetResourceString(string key)
        {
            // Uses the dictionary indexer, so an unknown key throws KeyNotFoundException instead
            // of returning a fallback. Keys are case-sensitive: "OkButtonText" resolves,
            // "okbuttontext" throws.
            return defaultTexts[key];
        }
    }
}
