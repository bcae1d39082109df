/*
 * Prepares the WPF application at startup and handles any exception that reaches the dispatcher
 * unhandled. The unhandled-exception handler appends the exception's source, message and stack
 * trace to a text file in the user's documents folder. It then shows the same details in a message
 * box, marks the exception handled and shuts the application down. At startup the per-user
 * settings file is checked for malformed XML and for setting elements missing required attributes.
 * When such a problem is reported with a file name, the file is deleted and the settings Upgrade
 * call follows, with any failure of that call ignored.
 */
using Microsoft.Win32;
using NORDATIX.Properties;
using RALVEVIK;
using System;
using System.Configuration;
using System.Data.Common;
using System.IO;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media.TextFormatting;
using System.Windows.Threading;
using System.Xml;
namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            // The handler is attached first, so it is in place before base startup and the
            // settings check run.
            Current.DispatcherUnhandledException += App_DispatcherUnhandledException;
            base.OnStartup(e);
            

            // When the check finds a problem it has usually already deleted the offending file, so
            // Upgrade runs against a missing per-user file; the empty catch keeps an Upgrade
            // failure from stopping startup.
            if (IsUserConfigCorrupt())
            {
                try
                {
                    NORDATIX.Properties.Settings.Default.Upgrade();
                }
                catch { }
            }
        }

        void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            try
            {
                // SpecialFolder.Personal resolves to the current user's documents folder.
                string filePath = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                    "LantaViaUnhandledExceptionLog.txt");

                // AppendText creates the file if it does not exist and otherwise appends, so
                // entries from earlier crashes are kept.
                using (StreamWriter outfile = File.AppendText(filePath))
                {
                    string text = $"Exception Date: {DateTime.Now}" + "\n\n" +
                                  $"{e.Exception.Source}" + "\n\n" +
                                  $"{e.Exception.Message}" + "\n\n" +
                                  $"{e.Exception.StackTrace}" + "\n\n\n\n";
                    outfile.WriteLine(text);
                }
                // The message box comes after the write, so if writing the log throws, the empty
                // catch skips the message box as well.
                MessageBox.Show("The Exception log saved " + filePath + "\n\n" +
                                  $"{e.Exception.Source}" + "\n\n" +
                                  $"{e.Exception.Message}" + "\n\n" +
                                  $"{e.Exception.StackTrace}");
            }
            catch { }
            // Handled is set outside the try, so it runs even when logging fails; this stops WPF's
            // default crash handling, and Shutdown then ends the application.
            e.Handled = true;
            Shutdown();  // Causes the application to exit gracefully
        }


        /// <summary>
        /// Returns false when there is no per-user file or every check passes, and true for any
        /// failure; only ConfigurationErrorsException paths that carry an existing file name also
        /// delete that file.
        /// </summary>
        bool IsUserConfigCorrupt()
        {
            try
            {
                // Get the per-user config file path
                var userCfg = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
                string userConfigPath = userCfg.FilePath;

                // A missing or empty path means no per-user settings yet, which counts as not
                // corrupt.
                if (!string.IsNullOrEmpty(userConfigPath) && File.Exists(userConfigPath))
                {
                    // 1) Check for malformed XML or <setting> elements missing attributes
                    var doc = new XmlDocument();
                    try
                    {
                        // An XmlException is rethrown as ConfigurationErrorsException carrying the
                        // path, so the catch below can find the file and delete it.
                        doc.Load(userConfigPath);
                    }
                    catch (XmlException xmlEx)
                    {
                        // Throw a ConfigurationErrorsException so that the outer catch() will see it and delete the file
                        throw new ConfigurationErrorsException(
                            "Malformed XML in " + userConfigPath + ": " + xmlEx.Message,
                            xmlEx,
                            userConfigPath,
                            xmlEx.LineNumber);
                    }

                    // GetElementsByTagName matches setting elements at any depth in the document.
                    XmlNodeList allSettings = doc.GetElementsByTagName("setting");
                    foreach (XmlNode node in allSettings)
                    {
                        // If element has no 'name' or 'serializeAs' attribute, treat as bad
                        if (node.Attributes["name"] == null ||
                            node.Attributes["serializeAs"] == null)
                        {
                            // Line number 0 is passed because XmlNode carries no position
                            // information.
                            throw new ConfigurationErrorsException(
                                "A <setting> element is missing the 'name' or 'serializeAs' attribute in " + userConfigPath,
                                userConfigPath,
                                0);
                        }
                    }
                }

                // 2) If we made it this far, no corruption detected
                return false;
            }
            catch (ConfigurationErrorsException ceEx)
            {
                // A ConfigurationErrorsException can carry Filename directly (inner versions may also carry it).
                string maybeFile = ceEx.Filename
                                   ?? (ceEx.InnerException as ConfigurationErrorsException)?.Filename;

                // The file name is read from the exception itself, falling back to an inner
                // ConfigurationErrorsException, and the file is deleted only if it still exists.
                if (!string.IsNullOrEmpty(maybeFile) && File.Exists(maybeFile))
                {
                    File.Delete(maybeFile);
                }
                return true; // We identified corruption
            }
            catch
            {
                // Any other exception => assume corruption as well
                return true;
            }
        }
    }
}
