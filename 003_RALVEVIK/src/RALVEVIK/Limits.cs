/*
 * Three static tables hold the numeric limits and runtime constants the program checks against.
 * ParameterLimits keeps motion bounds whose mm and mr views scale the same backing field by 1000
 * on read and write. ConfigurationLimits keeps configuration, licence and buffer-size limits, and
 * some of its getters delegate to ParameterLimits. PMCConstants holds runtime values such as mover
 * and flyway sizes, origin offsets and the system series, and raises SystemSeriesChanged when the
 * series changes. The setters are internal, and derived properties read the current backing fields
 * on every access.
 */
using System;
using System.Linq;
using PMCLIB;

namespace RALVEVIK
{
    internal static partial class ParameterLimits
    {
		/// <summary>
		/// Backing fields for the motion limits. The position and angle fields also feed the mm/mr
		/// views and the FlywayRange spans, so changing one here shifts all of them. Example: _minX
		/// -1.92 and _maxX 1.92 give MinXmm -1920 and FlywayRangeX 3.84. The maximum XY speed and
		/// acceleration are set to double.MaxValue, which leaves their upper bound open.
		/// </summary>
		private static double _minXYSpeed=0.0001,
							  _maxXYSpeed=double.MaxValue,
							  _minZSpeed=0.0002,
							  _maxZSpeed=0.04,
                              _minRXYSpeed=0.02,
							  _maxRXYSpeed=1,
							  _minRZSpeed=0.02,
							  _maxRZSpeed=100,
							  _minAccel=0.0001,
							  _maxAccel=double.MaxValue,
							  _minX=-1.92,
							  _maxX=1.92,
							  _minY=-1.92,
							  _maxY=1.92,
							  _minZ=-0.001,
							  _maxZ=0.002,
							  _minRXY=-0.02,
							  _maxRXY=0.02,
							  _minRZ=-0.16,
							  _maxRZ=0.16;

		/// <summary>
		/// ID and mode bounds. There are two lower bounds for mover IDs, 0 and the stricter 1, and
		/// each caller picks which one applies. The maximum mover ID of 127 sits just below the
		/// macro range that starts at 128.
		/// </summary>
		private static int 	  _minXbotID=0,
					   		  _minXbotIDStrict=1,
					   		  _maxXbotID=127,
					   		  _maxMotionMode=1,
					   		  _maxPathType=2,
					   		  _maxArcType=1,
					   		  _maxArcDirection=1,
					   		  _maxArcMode=1;

		/// <summary>
		/// Lower and upper bound shared by angle and radius parameters.
		/// </summary>
		private static double _minAngleOrRadius=0,
					   		  _maxAngleOrRadius=1000000;

		/// <summary>
		/// Trajectory IDs run from 1 to 64, the same count as ConfigurationLimits.PMCXIMaxTrajNum.
		/// </summary>
		private static int 	  _minTrajID=1,
					   		  _maxTrajID=64;

		/// <summary>
		/// Macro IDs 128 to 255 lie above every mover ID allowed by _maxXbotID.
		/// </summary>
		private static int 	  _minMacroID=128,
					   		  _maxMacroID=255;
        
        /// <summary>
        /// Auto-properties with initializers, kept apart from the field-backed limits above.
        /// int.MaxValue and double.MaxValue act as open upper bounds.
        /// </summary>
        public static int MaxXBOTControlPreset { get; internal set; } = int.MaxValue;
        public static int MinCamID { get; internal set; } = 128;
        public static int MaxCamID { get; internal set; } = 191;
        public static int MaxFlywayID { get; internal set; } = 200;
        public static int MaxZoneID { get; internal set; } = 127;
        public static double MaxPayloadKG { get; internal set; } = double.MaxValue;
        public static double MaxPayloadCGMM { get; internal set; } = 562.5;
        public static int MaxRealXbotID { get; internal set; } = 78;

        /// <summary>
        /// The command label range is readonly and exposed only through getters. 32767 equals
        /// short.MaxValue.
        /// </summary>
        private static readonly int minCommandLabel = 0;
        private static readonly int maxCommandLabel = 32767;
        
