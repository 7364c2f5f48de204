namespace DraviRio
{
    /// <summary>
    /// These settings are stored in Windows configuration and are not made available for the supplier
    /// even if he creates the provider from settings
    /// </summary>
    public class TortaliaMTSecureSetting
    {
        // Userdata stored across plugin instances
        public string UserName = string.Empty;
        /// <summary>
        /// Kept in the secure part and, unlike the general settings, not made available to the
        /// supplier.
        /// </summary>
        public string ApiKey = string.Empty;
    }
}
