namespace DraviRio
{
    /// <summary>
    /// These settings are stored in the project database and can be made available for the supplier.
    /// </summary>
    public class TortaliaMTGeneralSettings
    {
        // The normal string settings of our uh, service...
        public string BaseURL = "https://mycompany.mt-service.example";

        // Settings for filtering engines
        public int GroupID = -1; // -1 = Don't filter by Engines
        /// <summary>
        /// Defaults to the "no engine" entry with id -1.
        /// </summary>
        public TortaliaEngine TortaliaEngine = new TortaliaEngine();

        // Settings for logging
        public bool logEnabled = false;
        /// <summary>
        /// By default logs go to the user's temp folder.
        /// </summary>
        public string logPath = System.IO.Path.GetTempPath();
    }
}
