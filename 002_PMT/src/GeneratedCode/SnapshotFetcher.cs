/*
 * Writes a new zip at zipPath, replacing any file there, and fills it from the PMC through
 * APIHelper.Tm4a, where a return of 0 means success. The zip can hold the error and warning logs,
 * the chosen snapshots under a snapshots folder, the configuration XML and the HDMI picture passed
 * in. Every chosen item that could not be added is gathered into warningMessage, while an
 * exception aborts with errorMessage. If no entry was written, the zip is deleted and the call
 * fails, so true means the file holds at least one entry.
 */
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
                        // Both calls must succeed for either file to be written, and a null array
                        // becomes empty text; the pair counts as one entry.
                        if (APIHelper.Tm4a.GetErrLogInfo(out string[] log, false) == 0 && APIHelper.Tm4a.GetErrLogInfo(out string[] warnings, true) == 0)
                        {
                            // the two files the error log viewer reads
                            AddEntry(zip, "ErrorLog.txt", Encoding.UTF8.GetBytes(string.Join(Environment.NewLine, log ?? new string[0])));
                            AddEntry(zip, "WarningLog.txt", Encoding.UTF8.GetBytes(string.Join(Environment.NewLine, warnings ?? new string[0])));
                            entries++;
                        }
                        else
                        {
                            unavailable.Add("Error Log (PMC did not return it)");
                        }
                    }
                    if (files.Snapshot || files.FieldbusSnapshot)
                    {
                        // names and taken are used as parallel arrays, with taken[i] being the
                        // time of names[i].
                        if (APIHelper.Tm4a.GetSnapshotList(out string[] names, out DateTime[] taken) != 0)
                        {
                            unavailable.Add("Snapshots (PMC did not list them)");
                        }
                        else
                        {
                            int fetched = 0;
                            for (int i = 0; i < names.Length; i++)
                            {
                                bool fieldbus = names[i].StartsWith("FB");
                                // This reads as fieldbus ? FieldbusSnapshot : (Snapshot &&
                                // IsInChosenDays), so fieldbus snapshots pass on their flag alone
                                // and only the others are filtered by date.
                                if (!(fieldbus ? files.FieldbusSnapshot : files.Snapshot && IsInChosenDays(files, taken[i]))) continue;
                                if (APIHelper.Tm4a.ReadSnapshotFile(names[i], out byte[] content) == 0)
                                {
                                    AddEntry(zip, "snapshots/" + names[i], content);
                                    entries++;
                                    fetched++;
                                }
                                else
                                {
                                    unavailable.Add(names[i] + " (PMC did not return it)");
                                }
                            }
                            // Also reported when snapshots were listed but none matched the
                            // filters or every read failed.
                            if (fetched == 0) unavailable.Add("Snapshots (none on the PMC for the chosen options)");
                        }
                    }
                    if (files.ConfigXML)
                    {
                        // A zero return with no bytes also counts as a failure.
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
                    // Added whenever a picture was passed in, independent of the flags in files.
                    if (linkSnapshot.PngImage != null)
                    {
                        AddEntry(zip, "HDMIConnectionSnapshot.png", linkSnapshot.PngImage);
                        entries++;
                    }
                    // These choices are only reported back; nothing is read for them.
                    AddIfChosen(unavailable, files.FlywayInfoLog, "Flyway Info Log");
                    AddIfChosen(unavailable, files.CommandTraceLog, "Command Trace Log");
                    AddIfChosen(unavailable, files.IsCommandBuffer, "Command Buffer");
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
                // A heading naming the PMC address is followed by one line per item, such as
                // "Command Trace Log (not kept by this PMC)".
                warningMessage = $"Not downloaded from the PMC at {pmcIPAddress}:" + Environment.NewLine + string.Join(Environment.NewLine, unavailable);
            }
            if (entries == 0)
            {
                // The using blocks have already closed the zip, so the file can be deleted here.
                File.Delete(zipPath);
                errorMessage = "None of the chosen files could be read from the PMC.";
                return false;
            }
            return true;
        }

        // all snapshots, those since the chosen date, or those of that date
        private static bool IsInChosenDays(DiagnosticsFileInfo files, DateTime taken)
        {
            // For example, with IsNumberOfDays and a chosen day D, a snapshot from D + 2 passes
            // and one from D − 1 fails; without it, only snapshots from D pass.
            if (files.IsDownloadAllSnapshots || files.SpecifiedDate == null) return true;
            return files.IsNumberOfDays ? taken.Date >= files.SpecifiedDate.Value.Date : taken.Date == files.SpecifiedDate.Value.Date;
        }

        private static void AddEntry(ZipArchive zip, string name, byte[] content)
        {
            // The entry stream must be disposed before the next CreateEntry, since a ZipArchive in
            // Create mode allows only one open entry at a time.
            using (Stream entry = zip.CreateEntry(name).Open())
            {
                entry.Write(content, 0, content.Length);
            }
        }

        private static void AddIfChosen(List<string> unavailable, bool chosen, string name)
        {
            if (chosen)
            {
                unavailable.Add(name + " (not kept by this PMC)");
            }
        }
    }
}