        public static double MinXYSpeed
        {
            get => _minXYSpeed;
            internal set => _minXYSpeed = value;
        }
        public static double MaxXYSpeed
        {
            get => _maxXYSpeed;
            internal set => _maxXYSpeed = value;
        }
        public static double MinZSpeed
        {
            get => _minZSpeed;
            internal set => _minZSpeed = value;
        }
        public static double MaxZSpeed
        {
            get => _maxZSpeed;
            internal set => _maxZSpeed = value;
        }
        public static double MinRXYSpeed
        {
            get => _minRXYSpeed;
            internal set => _minRXYSpeed = value;
        }
        public static double MaxRXYSpeed
        {
            get => _maxRXYSpeed;
            internal set => _maxRXYSpeed = value;
        }
        public static double MinRZSpeed
        {
            get => _minRZSpeed;
            internal set => _minRZSpeed = value;
        }
        public static double MaxRZSpeed
        {
            get => _maxRZSpeed;
            internal set => _maxRZSpeed = value;
        }
        public static double MinAccel
        {
            get => _minAccel;
            internal set => _minAccel = value;
        }
        public static double MaxAccel
        {
            get => _maxAccel;
            internal set => _maxAccel = value;
        }
        public static double MinX
        {
            get => _minX;
            internal set => _minX = value;
        }
        /// <summary>
        /// Millimetre view of _minX: the getter multiplies by 1000 and the setter divides. Setting
        /// MinXmm to -1500 stores -1.5, and MinX then reads -1.5. The other mm views follow the
        /// same pattern.
        /// </summary>
        public static double MinXmm
        {
            get => _minX * 1000;
            internal set => _minX = value / 1000;
        }
        public static double MaxX
        {
            get => _maxX;
            internal set => _maxX = value;
        }
        public static double MaxXmm
        {
            get => _maxX * 1000;
            internal set => _maxX = value / 1000;
        }
        public static double MinY
        {
            get => _minY;
            internal set => _minY = value;
        }
        public static double MinYmm
        {
            get => _minY * 1000;
            internal set => _minY = value / 1000;
        }
        public static double MaxY
        {
            get => _maxY;
            internal set => _maxY = value;
        }
        public static double MaxYmm
        {
            get => _maxY * 1000;
            internal set => _maxY = value / 1000;
        }
        public static double MinZ
        {
            get => _minZ;
            internal set => _minZ = value;
        }
        public static double MinZmm
        {
            get => _minZ * 1000;
            internal set => _minZ = value / 1000;
        }
        public static double MaxZ
        {
            get => _maxZ;
            internal set => _maxZ = value;
        }
        public static double MaxZmm
        {
            get => _maxZ * 1000;
            internal set => _maxZ = value / 1000;
        }
        public static double MinRXY
        {
            get => _minRXY;
            internal set => _minRXY = value;
        }
        /// <summary>
        /// The mr views scale the angle fields by 1000 in the same way. The default -0.02 reads as
        /// -20, and setting 10 stores 0.01.
        /// </summary>
        public static double MinRXYmr 
        { 
            get => _minRXY * 1000;
            internal set => _minRXY = value / 1000;
        }
        public static double MaxRXY
        {
            get => _maxRXY;
            internal set => _maxRXY = value;
        }
        public static double MaxRXYmr
        {
            get => _maxRXY * 1000;
            internal set => _maxRXY = value / 1000;
        }
        public static double MinRZ
        {
            get => _minRZ;
            internal set => _minRZ = value;
        }
        public static double MinRZmr
        {
            get => _minRZ * 1000;
            internal set => _minRZ = value / 1000;
        }
        public static double MaxRZ
        {
            get => _maxRZ;
            internal set => _maxRZ = value;
        }
        public static double MaxRZmr
        {
            get => _maxRZ * 1000;
            internal set => _maxRZ = value / 1000;
        }
        public static int MinXbotID
        {
            get => _minXbotID;
            internal set => _minXbotID = value;
        }
        public static int MinXbotIDStrict
        {
            get => _minXbotIDStrict;
            internal set => _minXbotIDStrict = value;
        }
        public static int MaxXbotID
        {
            get => _maxXbotID;
            internal set => _maxXbotID = value;
        }
        public static int MaxMotionMode
        {
            get => _maxMotionMode;
            internal set => _maxMotionMode = value;
        }
        public static int MaxPathType
        {
            get => _maxPathType;
            internal set => _maxPathType = value;
        }
        public static int MaxArcType
        {
            get => _maxArcType;
            internal set => _maxArcType = value;
        }
        public static int MaxArcMode
        {
            get => _maxArcMode;
            internal set => _maxArcMode = value;
        }
        public static int MaxArcDirection
        {
            get => _maxArcDirection;
            internal set => _maxArcDirection = value;
        }
        public static double MinAngleOrRadius
        {
            get => _minAngleOrRadius;
            internal set => _minAngleOrRadius = value;
        }
        public static double MaxAngleOrRadius
        {
            get => _maxAngleOrRadius;
            internal set => _maxAngleOrRadius = value;
        }
        public static int MinTrajID
        {
            get => _minTrajID;
            internal set => _minTrajID = value;
        }
        public static int MaxTrajID
        {
            get => _maxTrajID;
            internal set => _maxTrajID = value;
        }
        public static int MinMacroID
        {
            get => _minMacroID;
            internal set => _minMacroID = value;
        }
        public static int MaxMacroID
        {
            get => _maxMacroID;
            internal set => _maxMacroID = value;
        }
        public static int MinGroupID { get; internal set; } = 1;
        public static int MaxGroupID { get; internal set; } = 50;
        public static int MaxGroupOption { get; internal set; } = 6;
        /// <summary>
        /// Spans are computed on every read from the current bounds, so changing a bound changes
        /// its span. With the defaults, the Z span is 0.002 minus -0.001, which is 0.003, and the
        /// RZ span is 0.32.
        /// </summary>
        public static double FlywayRangeX { get => _maxX - _minX; }
        public static double FlywayRangeY { get => _maxY - _minY; }
        public static double FlywayRangeZ { get => _maxZ - _minZ; }
        public static double FlywayRangeRXY { get => _maxRXY - _minRXY; }
        public static double FlywayRangeRZ { get => _maxRZ - _minRZ; }
        public static int MaxWaitUntilDelayMS { get; internal set; } = int.MaxValue;
        public static int MaxDIChannelID { get; internal set; } = 127;
        public static int MinDigitalInputID { get; internal set; } = 1;
        public static int MaxDigitalInputID { get; internal set; } = 22;
        public static int MinDigitalOutputID { get; internal set; } = 1;
        public static int MaxDigitalOutputID { get; internal set; } = 5;
        public static int MaxStreamFeedbackChannelID { get; internal set; } = 28;
        public static int MinStreamFeedbackChannelID { get; internal set; } = 1;
        /// <summary>
        /// Has no setter of its own; it always follows MaxStreamFeedbackChannelID, so changing the
        /// feedback maximum moves this one too.
        /// </summary>
        public static int MaxStreamReferenceChannelID { get => MaxStreamFeedbackChannelID;}
        public static int MaxCommandLabel { get => maxCommandLabel; }
        public static int MinCommandLabel { get => minCommandLabel; }
        /// <summary>
        /// Force and torque bounds are readonly fields, fixed once the type is initialized, unlike
        /// the internally settable properties.
        /// </summary>
        public static readonly double MaxForce = 50;
        public static readonly double MinForce = -50;
        public static readonly double MaxTorque = 0.4;
        public static readonly double MinTorque = -0.4;
    }
    /// <summary>
    /// Configuration, licence and buffer-size limits. Most of them are internally settable, and a
    /// few are fixed getters or readonly fields.
    /// </summary>
    internal static class ConfigurationLimits
    {
        /// <summary>
        /// _maxFlywayCount backs MaxFlywayCountForDataStructures and _maxXbotCount backs
        /// MaxXbotCountForDataStructures, so the field names differ from the property names.
        /// </summary>
        private static int _maxFlywayCount = 128,
                    _maxFlywayEdgeLength = 128,
                    _maxFlywayDepthFromMaster = 128,
                    _maxOperationMode = 2,
                    _maxCtrlMode = 1,
                    _maxFlywayType = 0,
                    _maxFieldbusName = 255,
                    _maxXbotType = 26,
                    _maxXbotCount = 250;
        
