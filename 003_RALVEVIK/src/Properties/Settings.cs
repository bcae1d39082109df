/*
 * Stores two user-scoped network panel flags through the .NET application settings system; both
 * are false until set, and both are reached through one synchronized shared instance.
 */
using System.Configuration;

namespace RALVEVIK.Properties
{
    /// <summary>
    /// User settings of the network panel
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so the shared settings can be used from several threads.
        /// </summary>
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool UseStaticIP
        {
            get { return (bool)this["UseStaticIP"]; }
            set { this["UseStaticIP"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool UseStaticPortNumber
        {
            get { return (bool)this["UseStaticPortNumber"]; }
            set { this["UseStaticPortNumber"] = value; }
        }
    }
}
