// Stand-in for the maker's PMCLIB (not in this repository): the data structures of the AM4A commands.
using System;

namespace PMCLIB
{
    /// <summary>Kind of a buffered motion.</summary>
    public enum AM4AMOTIONTYPE
    {
        LINEAR = 0,
        CIRCLE = 1,
        SIX_DOF = 2,
    }

    [Serializable]
    public struct AM4ALinearParams
    {
        public double posX, posY, vel, mvel, macc;
    }

    [Serializable]
    public struct AM4ACircleParams
    {
        public int dir, mMode, arcType, aDef;
        public double ExorCx, EyorCy, endV, mvel, macc, RorA;
    }

    public struct AM4AAxisP2PParams
    {
        public int axisID;
        public double tPos, mvel, macc, endV;
    }

    public struct AM4A6DOFParams
    {
        public double[] pos;
        public double macc, mvel, vrx, vry, vrz, vz;
    }

    /// <summary>Trigger data; which members count depends on the trigger type.</summary>
    public struct PMXIMacroUnion
    {
        public int chID, exType;
        public int cmdxID, cmdType, lType, cmdLB;
        public int dispxID, dispMode, dispType;
        public double threshold;
        public double a, b;
    }

    public struct AM4ATrigEventParams
    {
        public int count, type;
        public PMXIMacroUnion data;
    }

    public struct AM4AMotionTrigParams
    {
        public int option;
        public AM4ATrigEventParams finish;
    }

    public struct AM4ANoiseParams
    {
        public double phase, amp, duration, freq;
        public int axisID, type;
        public float delay;
    }

    public struct AM4ARoadTrafficDef
    {
        public PMCXYPos bl, tr;
        public float maxSizeX, maxSizeY, mvel, macc;
        public int orientation, direction;
        public float payloadPosX, payloadNegX, payloadPosY, payloadNegY;
    }

    public class AM4ARoadTrafficStatus
    {
        public int nXbots, nEntrances, nExits, nBuffers;
        public int[] xbots = new int[0], entrances = new int[0], exits = new int[0], buffers = new int[0];
        public PMCXYPos bl, tr;
    }

    public class AM4ARoadSpaceStatus
    {
        public int spaceType, eStatus, xbotID;
        public double spaceX, spaceY;
        public PMCXYPos bl, tr;
    }

    public struct AM4ABayXbot
    {
        public int bayID, xbotID;
    }

    public class AM4AStationXbotIds
    {
        public AM4ABayXbot[] bayXbotMap = new AM4ABayXbot[0];
    }

    public class AM4AFunctionInfo
    {
        public int numCmds, numXbots;
        public bool isEnabled;
    }

    /// <summary>Target of a buffered motion.</summary>
    [Serializable]
    public struct AM4AMotionData
    {
        public int mMode;
        public double ExorCx, EyorCy;
    }

    [Serializable]
    public struct AM4ALinearMotionBuffer
    {
        public int mode;
        public AM4ALinearParams info;
    }

    [Serializable]
    public struct AM4AXbotVector
    {
        public PMC7DOFPos pos;
    }

    /// <summary>One motion in a mover's buffer: its kind, its parameters (Info) and where it ends.</summary>
    [Serializable]
    public struct AM4AMotionInfo
    {
        public AM4AMOTIONTYPE type;
        public int cmdLabel;
        public object Info;
        public AM4AXbotVector EndVector;
    }

    public struct AM4AXBOTStatus
    {
        public double[] FBPos;
        public int XBOTSta;
        public int cmdLabel;
    }

    public struct AM4AXBOTEDoc
    {
        public int configXNum;
        public int[] AID;
        public uint[] xIDH, xIDL;
        public int[] mType;
        public float[] Hcg, xWeight, mAcc, xSize, ySize;
    }

    public struct AM4AXBOTEDocRead
    {
        public AM4AXBOTEDoc edoc;
        public int[] isActive;
    }

    [Serializable]
    public class AM4AMoverStereotype
    {
        public double nx, px, ny, py, mass, cgx, cgy, cgz;
        public int pLevel;
    }

    [Serializable]
    public class AM4AMoverProperty
    {
        public double payloadkg, cgx, cgy, cgz;
    }

    public struct AM4ADIConfigParams
    {
        public int diID, actionID, doID, macroID, xbotID;
    }

    public struct AM4AFbStreamParams
    {
        public int xbotID, mode;
    }

    public struct AM4AStreamParams
    {
        public int stmID, stmAxis;
        public double offsetX, offsetY;
    }

    public struct AM4AMBufferStatus
    {
        public int motionNum, nextLB, lastLB;
        public bool isBlocked;
    }

    public struct AM4ARegionInfo
    {
        public int zoneID, type, status, zDef;
        public float xbl, ybl, xtr, ytr;
    }

    public struct AM4AAllBoundaryInfo
    {
        public int nBdr;
        public AM4ARegionInfo[] bInfo;
    }

    public struct AM4AForceModeParams
    {
        public double fx, fy, fz, tx, ty, tz;
    }
}
