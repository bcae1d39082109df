/*
 * Plain holder of a user selection, a recovery flag and an IP string.
 */
using System;
using RALVEVIK;

namespace NORDATIX
{
    public class FauxMessageBoxResult
    {
        public ConnectionDiagUserSelection UserSelection { get; set; }
        public bool PerformPMCRecovery { get; set; }
        public String ManualIP { get; set; }
    }
}
