// Settings.settings の設定 (ユーザー単位、Save で次回起動時まで保持)

namespace ElriVel.Properties
{
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string USBCOMPort
        {
            get { return ((string)(this["USBCOMPort"])); }
            set { this["USBCOMPort"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string USBDeviceName
        {
            get { return ((string)(this["USBDeviceName"])); }
            set { this["USBDeviceName"] = value; }
        }
    }
}
