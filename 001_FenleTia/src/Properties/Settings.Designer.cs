namespace FenleTia.Properties
{
    [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "11.0.0.0")]
    internal sealed class Settings : System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)System.Configuration.SettingsBase.Synchronized(new Settings());

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        [System.Configuration.ApplicationScopedSetting]
        [System.Configuration.DefaultSettingValue("http://203.0.113.10")]
        public string LibraryServer
        {
            get
            {
                return (string)this["LibraryServer"];
            }
        }

        [System.Configuration.ApplicationScopedSetting]
        [System.Configuration.DefaultSettingValue("http://203.0.113.27/")]
        public string RightsServer
        {
            get
            {
                return (string)this["RightsServer"];
            }
        }

        [System.Configuration.ApplicationScopedSetting]
        [System.Configuration.DefaultSettingValue("http://203.0.113.10/update/version.txt")]
        public string VersionAddress
        {
            get
            {
                return (string)this["VersionAddress"];
            }
        }

        [System.Configuration.ApplicationScopedSetting]
        [System.Configuration.DefaultSettingValue("http://203.0.113.10/update/")]
        public string UpdateAddress
        {
            get
            {
                return (string)this["UpdateAddress"];
            }
        }
    }
}