        /// <summary>
        /// Default Z heights are stored in millimetres, and MinDefaultZHeight/MaxDefaultZHeight
        /// convert them to metres. The speed fields here are separate from ParameterLimits' fields
        /// of the same names. For example, MaxZSpeed is 0.5 here but 0.04 there.
        /// </summary>
        private static double _minDefaultZHeightmm = 0.5,
                        _maxDefaultZHeightmm = 4,
                        _minZSpeed = 0.0002,
                        _maxZSpeed = 0.5,
                        _minRXYSpeed = 0.02,
                        _maxRXYSpeed = 1,
                        _minRZSpeed = 0.02,
                        _maxRZSpeed = 100;
        
        /// <summary>
        /// The minimum XY speed and acceleration have no setter, while their maximum counterparts
        /// read ParameterLimits live.
        /// </summary>
        private static double minXYSpeed = 0.01;
        private static double minXYAcc = 1.0;
        private static double _minTimeIntervalms = 0.999999;
        private static double _maxTimeIntervalms = 10000;
        private static int _maxTrajectoryCount = 64;
        private static int _licensedXbotCountForRealMode = 250,
                    _licensedFlywayCountForRealMode = 200,
                    _licensedXbotCountForEmulationMode = 250,
                    _licensedFlywayCountForEmulationMode = 200;
        /// <summary>
        /// Computed once at type initialization as the largest underlying value among the
        /// PMCUPDATEPERIOD members, so adding a member with a higher value raises it.
        /// Cast&lt;int&gt; unboxes each value, which requires the enum's underlying type to be int.
        /// </summary>
        public static readonly int MaxUpdateIntervalType = Enum.GetValues(typeof(PMCUPDATEPERIOD)).Cast<int>().Max();

