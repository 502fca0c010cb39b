/*
 * Carries one license configuration as a value type: manufacturer and application names, a
 * third-party message, two passwords, the names of the subscription and activity-details commands,
 * server addresses with an authorization value, and a flag for HTTP requests.
 */
namespace JalveBex
{
    public struct LicenseData
    {
        public string Manufacturer { get; set; }
        public string ApplicationName { get; set; }
        public string Message3PartApp { get; set; }
        public string MPassword { get; set; }
        public string UPassword { get; set; }
        public string SubscriptionCommandName { get; set; }
        public string ActivityDetailsCommandName { get; set; }
        public string BaseServerAddress { get; set; }
        public string UpdateLicenseInfoOnServerPHPaddress { get; set; }
        public string UpdateLicenseInfoOnServerPHPauthorization { get; set; }
        public bool EnableHttpRequest { get; set; }

        /// <summary>
        /// Sets all eleven properties from its arguments in declared order; nearly all are strings,
        /// so the arguments must be passed in exactly this order. A default LicenseData made
        /// without this constructor has null strings and false.
        /// </summary>
        public LicenseData(string manufacturer, string applicationName, string message3PartApp, string mPassword, string uPassword, string subscriptionCommandName, string activityDetailsCommandName, string baseServerAddress, string updateLicenseInfoOnServerPHPaddress, string updateLicenseInfoOnServerPHPauthorization, bool enableHttpRequest)
        {
            Manufacturer = manufacturer;
            ApplicationName = applicationName;
            Message3PartApp = message3PartApp;
            MPassword = mPassword;
            UPassword = uPassword;
            SubscriptionCommandName = subscriptionCommandName;
            ActivityDetailsCommandName = activityDetailsCommandName;
            BaseServerAddress = baseServerAddress;
            UpdateLicenseInfoOnServerPHPaddress = updateLicenseInfoOnServerPHPaddress;
            UpdateLicenseInfoOnServerPHPauthorization = updateLicenseInfoOnServerPHPauthorization;
            EnableHttpRequest = enableHttpRequest;
        }
    }
}
