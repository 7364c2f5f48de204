using System;
using System.Windows.Forms;

using MemoQ.MTInterfaces;

namespace DraviRio
{
    /// <summary>
    /// Represents the result of a login check
    /// </summary>
    class LoginResult
    {
        /// <summary>
        /// Server endpoint URL
        /// </summary>
        public string BaseURL;

        /// <summary>
        /// User name
        /// </summary>
        public string UserName;

        /// <summary>
        /// API key (password)
        /// </summary>
        public string ApiKey;

        /// <summary>
        /// If true, login was successful
        /// </summary>
        public bool LoginSuccessful;

        /// <summary>
        /// Exception that occured while trying to login, if applicable
        /// </summary>
        public Exception Exception;
    }
}
