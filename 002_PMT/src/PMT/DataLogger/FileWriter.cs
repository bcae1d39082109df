using System.IO;

namespace NORDATIX
{
    /// <summary>
    /// Writes lines of text (traced data, logs, test summaries) to a file.
    /// </summary>
    static class FileWriter
    {
        /// <summary>
        /// Writes <paramref name="lines"/>, one per line. With <paramref name="overwrite"/> the file is
        /// written anew; without, the lines are appended (e.g. a running test summary).
        /// </summary>
        public static void SaveStringsToFile(string path, string[] lines, bool overwrite = true)
        {
            // Path.GetDirectoryName returns empty for a bare file name and null for a root path.
            // Both skip directory creation, so the file is written relative to the current
            // directory.
            string directory = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }
            if (overwrite)
            {
                File.WriteAllLines(path, lines);
            }
            else
            {
                File.AppendAllLines(path, lines);
            }
        }
    }
}