        /// <summary>
        /// The four NoLimit values return the extreme int or double, so a range check against them
        /// never rejects a value.
        /// </summary>
        public static int NoLimitMaxInt
        {
            get => int.MaxValue;
        }

        public static int NoLimitMinInt
        {
            get => int.MinValue;
        }

        public static double NoLimitMaxDouble
        {
            get => Double.MaxValue;
        }

        public static double NoLimitMinDouble
        {
            get => Double.MinValue;
        }
        
        public static int MaxCGScalingFactor { get; internal set; } = 15;

        public static double MinTrajTimeIntervalms
        {
            get => _minTimeIntervalms;
            internal set => _minTimeIntervalms = value;
        }
        public static double MaxTrajTimeIntervalms
        {
            get => _maxTimeIntervalms;
            internal set => _maxTimeIntervalms = value;
        }

        public static int MaxFlywayDepthFromMaster
        {
            get => _maxFlywayDepthFromMaster;
            internal set => _maxFlywayDepthFromMaster = value;
        }
        public static int MaxFlywayCountForDataStructures
        {
            get => _maxFlywayCount;
            internal set => _maxFlywayCount = value;
        }
        public static int MaxOperationMode
        {
            get => _maxOperationMode;
            internal set => _maxOperationMode = value;
        }
        public static int MaxControlMode
        {
            get => _maxCtrlMode;
            internal set => _maxCtrlMode = value;
        }
        public static int MaxFlywayType
        {
            get => _maxFlywayType;
            internal set => _maxFlywayType = value;
        }
        public static int MaxFieldbusName
        {
            get => _maxFieldbusName;
            internal set => _maxFieldbusName = value;
        }
        public static int MaxXbotType
        {
            get => _maxXbotType;
            internal set => _maxXbotType = value;
        }

