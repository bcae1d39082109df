using RALVEVIK;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace NORDATIX
{
    /// <summary>
    /// Reads the chosen diagnostics from the connected PMC and packs them into one zip file.
    /// </summary>
    static class SnapshotFetcher
    {
        public static bool AccessPMC(DiagnosticsFileInfo files, PMNETDiagnosisSnapshot linkSnapshot, out string errorMessage,
            out string warningMessage, string zipPath, string pmcIPAddress)
        {
            errorMessage = string.Empty;
            warningMessage = string.Empty;
            List<string> unavailable = new List<string>();
            int entries = 0;
            try
            {
                using (FileStream stream = new FileStream(zipPath, FileMode.Create))
                using (ZipArchive zip = new ZipArchive(stream, ZipArchiveMode.Create))
                {
                    if (files.ErrorLog)
                    {
                        if (APIHelper.Tm4a.GetErrLogInfo(out string[] errors, false) == 0)
                        {
                            List<string> lines = new List<string>(errors ?? new string[0]);
                            if (APIHelper.Tm4a.GetErrLogInfo(out string[] warnings, true) == 0 && warnings != null)
                            {
                                lines.Add("");
                                lines.AddRange(warnings);
                            }
                            AddEntry(zip, "ErrorLog.txt", Encoding.UTF8.GetBytes(string.Join(Environment.NewLine, lines)));
                            entries++;
                        }
                        else
                        {
                            unavailable.Add("Error Log (PMC did not return it)");
                        }
                    }
                    if (files.ConfigXML)
                    {
                        if (APIHelper.Tm4a.GetPMCConfigXML(out byte[] xml) == 0 && xml != null)
                        {
                            AddEntry(zip, "PMCConfiguration.xml", xml);
                            entries++;
                        }
                        else
                        {
                            unavailable.Add("Configuration XML (PMC did not return it)");
                        }
                    }
                    if (linkSnapshot.PngImage != null)
                    {
                        AddEntry(zip, "HDMIConnectionSnapshot.png", linkSnapshot.PngImage);
                        entries++;
                    }
                    AddIfChosen(unavailable, files.Snapshot, "Snapshot");
                    AddIfChosen(unavailable, files.FlywayInfoLog, "Flyway Info Log");
                    AddIfChosen(unavailable, files.CommandTraceLog, "Command Trace Log");
                    AddIfChosen(unavailable, files.IsCommandBuffer, "Command Buffer");
                    AddIfChosen(unavailable, files.FieldbusSnapshot, "Fieldbus Snapshot");
                    AddIfChosen(unavailable, files.IsFlywayBasicDiagnosis, "Flyway Basic Diagnosis");
                    AddIfChosen(unavailable, files.IsApplicationDesigner, "Application Designer");
                    AddIfChosen(unavailable, files.DebugLogs, "Debug Logs");
                }
            }
            catch (Exception exception)
            {
                errorMessage = $"Could not read the diagnostics from the PMC at {pmcIPAddress}: {exception.Message}";
                return false;
            }

            if (unavailable.Count > 0)
            {
                warningMessage = $"Not downloaded from the PMC at {pmcIPAddress}:" + Environment.NewLine + string.Join(Environment.NewLine, unavailable);
            }
            if (entries == 0)
            {
                File.Delete(zipPath);
                errorMessage = "None of the chosen files could be read from the PMC.";
                return false;
            }
            return true;
        }

        private static void AddEntry(ZipArchive zip, string name, byte[] content)
        {
            using (Stream entry = zip.CreateEntry(name).Open())
            {
                entry.Write(content, 0, content.Length);
            }
        }

        private static void AddIfChosen(List<string> unavailable, bool chosen, string name)
        {
            if (chosen)
            {
                unavailable.Add(name + " (no file transfer from the PMC in this build)");
            }
        }
    }
}
