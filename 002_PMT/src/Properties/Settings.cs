/*
 * Typed user-scoped settings built on ApplicationSettingsBase. Each property reads and writes the
 * base indexer under its own name, and its attribute supplies the default that applies until a
 * value has been saved for the user. One synchronized instance is shared as Default.
 */
using System.Configuration;

namespace NORDATIX.Properties
{
    /// <summary>
    /// The program's user settings (saved per user by System.Configuration).
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized is typed as SettingsBase, so the wrapper has to be cast back to Settings to
        /// expose the typed properties.
        /// </summary>
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>
        /// nameof keeps the indexer key equal to the property name, the key under which the setting
        /// is registered.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("127.0.0.1")]
        public string PMCIP
        {
            get => (string)this[nameof(PMCIP)];
            set => this[nameof(PMCIP)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public double SimpleModeStereotypePayload
        {
            // The cast relies on the stored value having the property's type. The default text "0"
            // is converted to 0.0 for double settings and 0 for int settings.
            get => (double)this[nameof(SimpleModeStereotypePayload)];
            set => this[nameof(SimpleModeStereotypePayload)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int SimpleModeStereotypePL
        {
            get => (int)this[nameof(SimpleModeStereotypePL)];
            set => this[nameof(SimpleModeStereotypePL)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public double SimpleModeCgXmm
        {
            get => (double)this[nameof(SimpleModeCgXmm)];
            set => this[nameof(SimpleModeCgXmm)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public double SimpleModeCgYmm
        {
            get => (double)this[nameof(SimpleModeCgYmm)];
            set => this[nameof(SimpleModeCgYmm)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public double SimpleModeCgZmm
        {
            get => (double)this[nameof(SimpleModeCgZmm)];
            set => this[nameof(SimpleModeCgZmm)] = value;
        }
    }
}