        #region license levels and protocol version
        public static bool ProtoLicenseEmulationMode { get; internal set; } = false;
        public static bool ProtoLicenseRealMode { get; internal set; } = false;
        public static int LicensedXbotCountForRealMode 
        { 
            get => _licensedXbotCountForRealMode;
            internal set => _licensedXbotCountForRealMode = value;
        }
        public static int LicensedFlywayCountForRealMode 
        { 
            get => _licensedFlywayCountForRealMode;
            internal set => _licensedFlywayCountForRealMode = value;
        }
        public static int LicensedXbotCountForEmulationMode 
        { 
            get => _licensedXbotCountForEmulationMode;
            internal set => _licensedXbotCountForEmulationMode = value;
        }
        public static int LicensedFlywayCountForEmulationMode 
        { 
            get => _licensedFlywayCountForEmulationMode;
            internal set => _licensedFlywayCountForEmulationMode = value;
        }
        #endregion
        #region related to bugfixes
        public static int MaxXbotCountForDataStructures
        {
            get => _maxXbotCount;
            internal set => _maxXbotCount = value;
        }
        public static double MinDefaultZHeightmm
        {
            get => _minDefaultZHeightmm;
            internal set => _minDefaultZHeightmm = value;
        }
        public static double MaxDefaultZHeightmm
        {
            get => _maxDefaultZHeightmm;
            internal set => _maxDefaultZHeightmm = value;
        }
        /// <summary>
        /// Series 3 gets a 15 mm overhang limit and every other series gets 20 mm.
        /// </summary>
        public static double GetFactoryMaxOverhangmm(SYSTEM_SERIES series)
        {
            return series == SYSTEM_SERIES.SERIES3 ? 15 : 20;
        }
        /// <summary>
        /// Reads SelectedConfigurationSeries on each access, so with the default SERIES3 it returns
        /// 15, and it returns 20 once another series is selected.
        /// </summary>
        public static double MaxMoverOverhangmm 
        { 
            get => GetFactoryMaxOverhangmm(SelectedConfigurationSeries); 
        }
        public static double MinMoverOverhangmm
        {
            get => 0;
        }

        /// <summary>
        /// Metre views of the millimetre fields. The default 0.5 mm reads as 0.0005, and setting
        /// 0.001 stores 1 mm.
        /// </summary>
        public static double MinDefaultZHeight
        {
            get => _minDefaultZHeightmm / 1000;
            internal set => _minDefaultZHeightmm = value * 1000;
        }
        public static double MaxDefaultZHeight
        {
            get => _maxDefaultZHeightmm / 1000;
            internal set => _maxDefaultZHeightmm = value * 1000;
        }
        public static int MaxFlywayEdgeLength
        {
            get => _maxFlywayEdgeLength;
            internal set => _maxFlywayEdgeLength = value;
        }
        public static double MinZSpeed
        {
            get => _minZSpeed;
            internal set => _minZSpeed = value;
        }
        public static double MaxZSpeed
        {
            get => _maxZSpeed;
            internal set => _maxZSpeed = value;
        }
        public static double MinRXYSpeed
        {
            get => _minRXYSpeed;
            internal set => _minRXYSpeed = value;
        }
        public static double MaxRXYSpeed
        {
            get => _maxRXYSpeed;
            internal set => _maxRXYSpeed = value;
        }
        public static double MinRZSpeed
        {
            get => _minRZSpeed;
            internal set => _minRZSpeed = value;
        }
        public static double MaxRZSpeed
        {
            get => _maxRZSpeed;
            internal set => _maxRZSpeed = value;
        }

