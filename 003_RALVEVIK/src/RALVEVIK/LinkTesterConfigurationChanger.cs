/*
 * Reads the controller's configuration once, then later writes back an edited copy that carries a
 * new flyway layout and new system settings. LoadConfigFromPMCAsync must finish successfully
 * first: it fills the static fields that WriteLayoutChangeAsync uses, and that method returns
 * PMCERROR_FAIL while nothing has been loaded.
 * PMCompatibility.IsReadWriteXMLConfigurationAvailable picks the format. It is either an XML
 * document that is deserialized, rebuilt and sent whole, or raw machine-constant bytes patched in
 * place through ConfigInterpreter. All controller calls run on the thread pool through Task.Run.
 */
using PMCLIB;
using PMLibCpp.Cpp.CLI;
using RALVEVIK.Configuration;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace RALVEVIK
{
    internal static class LinkTesterConfigurationChanger
    {
        /// <summary>
        /// Set only after the read task completes; a failed read throws out of the await first, so
        /// this stays false and writes are refused.
        /// </summary>
        static bool configurationLoaded = false;
        /// <summary>
        /// Filled only on the non-XML path: the description later handed to ConfigInterpreter, and
        /// the configuration bytes as read.
        /// </summary>
        static byte[] _raw_UC_Configuration_Description;
        static byte[] _reading_raw_User_Configuration;
        /// <summary>
        /// A fresh copy of the read bytes is made for each write, so every layout change starts
        /// from the configuration as loaded rather than from a previous edit.
        /// </summary>
        static byte[] _writing_raw_User_Configuration;

        /// <summary>
        /// Filled only on the XML path; the two loaders are built from sections of the parsed
        /// document and reused when writing.
        /// </summary>
        static LantaViaXMLConfig xmlConfig;
        static XbotConfigLoaderXML xbotConfigLoader;
        static FeedbackConfigLoaderXML feedbackConfigLoader;

        internal static async Task LoadConfigFromPMCAsync()
        {
            await Task.Run(() =>
            {
               

                if (PMCompatibility.IsReadWriteXMLConfigurationAvailable)
                {
                    
                    var RetVal = (PMCRTN)APIHelper.Tm4a.GetPMCConfigXML(out var XMLByte);
                    // Any status other than ALL_OK aborts the load with an exception that carries
                    // the returned code.
                    if (RetVal != PMCRTN.ALL_OK) throw new Exception($"Failed to Read Configuration. Return: {RetVal}");
                    var over = ConfigurationXMLWorker.CreateXmlOverridesWithoutOrder<XmlMM>();
                    // The bytes are decoded with the system's default code page before being
                    // parsed.
                    var xmlString = Encoding.Default.GetString(XMLByte);
                    var xser = new XmlSerializer(typeof(LantaViaXMLConfig), over);

                    using (TextReader reader = new StringReader(xmlString))
                    {
                        xmlConfig = (LantaViaXMLConfig)xser.Deserialize(reader);
                    }
                    xbotConfigLoader = new XbotConfigLoaderXML(xmlConfig.mm, xmlConfig.mc, xmlConfig.sys);
                    feedbackConfigLoader = new FeedbackConfigLoaderXML(xmlConfig.stm);
                }
                else
                {
                    var RetVal = (PMCRTN)APIHelper.Tm4a.ReadUCMCSDes(out _raw_UC_Configuration_Description);
                    if (RetVal != PMCRTN.ALL_OK) throw new Exception($"Failed to Read Configuration. Return: {RetVal}");

                    RetVal = (PMCRTN)APIHelper.Tm4a.GetMachineConstant(0, out _reading_raw_User_Configuration, 0);


                    if (RetVal != PMCRTN.ALL_OK) throw new Exception($"Failed to Read Configuration. Return: {RetVal}");
                }

            });

            configurationLoaded = true;
        }

        public static async Task<PMCRTN> WriteLayoutChangeAsync(IFlywayFullSettings flywaySettings, ISystemSettingsInfo systemConfig)
        {
            if (!configurationLoaded) return PMCRTN.PMCERROR_FAIL;

            // The XML path also needs a parsed document; without one, control falls through to the
            // machine-constant path.
            if (PMCompatibility.IsReadWriteXMLConfigurationAvailable && xmlConfig != null)
            {
                if (xmlConfig is null)
                    throw new Exception("Failure to read configuration");

                var newConfig = ConfigurationXMLWorker.GetXMLConfigObject(systemConfig, xbotConfigLoader, flywaySettings, feedbackConfigLoader, xbotConfigLoader.GetXbotHomeInfos(), out List<Type> over, out List<string> overNames);

                
                // Set detection that not stored to machine constant to anything.
                if (!overNames.Contains("detection_list"))
                {
                    over.Add(typeof(XmlMM));
                    overNames.Add("detection_list");
                }

                // These fields are overwritten whatever the settings say. Detection type -1 is the
                // same code as DetectionType.ANY, and the per-mover type and home arrays are sized
                // to the licensed xbot count and left at zero.
                newConfig.sys.sim = 0;
                newConfig.mm.detection_type = -1;
                newConfig.mm.max_mover = ConfigurationLimits.LicensedXbotCountForRealMode;
                newConfig.mm.mover_type = new int[newConfig.mm.max_mover];
                newConfig.mm.home.x = new double[newConfig.mm.max_mover];
                newConfig.mm.home.y = new double[newConfig.mm.max_mover];


                // The override lists collected above, including the detection_list entry, shape
                // how the document is written.
                var XMLser = ConfigurationXMLWorker.CreateSerializerWithOverride(typeof(LantaViaXMLConfig), over, overNames);

                Byte[] XMLByte = null;
                using (var stream = new MemoryStream())
                {
                    XMLser.Serialize(stream, newConfig);
                    XMLByte = stream.ToArray();
                }

                return await Task.Run(() =>
                {
                    // Only the status code is returned; the result structure from the controller
                    // is discarded.
                    return (PMCRTN)APIHelper.Tm4a.SetPMCConfigXML(XMLByte.Length, XMLByte, out TM4ASetPMCConfigXMLStruct result);
                });

            }

            PMSysConfig sysconfig = new PMSysConfig();
            PMFlywayLayoutBase flywaylayout = new PMFlywayLayoutBase();
            FlywayGridPosition[] flyways = new FlywayGridPosition[0];
            FlywayLinkParams[] stators = new FlywayLinkParams[0];

            ConfigInterpreter interpreter = new ConfigInterpreter(_raw_UC_Configuration_Description);

            sysconfig.OperationMode = 0;
            sysconfig.ControlMode = 0;
            sysconfig.XScanMode = 3;
            sysconfig.FieldbusType = systemConfig.GetFieldbusType();
            sysconfig.FbDeviceName = systemConfig.GetFieldbusName();
            sysconfig.XIDMode = systemConfig.GetXIDMode();
            sysconfig.FbInterfaceType = systemConfig.GetFieldbusInterfaceType();
            sysconfig.SystemSyncMode = systemConfig.GetSystemSyncMode();
            sysconfig.EIPAddress = systemConfig.GetEthernetIPAddress();
            sysconfig.nCycles = systemConfig.GetPMCNumCycles();

            flyways = flywaySettings.GetFlywaysGridPositions().ToArray();
            stators = flywaySettings.GetStatorClusterInfo().ToArray();


            flywaylayout.layoutXSize = flywaySettings.GetXDirectionFlywayCount();
            flywaylayout.layoutYSize = flywaySettings.GetYDirectionFlywayCount();
            // Divides by 1000 to go from millimetres to metres, e.g. 240 becomes 0.24.
            flywaylayout.gapXPosition = flywaySettings.FlywayGapXPositionmm / 1000d;
            flywaylayout.flywayCount = flyways.Length;


            int archTrackLength = 0;
            int prdMask = 1;

            _writing_raw_User_Configuration = _reading_raw_User_Configuration.ToArray();

            // The patches go into the same buffer in this order; the border step runs only when
            // borders are supported, and FinalizeUserSettings always runs last.
            interpreter.UpdateSystemSettings(ref _writing_raw_User_Configuration, sysconfig);
            interpreter.UpdateFlywayLayout(ref _writing_raw_User_Configuration, flywaylayout, flyways, stators);

            if (PMCompatibility.IsBorderSupported)
                interpreter.UpdateBorderLayout(ref _writing_raw_User_Configuration,flywaySettings.GetFlywayEdgeInfos());

            interpreter.FinalizeUserSettings(ref _writing_raw_User_Configuration, PMCConstants.FlywaySizem, sysconfig.OperationMode, archTrackLength, prdMask, flywaylayout.flywayCount, flyways, PMCConstants.XOriginOffsetM, PMCConstants.YOriginOffsetM, PMCConstants.RzOriginRotationRad);

            return await Task.Run(() =>
            {
                return (PMCLIB.PMCRTN)APIHelper.Tm4a.SetMachineConstant(0, _writing_raw_User_Configuration);
            });
        }

    }
}
