/*
 * Turns the application's system, xbot, flyway-layout and feedback settings into one
 * LantaViaXMLConfig object graph, and writes and reads that graph as an XML file. On save,
 * GetXMLConfigObject fills the object and two parallel lists of (type, member name) pairs that
 * must be left out. CreateSerializerWithOverride turns those pairs into XmlIgnore overrides, so
 * members depend on PMCompatibility flags and on the data itself. On load, the file is checked
 * against PMSchema.xsd before it is deserialized, and its sections are wrapped in the XML loader
 * classes that implement the settings interfaces. Other helpers build default or basic config
 * objects, generate default xbot home positions, and remove explicit element Order from XML
 * attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;
using RALVEVIK.Configuration;
using PMLib;
using System.Reflection;

namespace RALVEVIK
{
    /// <summary>
    /// Stateless: every member is static, and each call builds its own serializer, overrides and
    /// config objects.
    /// </summary>
    internal class ConfigurationXMLWorker
    {
        #region Save Configuration To XML
        /// <summary>
        /// Save Configuration To XML
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="systemSettings"></param>
        /// <param name="xbotSettings"></param>
        /// <param name="layoutSettings"></param>
        public static void SaveConfigurationToXML(string filePath, ISystemSettingsInfo systemSettings,
                                                  IXbotSettingsInfo xbotSettings,
                                                  IFlywayFullSettings layoutSettings,
                                                  IUserFeedbackSettingsInfo feedbackSettings,
                                                  List<SingleXbotHomeData> homePositions = null)
        {
            try
            {
                // retrieve the config object
                LantaViaXMLConfig config = GetXMLConfigObject(systemSettings, xbotSettings, layoutSettings, feedbackSettings, homePositions, out List<Type> ignoreTypes, out List<string> ignoreMembers);
                // The serializer has to be built after GetXMLConfigObject returns, because that
                // call fills ignoreTypes and ignoreMembers. Some of those entries, such as NetNum,
                // border or gcfg, are decided only while the data is being read.
                XmlSerializer serializer = CreateSerializerWithOverride(typeof(LantaViaXMLConfig), ignoreTypes, ignoreMembers);

                // create an empty namespace for proper serialization
                XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
                // Mapping the empty prefix to the empty namespace stops XmlSerializer from adding
                // its default xmlns:xsi and xmlns:xsd declarations to the root element.
                namespaces.Add(string.Empty, string.Empty);

                XmlWriterSettings writerSettings = new XmlWriterSettings();
                // The writer encodes the file as Latin-1 and declares that encoding in the XML
                // prolog.
                writerSettings.Encoding = Encoding.GetEncoding("ISO-8859-1");
                writerSettings.Indent = true;
                writerSettings.NewLineOnAttributes = false;

                // XmlWriter.Create with a path creates the file or overwrites it, and disposing
                // the writer flushes the output. An exception from Serialize can therefore leave a
                // partly written file behind.
                using (XmlWriter writer = XmlWriter.Create(filePath, writerSettings))
                {
                    serializer.Serialize(writer, config, namespaces);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Builds an XmlSerializer for baseType in which every listed member is suppressed.
        /// ignoreTypes[i] and memberNames[i] form one pair, so memberNames needs at least as many
        /// entries as ignoreTypes whenever ignoreTypes is not null.
        /// </summary>
        public static XmlSerializer CreateSerializerWithOverride(Type baseType, List<Type> ignoreTypes = null, List<string> memberNames = null)
        {
            // create the XmlAttributeOverrides object to ignore specific settings
            XmlAttributeOverrides overrides = new XmlAttributeOverrides();
            // With no ignore list, the overrides object stays empty and the serializer behaves
            // like a plain one for baseType.
            if (ignoreTypes != null)
            {
                // One XmlAttributes instance with XmlIgnore set is shared by every override added
                // below.
                XmlAttributes ignoreAttributes = new XmlAttributes();
                ignoreAttributes.XmlIgnore = true;

                for(int i = 0; i < ignoreTypes.Count; i++)
                {
                    // each object should have a unique name unless the object is not a member of another object
                    if (string.IsNullOrEmpty(memberNames[i]))
                    {
                        // An empty member name adds the override at type level rather than
                        // suppressing a single member.
                        overrides.Add(ignoreTypes[i], ignoreAttributes);
                    }
                    else
                    {
                        // For example, the pair (XmlFlwLayout, "hasGap") drops only that field and
                        // leaves the rest of XmlFlwLayout serialized.
                        overrides.Add(ignoreTypes[i], memberNames[i], ignoreAttributes);
                    }
                }
            }

            return new XmlSerializer(baseType, overrides);
        }

        #endregion

        #region Load Configuration From XML
        /// <summary>
        /// Load Configuration From XML
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="systemSettings"></param>
        /// <param name="xbotSettings"></param>
        /// <param name="layoutSettings"></param>
        public static void LoadConfigurationFromXML(string filePath, 
                                                         out IUserSystemSettingsInfo systemSettings, 
                                                         out IXbotSettingsInfo xbotSettings,
                                                         out IFlywayFullSettings layoutSettings,
                                                         out IUserFeedbackSettingsInfo feedbackSettings,
                                                         out IUserXbotHomeInfo xbotHomeSettings,
                                                         out string warningMessage)
        {
            // retrieve the configuration object from the XML file
            XmlSerializer serializer = new XmlSerializer(typeof(LantaViaXMLConfig));

            // The schema path is relative to the process's current working directory, not to the
            // assembly location. Problems found while reading the schema go to the same callback
            // as document validation.
            XmlSchema schema = XmlSchema.Read(new XmlTextReader(System.IO.Directory.GetCurrentDirectory() + "//Configuration//PMSchema.xsd"), ValidationCallback);
            XmlSchemaSet schemaSet = new XmlSchemaSet();
            schemaSet.Add(schema);

            // set XmlReaderSettings property to trigger our custom schema
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.Schemas = schemaSet;
            settings.ValidationType = ValidationType.Schema;
            // Warnings are reported and identity constraints such as key or unique are enforced.
            // ValidationCallback throws on errors, which stops the read at the first invalid node.
            settings.ValidationFlags = XmlSchemaValidationFlags.ReportValidationWarnings | XmlSchemaValidationFlags.ProcessIdentityConstraints;
            settings.ValidationEventHandler += new ValidationEventHandler(ValidationCallback);

            LantaViaXMLConfig config;
            using (XmlReader reader = XmlReader.Create(filePath, settings))
            {
                // XmlSerializer wraps exceptions raised during deserialization, so a schema error
                // usually reaches the caller as an InvalidOperationException whose inner exception
                // is the validation exception.
                config = (LantaViaXMLConfig)serializer.Deserialize(reader);
            }

            // issue a warning if the XML required dummy data for compatibility
            if (config.flw.layout.hasGap != null)
            {
                warningMessage = "This configuration has been loaded but the format is outdated, please select \"Save to PC\" in the Kestrel Tool configuration window to update the configuration to the latest format";
            }
            else
            {
                warningMessage = "";
            }

            // construct the loader objects
            systemSettings = new SystemConfigLoaderXML(config.sys);

            // The xbot loader needs sys as well as mm and mc, so it can read system-level values
            // such as the series and the operation mode.
            xbotSettings = new XbotConfigLoaderXML(config.mm, config.mc, config.sys);

            layoutSettings = new FlywayConfigLoaderXML(config.sys, config.flw, config.zone);
            
            feedbackSettings = new FeedbackConfigLoaderXML(config.stm);

            // The home-position view is the same object as xbotSettings. The cast depends on
            // XbotConfigLoaderXML implementing IUserXbotHomeInfo and throws InvalidCastException
            // if it does not.
            xbotHomeSettings = (IUserXbotHomeInfo)xbotSettings;
        }
        #endregion

        #region helper functions
        public static LantaViaXMLConfig GetXMLConfigObject(ISystemSettingsInfo systemSettings, IXbotSettingsInfo xbotSettings,
                                           IFlywayFullSettings layoutSettings, IUserFeedbackSettingsInfo feedbackSettings, List<SingleXbotHomeData> homePositions, out List<Type> ignoreTypes, out List<string> ignoreMembers)
        {
            // Both lists are always appended as pairs, so index i in ignoreTypes belongs to index
            // i in ignoreMembers. Every block below adds one type and one name together.
            ignoreTypes = new List<Type>();
            ignoreMembers = new List<string>();
            // Each unavailable feature flag adds its member to the ignore list, so a controller
            // that lacks the feature never receives that XML element.
            if (!PMCompatibility.IsDetectionModeAddedToXML)
            {
                ignoreTypes.Add(typeof(XmlMM));
                ignoreMembers.Add("detection_type");
            }

            if(!PMCompatibility.IsS3ANFlywayAvailable)
            {
                ignoreTypes.Add(typeof(XmlFlwLayout));
                ignoreMembers.Add("flwType");
            }

            if (!PMCompatibility.IsSeries4SystemAvailable)
            {
                ignoreTypes.Add(typeof(XmlSys));
                ignoreMembers.Add("series");
            }

            if (!PMCompatibility.IsDetectionDefaultOrientationAvailable)
            {
                ignoreTypes.Add(typeof(XmlMC));
                ignoreMembers.Add("initOrient");
            }

            if(!PMCompatibility.IsLostPLCCommunicationConfigAvailable)
            {
                ignoreTypes.Add(typeof(XmlSysFBus));
                ignoreMembers.Add("LostCommConfig");
            }

            if (!PMCompatibility.IsFailFlywayModeConfigurationAvailable)
            {
                ignoreTypes.Add(typeof(XmlSys));
                ignoreMembers.Add("failFlwMode");
            }

            if (!PMCompatibility.IsSkipMasterCheckConfigAvailable)
            {
                ignoreTypes.Add(typeof(XmlFlwLayout));
                ignoreMembers.Add("skipMasterCheck");
            }

            if(!PMCompatibility.IsMaxOverhangConfigAvailable)
            {
                ignoreTypes.Add(typeof(XmlMC));
                ignoreMembers.Add("maxCfgOverhang");
            }

            // the following settings are always ignored
            ignoreTypes.Add(typeof(XmlMM));
            // mtype and hasGap are never written. On load, a non-null hasGap is how an outdated
            // file is detected.
            ignoreMembers.Add("mtype");
            ignoreTypes.Add(typeof(XmlFlwLayout));
            ignoreMembers.Add("hasGap");

            //=================================================================================
            #region Flyway Info
            //=================================================================================
            //FLYWAY PART:
            List<FlywayGridPosition> flywayPosList = layoutSettings.GetFlywaysGridPositions();
            // These three arrays are parallel to the flyway list, so entry i of each describes
            // flywayPosList[i]. They end up as mapping.col, mapping.row and flwType.
            int[] mapping_col = new int[flywayPosList.Count];
            int[] mapping_row = new int[flywayPosList.Count];
            int[] flw_type = new int[flywayPosList.Count];

            int flw_count = flywayPosList.Count;

            for (int i = 0; i < flywayPosList.Count; i++)
            {
                mapping_col[i] = flywayPosList[i].FlywayXGridPosition;
                mapping_row[i] = flywayPosList[i].FlywayYGridPosition;
                flw_type[i] = (int)flywayPosList[i].FlywayType;
            }
            #endregion

            // create the configuration object here
            LantaViaXMLConfig config = new LantaViaXMLConfig();

            #region system
            config.sys = new XmlSys();
            config.sys.series = systemSettings.GetSystemSeries();
            config.sys.sim = systemSettings.GetOperationMode();
            config.sys.XIDMode = systemSettings.GetXIDMode();
            config.sys.failFlwMode = systemSettings.GetFailFlywayMode();
            
            // fbus
            config.sys.fbus = new XmlSysFBus();
            config.sys.fbus.isSync = systemSettings.GetSystemSyncMode();
            config.sys.fbus.iface = systemSettings.GetFieldbusInterfaceType();
            config.sys.fbus.dName = systemSettings.GetFieldbusName();
            // NetNum is written only when the schema supports it and the fieldbus is generic
            // Ethernet. In every other case the member is left out rather than written as a
            // default value.
            if (PMCompatibility.IsNetworkNumberAddedToSchema && systemSettings.GetFieldbusType() == (int)FIELDBUS_TYPE.GENERIC_ETHERNET)
            {
                config.sys.fbus.NetNum = systemSettings.GetNetworkNumber();
            }
            else
            {
                ignoreTypes.Add(typeof(XmlSysFBus));
                ignoreMembers.Add("NetNum");
            }
            config.sys.fbus.IPAddr = systemSettings.GetEthernetIPAddress();
            config.sys.fbus.nCycles = systemSettings.GetPMCNumCycles();
            config.sys.fbus.LostCommConfig = systemSettings.GetLostCommunicationConfig();

            // ipconfig
            config.sys.PMCIPConfig = new XmlPMCIpConfig();
            /* IP Address */
            config.sys.PMCIPConfig.IPAddr = systemSettings.GetPMCIPAddress();
            /* Default Gateway  */
            config.sys.PMCIPConfig.Gateway = systemSettings.GetPMCGatewayAddress();
            /* Subnet  */
            config.sys.PMCIPConfig.Subnet = systemSettings.GetPMCSubnetAddress();

            // origin
            config.sys.uOrigin = new XmlSysUOrigin();
            // The origin values are copied into sys here, and the same offsets and rotation are
            // used again later to place the generated home positions.
            config.sys.uOrigin.x = layoutSettings.GetXOriginOffsetM();
            config.sys.uOrigin.y = layoutSettings.GetYOriginOffsetM();
            config.sys.uOrigin.rotation = layoutSettings.GetOriginRotationType();
            #endregion system


            #region mc
            config.mc = new XmlMC();
            config.mc.emergAcc = xbotSettings.GetMaxEStopAccel();

            config.mc.initOrient = xbotSettings.GetDefaultOrientationType();

            // default
            config.mc.dft = new XmlMCDefault();
            config.mc.dft.lvdef = xbotSettings.GetDefaultXYSpeed();
            config.mc.dft.ladef = xbotSettings.GetDefaultXYAccel();
            config.mc.home = new FourDof();
            config.mc.home.z = xbotSettings.GetDefaultZHeightmm() / 1000.0; // Convert to meters (XML value)
            if (PMCompatibility.IsMaxOverhangConfigAvailable)
            {
                double maxOverhang = xbotSettings.GetMaxCfgOverhangmm();
                // The factory limit depends on the series that was just stored in
                // config.sys.series, so this lookup has to come after the system section.
                double factoryMaxOverhang = ConfigurationLimits.GetFactoryMaxOverhangmm((SYSTEM_SERIES)config.sys.series);
                // A value equal to the factory limit, within 1e-6, is left out of the file. For
                // example, if the factory limit is 20 and the setting is 20, nothing is written; a
                // setting of 25 is written as 0.025.
                if (Math.Abs(maxOverhang - factoryMaxOverhang) < 1e-6)
                {
                    ignoreTypes.Add(typeof(XmlMC));
                    ignoreMembers.Add("maxCfgOverhang");
                }
                else
                {
                    config.mc.maxCfgOverhang = maxOverhang / 1000.0;
                }
            }

            // limit
            config.mc.limit = new XmlMCLimit();
            config.mc.limit.vmax = new FourDof();
            config.mc.limit.vmax.z = xbotSettings.GetMaxZSpeed();
            // Rx and Ry share a single speed limit, so both come from the same getter.
            config.mc.limit.vmax.rx = xbotSettings.GetMaxRxySpeed();
            config.mc.limit.vmax.ry = xbotSettings.GetMaxRxySpeed();
            config.mc.limit.vmax.rz = xbotSettings.GetMaxRzSpeed();
            #endregion mc


            #region mm
            //PLANARMOVERPART
            config.mm = new XmlMM();
            config.mm.detection_type = xbotSettings.GetDetectionType();
            config.mm.max_mover = xbotSettings.GetXbotCount();

            // detection_list is written only when the feature exists, the system is in offline
            // mode and detection_type is -1. In every other case the member is dropped.
            if(PMCompatibility.IsDetectionListAvailable && config.sys.sim == (int)OPERATION_MODE.OFFLINE && config.mm.detection_type == -1)
            {
                config.mm.detection_list = xbotSettings.GetDetectionList();
            }
            else
            {
                ignoreTypes.Add(typeof(XmlMM));
                ignoreMembers.Add("detection_list");
            }
            // With no explicit home list, every xbot is given the same type, and default positions
            // are generated from the flyway grid.
            if (homePositions == null)
            {
                config.mm.mover_type = Enumerable.Repeat(xbotSettings.GetXbotType(), xbotSettings.GetXbotCount()).ToArray();
                // 0.24 is the grid pitch passed to the generator. The generator works in the same
                // unit as the offsets, and its results go into home.x and home.y without
                // conversion.
                GenerateXbotHomePositions(layoutSettings, xbotSettings.GetXbotType(), xbotSettings.GetXbotCount(), 0.24, layoutSettings.GetXOriginOffsetM(), layoutSettings.GetYOriginOffsetM(), CoordHelper.EnumToRotAngle((FLYWAYROTATION)layoutSettings.GetOriginRotationType()), out double[] mmX, out double[] mmY);
                
                // some unnecessary linq usage done to convert double[] back to double[] here
                config.mm.home.x = mmX.Select(x => x).ToArray();
                config.mm.home.y = mmY.Select(x => x).ToArray();
            }
            else
            {
                // ensure that the home positions are sorted by XbotID
                SingleXbotHomeData[] homePositionsArr = homePositions.OrderBy(x => x.XbotID).ToArray();

                // Positions are stored in meters. For example, HomeXmm 360 becomes 0.36, and array
                // index i matches the i-th smallest XbotID.
                config.mm.home.x = homePositionsArr.Select(x => x.HomeXmm/1000.0).ToArray();
                config.mm.home.y = homePositionsArr.Select(x => x.HomeYmm/1000.0).ToArray();

                config.mm.mover_type = homePositionsArr.Select(x => (int)x.XbotType).ToArray();
            }
            #endregion mm

            #region flw
            //FLYWAY PART
            config.flw = new XmlFlw();
            config.flw.layout = new XmlFlwLayout();

            // Millimetres are converted to meters and rounded to three decimals. For example, a
            // GridSizemm of 240 becomes 0.24.
            config.flw.layout.gridSize = Math.Round((double)layoutSettings.GridSizemm / 1000.0, 3);
            config.flw.layout.mcol = layoutSettings.GetXDirectionFlywayCount();
            config.flw.layout.mrow = layoutSettings.GetYDirectionFlywayCount();
            config.flw.layout.flwCount = flw_count;
            // The first flyway flagged IsMasterNode supplies masterFlwID.
            config.flw.layout.masterFlwID = layoutSettings.GetFlywaysGridPositions().Where(x => x.IsMasterNode).FirstOrDefault().Logic_ID;
            // The setting is stored as an integer flag: true is written as 1 and false as 0.
            config.flw.layout.skipMasterCheck = layoutSettings.SkipMasterCheck != false ? 1 : 0;
            config.flw.layout.flwType = flw_type;

            config.flw.layout.mapping = new XmlLayoutMapping();
            config.flw.layout.mapping.col = mapping_col;
            config.flw.layout.mapping.row = mapping_row;

            config.zone = new XmlZone();
            config.zone.xidZ = new XmlZoneXidZ();
            // Only flyways with a non-zero ZoneXID count as zone members. flwID[k] and xid[k]
            // describe the same flyway.
            var zoneFlyways = layoutSettings.GetFlywaysGridPositions().Where(x => x.ZoneXID != 0);
            config.zone.xidZ.num = zoneFlyways.Count();
            // When no flyway has a zone, num is 0 and the flwID and xid arrays are not assigned.
            if (config.zone.xidZ.num > 0)
            {
                config.zone.xidZ.flwID = zoneFlyways.Select(x => x.Logic_ID).ToArray();
                config.zone.xidZ.xid = zoneFlyways.Select(x => x.ZoneXID).ToArray();
            }
            

            if (PMCompatibility.IsFlywayProvinceAvailable)
            {
                List<ProvinceConfig> provinceInfoList = layoutSettings.GetFlywayProvinceInfo();
                List<XmlFlwProvince> provinceArrayList = new List<XmlFlwProvince>();
                // Each province becomes one PowerSector entry that lists the logic IDs of its
                // linked flyways. With no provinces, the whole PowerSector member is dropped
                // instead of being written empty.
                if (provinceInfoList.Count > 0)
                {
                    foreach (ProvinceConfig p in provinceInfoList)
                    {
                        XmlFlwProvince provinceTemp = new XmlFlwProvince();
                        provinceTemp.sectorID = p.provinceID;
                        provinceTemp.sectorType = (int)p.provinceType;
                        provinceTemp.nFlw = p.linkInfo.Count;
                        provinceTemp.flwIDs = p.linkInfo.Select(x => x.LogicID).ToArray();
                        provinceArrayList.Add(provinceTemp);
                    }
                    config.flw.PowerSector = provinceArrayList.ToArray();

                    // sectorType is filled for every sector above, but it is only emitted when
                    // safety sectors are supported.
                    if (!PMCompatibility.IsSafetySectorAvailable)
                    {
                        ignoreTypes.Add(typeof(XmlFlwProvince));
                        ignoreMembers.Add("sectorType");
                    }
                }
                else
                {
                    ignoreTypes.Add(typeof(XmlFlw));
                    ignoreMembers.Add("PowerSector");
                }
            }
            else
            {
                ignoreTypes.Add(typeof(XmlFlw));
                ignoreMembers.Add("PowerSector");
            }

            if (PMCompatibility.IsBorderFeatureEnabled)
            {
                // now we need to construct the border objects from the raw data
                // first, concatenate the data of each flyway's edge settings
                // each c refers to a single edge description in per flyway
                // each p refers to all of the edge descriptions for a single flyway
                var allFlywayEdgeInfos = layoutSettings.GetFlywayEdgeInfos().SelectMany(p => p.edges.Select(c => new { p.flwID, c.borderID, c.edgeDirection, c.isBorder, c.borderSyncType }));
                // Only edges flagged isBorder count. Distinct keeps the first-seen order of border
                // IDs, and that order becomes the order of the border array.
                var distinctBordersIDs = allFlywayEdgeInfos.Where(x => x.isBorder).Select(x => x.borderID).Distinct();

                // disable this feature if there are no borders
                if (!distinctBordersIDs.Any())
                {
                    ignoreTypes.Add(typeof(XmlFlw));
                    ignoreMembers.Add("border");

                    // if multi-PMC emulation mode was selected and there are no borders configured then it shouldn't be multi-PMC
                    if (config.sys.sim == (int)OPERATION_MODE.ONLINE_SIMULATION_MULTI)
                    {
                        config.sys.sim = (int)OPERATION_MODE.ONLINE_SIMULATION;
                    }
                }
                // multi-pmc emulation mode must be selected if borders, otherwise it won't work
                else
                {
                    // The switch to multi-PMC emulation happens only when borders exist, the mode
                    // is plain online simulation and the multi mode is available. Other modes are
                    // kept as they are.
                    if (config.sys.sim == (int)OPERATION_MODE.ONLINE_SIMULATION && PMCompatibility.IsMultiPMCEmulationModeAvailable)
                    {
                        config.sys.sim = (int)OPERATION_MODE.ONLINE_SIMULATION_MULTI;
                    }
                }

                var borderCount = distinctBordersIDs.Count();
                // With no borders this is a zero-length array, but the border member has already
                // been put on the ignore list, so it is not written.
                config.flw.border = new XmlFlwBorder[borderCount];
                int borderIter = 0;
                foreach (var id in distinctBordersIDs)
                {
                    // construct the per border object
                    config.flw.border[borderIter] = new XmlFlwBorder();

                    // common data to all edge info objects
                    var borderEntries = allFlywayEdgeInfos.Where(x => (x.borderID == id) && x.isBorder);
                    var borderFlws = borderEntries.Select(x => x.flwID).ToArray();
                    var borderDirs = borderEntries.Select(x => (int)x.edgeDirection).ToArray();
                    var syncTypes = borderEntries.Select(x => (int)x.borderSyncType).ToArray();

                    config.flw.border[borderIter].borderID = id;
                    // numEdges, the borderEdge length and the loop bound all come from the same
                    // filtered entries, so they are always equal.
                    config.flw.border[borderIter].numEdges = borderDirs.Count();
                    config.flw.border[borderIter].borderEdge = new XmlEdgeInfo[borderFlws.Count()];

                    for (int i = 0; i < borderFlws.Count(); i++)
                    {
                        config.flw.border[borderIter].borderEdge[i] = new XmlEdgeInfo();
                        config.flw.border[borderIter].borderEdge[i].borderType = syncTypes[i];
                        config.flw.border[borderIter].borderEdge[i].flwID = borderFlws[i];
                        config.flw.border[borderIter].borderEdge[i].edgeDir = borderDirs[i];
                    }

                    borderIter++;
                }
            }
            else
            {
                ignoreTypes.Add(typeof(XmlFlw));
                ignoreMembers.Add("border");
            }

            #endregion flw

            #region stm
            //FEEDBACK PART
            config.stm = new XmlStm();
            config.stm.fb = new XmlStmFb();
            // axisID is the feedback list as an array, and axisNum is its length.
            config.stm.fb.axisID = feedbackSettings.GetFeedbackSettingsData().ToArray();
            config.stm.fb.axisNum = feedbackSettings.GetFeedbackSettingsData().Count;
            #endregion

            #region gcfg
            // if the layout has a gap
            if (layoutSettings.GetFlywaysGridPositions().Any(x => x.IsGapConfigured))
            {
                if (PMCompatibility.IsFlywayLocationConfigurable)
                {
                    List<FlywayGridPosition> flywaysList = layoutSettings.GetFlywaysGridPositions();
                    // One gap entry is written per flyway, indexed by Logic_ID - 1. This relies on
                    // logic IDs running from 1 to the flyway count with no repeats.
                    config.flw.gcfg = new XmlGapInfo[flywaysList.Count];
                    foreach (FlywayGridPosition flyway in flywaysList)
                    {
                        // we have to convert from 0 based index to logic ID here
                        config.flw.gcfg[flyway.Logic_ID - 1] = new XmlGapInfo();
                        config.flw.gcfg[flyway.Logic_ID - 1].gMode = 1; // fixed to 0.0-0.0 mode (describe area FROM 0,0 TO x,y), no coordinate definition mode available (this is the original design)
                        config.flw.gcfg[flyway.Logic_ID - 1].flwID = flyway.Logic_ID;
                        // The gap is a rectangle from the flyway position to that position plus
                        // its range including the gap. For example, a position of (0.24, 0) with
                        // ranges 0.25 and 0.24 gives [0.24, 0, 0.49, 0.24].
                        config.flw.gcfg[flyway.Logic_ID - 1].gap[0] = (float)flyway.FlywayXPositionM;
                        config.flw.gcfg[flyway.Logic_ID - 1].gap[1] = (float)flyway.FlywayYPositionM;
                        config.flw.gcfg[flyway.Logic_ID - 1].gap[2] = (float)flyway.FlywayXPositionM + (float)flyway.FlywayXRangeWithGapM;
                        config.flw.gcfg[flyway.Logic_ID - 1].gap[3] = (float)flyway.FlywayYPositionM + (float)flyway.FlywayYRangeWithGapM;
                    }
                }
                else // dummy data for older versions
                {
                    // Older controllers get a single gap entry that holds only the X gap position.
                    // When that position is 0, gcfg is dropped.
                    if (layoutSettings.FlywayGapXPositionmm != 0)
                    {
                        config.flw.gcfg = new XmlGapInfo[1];
                        config.flw.gcfg[0] = new XmlGapInfo();
                        config.flw.gcfg[0].gMode = 1;
                        // Millimetres are converted to meters. For example, 480 becomes 0.48.
                        config.flw.gcfg[0].gap[0] = (float)layoutSettings.FlywayGapXPositionmm / 1000.0f;
                    }
                    else
                    {
                        // Here the member name is added before the type, unlike the other pairs.
                        // The two lists still stay aligned by index.
                        ignoreMembers.Add("gcfg");
                        ignoreTypes.Add(typeof(XmlFlw));
                    }
                }
            }
            else
            {
                ignoreMembers.Add("gcfg");
                ignoreTypes.Add(typeof(XmlFlw));
            }
            #endregion gcfg

            return config;
        }

        /// <summary>
        /// Shared by schema loading and document validation. Warnings are only written to the
        /// console, while errors are written and then thrown, which aborts the read in progress.
        /// </summary>
        private static void ValidationCallback(object sender, ValidationEventArgs args)
        {
            if (args.Severity == XmlSeverityType.Warning)
            {
                Console.Write("WARNING: ");
                Console.WriteLine(args.Message);
            }
            else
            {
                if (args.Severity == XmlSeverityType.Error)
                {
                    Console.Write("ERROR: ");
                    Console.WriteLine(args.Message);
                    // The rethrown exception keeps the line and position reported by the
                    // validator, so the caller can point to the offending place in the XML.
                    throw new XmlSchemaValidationException(args.Message, args.Exception, args.Exception.LineNumber, args.Exception.LinePosition);
                }

            }
        }

        /// <summary>
        /// Generate Xbot Home Positions
        /// </summary>
        /// <param name="layoutSettings"></param>
        /// <param name="mtype"></param>
        /// <param name="max_mover"></param>
        /// <param name="flywaySize"></param>
        /// <param name="mmX"></param>
        /// <param name="mmY"></param>
        private static void GenerateXbotHomePositions(IUserFlywayLayoutInfo layoutSettings, 
                                                      int mtype,
                                                      int max_mover, 
                                                      double flywaySize, 
                                                      double XOffset, 
                                                      double YOffset,
                                                      double RzRotation,
                                                      out double[] mmX, 
                                                      out double[] mmY)
        {
            
            // Both arrays have one slot per xbot and start at 0.0. Any slot that the loop below
            // does not set stays 0.0 until the coordinate conversion.
            mmX = new double[max_mover];
            mmY = new double[max_mover];

            List<FlywayGridPosition> flywayPosList = layoutSettings.GetFlywaysGridPositions(); ;
            int[] mapping_col = flywayPosList.Select(x => x.FlywayXGridPosition).ToArray();
            int[] mapping_row = flywayPosList.Select(x => x.FlywayYGridPosition).ToArray();

            for (int i = 0; i < max_mover; i++)
            {
                // XPLRR xbots are packed four per flyway: xbot i goes on flyway i / 4, in the
                // quarter-point slot i % 4.
                if (mtype == (int)XBOT_TYPE.TYPE_XPLRR)
                {
                    int ith_flw = i / 4;

                    if (i % 4 == 0)
                    {
                        // The four slots are (1/4,1/4), (3/4,3/4), (3/4,1/4) and (1/4,3/4) of the
                        // flyway. For example, with a 0.24 pitch, xbot 0 on column 2, row 1 goes
                        // to x = 0.48 + 0.06 = 0.54, y = 0.24 + 0.06 = 0.30.
                        mmX[i] = mapping_col[ith_flw] * flywaySize + flywaySize / 4;
                        mmY[i] = mapping_row[ith_flw] * flywaySize + flywaySize / 4;

                    }
                    else if (i % 4 == 1)
                    {
                        mmX[i] = mapping_col[ith_flw] * flywaySize + flywaySize / 4 * 3;
                        mmY[i] = mapping_row[ith_flw] * flywaySize + flywaySize / 4 * 3;
                    }
                    else if (i % 4 == 2)
                    {
                        mmX[i] = mapping_col[ith_flw] * flywaySize + flywaySize / 4 * 3;
                        mmY[i] = mapping_row[ith_flw] * flywaySize + flywaySize / 4;

                    }
                    else if (i % 4 == 3)
                    {
                        mmX[i] = mapping_col[ith_flw] * flywaySize + flywaySize / 4;
                        mmY[i] = mapping_row[ith_flw] * flywaySize + flywaySize / 4 * 3;

                    }
                }
                else
                {
                    // not deal with i >= max_flw
                    if (i < flywayPosList.Count)
                    {
                        // Example: column 1, row 0 with a 0.24 pitch gives (0.36, 0.12).
                        mmX[i] = mapping_col[i] * flywaySize + flywaySize / 2;
                        mmY[i] = mapping_row[i] * flywaySize + flywaySize / 2;
                    }

                }
            }

            // now convert to user coordinates based on layout
            for(int i = 0; i < max_mover; i ++)
            {
                // The conversion takes a Z value by reference, so a throwaway zero is passed and Z
                // is discarded.
                double zdummy = 0.0;
                CoordHelper.PMCToUserCoord(ref mmX[i], ref mmY[i], ref zdummy, XOffset, YOffset, RzRotation);
            }
        }

        /// <summary>
        /// Returns a set of default objects filled with the default values for use in Load From XML
        /// </summary>
        /// <param name="systemSettings"></param>
        /// <param name="xbotSettings"></param>
        /// <param name="layoutSettings"></param>
        /// <param name="feedbackSettings"></param>
        /// <param name="xbotHomeSettings"></param>
        public static void GetDefaultXMLConfigSettings(out IUserSystemSettingsInfo systemSettings,
                                                       out IXbotSettingsInfo xbotSettings,
                                                       out IFlywayFullSettings layoutSettings,
                                                       out IUserFeedbackSettingsInfo feedbackSettings,
                                                       out IUserXbotHomeInfo xbotHomeSettings)
        {
            // The defaults come entirely from what a new LantaViaXMLConfig holds. It is wrapped in
            // the same loader classes as a loaded file, so callers see a loaded config and a
            // default config through the same interfaces.
            LantaViaXMLConfig config = new LantaViaXMLConfig();
            systemSettings = new SystemConfigLoaderXML(config.sys);
            xbotSettings = new XbotConfigLoaderXML(config.mm, config.mc, config.sys);
            layoutSettings = new FlywayConfigLoaderXML(config.sys, config.flw, config.zone);
            feedbackSettings = new FeedbackConfigLoaderXML(config.stm);
            xbotHomeSettings = (IUserXbotHomeInfo)xbotSettings;
        }

        /// <summary>
        /// This function allows for the serialization of a subset of config tool properties that are defined with an explicit Order, stripping that order
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static XmlAttributeOverrides CreateXmlOverridesWithoutOrder<T>()
        {
            // Only public instance fields of T are examined, because GetFields is called without
            // binding flags. Properties are not handled.
            var overrides = new XmlAttributeOverrides();

            foreach (var field in typeof(T).GetFields())
            {
                var attributes = new XmlAttributes();

                // An override replaces all XML attributes of a member. The loop therefore copies
                // every known XML attribute of the field, and the override is registered only if
                // at least one element or array attribute carried an Order.
                bool hasInclusiveAttributes = false;
                foreach (var attribute in field.GetCustomAttributes())
                {

                    if (attribute is XmlElementAttribute)
                    {
                        XmlElementAttribute elementAttribute = attribute as XmlElementAttribute;

                        // -1 is the value of Order when it is not set, so any other value means an
                        // explicit order was given.
                        var wasIgnored = elementAttribute.Order != -1;
                        if (wasIgnored)
                        {
                            // re-add the attributes without an order
                            var newElementAttribute = new XmlElementAttribute(field.Name)
                            {
                                DataType = elementAttribute.DataType,
                                Namespace = elementAttribute.Namespace,
                                IsNullable = elementAttribute.IsNullable,
                                Type = elementAttribute.Type
                            };

                            attributes.XmlElements.Add(newElementAttribute);
                            hasInclusiveAttributes = true;
                        }
                        else
                        {
                            // Attributes without an Order are kept as they are, so a field that
                            // has several XmlElement attributes still has all of them in the
                            // override.
                            attributes.XmlElements.Add(elementAttribute);
                        }
                    }
                    else if (attribute is XmlArrayAttribute)
                    {
                        XmlArrayAttribute arrayAttribute = attribute as XmlArrayAttribute;

                        var wasIgnored = arrayAttribute.Order != -1;
                        if (wasIgnored)
                        {
                            // re-add the attributes without an order
                            var newArrayAttribute = new XmlArrayAttribute(field.Name)
                            {
                                Namespace = arrayAttribute.Namespace
                            };

                            // For arrays, only Namespace is copied along with the field name. Any
                            // other settings of the original XmlArray attribute are not carried
                            // over.
                            attributes.XmlArray = newArrayAttribute;
                            hasInclusiveAttributes = true;


                        }
                        else
                        {
                            attributes.XmlArray = arrayAttribute;
                        }
                    }
                    else if (attribute is XmlArrayItemAttribute)
                    {
                        attributes.XmlArrayItems.Add(attribute as XmlArrayItemAttribute);
                    }
                    else if (attribute is XmlTextAttribute)
                    {
                        attributes.XmlText = attribute as XmlTextAttribute;
                    }
                    else if (attribute is XmlAttributeAttribute)
                    {
                        attributes.XmlAttribute = attribute as XmlAttributeAttribute;
                    }
                    else if (attribute is XmlAnyAttributeAttribute)
                    {
                        attributes.XmlAnyAttribute = attribute as XmlAnyAttributeAttribute;
                    }
                    else if (attribute is XmlAnyElementAttribute)
                    {
                        attributes.XmlAnyElements.Add(attribute as XmlAnyElementAttribute);
                    }
                    else if (attribute is XmlTypeAttribute)
                    {
                        attributes.XmlType = attribute as XmlTypeAttribute;
                    }
                    else if (attribute is XmlEnumAttribute)
                    {
                        attributes.XmlEnum = attribute as XmlEnumAttribute;
                    }
                    else if (attribute is XmlIgnoreAttribute)
                    {
                        attributes.XmlIgnore = true;
                    }
                    else if (attribute is XmlRootAttribute)
                    {
                        attributes.XmlRoot = attribute as XmlRootAttribute;
                    }
                }

                // Fields with no ordered attribute get no override and are serialized with their
                // own attributes unchanged.
                if (hasInclusiveAttributes)
                {
                    overrides.Add(typeof(T), field.Name, attributes);
                }
            }

            return overrides;
        }

        /// <summary>
        /// Intended as a default configuration that only requests a specific set of config tool values
        /// </summary>
        /// <param name="ignoreTypes"></param>
        /// <param name="ignoreMembers"></param>
        /// <returns></returns>
        public static LantaViaXMLConfig GetBasicConfigObject(out List<Type> ignoreTypes, out List<string> ignoreMembers)
        {
            // Every optional member that GetXMLConfigObject may drop is ignored here, regardless
            // of the PMCompatibility flags. This leaves only the basic set of values in the
            // output.
            ignoreTypes = new List<Type>();
            ignoreMembers = new List<string>();
            ignoreTypes.Add(typeof(XmlMM));
            ignoreMembers.Add("detection_type");
            ignoreTypes.Add(typeof(XmlFlwLayout));
            ignoreMembers.Add("flwType");
            ignoreTypes.Add(typeof(XmlSys));
            ignoreMembers.Add("series");
            ignoreTypes.Add(typeof(XmlMC));
            ignoreMembers.Add("initOrient");
            ignoreTypes.Add(typeof(XmlSysFBus));
            ignoreMembers.Add("LostCommConfig");
            ignoreTypes.Add(typeof(XmlMM));
            ignoreMembers.Add("mtype");
            ignoreTypes.Add(typeof(XmlFlwLayout));
            ignoreMembers.Add("hasGap");
            ignoreTypes.Add(typeof(XmlSysFBus));
            ignoreMembers.Add("NetNum");
            ignoreTypes.Add(typeof(XmlMM));
            ignoreMembers.Add("detection_list");
            ignoreTypes.Add(typeof(XmlFlw));
            ignoreMembers.Add("PowerSector");
            ignoreTypes.Add(typeof(XmlFlw));
            ignoreMembers.Add("border");
            // Here too the name comes before its type. Pairing by index still holds because both
            // lists grow by one.
            ignoreMembers.Add("gcfg");
            ignoreTypes.Add(typeof(XmlFlw));
            ignoreTypes.Add(typeof(XmlSys));
            ignoreMembers.Add("failFlwMode");
            ignoreTypes.Add(typeof(XmlFlwLayout));
            ignoreMembers.Add("skipMasterCheck");
            ignoreTypes.Add(typeof(XmlMC));
            ignoreMembers.Add("maxCfgOverhang");

            // get the current PMC IP settings
            LantaViaXMLConfig config = new LantaViaXMLConfig();
            // The PMC's current IP, subnet mask and gateway are read from the controller. If the
            // read does not return SUCCESS, these fields keep whatever the new config object
            // holds.
            if (APIHelper.Tm4a.ReadPMCIPInfo(out int[] pmcIP, out int[] pmcSubNetMask, out int[] pmcGateway) == (int)PLAPI_ERR.SUCCESS)
            {
                config.sys.PMCIPConfig.IPAddr = pmcIP;
                config.sys.PMCIPConfig.Subnet = pmcSubNetMask;
                config.sys.PMCIPConfig.Gateway = pmcGateway;
            }

            return config;
        }

        #endregion helper functions
    }
}