        /// <summary>
        /// The minimum is fixed in this class, while MaxXYSpeed and MaxXYAccel pass through to
        /// ParameterLimits, so changes made there show up here.
        /// </summary>
        public static double MinXYSpeed
        {
            get => minXYSpeed;
        }
        public static double MaxXYSpeed
        {
            get => ParameterLimits.MaxXYSpeed;
        }
        public static double MinXYAccel
        {
            get => minXYAcc;
        }
        public static double MaxXYAccel
        {
            get => ParameterLimits.MaxAccel;
        }
        /// <summary>
        /// Has a public setter, unlike its neighbours. It is independent of
        /// PMCConstants.SystemSeries: setting this one neither changes that one nor raises
        /// SystemSeriesChanged.
        /// </summary>
        public static SYSTEM_SERIES SelectedConfigurationSeries { get; set; } = SYSTEM_SERIES.SERIES3;
        public static int MaxFlywayMode { get; internal set; } = 1;
        public static int MaxXIDMode { get; internal set; } = 257;
        public static int MaxXScanMode { get; internal set; } = 4;
        public static int MaxAbsoluteXID { get; internal set; } = 127;
        public static int MaxUnitType { get; internal set; } = 1;
        #endregion
        public static int MaxXBotsPerRegion { get => 32; }
        /// <summary>
        /// The same minimum gap is given in metres and in millimetres. FlywayGridPosition compares
        /// its rounded millimetre gaps against minGapSizeMM.
        /// </summary>
        public static readonly double minGapSize = 0.001;
        public static readonly int minGapSizeMM = 1;
        #region PMCv2
        public static int PMCXIMaxWsNum { get => 50; }
        public static int PMCXIMaxWfSteps { get => 1000; }
        public static int PMCXIMaxWspStep { get => 4; }
        public static int PMCXIMaxMoverShape { get => 26; }
        public static int PMCXIMaxTile { get => 200; }
        public static int PMCXIMaxFlwConfigSteps { get => 128; }
        public static double PMCXIRtSampleTime { get => 0.001; }
        public static int PMCXIMaxTrajNum { get => 64; }
        /// <summary>
        /// 7 times 256 is 1792 entries.
        /// </summary>
        public static int PMCXIMaxTrajBuf { get => 7 * 256; }
        public static int PMCXIMaxTrajLen { get => 1024; }
        public static int PMCXIMaxDof { get => 7; }
        public static int PMCXIMaxTrajLabelSize { get => 200; }
        public static int PMCXIMaxCtrlAxis { get => 448; }
        public static int PMCXIMaxFbAxis { get => 70; }
        public static int PMCXIMaxShortAxes { get => 5; }
        public static readonly int MaxProvinceSteps = 16;
        public static double PMCXISmSampleTime { get => 0.006; }
        public static int PMCXIMaxQbNum { get => 100; }
        public static int MaxTrajectoryCount 
        { 
            get => _maxTrajectoryCount;
            internal set => _maxTrajectoryCount = value;
        }
        #endregion
    }
    /// <summary>
    /// Runtime constants loaded or set while the program runs. Mover sizes are copied into fixed
    /// arrays, flyway sizes are referenced from the arrays the caller passes in, and a change of
    /// system series notifies subscribers.
    /// </summary>
    internal static class PMCConstants
    {
        /// <summary>
        /// Sized to PMCXIMaxMoverShape (26) when the type is initialized. The flyway arrays stay
        /// null until LoadFlywaySizesArray assigns them.
        /// </summary>
        private static double[] _xbotSizesX = new double[ConfigurationLimits.PMCXIMaxMoverShape];
        private static double[] _xbotSizesY = new double[ConfigurationLimits.PMCXIMaxMoverShape];
        private static double[] flywaySizesX;
        private static double[] flywaySizesY;

        /// <summary>
        /// A plain public delegate field rather than an event, so it can be assigned or invoked
        /// from anywhere in the assembly.
        /// </summary>
        public static EventHandler<SYSTEM_SERIES> SystemSeriesChanged;

        /// <summary>
        /// Every mover shape starts at 0.12 on both axes, and the flyway size starts at 0.24, until
        /// factory values are loaded.
        /// </summary>
        static PMCConstants()
        {
            for (int i = 0; i < ConfigurationLimits.PMCXIMaxMoverShape; i++)
            {
                _xbotSizesX[i] = 0.12;
                _xbotSizesY[i] = 0.12;
            }
            
            FlywaySizem = 0.24;
            RTSamplePeriodSec = 0.001;
        }
        public static double RTSamplePeriodSec { get; internal set; }
        public static double MaxXYSpeed { get; internal set; }
        public static double MaxXYAccel { get; internal set; }

