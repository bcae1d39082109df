/*
 * Parses a trajectory text file into a SingleTrajectoryData, one point per non-blank line, and
 * sums up the outcome as a TRAJSTATUS. Lines with a wrong field count or a field that does not
 * parse are skipped and described in the error message, while the valid lines are still added. A
 * partly bad file therefore yields a trajectory together with a warning status.
 */
using RALVEVIK;
using System;
using System.Globalization;
using System.IO;

namespace NORDATIX
{
    static class ConfigurationHelper
    {
        /// <summary>
        /// Reads a trajectory text file: one point per line, tab or space separated X Y Z (mm) RX RY RZ (mrad)
        /// and optionally the additional axis. Bad lines are skipped and listed in <paramref name="errorMessage"/>.
        /// </summary>
        public static TRAJSTATUS ReadCompleteTrajectoryFiles(string path, out string errorMessage, out SingleTrajectoryData trajectory)
        {
            errorMessage = "";
            trajectory = new SingleTrajectoryData();
            string[] lines;
            try
            {
                lines = File.ReadAllLines(path);
            }
            catch (Exception)
            {
                // Only this path returns a null trajectory. Every other return hands back an
                // object, which may hold no points.
                trajectory = null;
                return TRAJSTATUS.FILENOTREADABLE;
            }

            bool wrongColumns = false, invalidData = false;
            for (int i = 0; i < lines.Length; i++)
            {
                // RemoveEmptyEntries makes runs of tabs or spaces act as one separator and turns a
                // blank line into zero fields, which is skipped without a message.
                string[] fields = lines[i].Split(new[] { '\t', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (fields.Length == 0)
                {
                    continue;
                }
                if (fields.Length != 6 && fields.Length != 7)
                {
                    wrongColumns = true;
                    errorMessage += $"Line {i + 1}: {fields.Length} columns, 6 or 7 expected." + Environment.NewLine;
                    continue;
                }
                // The array always holds seven values. With six columns the seventh, the
                // additional axis, stays 0.
                double[] point = new double[7];
                bool lineValid = true;
                for (int k = 0; k < fields.Length; k++)
                {
                    // The user's culture is tried first, then the invariant culture. Example:
                    // under a comma-decimal culture, "1.5" fails the first parse and succeeds with
                    // the second. The loop goes on after a failure, but the line is then dropped
                    // as a whole.
                    if (!double.TryParse(fields[k], NumberStyles.Float, CultureInfo.CurrentCulture, out point[k])
                        && !double.TryParse(fields[k], NumberStyles.Float, CultureInfo.InvariantCulture, out point[k]))
                    {
                        lineValid = false;
                    }
                }
                if (!lineValid)
                {
                    invalidData = true;
                    errorMessage += $"Line {i + 1}: not a number." + Environment.NewLine;
                    continue;
                }
                trajectory.AddPointmm(point);
            }

            // This check comes before the flags, so a file in which every line was bad reports
            // EMPTYFILE, with the per-line messages kept after the heading.
            if (trajectory.PointCount == 0)
            {
                errorMessage = "The file holds no trajectory points." + Environment.NewLine + errorMessage;
                return TRAJSTATUS.EMPTYFILE;
            }
            // When both kinds of error occur, the column error wins. Example: good lines plus one
            // 5-column line and one "abc" line give WRONGCOLUMNCOUNTDETECTED.
            if (wrongColumns)
            {
                return TRAJSTATUS.WRONGCOLUMNCOUNTDETECTED;
            }
            return invalidData ? TRAJSTATUS.INVALIDDATADETECTED : TRAJSTATUS.ALLOK;
        }
    }
}
