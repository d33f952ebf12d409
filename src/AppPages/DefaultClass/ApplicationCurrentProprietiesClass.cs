/*
 * Holds fixed strings as read-only instance properties with no state; each getter returns the same
 * literal on every call, mostly its own property name.
 */
namespace ZentaRa.AppPages.DefaultClass
{
    public class ApplicationCurrentProprietiesClass
    {
        public string Account_Type { get { return "Account_Type"; } }
        /// <summary>
        /// These two return lowercase role labels rather than their own names, unlike every other
        /// property here.
        /// </summary>
        public string AT_Sampler { get { return "sampler"; } }
        public string AT_Admin { get { return "admin"; } }

        public string IfAdminLogin { get { return "IfAdminLogin"; } }

        public string CheckConnection { get { return "CheckConnection"; } }

        public string WRFilterGroupBy { get { return "WRFilterGroupBy"; } }

        public string SettingsPermissionsAsked { get { return "SettingsPermissionsAsked"; } }

        public string SettingsMapType { get { return "SettingsMapType"; } }
    
        public string CheckForStartInstruction {  get { return "CheckForStartInstruction"; } }

        public string WhenToLoginAgain { get { return "WhenToLoginAgain"; } }

	}
}