        /// <summary>
        /// Copies X and Y sizes index by index over the length of the X array. If an exception
        /// occurs, for example from an index past 25, a shorter Y array or a null argument, it is
        /// caught. Entries copied before the exception keep their new values, and the rest keep
        /// their earlier ones.
        /// </summary>
        public static void LoadXbotSizesArray(double[] factoryXBotSizesX, double[] factoryXBotSizesY)
        {
            try
            {
                for (int if_index = 0; if_index < factoryXBotSizesX.Length; if_index++)
                {
                    _xbotSizesX[if_index] = factoryXBotSizesX[if_index];
                    _xbotSizesY[if_index] = factoryXBotSizesY[if_index];
                }
            }
            catch (Exception)
            {
        }
        }
        /// <summary>
        /// Stores the caller's array references, not copies, so later edits to those arrays are
        /// visible through GetFlywaySizeX/Y.
        /// </summary>
        public static void LoadFlywaySizesArray(double[] factoryFlywaySizesX, double[] factoryFlywaySizesY)
        {
            try
            {
                flywaySizesX = factoryFlywaySizesX;
                flywaySizesY = factoryFlywaySizesY;

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// -1 is the marker for a type at or beyond PMCXIMaxMoverShape (26). GetXbotSizeY applies
        /// the same test.
        /// </summary>
        public static double GetXbotSizeX(int xbotType)
        {
            if (xbotType < ConfigurationLimits.PMCXIMaxMoverShape)
            {
            
            return _xbotSizesX[xbotType];
        }
            else { return -1; }
        }

        public static double GetXbotSizeY(int xbotType)
        {
            if (xbotType < ConfigurationLimits.PMCXIMaxMoverShape)
            {
            
            return _xbotSizesY[xbotType];
        }
            else { return -1; }
        }

        /// <summary>
        /// The bound comes from the loaded array's length, so LoadFlywaySizesArray must have stored
        /// a non-null array first. A type past the end returns -1.
        /// </summary>
        public static double GetFlywaySizeX(int flywayType)
        {
            if (flywayType < flywaySizesX.Count())
            {
            
            return flywaySizesX[flywayType];
        }
          else { return -1; }
        }

        public static double GetFlywaySizeY(int flywayType)
        {
            if (flywayType < flywaySizesY.Count())
            {
            
            return flywaySizesY[flywayType];
        }
            else { return -1; }
        }

        /// <summary>
        /// True as soon as any offset or the rotation is nonzero, using exact comparison with 0.
        /// </summary>
        public static bool IsUserCoordDefined => XOriginOffsetM != 0 || YOriginOffsetM != 0 || RzOriginRotationRad != 0;
        public static double DefaultLevitationHeightm { get; internal set; }
        public static bool IsEmulation { get; internal set; }
        public static int CGScalingFactor { get; internal set; }
        public static bool AbsoluteXID { get; internal set; }
        public static double FlywaySizem { get; internal set; }
        public static Version PMCVersion { get; internal set; }
        public static XIDSTATUS XIDScanStatus_Deprecated { get; internal set; }
        public static bool IsExternalSourceSynchronized { get; internal set; }
        public static bool HasExternalSourceBeenLost { get; internal set; }
        public static bool IsUIDetailedMode { get; internal set; }
        public static double XOriginOffsetM { get; internal set; }
        public static double YOriginOffsetM { get; internal set; }
        public static double RzOriginRotationRad { get; internal set; }
        public static bool IsEmulationModeOnly { get; internal set; }
        public static DateTime LicenseExpiryDate { get; internal set; }
        public static TimeSpan PMCTimeOffset { get; internal set; }
        /// <summary>
        /// The cast truncates toward zero rather than rounding the metre value.
        /// </summary>
        public static int FlywaySizeMM { get => (int)(FlywaySizem * 1000); }
        public static FLYWAYGRIDSIZE LayoutGridSize { get; internal set; }
        public static bool IsVirtualPMC { get; internal set; }
        
        private static SYSTEM_SERIES systemSeries;
        public static SYSTEM_SERIES SystemSeries 
        { 
            get => systemSeries;

            // Subscribers are notified only when the value actually changes, with a null sender
            // and the new series as the argument. Assigning the current value does nothing.
            internal set
            {
                if (systemSeries != value)
                {
                    systemSeries = value;

                    SystemSeriesChanged?.Invoke(null, value);
                }
            }
        }

        public static bool ConfigHasNarrowFlyway { get; internal set; }
    }
}
