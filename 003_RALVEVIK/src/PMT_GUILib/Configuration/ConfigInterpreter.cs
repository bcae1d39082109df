/*
 * Converts between binary controller configuration images and the GUI's typed settings objects,
 * using PMCMCS decoders loaded from description files. A constructor loads the UC description, and
 * optionally an FC description. Decode methods then read named entries from a given image into out
 * parameters. Update and Finalize methods write values back into a UC image passed by reference.
 * Every read or write result is assigned to DecoderRtn, whose setter throws on any nonzero code,
 * so the first failing access ends the method. Entries are addressed by a name plus a
 * dash-separated index string, and PMCompatibility flags or the PMC version choose which names and
 * layouts are used.
 */
namespace RALVEVIK.Configuration
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using PMCLIB;
    using PMLibCpp.Cpp.CLI;

    /// <summary>
    /// Holds only the decoders, so each Decode call reads its input image afresh rather than
    /// reusing earlier results.
    /// </summary>
    internal class ConfigInterpreter
    {
        /// <summary>
        /// Decoder for user configuration images, created by both constructors; nearly every method
        /// reads or writes through it.
        /// </summary>
        private PMCMCS _ucDecoder;
        /// <summary>
        /// Created only by the two-argument constructor. DecodeXbotSettingsFromUCDesc throws when
        /// it is null, so that method needs an instance built with both descriptions.
        /// </summary>
        private PMCMCS _fcDecoder;
        /// <summary>
        /// Backing value for DecoderRtn; it can only ever hold 0 because the setter rejects every
        /// other code.
        /// </summary>
        private int _decoderRtn;

        /// <summary>
        /// Forward compatibility for PMC GUI naming change
        /// V114 simple rename (even no version information)
        /// "sys-scanMode" -> "cc-xscan-mode"
        /// "mm-mtype" -> "sys-mtype"
        /// "mc-dft-ladef" -> "xbot-dft-ladef"
        /// "mc-dft-lvdef" -> "xbot-dft-lvdef"
        /// </summary>
        /// <param name="variable">PMC desc rawtext</param>
        /// <returns></returns>
        private string PMCXmlNamingCompatConv(string variable)
        {
            // With no known controller version, every name is returned unchanged.
            if (PMCConstants.PMCVersion == null)
                return variable;

            // From version 114.0 on, the name passed in is used as is. Below that it is mapped,
            // e.g. on 113.x "sys-scanMode" becomes "cc-xscan-mode", while on 114.0 it stays
            // "sys-scanMode".
            if (PMCConstants.PMCVersion >= new Version(114, 0))
                return variable;
            else
            {
                // Only these four names are translated; any other name, including the mapped
                // targets and "sys-mtype", falls through unchanged.
                switch (variable)
                {
                    case "sys-scanMode": return "cc-xscan-mode";
                    case "mm-mtype": return "sys-mtype";
                    case "mc-dft-ladef": return "xbot-dft-ladef";
                    case "mc-dft-lvdef": return "xbot-dft-lvdef";
                    default: return variable;
                }
            }
        }

        /// <summary>
        /// Assigning to this property is the error check: each decoder call result is routed
        /// through the setter instead of being tested inline.
        /// </summary>
        private int DecoderRtn
        {
            get { return _decoderRtn; } 
            set
            {
                // Zero is the only accepted code; any other code is carried in the exception, so
                // later reads or writes in the same method never run.
                if (value == 0)
                    _decoderRtn = value;
                else
                    throw new ConfigDecodeErrorException(value, "User configuration binary decoding failure!");
            }
        }

        /// <summary>
        /// Loads the UC description before any read or write can happen; a nonzero load code
        /// throws, so no instance exists without a loaded UC decoder.
        /// </summary>
        internal ConfigInterpreter(byte[] ucDesc)
        {
            _ucDecoder = new PMCMCS();
            int rtn = _ucDecoder.LoadDesFile(ucDesc);

            if (rtn != 0)
                throw new ConfigDecodeErrorException(rtn, "Failed to load UC Descritpion file!");
        }

        /// <summary>
        /// Chains to the UC constructor first, so a UC load failure throws before the FC
        /// description is touched.
        /// </summary>
        internal ConfigInterpreter(byte[] ucDesc, byte[] fcDesc) : this(ucDesc)
        {
            _fcDecoder = new PMCMCS();
            int rtn = _fcDecoder.LoadDesFile(fcDesc);

            if (rtn != 0)
                throw new ConfigDecodeErrorException(rtn, "Failed to load FC Descritpion file!");
        }

        #region Decode

        /// <summary>
        /// Fills a new PMSysConfig field by field. All entries here are scalar system values read
        /// at index "0".
        /// </summary>
        internal void DecodeSystemSettings(byte[] inputUC, out PMSysConfig sys)
        {
            if (_ucDecoder == null)
                throw new ArgumentNullException("Decoders not initialized!");
            sys = new PMSysConfig();

            DecoderRtn = _ucDecoder.ReadVariable(inputUC, "sys-sim", out sys.OperationMode, "0");
            DecoderRtn = _ucDecoder.ReadVariable(inputUC, "sys-mode", out sys.ControlMode, "0");
            DecoderRtn = _ucDecoder.ReadVariable(inputUC, "sys-XIDMode", out sys.XIDMode, "0");
            // Goes through the naming conversion, so images from controllers before 114 are read
            // under "cc-xscan-mode".
            DecoderRtn = _ucDecoder.ReadVariable(inputUC, PMCXmlNamingCompatConv("sys-scanMode"), out sys.XScanMode, "0");
            DecoderRtn = _ucDecoder.ReadVariable(inputUC, "sys-sysUnit", out sys.SysUnitType, "0");
            DecoderRtn = _ucDecoder.ReadVariable(inputUC, "sys-fbus-type", out sys.FieldbusType, "0");
            DecoderRtn = _ucDecoder.ReadVariable(inputUC, "sys-fbus-isSync", out sys.SystemSyncMode, "0");
            DecoderRtn = _ucDecoder.ReadVariable(inputUC, "sys-fbus-iface", out sys.FbInterfaceType, "0");
            DecoderRtn = _ucDecoder.ReadVariable(inputUC, "sys-fbus-dName", out sys.FbDeviceName, "0");
            // The fieldbus IP address is read as an array, unlike the scalar entries around it.
            DecoderRtn = _ucDecoder.ReadArray(inputUC, "sys-fbus-IPAddr", out sys.EIPAddress, "0");
            // When the update-period entry is not supported, the field is set to 0 explicitly
            // rather than read.
            if (PMCompatibility.IsPMCOperationModeSupported)
                DecoderRtn = _ucDecoder.ReadVariable(inputUC, "sys-pmcUP", out sys.SysUpdatePeriod, "0");
            else
                sys.SysUpdatePeriod = 0;

            //Force none multi-cycle systems to have ratio 1
            if (PMCompatibility.IsPMCCycleRatioConfigurable)
                DecoderRtn = _ucDecoder.ReadVariable(inputUC, "sys-fbus-nCycles", out sys.nCycles, "0");
            else
                sys.nCycles = 1;
        }

        /// <summary>
        /// Reads the tile count first and sizes every per-flyway array by it. It then fills grid
        /// positions, master flag, type and size, zone XID and province for each flyway, choosing
        /// names by compatibility flags.
        /// </summary>
        internal void DecodeFlwSettingsFromUCDesc(byte[] inputUC, out PMFlywayLayoutBase layoutBase, out FlywayGridPosition[] layoutGrid)
        {
            if (_ucDecoder == null)
                throw new ArgumentNullException("Decoders not initialized!");

            int flwNo;
            // flwNo sets the length of layoutGrid and bounds every loop below; a count of 0 gives
            // empty arrays.
            DecoderRtn = _ucDecoder.ReadVariable(inputUC, "sys-max_tile", out flwNo, "0");

            layoutBase = new PMFlywayLayoutBase();
            layoutGrid = new FlywayGridPosition[flwNo];
            layoutBase.flywayCount = flwNo;

            DecoderRtn = _ucDecoder.ReadVariable(inputUC, "flw-layout-mcol", out layoutBase.layoutXSize, "0");

            DecoderRtn = _ucDecoder.ReadVariable(inputUC, "flw-layout-mrow", out layoutBase.layoutYSize, "0");

            // In multi-gap images the gap entry holds several floats per flyway; only the first
            // value of flyway 0 is used as the layout gap.
            if (PMCompatibility.IsMultiGapsSupported)
            {
                float[] g;
                DecoderRtn = _ucDecoder.ReadArray(inputUC, "flw-gcfg-gap", out g, "0-0-0");
                layoutBase.gapXPosition = g[0];
            }
            else
            {
                //Not accroding to doc but according to actual code... oh well...
                float g;
                DecoderRtn = _ucDecoder.ReadVariable(inputUC, "sys-gap", out g, "0");
                layoutBase.gapXPosition = g;
            }

            DecoderRtn = _ucDecoder.ReadVariable(inputUC, "flw-layout-mrow", out layoutBase.layoutYSize, "0");


            int[] flwGridPosX;
            int[] flwGridPosY;
            // The column and row mapping arrays are indexed by flyway position i in the loop
            // below, so they must hold at least flwNo entries.
            DecoderRtn = _ucDecoder.ReadArray(inputUC, "flw-layout-mapping-col", out flwGridPosX, "0");
            DecoderRtn = _ucDecoder.ReadArray(inputUC, "flw-layout-mapping-row", out flwGridPosY, "0");

            int[] flwIDs = new int[flwNo];
            int[] nodeIDs = new int[flwNo];
            for (int i = 0; i < flwNo; i++)
            {
                // The index "0-i-0" selects the i-th flyway entry; e.g. i = 3 gives "0-3-0".
                string idx = "0" + "-" + i.ToString() + "-" + "0";
                DecoderRtn = _ucDecoder.ReadVariable(inputUC, "flw-config-flwID", out flwIDs[i], idx);
                DecoderRtn = _ucDecoder.ReadVariable(inputUC, "flw-config-nodeID", out nodeIDs[i], idx);
            }

            // The master is the flyway whose node ID is 0. If no node ID is 0, FindIndex gives -1
            // and the lookup on the next line throws.
            int masterIndex = Array.FindIndex(nodeIDs, match: x => x == 0);
            // The master is identified by its flyway ID, which is then compared against Logic_IDs,
            // which are just position plus one.
            int masterFlywayID = flwIDs[masterIndex];

            for (int i = 0; i < flwNo; i++)
            {
                // Logic_ID is array position plus one, so layoutGrid[k] always has Logic_ID k+1.
                layoutGrid[i] = new FlywayGridPosition()
                {
                    FlywayXGridPosition = flwGridPosX[i],
                    FlywayYGridPosition = flwGridPosY[i],
                    Logic_ID = i + 1,
                };
                // Example: nodeIDs {2,0,1} and flwIDs {1,3,2} give masterIndex 1 and
                // masterFlywayID 3, so layoutGrid[2] (Logic_ID 3) is marked master.
                layoutGrid[i].IsMasterNode = (layoutGrid[i].Logic_ID == masterFlywayID);
            }

            // When locations are configurable, each flyway's gap entry is read as a rectangle [x0,
            // y0, x1, y1] in metres.
            if (PMCompatibility.IsFlywayLocationConfigurable)
            {
                for (int i = 0; i < flwNo; i++)
                {
                    float[] g;
                    // The index "0-i-0" reads the gap rectangle for flyway position i.
                    DecoderRtn = _ucDecoder.ReadArray(inputUC, "flw-gcfg-gap", out g, string.Format("0-{0}-0", i));
                    layoutGrid[i].FlywayXPositionM = g[0];
                    layoutGrid[i].FlywayYPositionM = g[1];
                    // The range fields hold width and height, gap included, in the same units as
                    // the positions.
                    layoutGrid[i].FlywayXRangeWithGapM = g[2] - g[0];
                    layoutGrid[i].FlywayYRangeWithGapM = g[3] - g[1];

                    // Sizes are rounded to whole millimetres for the type match; e.g. x0 = 0.24
                    // and x1 = 0.48 give 240.
                    int xSizeMM = (int)Math.Round((double)((g[2] - g[0]) * 1000f), 0);
                    int ySizeMM = (int)Math.Round((double)((g[3] - g[1]) * 1000f), 0);
                    // Types are tested in this fixed order. The first one whose SizeX and SizeY
                    // both do not exceed the measured size is chosen. If none fits, FlywayType
                    // keeps the value the new FlywayGridPosition started with.
                    if ((xSizeMM >= Flyway.S4A.SizeX) && (ySizeMM >= Flyway.S4A.SizeY))
                        layoutGrid[i].FlywayType = Flyway.S4A;
                    else if ((xSizeMM >= Flyway.S3A.SizeX) && (ySizeMM >= Flyway.S3A.SizeY))
                        layoutGrid[i].FlywayType = Flyway.S3A;
                    else if ((xSizeMM >= Flyway.S4AN_X.SizeX) && (ySizeMM >= Flyway.S4AN_X.SizeY))
                        layoutGrid[i].FlywayType = Flyway.S4AN_X;
                    else if ((xSizeMM >= Flyway.S4AN_Y.SizeX) && (ySizeMM >= Flyway.S4AN_Y.SizeY))
                        layoutGrid[i].FlywayType = Flyway.S4AN_Y;
                    else if ((xSizeMM >= Flyway.S3AN_X.SizeX) && (ySizeMM >= Flyway.S3AN_X.SizeY))
                        layoutGrid[i].FlywayType = Flyway.S3AN_X;
                    else if ((xSizeMM >= Flyway.S3AN_Y.SizeX) && (ySizeMM >= Flyway.S3AN_Y.SizeY))
                        layoutGrid[i].FlywayType = Flyway.S3AN_Y;
                }
            }
            else if (PMCompatibility.IsMultiGapsSupported)
            {
                float[] g;
                DecoderRtn = _ucDecoder.ReadArray(inputUC, "flw-gcfg-gap", out g, "0-0-0");
                layoutBase.gapXPosition = g[0];
            }
            else
            {
                //Not accroding to doc but according to actual code... oh well...
                float g;
                DecoderRtn = _ucDecoder.ReadVariable(inputUC, "sys-gap", out g, "0");
                layoutBase.gapXPosition = g;
            }

            int[] ZoneXIDs;
            // Multi-part images store zone XIDs directly as one array. Older images keep each
            // flyway's zone XID in slot 127 of its flw-config-data block.
            if(PMCompatibility.IsMultiPartConfigurationSupported)
                DecoderRtn = _ucDecoder.ReadArray(inputUC, "zone-xidZ-xid", out ZoneXIDs, "0");
            else
            {
                // For each flyway ID flwIDs[i], the grid entry with that Logic_ID is found, and
                // the XID is read from that position's slot 127 into ZoneXIDs at the same
                // position. Positions that no flwID matches keep 0.
                ZoneXIDs = new int[flwNo];

                for (int i = 0; i < layoutBase.flywayCount; i++)
                {
                    for (int j = 0; j < layoutBase.flywayCount; j++)
                    {
                        if (flwIDs[i] != layoutGrid[j].Logic_ID) continue;
                        
                        int zoneXID;
                        DecoderRtn = _ucDecoder.ReadVariable(inputUC, "flw-config-data", out zoneXID, string.Format("0-{0}-127", j));
                        ZoneXIDs[j] = zoneXID;
                        break;
                    }
                }
            }
            
            // ZoneXIDs must hold at least flwNo entries, which the multi-part array read has to
            // provide.
            for (int i = 0; i < flwNo; i++)
                layoutGrid[i].ZoneXID = ZoneXIDs[i];

            // Up to 50 province slots are scanned. Each slot lists nFlw flyway IDs under four-part
            // indices "0-i-j-0", and the matching flyways get ProvinceID i+1.
            if (PMCompatibility.IsFlywayProvinceAvailable)
            {
                for (int i = 0; i < 50; i++)
                {
                    int nFlw;
                    // An empty province slot reads nFlw = 0, so its inner loop does nothing.
                    DecoderRtn = _ucDecoder.ReadVariable(inputUC, "flw-prov-nFlw", out nFlw, "0-" + i.ToString() + "-0");

                    List<int> flwIDInPCS = new List<int>();
                    for (int j = 0; j < nFlw; j++)
                    {
                        int flwID;
                        DecoderRtn = _ucDecoder.ReadVariable(inputUC, "flw-prov-cfg-flwID", out flwID, "0-" + i.ToString() + "-" + j.ToString() + "-0");
                        flwIDInPCS.Add(flwID);
                    }

                    // A flyway listed in several provinces ends up with the highest slot number,
                    // because later slots overwrite earlier ones.
                    foreach (var flw in layoutGrid.Where(x => flwIDInPCS.Contains(x.Logic_ID)).ToList())
                        flw.ProvinceID = i + 1;
                }
            }
            else
            {
                // ProvinceID 0 marks flyways outside any province.
                for (int i = 0; i < flwNo; i++)
                    layoutGrid[i].ProvinceID = 0;
            }
        }

        /// <summary>
        /// Builds one FlywayLinkParams per tile from the base flw-config entries, in position
        /// order. Where provinces exist, it then overlays each province's path data on top.
        /// </summary>
        internal void DecodeFlwLinkParamsFromUCDesc(byte[] inputUC, out List<FlywayLinkParams> flywayLinkParams)
        {
            if (_ucDecoder == null)
                throw new ArgumentNullException("Decoders not initialized!");

            flywayLinkParams = new List<FlywayLinkParams>();
            //First we load all parameters in the "zone preset", which is basically same repeat across all provinces.
            int linknum;
            // The link count is the tile count, so the list has one entry per flyway position.
            DecoderRtn = _ucDecoder.ReadVariable(inputUC, "sys-max_tile", out linknum, "0");

            for (int i = 0; i < linknum; i++)
            {
                var flw = new FlywayLinkParams();

                var str = "0" + "-" + i.ToString() + "-" + "0";
                DecoderRtn = _ucDecoder.ReadVariable(inputUC, "flw-config-flwID", out flw.flwID, str);
                DecoderRtn = _ucDecoder.ReadVariable(inputUC, "flw-config-nodeID", out flw.nodeID, str);
                DecoderRtn = _ucDecoder.ReadVariable(inputUC, "flw-config-clusterID", out flw.clusterID, str);
                DecoderRtn = _ucDecoder.ReadVariable(inputUC, "flw-config-stepNum", out flw.stepNum, str);
                // The whole data block is read as one array; later province steps are written into
                // it by index.
                DecoderRtn = _ucDecoder.ReadArray(inputUC, "flw-config-data", out flw.data, str);

                flywayLinkParams.Add(flw);
            }

            if (PMCompatibility.IsFlywayProvinceAvailable)
            {
                //Now we start to read parameters for "province", basically code need to read all possible provinces and all possible flwIDs within the province. Then we try to get the index from flywayLinkParams
                for (int i = 0; i < 50; i++)
                {
                    int nFlw;
                    // The province count nFlw bounds the member loop. The member entries use
                    // four-part indices "0-i-j-0", matching DecodeFlwSettingsFromUCDesc.
                    DecoderRtn = _ucDecoder.ReadVariable(inputUC, "flw-prov-nFlw", out nFlw, "0-" + i.ToString() + "-0");
                    for (int j = 0; j < nFlw; j++)
                    {
                        int flwID, nodeID, relSteps, absSteps;
                        DecoderRtn = _ucDecoder.ReadVariable(inputUC, "flw-prov-cfg-flwID", out flwID, "0-" + i.ToString() + "-" + j.ToString() + "-0");
                        DecoderRtn = _ucDecoder.ReadVariable(inputUC, "flw-prov-cfg-nodeID", out nodeID, "0-" + i.ToString() + "-" + j.ToString() + "-0");
                        DecoderRtn = _ucDecoder.ReadVariable(inputUC, "flw-prov-cfg-relSteps", out relSteps, "0-" + i.ToString() + "-" + j.ToString() + "-0");
                        DecoderRtn = _ucDecoder.ReadVariable(inputUC, "flw-prov-cfg-absSteps", out absSteps, "0-" + i.ToString() + "-" + j.ToString() + "-0");
                        int[] full_int_data;
                        DecoderRtn = _ucDecoder.ReadArray(inputUC, "flw-prov-cfg-data", out full_int_data, "0-" + i.ToString() + "-" + j.ToString() + "-0");

                        // Province entries are matched to the base list by flyway ID; Find returns
                        // null when no base entry has that ID.
                        var flwLink = flywayLinkParams.Find(x => x.flwID == flwID);
                        // relSteps values are placed after the existing stepNum steps, and then
                        // stepNum becomes absSteps. Example: stepNum 3 and relSteps 2 copy
                        // full_int_data[0..1] into data[3] and data[4], then stepNum takes
                        // absSteps.
                        for (int k = 0; k < relSteps; k++)
                            flwLink.data[flwLink.stepNum + k] = full_int_data[k];
                        flwLink.stepNum = absSteps;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the border ID, sync config and edge control arrays for each tile position and
        /// builds four SingleEdgeInfo entries per flyway, with flwID set to position plus one.
        /// </summary>
        internal void DecodeFlwBorderSettingsFromUCDesc(byte[] inputUC, out List<FlywayEdgesInfo> edgesInfo)
        {
            int flwNo;
            DecoderRtn = _ucDecoder.ReadVariable(inputUC, "sys-max_tile", out flwNo, "0");
            edgesInfo = new List<FlywayEdgesInfo>();
            for (int i = 0; i < flwNo; i++)
            {
                var flwEdgesInfo = new FlywayEdgesInfo();

                int[] bdIDs;
                DecoderRtn = _ucDecoder.ReadArray(inputUC, "flw-edge-bdID", out bdIDs, $"0-{i}-0");
                int[] edgeSyncConfigs;
                DecoderRtn = _ucDecoder.ReadArray(inputUC, "flw-edge-sCfg", out edgeSyncConfigs, $"0-{i}-0");
                int[] edgeCtrls;
                DecoderRtn = _ucDecoder.ReadArray(inputUC, "flw-edge-eCtrl", out edgeCtrls, $"0-{i}-0");

                flwEdgesInfo.flwID = i + 1;
                // Edges are indexed 0 to 3 and cast to EDGEDIRECTION, so slot j of each of the
                // three decoded arrays describes the same edge.
                flwEdgesInfo.edges = new SingleEdgeInfo[4];
                for (int j = 0; j < 4; j++)
                {
                    flwEdgesInfo.edges[j] = new SingleEdgeInfo((EDGEDIRECTION)j);
                    flwEdgesInfo.edges[j].borderID = bdIDs[j];
                    // The sync and control codes are cast to their enums without range checks, so
                    // unknown codes carry through as raw values.
                    flwEdgesInfo.edges[j].borderSyncType = (EDGESYNC)edgeSyncConfigs[j];
                    flwEdgesInfo.edges[j].edgeType = (EDGETYPE)edgeCtrls[j];
                }
                edgesInfo.Add(flwEdgesInfo);
            }
        }

        /// <summary>
        /// Reads the user origin offsets and rotation type directly into the fields of a new
        /// FlywayOriginInfo.
        /// </summary>
        internal void DecodeFlwOriginSettingsFromUCDesc(byte[] inputUC, out FlywayOriginInfo originInfo)
        {
            originInfo = new FlywayOriginInfo();
            if (_ucDecoder == null)
                throw new ArgumentNullException("Decoders not initialized!");

            DecoderRtn = _ucDecoder.ReadVariable(inputUC, "sys-uOrigin-x", out originInfo.xOffsetM, "0");
            DecoderRtn = _ucDecoder.ReadVariable(inputUC, "sys-uOrigin-y", out originInfo.yOffsetM, "0");
            DecoderRtn = _ucDecoder.ReadVariable(inputUC, "sys-uOrigin-rot", out originInfo.rotationType, "0");
        }

        /// <summary>
        /// Needs both decoders. Most values come from the UC image and the XY limits from the FC
        /// image. The XY defaults come from either image, depending on multi-part support.
        /// </summary>
        internal void DecodeXbotSettingsFromUCDesc(byte[] inputUC, byte[] inputFC, out PMXbotConfig config)
        {
            config = new PMXbotConfig();

            if (_fcDecoder == null || _ucDecoder == null)
                throw new ArgumentNullException("Decoders not initialized!");

            DecoderRtn = _ucDecoder.ReadVariable(inputUC, "sys-max_mover", out config.XbotCount, "0");
            // The type entry name is converted for pre-114 controllers. When detection type is
            // configurable, this value is replaced further down.
            DecoderRtn = _ucDecoder.ReadVariable(inputUC, PMCXmlNamingCompatConv("mm-mtype"), out config.XbotType, "0");

            double[] Homes;
            DecoderRtn = _ucDecoder.ReadArray(inputUC, "mc-home", out Homes, "0");
            // mc-home holds [Z, RX, RY, RZ]. Each value is multiplied by 1000 into its Default
            // field, e.g. 0.0015 becomes 1.5.
            config.DefaultZmm = Homes[0] * 1000.0;
            config.DefaultRXmr = Homes[1] * 1000.0;
            config.DefaultRYmr = Homes[2] * 1000.0;
            config.DefaultRZmr = Homes[3] * 1000.0;

            double[] MaxVelocity;
            // Velocity limits are copied without scaling, unlike the home values above.
            DecoderRtn = _ucDecoder.ReadArray(inputUC, "mc-limit-vmax", out MaxVelocity, "0");
            config.MaxZSpeed = MaxVelocity[0];
            config.MaxRxySpeed = MaxVelocity[1];
            config.MaxRxySpeed = MaxVelocity[2];
            config.MaxRzSpeed = MaxVelocity[3];

            DecoderRtn = _ucDecoder.ReadVariable(inputUC, "mc-cg_factor", out config.CGScalingFactor, "0");

            //Default
            //Especially for default move, we do need full precision
            if (PMCompatibility.IsMultiPartConfigurationSupported)
            {
                // Multi-part images keep the XY defaults in the UC image, read under these names
                // without conversion.
                DecoderRtn = _ucDecoder.ReadVariable(inputUC, "mc-dft-ladef", out config.DefaultXYAccelRO, "0");
                DecoderRtn = _ucDecoder.ReadVariable(inputUC, "mc-dft-lvdef", out config.DefaultXYSpeedRO, "0");
            }
            else
            {
                // Older images read the XY defaults from the FC image, with the names converted
                // for the controller version.
                DecoderRtn = _fcDecoder.ReadVariable(inputFC, PMCXmlNamingCompatConv("mc-dft-ladef"), out config.DefaultXYAccelRO, "0");
                DecoderRtn = _fcDecoder.ReadVariable(inputFC, PMCXmlNamingCompatConv("mc-dft-lvdef"), out config.DefaultXYSpeedRO, "0");
            }
            // The XY limits are always read from the FC image, whatever the compatibility flags.
            DecoderRtn = _fcDecoder.ReadVariable(inputFC, "xbot-limit-lamax", out config.MaxXYAccelRO, "0");
            DecoderRtn = _fcDecoder.ReadVariable(inputFC, "xbot-limit-lvmax", out config.MaxXYSpeedRO, "0");

            DecoderRtn = _ucDecoder.ReadVariable(inputUC, "mc-emergAcc", out config.MaxEstopAccel, "0");

            if (PMCompatibility.IsXbotDetectionTypeConfigurable)
            {
                int detectionTypeVariable;
                // The mode packs the xbot type in the low byte and a detectable flag at 0x10000.
                // Example: 0x10003 gives XbotType 3 and DetectionType 3, while 0x00003 gives
                // XbotType 3 and DetectionType -1.
                DecoderRtn = _ucDecoder.ReadVariable(inputUC, "sys-detectionMode", out detectionTypeVariable, "0");

                // Negative codes are clamped to 0 before splitting, which yields type 0 and
                // DetectionType -1.
                if (detectionTypeVariable < 0) detectionTypeVariable = 0;
                config.XbotType = detectionTypeVariable & 0xFF; //Get XBOT type by removing top 2Bytes
                config.DetectionType = ((detectionTypeVariable / 0x10000) > 0) ? config.XbotType : -1; //Detection type is the same as Xbot type if >= 0x10000
            }

            //Default orientation
            if (PMCompatibility.IsDetectionDefaultOrientationAvailable)
            {
                // The default orientation is kept in the mc-reserved entry.
                DecoderRtn = _ucDecoder.ReadVariable(inputUC, "mc-reserved", out config.DefaultOrientationType, "0");
            }
        }

        /// <summary>
        /// Returns the feedback axis IDs with zero entries removed.
        /// </summary>
        internal void DecodeFeedbackSettingsFromUCDesc(byte[] inputUC, out int[] fbInfo)
        {
            if (_ucDecoder == null)
                throw new ArgumentNullException("Decoders not initialized!");

            int[] axisIDRaw;
            // Zeros are dropped and order is kept, e.g. {3,0,5,0,0,0,0} gives {3,5}. This matches
            // the non-zero count that UpdateFeedbackSettings writes.
            DecoderRtn = _ucDecoder.ReadArray(inputUC, "stm-fb-axisID", out axisIDRaw, "0");

            //Remove 0s from array
            fbInfo = axisIDRaw.Where(x => x != 0).ToArray();
        }

        /// <summary>
        /// Maps a raw trajectory image onto a TM4ATrajConfig. It then rebuilds each trajectory's
        /// points per axis from consecutive buffers of up to 1024 points.
        /// </summary>
        internal void DecodeTrajectorySettingsFromFCDesc(byte[] inputTraj, out PMTrajectoryData[] trajSettings)
        {
            //Pin memory and translate TM
            System.Runtime.InteropServices.GCHandle pinnedTraj = System.Runtime.InteropServices.GCHandle.Alloc(inputTraj, System.Runtime.InteropServices.GCHandleType.Pinned);
            // The array is pinned so the GC cannot move it while PtrToStructure reads from its
            // address. The handle is freed right after the copy, and the input must be at least as
            // long as the structure.
            var traj = (TM4ATrajConfig)System.Runtime.InteropServices.Marshal.PtrToStructure(pinnedTraj.AddrOfPinnedObject(), typeof(TM4ATrajConfig));
            pinnedTraj.Free();

            // One output entry is made for each trajectory counted in the header.
            trajSettings = new PMTrajectoryData[traj.trajNum];
            for (int i = 0; i < traj.trajNum; i++)
            {
                trajSettings[i].trajID = traj.head[i].trajID;
                trajSettings[i].timeIntervalSecs = traj.head[i].interval;
                trajSettings[i].motionAxisMode = traj.head[i].axisType;
                // The description array is resized to the label length and then filled from it.
                Array.Resize(ref trajSettings[i].description, traj.head[i].label.Length);
                Array.Copy(traj.head[i].label, trajSettings[i].description, traj.head[i].label.Length);
                // There are seven axis flags, and each listed axisID turns on its slot, so axis
                // IDs must lie in 0 to 6.
                trajSettings[i].activeAxis = new bool[7];
                for (int j = 0; j < traj.head[i].axisNum; j++)
                    trajSettings[i].activeAxis[traj.head[i].axisID[j]] = true;

                int trajLen = traj.head[i].len;
                int axisNum = traj.head[i].axisNum;
                // Points are allocated once per trajectory. Each axis loop below writes its own
                // posData slot in every point.
                trajSettings[i].trajPoints = new PM7DofData[trajLen];
                
                for (int j = 0; j < axisNum; j++)
                {
                    int indexToDataArray = traj.head[i].axisID[j];
                    int indexToFC = traj.head[i].bufID[j];
                    int bufIndex = indexToFC;
                    // The number of chained buffers per axis is the ceiling of trajLen / 1024,
                    // e.g. trajLen 2500 gives 2499 / 1024 + 1 = 3.
                    int linkedBuffers = (trajLen - 1) / 1024 + 1;
                    int reconstructIndex = 0;

                    for (int b = 0; b < linkedBuffers; b++)
                    {
                        // This buffer holds the points still left, capped at 1024; for trajLen
                        // 2500 the three buffers give 1024, 1024 and 452.
                        int currentBufLen = trajLen - ((bufIndex - indexToFC) * 1024);
                        if (currentBufLen > 1024)
                            currentBufLen = 1024;

                        for (int dataIndex = 0; dataIndex < currentBufLen; dataIndex++)
                        {
                            // reconstructIndex runs on across buffers, so the points land in order
                            // in trajPoints.
                            trajSettings[i].trajPoints[reconstructIndex].posData[indexToDataArray] = traj.buf[bufIndex].points[dataIndex];
                            reconstructIndex++;
                        }
                        bufIndex++;
                    }
                }
            }
        }

        #endregion

        #region Special decoding

        /// <summary>
        /// Special method to decode values to be used in finalizing, should feed in correct full decoded UC desc
        /// </summary>
        /// <param name="inputUC">decompressedUCDesc, with [sys-max_mover] set</param>
        public void GetHomePositions(ref byte[] inputUC, ref SingleXbotHomeData[] xbotHomePos)
        {
            if (_ucDecoder == null)
                throw new ArgumentNullException("Decoders not initialized!");

            double[] X;
            double[] Y;
            int[] XbotType;
            // Multi-part images hold one type per xbot. Older images hold one system type and
            // separate home arrays.
            if (PMCompatibility.IsMultiPartConfigurationSupported)
            {
                DecoderRtn = _ucDecoder.ReadArray(inputUC, "mm-x", out X, "0");
                DecoderRtn = _ucDecoder.ReadArray(inputUC, "mm-y", out Y, "0");
                DecoderRtn = _ucDecoder.ReadArray(inputUC, "mm-mtype", out XbotType, "0");
            }
            else
            {
                DecoderRtn = _ucDecoder.ReadArray(inputUC, "mm-home-x", out X, "0");
                DecoderRtn = _ucDecoder.ReadArray(inputUC, "mm-home-y", out Y, "0");
                int mxXbotDefType;
                // "sys-mtype" is not one of the converted names, so it is read as written.
                DecoderRtn = _ucDecoder.ReadVariable(inputUC, PMCXmlNamingCompatConv("sys-mtype"), out mxXbotDefType, "0");
                int xbots;
                DecoderRtn = _ucDecoder.ReadVariable(inputUC, "sys-max_mover", out xbots, "0");
                // The single type is repeated sys-max_mover times to give a per-xbot array.
                XbotType = Enumerable.Repeat(mxXbotDefType, xbots).ToArray();
            }

            // The output length follows the X array, not the xbot count.
            xbotHomePos = new SingleXbotHomeData[X.Length];
            for (int i = 0; i < X.Length; i++)
            {
                xbotHomePos[i] = new SingleXbotHomeData();
                xbotHomePos[i].HomeXmm = X[i] * 1000.0;
                xbotHomePos[i].HomeYmm = Y[i] * 1000.0;
                xbotHomePos[i].XbotID = i + 1;
                // Type codes are mapped with the SERIES3 series.
                xbotHomePos[i].XbotType = XBot.FromValue(XbotType[i], SYSTEM_SERIES.SERIES3);
            }
        }

        #endregion

        #region Update

        /// <summary>
        /// Writes the same entries as DecodeSystemSettings in the same order, with the same naming
        /// conversion.
        /// </summary>
        internal void UpdateSystemSettings(ref byte[] inputUC, PMSysConfig sys)
        {
            if (_ucDecoder == null)
                throw new ArgumentNullException("Decoders not initialized!");

            DecoderRtn = _ucDecoder.WriteVariable(inputUC, "sys-sim", sys.OperationMode, "0");
            DecoderRtn = _ucDecoder.WriteVariable(inputUC, "sys-mode", sys.ControlMode, "0");
            DecoderRtn = _ucDecoder.WriteVariable(inputUC, "sys-XIDMode", sys.XIDMode, "0");
            DecoderRtn = _ucDecoder.WriteVariable(inputUC, PMCXmlNamingCompatConv("sys-scanMode"), sys.XScanMode, "0");
            DecoderRtn = _ucDecoder.WriteVariable(inputUC, "sys-sysUnit", sys.SysUnitType, "0");
            DecoderRtn = _ucDecoder.WriteVariable(inputUC, "sys-fbus-type", sys.FieldbusType, "0");
            DecoderRtn = _ucDecoder.WriteVariable(inputUC, "sys-fbus-isSync", sys.SystemSyncMode, "0");
            DecoderRtn = _ucDecoder.WriteVariable(inputUC, "sys-fbus-iface", sys.FbInterfaceType, "0");
            DecoderRtn = _ucDecoder.WriteVariable(inputUC, "sys-fbus-dName", sys.FbDeviceName, "0");

            //Force EIP address to zero when sim system is reset to default value
            if (sys.EIPAddress.Length != 0)
                DecoderRtn = _ucDecoder.WriteArray(inputUC, "sys-fbus-IPAddr", sys.EIPAddress, "0");
            else
                DecoderRtn = _ucDecoder.WriteArray(inputUC, "sys-fbus-IPAddr", new int[4], "0");

            // When a feature flag is off, its entry is left as it already is in the image rather
            // than zeroed.
            if (PMCompatibility.IsPMCOperationModeSupported)
                DecoderRtn = _ucDecoder.WriteVariable(inputUC, "sys-pmcUP", sys.SysUpdatePeriod, "0");

            if (PMCompatibility.IsPMCCycleRatioConfigurable)
                DecoderRtn = _ucDecoder.WriteVariable(inputUC, "sys-fbus-nCycles", sys.nCycles, "0");
        }

        /// <summary>
        /// Writes the tile count and grid size, then per-flyway geometry in one of three layouts
        /// chosen by flags. It then writes the mapping arrays, zone IDs and link parameters, and
        /// finally the province count.
        /// </summary>
        internal void UpdateFlywayLayout(ref byte[] inputUC, PMFlywayLayoutBase layoutBase, FlywayGridPosition[] layoutGrid, FlywayLinkParams[] flywayLinkInfo)
        {
            if (_ucDecoder == null)
                throw new ArgumentNullException("Decoders not initialized!");

            DecoderRtn = _ucDecoder.WriteVariable(inputUC, "sys-max_tile", layoutBase.flywayCount, "0");
            DecoderRtn = _ucDecoder.WriteVariable(inputUC, "flw-layout-mcol", layoutBase.layoutXSize, "0");
            DecoderRtn = _ucDecoder.WriteVariable(inputUC, "flw-layout-mrow", layoutBase.layoutYSize, "0");

            if (PMCompatibility.IsFlywayLocationConfigurable)
            {
                foreach (var flw in layoutGrid)
                {
                    // In location-configurable images, each flyway's grid X and Y go into the
                    // gMode and filler entries at row Logic_ID - 1.
                    DecoderRtn = _ucDecoder.WriteVariable(inputUC, "flw-gcfg-gMode", flw.FlywayXGridPosition, String.Format("0-{0}-0", flw.Logic_ID - 1));
                    DecoderRtn = _ucDecoder.WriteVariable(inputUC, "flw-gcfg-filler", flw.FlywayYGridPosition, String.Format("0-{0}-0", flw.Logic_ID - 1));

                    //Get dimension X from flw.type
                    double x = flw.FlywayType.SizeX / 1000.0;
                    double y = flw.FlywayType.SizeY / 1000.0;

                    // The rectangle is rebuilt from the position plus the type size, the inverse
                    // of decoding; e.g. X 0.24 with SizeX 240 gives x1 = 0.48.
                    float[] full = new float[4] { (float)flw.FlywayXPositionM, (float)flw.FlywayYPositionM, (float)(flw.FlywayXPositionM + x), (float)(flw.FlywayYPositionM + y) };
                    DecoderRtn = _ucDecoder.WriteArray(inputUC, "flw-gcfg-gap", full, String.Format("0-{0}-0", flw.Logic_ID - 1));
                }
            }
            else if (PMCompatibility.IsMultiGapsSupported)
            {
                //Multi-line gaps
                float[] fullLine = new float[4] { (float)layoutBase.gapXPosition, ((float)layoutBase.gapXPosition), (0f), (0f)};

                // Every flyway gets the same line gap; gMode is 1 when the gap is positive and 0
                // otherwise.
                for (int i = 0; i < layoutBase.flywayCount; i++)
                {
                    DecoderRtn = _ucDecoder.WriteVariable(inputUC, "flw-gcfg-gMode", (layoutBase.gapXPosition > 0.0) ? 1 : 0, "0-" + i.ToString() + "-0");
                    DecoderRtn = _ucDecoder.WriteArray(inputUC, "flw-gcfg-gap", fullLine, "0-" + i.ToString() + "-0");
                }
            }
            else
            {
                //Ancient single string
                float ssgap = (float)layoutBase.gapXPosition;
                // Only a single scalar gap is stored in this layout.
                DecoderRtn = _ucDecoder.WriteVariable(inputUC, "sys-gap", ssgap, "0");
            }

            // The mapping arrays are padded with zeros to 200 entries; more than 200 flyways would
            // make Array.Copy throw.
            int[] col = new int[200];
            int[] row = new int[200];
            int[] cols = layoutGrid.Select(x => x.FlywayXGridPosition).ToArray();
            int[] rows = layoutGrid.Select(x => x.FlywayYGridPosition).ToArray();

            Array.Copy(cols, col, cols.Length);
            Array.Copy(rows, row, rows.Length);

            DecoderRtn = _ucDecoder.WriteArray(inputUC, "flw-layout-mapping-col", col, "0");
            DecoderRtn = _ucDecoder.WriteArray(inputUC, "flw-layout-mapping-row", row, "0");

            if (PMCompatibility.IsMultiPartConfigurationSupported)
            {
                //For multipart:
                DecoderRtn = _ucDecoder.WriteArray(inputUC, "zone-xidZ-xid", layoutGrid.Select(x => x.ZoneXID).ToArray(), "0");
                //Also try to sync up number of existing parts
                int numOfParts = layoutGrid.Where(x => x.ZoneXID > 0).Count();
                // The part count is the number of flyways with a positive zone XID, not the number
                // of distinct XIDs.
                DecoderRtn = _ucDecoder.WriteVariable(inputUC, "zone-xidZ-num", numOfParts, "0");
            }
            else
            {
                //Fill all flywayLogicIDs with corresponding zoneID sets
                //NOTE: Difference to MC side: We need to re-sort the zoneIDs WITH current index to be consistent with fwLogicID order
                //      - MC sort them but we don't...
                int[] zoneIDs = layoutGrid.OrderBy(x => x.Logic_ID).Select(x => x.ZoneXID).ToArray();

                // zoneIDs[i] is the zone of Logic_ID i+1 and goes into slot 127 of row i's data
                // block.
                for (int i = 0; i < layoutBase.flywayCount; i++)
                    DecoderRtn = _ucDecoder.WriteVariable(inputUC, "flw-config-data", zoneIDs[i], string.Format("0-{0}-{1}", i, 127));
            }
            // flywayLinkInfo must hold at least flywayCount entries, and row i takes entry i in
            // list order. In older images only the first 127 data values are written, so slot 127
            // keeps the zone ID written just above; that is why the zones are written before this
            // loop.
            for (int i = 0; i < layoutBase.flywayCount; i++)
            {
                DecoderRtn = _ucDecoder.WriteVariable(inputUC, "flw-config-flwID", flywayLinkInfo[i].flwID, "0-" + i + "-0");
                DecoderRtn = _ucDecoder.WriteVariable(inputUC, "flw-config-clusterID", flywayLinkInfo[i].clusterID, "0-" + i + "-0");
                DecoderRtn = _ucDecoder.WriteVariable(inputUC, "flw-config-nodeID", flywayLinkInfo[i].nodeID, "0-" + i + "-0");
                DecoderRtn = _ucDecoder.WriteVariable(inputUC, "flw-config-stepNum", flywayLinkInfo[i].stepNum, "0-" + i + "-0");
                //Before multipart the last entry holds the zone ID written above
                DecoderRtn = _ucDecoder.WriteArray(inputUC, "flw-config-data", PMCompatibility.IsMultiPartConfigurationSupported ? flywayLinkInfo[i].data : flywayLinkInfo[i].data.Take(127).ToArray(), "0-" + i + "-0");
            }

            if (PMCompatibility.IsFlywayProvinceAvailable)
            {
                // flw-nPCS is the number of distinct non-zero province IDs; e.g. IDs {0,1,1,3}
                // give 2.
                DecoderRtn = _ucDecoder.WriteVariable(inputUC, "flw-nPCS", layoutGrid.Where(x => x.ProvinceID != 0).Select(x => x.ProvinceID).Distinct().Count(), "0");
            }
        }

        /// <summary>
        /// Writes each flyway's edge arrays, then rebuilds the four border tables from the edges
        /// flagged as borders.
        /// </summary>
        internal void UpdateBorderLayout(ref byte[] inputUC, List<FlywayEdgesInfo> flywayEdges)
        {
            // Sorting by flwID makes row i belong to the i-th smallest flwID, whatever the list
            // order.
            var AllFlywayEdge = flywayEdges.OrderBy(x => x.flwID).ToArray();
            for (int i = 0; i < AllFlywayEdge.Length; i++)
            {
                var borderIDs = AllFlywayEdge[i].edges.Select(x => x.borderID).ToArray();
                var borderSyncModes = AllFlywayEdge[i].edges.Select(x => (int)x.borderSyncType).ToArray();
                var borderSyncTypes = AllFlywayEdge[i].edges.Select(x => (int)x.edgeType).ToArray();

                DecoderRtn = _ucDecoder.WriteArray(inputUC, "flw-edge-bdID", borderIDs, string.Format("0-{0}-0", i));
                DecoderRtn = _ucDecoder.WriteArray(inputUC, "flw-edge-sCfg", borderSyncModes, string.Format("0-{0}-0", i));
                DecoderRtn = _ucDecoder.WriteArray(inputUC, "flw-edge-eCtrl", borderSyncTypes, string.Format("0-{0}-0", i));
            }

            //Operations to MK-III end
            var allEdges = 
                from edge in flywayEdges
                from bitmapEdge in edge.edges
                select new
                {
                    // Flattens every flyway's edges into (flwID, borderID, direction, isBorder)
                    // records; the query runs again each time it is enumerated below.
                    flwID = edge.flwID,
                    borderID = bitmapEdge.borderID,
                    edge = bitmapEdge.edgeDirection,
                    isBorder = bitmapEdge.isBorder,
                };

            // Border IDs 1 to 4 map to table rows 0 to 3.
            for (int i = 1; i < 5; i++)
            {
                // Only edges flagged as borders count. Example: two flyways each with a border-2
                // edge give nEdges 2 in row 1, with their flwIDs and edge directions in matching
                // order.
                var currentBorder = allEdges.Where(x => (x.borderID == i) && (x.isBorder));
                if(currentBorder.Any())
                {
                    var flwIDArray = currentBorder.Select(x => x.flwID).ToArray();
                    var flwEdgeArray = currentBorder.Select(x => (int)x.edge).ToArray();

                    DecoderRtn = _ucDecoder.WriteVariable(inputUC, "flw-border-nEdges", currentBorder.Count(), String.Format("0-{0}-0", i - 1));
                    DecoderRtn = _ucDecoder.WriteArray(inputUC, "flw-border-flwID", flwIDArray, String.Format("0-{0}-0", i - 1));
                    DecoderRtn = _ucDecoder.WriteArray(inputUC, "flw-border-eIndex", flwEdgeArray, String.Format("0-{0}-0", i - 1));
                }
                else
                {
                    // An unused border is cleared with a zero count and 32 zeroed entries in each
                    // array.
                    DecoderRtn = _ucDecoder.WriteVariable(inputUC, "flw-border-nEdges", 0, String.Format("0 - {0}-0", i - 1));
                    DecoderRtn = _ucDecoder.WriteArray(inputUC, "flw-border-flwID", Enumerable.Repeat(0, 32).ToArray(), String.Format("0-{0}-0", i - 1));
                    DecoderRtn = _ucDecoder.WriteArray(inputUC, "flw-border-eIndex", Enumerable.Repeat(0, 32).ToArray(), String.Format("0-{0}-0", i - 1));
                }

            }
        }

        /// <summary>
        /// Writes the origin offsets and rotation type back under the names
        /// DecodeFlwOriginSettingsFromUCDesc reads.
        /// </summary>
        internal void UpdateFlywayOrigin(ref byte[] inputUC, FlywayOriginInfo originInfo)
        {
            if (_ucDecoder == null)
                throw new ArgumentNullException("Decoders not initialized!");

            DecoderRtn = _ucDecoder.WriteVariable(inputUC, "sys-uOrigin-x", originInfo.xOffsetM, "0");
            DecoderRtn = _ucDecoder.WriteVariable(inputUC, "sys-uOrigin-y", originInfo.yOffsetM, "0");
            DecoderRtn = _ucDecoder.WriteVariable(inputUC, "sys-uOrigin-rot", originInfo.rotationType, "0");
        }

        /// <summary>
        /// Returns a (direction, neighbour Logic_ID) pair for every grid neighbour of a provID
        /// member that has a different ProvinceID, including neighbours with ProvinceID 0.
        /// </summary>
        internal List<(EDGEDIRECTION, int)> FindAllProvinceEdges(int provID, IFlywaysLayoutInfo layoutInfo)
        {
            List<(EDGEDIRECTION, int)> outputInfo = new List<(EDGEDIRECTION, int)>();

            var lookupList = layoutInfo.GetFlywaysGridPositions();

            //Loop through all first-line flw in this province first to find out border
            foreach (var flw in lookupList.Where(x => x.ProvinceID == provID))
            {
                //Main logic form MC: flywayID is therefore determined by physical location
                int xg = flw.FlywayXGridPosition;
                int yg = flw.FlywayYGridPosition;

                //Find north edge
                var flwTopEdge = lookupList.Where(x => ((x.FlywayXGridPosition == xg) && ((x.FlywayYGridPosition) == yg - 1)));
                if (flwTopEdge.Any() && (flwTopEdge.First().ProvinceID != flw.ProvinceID))
                    outputInfo.Add((EDGEDIRECTION.NORTH, flwTopEdge.First().Logic_ID));

                //Find south edge
                var flwBottomEdge = lookupList.Where(x => ((x.FlywayXGridPosition == xg) && ((x.FlywayYGridPosition) == yg + 1)));
                if (flwBottomEdge.Any() && (flwBottomEdge.First().ProvinceID != flw.ProvinceID))
                    outputInfo.Add((EDGEDIRECTION.SOUTH, flwBottomEdge.First().Logic_ID));

                //Find east edge
                var flwRightEdge = lookupList.Where(x => ((x.FlywayXGridPosition == xg - 1) && ((x.FlywayYGridPosition) == yg)));
                if (flwRightEdge.Any() && (flwRightEdge.First().ProvinceID != flw.ProvinceID))
                    outputInfo.Add((EDGEDIRECTION.EAST, flwRightEdge.First().Logic_ID));

                //Find west edge
                var flwLeftEdge = lookupList.Where(x => ((x.FlywayXGridPosition == xg + 1) && ((x.FlywayYGridPosition) == yg)));
                if (flwLeftEdge.Any() && (flwLeftEdge.First().ProvinceID != flw.ProvinceID))
                    outputInfo.Add((EDGEDIRECTION.WEST, flwLeftEdge.First().Logic_ID));
            }

            // A member with other-province neighbours on several sides adds one pair per side. The
            // list is empty when the province has no members or no such neighbours.
            return outputInfo;
        }

        /// <summary>
        /// For each of 50 province slots, writes either nFlw = 0 or the province's master, members,
        /// path data and border edges.
        /// </summary>
        internal void UpdateFlywayProvince(ref byte[] inputUC, List<ProvinceConfig> provinceInfos, IFlywaysLayoutInfo layoutInfo)
        {
            if (_ucDecoder == null)
                throw new ArgumentNullException("Decoders not initialized!");

            //Write udpated config
            for (int i = 0; i < 50; i++)
            {
                //Locate province
                var currentProvince = provinceInfos.Where(x => x.provinceID == (i + 1)).FirstOrDefault();

                //Nothing, then we just override the flw-prov-nFlw to zero
                if (currentProvince == null)
                {
                    // For an empty slot only the count is cleared; its other entries stay as they
                    // are in the image.
                    DecoderRtn = _ucDecoder.WriteVariable(inputUC, "flw-prov-nFlw", 0, "0-" + i + "-0");
                    continue;
                }

                //Else we go through each config and override ID
                int index = currentProvince.provinceID - 1;//Index is zero-based
                // index always equals i here, because the province was found by provinceID == i +
                // 1.
                DecoderRtn = _ucDecoder.WriteVariable(inputUC, "flw-prov-mFlwID", currentProvince.provinceMasterInfo.LogicID, "0-" + index + "-0");
                DecoderRtn = _ucDecoder.WriteVariable(inputUC, "flw-prov-nFlw", currentProvince.linkInfo.Count, "0-" + index + "-0");

                int masterFlywayLink = currentProvince.provinceMasterInfo.DepthFromMaster;

                for (int j = 0; j < currentProvince.linkInfo.Count; j++)
                {
                    DecoderRtn = _ucDecoder.WriteVariable(inputUC, "flw-prov-cfg-flwID", currentProvince.linkInfo[j].LogicID, "0-" + index + "-" + j + "-0");
                    DecoderRtn = _ucDecoder.WriteVariable(inputUC, "flw-prov-cfg-nodeID", currentProvince.linkInfo[j].NodeIDZeroBased, "0-" + index + "-" + j + "-0");
                    DecoderRtn = _ucDecoder.WriteVariable(inputUC, "flw-prov-cfg-relSteps", currentProvince.linkInfo[j].DepthFromMaster, "0-" + index + "-" + j + "-0");
                    // absSteps is the member depth plus the master's depth; e.g. depth 2 under a
                    // master at depth 3 gives 5, which decoding later copies into stepNum.
                    DecoderRtn = _ucDecoder.WriteVariable(inputUC, "flw-prov-cfg-absSteps", currentProvince.linkInfo[j].DepthFromMaster + masterFlywayLink, "0-" + index + "-" + j + "-0");
                    DecoderRtn = _ucDecoder.WriteArray(inputUC, "flw-prov-cfg-data", currentProvince.linkInfo[j].PathDescription.Select(x => (int)x).ToArray(), "0-" + index + "-" + j + "-0");
                }

                //Still need to write border link info for each province
                var borderEdgeAffected = FindAllProvinceEdges(index + 1, layoutInfo);
                DecoderRtn = _ucDecoder.WriteVariable(inputUC, "flw-prov-border-nEdges", borderEdgeAffected.Count, "0-" + index + "-0");
                DecoderRtn = _ucDecoder.WriteArray(inputUC, "flw-prov-border-flwID", borderEdgeAffected.Select(x => x.Item2).ToArray(), "0-" + index + "-0");
                DecoderRtn = _ucDecoder.WriteArray(inputUC, "flw-prov-border-eIndex", borderEdgeAffected.Select(x => (int)x.Item1).ToArray(), "0-" + index + "-0");
            }
        }

        /// <summary>
        /// Writes the xbot count, type, home offsets, defaults, limits and detection settings into
        /// the UC image only.
        /// </summary>
        internal void UpdateXbotSettings(ref byte[] inputUC, PMXbotConfig xbotConfig)
        {
            if (_ucDecoder == null)
                throw new ArgumentNullException("Decoders not initialized!");

            DecoderRtn = _ucDecoder.WriteVariable(inputUC, "sys-max_mover", xbotConfig.XbotCount, "0");
            // Multi-part images store one type per xbot, so the single type is repeated XbotCount
            // times; older images get a single value.
            int[] XbotTypeArray = Enumerable.Repeat(xbotConfig.XbotType, xbotConfig.XbotCount).ToArray();
            //Before V114 it is sys-mtype, one type for all of the Xbots
            DecoderRtn = PMCompatibility.IsMultiPartConfigurationSupported ? _ucDecoder.WriteArray(inputUC, PMCXmlNamingCompatConv("mm-mtype"), XbotTypeArray, "0")
                : _ucDecoder.WriteVariable(inputUC, PMCXmlNamingCompatConv("mm-mtype"), xbotConfig.XbotType, "0");

            double[] Homes = new double[]
            {
                xbotConfig.DefaultZmm,
                xbotConfig.DefaultRXmr,
                xbotConfig.DefaultRYmr,
                xbotConfig.DefaultRZmr,
            };
            // This is the inverse of decoding: each value is divided by 1000, e.g. 1.5 becomes
            // 0.0015.
            Homes = Homes.Select(x => x / 1000.0).ToArray();
            DecoderRtn = _ucDecoder.WriteArray(inputUC, "mc-home", Homes, "0");

            //Default
            if (PMCompatibility.IsMultiPartConfigurationSupported)
            {
                // Older images keep these defaults in the FC image, which this method does not
                // write.
                DecoderRtn = _ucDecoder.WriteVariable(inputUC, "mc-dft-ladef", xbotConfig.DefaultXYAccelRO, "0");
                DecoderRtn = _ucDecoder.WriteVariable(inputUC, "mc-dft-lvdef", xbotConfig.DefaultXYSpeedRO, "0");
            }

            //Max speed
            double[] maxSpeed = new double[]
            {
                xbotConfig.MaxZSpeed,
                xbotConfig.MaxRxySpeed,
                xbotConfig.MaxRxySpeed,
                xbotConfig.MaxRzSpeed,
            };

            DecoderRtn = _ucDecoder.WriteArray(inputUC, "mc-limit-vmax", maxSpeed, "0");

            DecoderRtn = _ucDecoder.WriteVariable(inputUC, "mc-cg_factor", xbotConfig.CGScalingFactor, "0");

            //Max Estop
            DecoderRtn = _ucDecoder.WriteVariable(inputUC, "mc-emergAcc", xbotConfig.MaxEstopAccel, "0");

            //Detectable Xbot Type
            if (PMCompatibility.IsXbotDetectionTypeConfigurable)
            {
                //Set XbotType correctly
                int detectionType = xbotConfig.XbotType;
                // Detection is encoded by adding 0x10000 when DetectionType is not -1. Type 3
                // marked detectable writes 0x10003, and otherwise 3, which decoding splits back
                // the same way.
                int setNonDetectable = (xbotConfig.DetectionType == -1) ? 0 : 0x10000;
                DecoderRtn = _ucDecoder.WriteVariable(inputUC, "sys-detectionMode", detectionType + setNonDetectable, "0");
            }

            //Default orientation
            if (PMCompatibility.IsDetectionDefaultOrientationAvailable)
            {
                DecoderRtn = _ucDecoder.WriteVariable(inputUC, "mc-reserved", xbotConfig.DefaultOrientationType, "0");
            }
        }

        internal void UpdateFeedbackSettings(ref byte[] inputUC, int[] feedbackSettings)
        {
            //PMC desc writer requires a full array (even unused) and will write at least 4 values in one time...
            if (_ucDecoder == null)
                throw new ArgumentNullException("Decoders not initialized!");

            // The array is padded with zeros to seven entries; more than seven entries would make
            // Array.Copy throw.
            int[] full_fb_axis = new int[7];
            Array.Copy(feedbackSettings, full_fb_axis, feedbackSettings.Length);
            // The axis count covers only non-zero IDs, matching what
            // DecodeFeedbackSettingsFromUCDesc returns.
            DecoderRtn = _ucDecoder.WriteVariable(inputUC, "stm-fb-axisNum", feedbackSettings.Where(x => x != 0).Count(), "0");
            DecoderRtn = _ucDecoder.WriteArray(inputUC, "stm-fb-axisID", full_fb_axis, "0");
        }

        #endregion

        #region Finalize
        /// <summary>
        /// [Finalize]: Update limits and home positions in UC desc
        /// </summary>
        /// <param name="InputUC"></param>
        /// <param name="flywaySize"></param>
        /// <param name="XOffset"></param>
        /// <param name="YOffset"></param>
        /// <param name="RzRotation"></param>
        internal void FinalizeUserSettings(ref byte[] InputUC, double flywaySize, int sim, int mtype, int max_mover, int max_tile, FlywayGridPosition[] layoutGrid, double XOffset, double YOffset, double RzRotation)
        {
            // These are fixed limit values written on every finalize, whatever the input.
            double[] maxAcc = new double[] { 1.0, 10.0, 10.0, 10.0 };
            DecoderRtn = _ucDecoder.WriteArray(InputUC, "mc-limit-amax", maxAcc, "0");

            //Finalize axis-ref-num to zero
            DecoderRtn = _ucDecoder.WriteVariable(InputUC, "axis-ref-bnum", 0, "0");

            //The following values are in XYR plane
            double[] homeX = new double[max_mover];
            double[] homeY = new double[max_mover];

            //Default position. Force override even during MTSim run.
            //This is to consider the case where users are starting from default system and allocate new xbots before finalizing. 
            //In simMode, we'll generate all maxTileNum grid
            //mtype==0 indicates special mode where there's only one variation of Xbot type within the system (i.e. all of Xbot are default)

            int[] flwXGrids = layoutGrid.Select(x => x.FlywayXGridPosition).ToArray();
            int[] flwYGrids = layoutGrid.Select(x => x.FlywayYGridPosition).ToArray();

            for (int i = 0; i < max_mover; i++)
            {
                // The quarter layout puts four xbots per flyway at the 1/4 and 3/4 points. With
                // flywaySize 0.24 and flyway 1 at grid (1,0), xbots 4 to 7 get x 0.30 or 0.42 and
                // y 0.06 or 0.18. layoutGrid needs at least ceil(max_mover / 4) entries.
                if ((mtype == 0) || (sim == 0))
                {
                    // grid = i / 4 picks the flyway by array position, so xbots 0 to 3 use
                    // layoutGrid[0], 4 to 7 use layoutGrid[1], and so on.
                    int grid = i / 4;
                    switch (i % 4)
                    {
                        case 0: //LT
                            homeX[i] = flwXGrids[grid] * flywaySize + flywaySize / 4;
                            homeY[i] = flwYGrids[grid] * flywaySize + flywaySize / 4;
                            break;
                        case 1: //RB
                            homeX[i] = flwXGrids[grid] * flywaySize + (flywaySize / 4) * 3;
                            homeY[i] = flwYGrids[grid] * flywaySize + (flywaySize / 4) * 3;
                            break;
                        case 2: //RT
                            homeX[i] = flwXGrids[grid] * flywaySize + (flywaySize / 4) * 3;
                            homeY[i] = flwYGrids[grid] * flywaySize + flywaySize / 4;
                            break;
                        case 3: //LB
                            homeX[i] = flwXGrids[grid] * flywaySize + flywaySize / 4;
                            homeY[i] = flwYGrids[grid] * flywaySize + (flywaySize / 4) * 3;
                            break;
                        default:
                            break;
                    }
                }
                else if (i < max_tile) //Only external mode will follow tiles
                {
                    homeX[i] = flwXGrids[i] * flywaySize + flywaySize / 2;
                    homeY[i] = flwYGrids[i] * flywaySize + flywaySize / 2;
                }
            }

            //First transform to target position in user's coordinate system
            for (int i = 0; i < max_mover; i++)
            {
                double homeZ = 0.0;
                // Each position, with Z starting at 0, is converted in place using the given
                // offsets and rotation.
                CoordHelper.PMCToUserCoord(ref homeX[i], ref homeY[i], ref homeZ, XOffset, YOffset, RzRotation);
            }

            // The same names as in GetHomePositions are chosen by multi-part support, so reading
            // back returns these positions.
            if (PMCompatibility.IsMultiPartConfigurationSupported)
            {
                DecoderRtn = _ucDecoder.WriteArray(InputUC, "mm-x", homeX, "0");
                DecoderRtn = _ucDecoder.WriteArray(InputUC, "mm-y", homeY, "0");
            }
            else
            {
                DecoderRtn = _ucDecoder.WriteArray(InputUC, "mm-home-x", homeX, "0");
                DecoderRtn = _ucDecoder.WriteArray(InputUC, "mm-home-y", homeY, "0");
            }
        }

        internal void UpdateHomePositionsAfterFinalizing(ref byte[] InputUC, SingleXbotHomeData[] xbotHomePos)
        {
            if (_ucDecoder == null)
                throw new ArgumentNullException("Decoders not initialized!");

            // Sorting by XbotID puts the xbot with the k-th smallest ID in slot k, whatever the
            // input order.
            var homePosOrdered = xbotHomePos.OrderBy(x => x.XbotID).ToArray();

            //Update the PMC desc
            double[] X = homePosOrdered.Select(x => x.HomeXmm / 1000.0).ToArray();
            double[] Y = homePosOrdered.Select(x => x.HomeYmm / 1000.0).ToArray();
            int[] XbotType = homePosOrdered.Select(x => (int)x.XbotType).ToArray();

            // Resizing to 150 fills the unused slots with 0; more than 150 entries would be
            // truncated.
            Array.Resize(ref X, 150);
            Array.Resize(ref Y, 150);
            Array.Resize(ref XbotType, 150);

            // Types are written only in multi-part images; older images keep a single system type,
            // which this method leaves as it is.
            if (PMCompatibility.IsMultiPartConfigurationSupported)
            {
                DecoderRtn = _ucDecoder.WriteArray(InputUC, "mm-x", X, "0");
                DecoderRtn = _ucDecoder.WriteArray(InputUC, "mm-y", Y, "0");
                DecoderRtn = _ucDecoder.WriteArray(InputUC, "mm-mtype", XbotType, "0");
            }
            else
            {
                DecoderRtn = _ucDecoder.WriteArray(InputUC, "mm-home-x", X, "0");
                DecoderRtn = _ucDecoder.WriteArray(InputUC, "mm-home-y", Y, "0");
            }
        }
        #endregion
    }
}
