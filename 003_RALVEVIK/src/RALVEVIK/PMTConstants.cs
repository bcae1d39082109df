/*
 * Finds, once per process, the install location of a program whose uninstall entry's display name
 * contains "Application Designer", and keeps a switch for opening a test feature. The static
 * constructor runs the registry scan before the first member access, so ApplicationDesignerPath is
 * fixed after that.
 */
using Microsoft.Win32;

namespace RALVEVIK
{
    internal static class PMTConstants
    {
        // Check if test feature can be opened
        public static bool IsTestFeatureAvailable { get; set; }

        // The path to the Application Designer if it's installed
        public static string ApplicationDesignerPath { get; private set; }

        static PMTConstants()
        {
            ApplicationDesignerPath = CheckApplicationDesignerIsInstalled();
        }

        // Return the path to the Application Designer if it's installed
        private static string CheckApplicationDesignerIsInstalled()
        {
            // Only the WOW6432Node view of the machine-wide uninstall list is read; entries
            // registered elsewhere are not seen.
            const string RegistryKey = @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall";
            using (var key = Registry.LocalMachine.OpenSubKey(RegistryKey))
            {
                if (key == null)
                    return string.Empty;
                // The first entry whose name matches and whose LocationTag is non-empty wins; a
                // match with an empty LocationTag is skipped and the search goes on.
                foreach (var subkeyName in key.GetSubKeyNames())
                {
                    using (var subkey = key.OpenSubKey(subkeyName))
                    {
                        var displayName = subkey?.GetValue("DisplayName") as string;
                        if (displayName != null && displayName.Contains("Application Designer"))
                        {
                            var appDesignerInstallPath = subkey?.GetValue("LocationTag") as string;
                            if (!string.IsNullOrEmpty(appDesignerInstallPath))
                                return appDesignerInstallPath;
                        }
                    }
                }
            }
            return string.Empty;
        }
    }
}
