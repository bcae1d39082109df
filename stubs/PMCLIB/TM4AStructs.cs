// Stand-in for the maker's PMCLIB (not in this repository): the data structures of the TM4A commands.
using System;
using System.Runtime.InteropServices;

namespace PMCLIB
{
    public struct TM4ATMSStatus
    {
        public int ECATSta;
        public int PIOSta;
        public int ccSta;
        public int errorCode;
        public int xIDScanFlag;
    }

    public struct TM4APmcLicInfo
    {
        public uint sn;
        public uint licExpDate;
        public uint licWord0;
        public int mFlw4R;
        public int mFlw4S;
        public int mMover4R;
        public int mMover4S;
    }

    public struct TM4ATimeStruct
    {
        public int year, month, day, hour, minute, second;
    }

    public struct TM4AFBUSConfig
    {
        public int type, iface, isSync, dName;
        public int[] IPAddr;
    }

    public struct TM4AFBUSConfigV113
    {
        public int type, iface, isSync, dName;
        public int[] IPAddr;
    }

    public struct TM4AFlywayConfig
    {
        public uint serialNum;
        public uint serialNumH;
        public uint FwverNum;
        public uint DataverNum;
        public uint FwGenNum;
        public uint FlwSeries;
        public uint FlwGNum;
    }

    public struct TM4AMoverPosInfo
    {
        public PMC7DOFPos pos;
        public int slotID, mType, isScanned, xbotID, xbotLabel, pType, xstatus;
    }

    public struct TM4AAllMoverPos
    {
        public int mover_number;
        public TM4AMoverPosInfo[] info;
    }

    public struct TM4AMoverPosInfoEx
    {
        public PMC7DOFPos pos;
        public int slotID, mType, isScanned, xbotID, orient;
    }

    public struct TM4AAllMoverPosEx
    {
        public int mover_number;
        public TM4AMoverPosInfoEx[] info;
    }

    public struct TM4ASetPMCConfigXMLStruct
    {
        public string errMsg;
    }

    public struct TM4AXIDInfoSingle
    {
        public int xbotID;
        public int orient;
        public uint rHigh;
        public uint rLow;
    }

    public struct TM4ASectorStatus
    {
        public int state;
        public int xNum;
        public int[] xbotID;
        public int xNumP;
        public int[] xbotIDP;
    }

    public struct TM4AZoneStatus
    {
        public int state;
        public float vFactor;
        public float aFactor;
    }

    [Serializable]
    public struct TM4AXbotCompTable
    {
        public uint xIDH, xIDL;
        public float[] offsets;
        public float[,] xSin, xCos, ySin, yCos, rzSin, rzCos;
    }

    [Serializable]
    public struct TM4AAllXbotCompData
    {
        public int numMovers;
        public TM4AXbotCompTable[] data;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct TM4ATrajHead
    {
        public int trajID;
        public double interval;
        public int axisType;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] public byte[] label;
        public int axisNum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)] public int[] axisID;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)] public int[] bufID;
        public int len;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct TM4ATrajBuf
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1000)] public double[] points;
    }

    /// <summary>Trajectory block of the factory configuration, as laid out in memory.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct TM4ATrajConfig
    {
        public int trajNum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)] public TM4ATrajHead[] head;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)] public TM4ATrajBuf[] buf;
    }

    /// <summary>A trace's data selector.</summary>
    [Serializable]
    public struct TMXIDataID
    {
        public int type;
        public int var1;
        public int var2;
        public int var3;
    }

    /// <summary>What a trace records and when: update_rate in ms, post_trigger_len samples.</summary>
    [Serializable]
    public class TMXITraceParams
    {
        public TMXIDataID data_id;
        public int contextID;
        public int update_rate;
        public int post_trigger_len;
        public int start_trigger_event;
        public int start_trigger_mover_id;
        public int start_trigger_count;
        public int stop_trigger_mover_id;
        public int stop_trigger_event;
    }

    /// <summary>The samples of one trace.</summary>
    [Serializable]
    public class TMXITraceData
    {
        public int nbr_trace_values;
        public double[] trace_buf = new double[0];
    }

    public struct PMCXYPos
    {
        public double x, y;
    }

    [Serializable]
    public struct PMC7DOFPos
    {
        public double x, y, z, rx, ry, rz, la;
    }

    public struct PMCShortAxisPos
    {
        public double z, rx, ry, rz;
    }
}
