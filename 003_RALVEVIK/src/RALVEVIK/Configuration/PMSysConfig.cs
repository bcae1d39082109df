/*
 * Stores system setup choices as integer codes starting at 0, plus an EIPAddress array that stays
 * null until set.
 */
namespace RALVEVIK.Configuration
{
    partial class PMSysConfig
    {
        public int OperationMode = 0;
        public int ControlMode = 0;
        public int XIDMode = 0;
        public int XScanMode = 0;
        public int SysUnitType = 0;
        public int FieldbusType = 0;
        public int FbInterfaceType = 0;
        public int SystemSyncMode = 0;
        public int FbDeviceName = 0;
        public int[] EIPAddress;
    }
}
