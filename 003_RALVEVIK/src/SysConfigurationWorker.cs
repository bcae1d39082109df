using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Serialization;

using PMLibCpp.Cpp.CLI;
using PMCLIB;
using RALVEVIK.Configuration;

namespace RALVEVIK {
    /// <summary>
    /// This class is responsible for loading the configuration settings from the PMC.
    /// </summary>
    internal class SysConfigurationWorker {

        /// <summary>
        /// Return code used when an exception occurred.
        /// </summary>
        private const int ExceptionErrorCode = -2;

        /// <summary>
        /// Return code used when the communication timed out.
        /// </summary>
        private const int CommTimeoutErrorCode = -1;

        /// <summary>
        /// Return code used for any other error.
        /// </summary>
        private const int OtherErrorCode = 8192;

        /// <summary>
        /// A static copy of the loaded XML Config file.
        /// </summary>
        private static LantaViaXMLConfig xmlConfig;

        /// <summary>
        /// A static copy of the Configuration Loader wrapper class for sys part.
        /// </summary>
        private static SystemConfigLoaderXML sysConfigLoader;

        /// <summary>
        /// A static copy of the Configuration Loader wrapper class for xbot part.
        /// </summary>
        private static XbotConfigLoaderXML xbotConfigLoader;

        /// <summary>
        /// A static copy of the Configuration Loader wrapper class for flyways part.
        /// </summary>
        private static FlywayConfigLoaderXML flywayConfigLoader;

        /// <summary>
        /// A static copy of the Configuration Loader wrapper class for feedback settings part.
        /// </summary>
        private static FeedbackConfigLoaderXML feedbackConfigLoader;


        private static byte[] _raw_UC_Configuration_Description;
        private static byte[] _reading_raw_User_Configuration;
        private static byte[] _writing_raw_User_Configuration;
        private static PMFactoryConfig DecodedFactoryConfig;

        private static byte[] _raw_FC_Configuration_Description;
        private static byte[] _reading_raw_FC_Configuration;

        //--- MultiPartConfiguration ---
        private static byte[] _reading_raw_Traj_Configuration;
        private static byte[] _writing_raw_Traj_Configuration;
        private static byte[] _reading_raw_Cam_Configuration;
        private static byte[] _writing_raw_Cam_Configuration;


        /// <summary>
        /// All buffers and loaders in this class are static and shared by every instance. They are
        /// written from Task.Run on pool threads.
        /// </summary>
        private static bool _configurationLoaded;

        internal SysConfigurationWorker() {
            // The flag is static, so constructing any new worker marks the configuration as not
            // loaded for all instances until ReadConfigurationFromPMCAsync succeeds again.
            _configurationLoaded = false;
        }

        /// <summary>
        /// Updates the parameter limit driven from the configuration file loaded from the PMC.
        /// </summary>
        /// <returns>Returns false if the configuration file has not been loaded from the PMC yet, else returns true if everything is read successfully else returns false</returns>
        public bool UpdateParameterLimitsNew()
        {


            PMCRTN pmbRtn;
            if (!_configurationLoaded)
            {
                return false;
            }

            try
            {

                // Each getter returns null when its decode fails, and the first member access on a
                // null result throws. That exception sends the method to the catch, which returns
                // false before any limit is changed.
                ISystemSettingsInfo copySysConfigInterface = GetCurrentSystemSettings();
                IXbotSettingsInfo copyXbotConfigInterface = GetCurrentXbotSettings();
                IFlywayFullSettings copyLayoutConfigInterface = GetCurrentLayoutSettings();

                // The factory flyway size is in metres. Convert.ToInt32 rounds to the nearest
                // integer with ties to even, so 0.24 m becomes 240 mm.
                PMCConstants.FlywaySizem = DecodedFactoryConfig.FlywaySize;
                FlywaysLayoutData.FlywayEdgeLengthmm = Convert.ToInt32(DecodedFactoryConfig.FlywaySize * 1000);
                // The configured default height is in millimetres and is stored here in metres.
                // For example, 1 mm becomes 0.001.
                PMCConstants.DefaultLevitationHeightm = copyXbotConfigInterface.GetDefaultZHeightmm() / 1000.0;


                // With the factory fixed at 1, the payload CG limit below is always 37.5 mm.
                PMCConstants.CGScalingFactor = 1;

                //Moved from LoadDesFile
                ParameterLimits.MaxPayloadCGMM = 37.5 * PMCConstants.CGScalingFactor;

                PMCConstants.SystemSeries = (SYSTEM_SERIES)copySysConfigInterface.GetSystemSeries();

                int systemSyncMode = copySysConfigInterface.GetSystemSyncMode();


                // When the fieldbus settings can be read, their sync flag replaces the value from
                // the system configuration. The structure layout read depends on whether variable
                // cycle time is supported.
                if (PMCompatibility.IsVariableCycleTimeSupported)
                {
                    TM4AFBUSConfig fieldbusSetting;
                    if (APIHelper.Tm4a.GetFieldBusSetting(out fieldbusSetting) == 0)
                    {
                        systemSyncMode = fieldbusSetting.isSync;
                    }
                }
                else
                {
                    TM4AFBUSConfigV113 fieldbusSetting;
                    if (APIHelper.Tm4a.GetFieldBusSetting(out fieldbusSetting) == 0)
                    {
                        systemSyncMode = fieldbusSetting.isSync;
                    }
                }

                //Synchronization comes from file
                if (systemSyncMode != 0)
                {
                    // Any non-zero sync mode counts as synchronized.
                    PMCConstants.IsExternalSourceSynchronized = true;
                }
                else
                {
                    PMCConstants.IsExternalSourceSynchronized = false;
                }
                // The lost flag is cleared on every update. The write path reads it to decide
                // whether to terminate the system.
                PMCConstants.HasExternalSourceBeenLost = false;


                // Any non-zero operation mode counts as emulation.
                if (copySysConfigInterface.GetOperationMode() == 0)
                {
                    PMCConstants.IsEmulation = false;
                }
                else
                {
                    PMCConstants.IsEmulation = true;
                }

                if (copySysConfigInterface.GetXIDMode() == 0)
                {
                    PMCConstants.AbsoluteXID = false; //Relative XID is relative to first xbot ID on controller
                }
                else
                {
                    PMCConstants.AbsoluteXID = true;
                }


                PMCConstants.LoadXbotSizesArray(DecodedFactoryConfig.XBotSizeXm, DecodedFactoryConfig.XBotSizeYm);

                PMCConstants.LoadFlywaySizesArray(DecodedFactoryConfig.FlywaySizeXm, DecodedFactoryConfig.FlywaySizeYm);

                // A zero or negative sample period is ignored and the previous value is kept. The
                // factory read passes "0" as its fallback text.
                if (DecodedFactoryConfig.RTSamplePeriod > 0)
                {
                    PMCConstants.RTSamplePeriodSec = DecodedFactoryConfig.RTSamplePeriod;
                }

                PMCConstants.MaxXYSpeed = DecodedFactoryConfig.MaxXYSpeed;

                PMCConstants.MaxXYAccel = DecodedFactoryConfig.MaxXYAccel;


                //ParameterLimit File     X  Y  Z   Rxy  Rz
                ParameterLimits.MaxXYSpeed = DecodedFactoryConfig.MaxXYSpeed;       // temp for consistency
                ParameterLimits.MaxAccel = DecodedFactoryConfig.MaxXYAccel;         // temp for consistency

                ParameterLimits.MaxZSpeed = copyXbotConfigInterface.GetMaxZSpeed();
                ParameterLimits.MaxRXYSpeed = copyXbotConfigInterface.GetMaxRxySpeed();
                ParameterLimits.MaxRZSpeed = copyXbotConfigInterface.GetMaxRzSpeed();

                ParameterLimits.MaxXbotID = 127;



                // Each of these keys must already exist in the dictionary. A missing key throws
                // KeyNotFoundException, and the method returns false with only part of the limits
                // updated.
                ParameterLimitsNew.ParamLimitDictionary[VALIDATIONCMDS.CHECKMAXSPEED].MaxValue = DecodedFactoryConfig.MaxXYSpeed;

                ParameterLimitsNew.ParamLimitDictionary[VALIDATIONCMDS.CHECKENDSPEED].MaxValue = DecodedFactoryConfig.MaxXYSpeed;

                ParameterLimitsNew.ParamLimitDictionary[VALIDATIONCMDS.CHECKMAXACCEL].MaxValue = DecodedFactoryConfig.MaxXYAccel;

                ParameterLimitsNew.ParamLimitDictionary[VALIDATIONCMDS.CHECKMAXZSPEED].MaxValue = copyXbotConfigInterface.GetMaxZSpeed();

                ParameterLimitsNew.ParamLimitDictionary[VALIDATIONCMDS.CHECKMAXRXYSPEED].MaxValue = copyXbotConfigInterface.GetMaxRxySpeed();

                ParameterLimitsNew.ParamLimitDictionary[VALIDATIONCMDS.CHECKMAXRZSPEED].MaxValue = copyXbotConfigInterface.GetMaxRzSpeed();





                // These bounds are left fully open here and are not narrowed anywhere in this
                // method.
                ParameterLimits.MinX = double.MinValue;  //To be calculated later
                ParameterLimits.MinY = double.MinValue;  //To be calculated later
                ParameterLimits.MaxX = double.MaxValue;    //To be calculated later
                ParameterLimits.MaxY = double.MaxValue;    //To be calculated later
                ParameterLimits.MinZ = double.MinValue;
                ParameterLimits.MinRXY = double.MinValue;
                ParameterLimits.MinRZ = double.MinValue;
                ParameterLimits.MaxZ = double.MaxValue;
                ParameterLimits.MaxRXY = double.MaxValue;
                ParameterLimits.MaxRZ = double.MaxValue;


                //Set global origin offset and rotation which is to be applied to foundry coordinates
                PMCConstants.XOriginOffsetM = copyLayoutConfigInterface.GetXOriginOffsetM();
                PMCConstants.YOriginOffsetM = copyLayoutConfigInterface.GetYOriginOffsetM();
                PMCConstants.RzOriginRotationRad = CoordHelper.EnumToRotAngle((FLYWAYROTATION)copyLayoutConfigInterface.GetOriginRotationType());
                PMCConstants.LayoutGridSize = (FLYWAYGRIDSIZE)copyLayoutConfigInterface.GridSizemm;
                // This is true if any grid flyway type differs from S3A. An empty layout gives
                // false.
                PMCConstants.ConfigHasNarrowFlyway = copyLayoutConfigInterface.GetFlywaysGridPositions().Any(x => x.FlywayType.Value != Flyway.S3A.Value);

                if (PMCompatibility.IsFlywayOriginConfigurable)
                {
                    PMCInfo.Instance.OriginRotation = (FLYWAYROTATION)copyLayoutConfigInterface.GetOriginRotationType();
                    // The offsets are stored in metres and shown in millimetres, so 0.012 m
                    // becomes 12 mm.
                    PMCInfo.Instance.XOriginOffsetMM = copyLayoutConfigInterface.GetXOriginOffsetM() * 1000;
                    PMCInfo.Instance.YOriginOffsetMM = copyLayoutConfigInterface.GetYOriginOffsetM() * 1000;
                }


                //Get PMC Version and License info
                pmbRtn = (PMCRTN)APIHelper.Tm4a.GetPMCVerNumber(out uint PmcVersion);

                if (pmbRtn == PMCRTN.PMC_SUCCESS)
                {
                    // The numeric version picks the license query: from 11204 up to but not
                    // including 11300 uses the two-count call, 11300 and above uses the structure
                    // call, and anything lower gets fixed counts.
                    if (PmcVersion >= 11204u && PmcVersion < 11300u)
                    {
                        //Get License Info Old Method
                        pmbRtn = (PMCRTN)APIHelper.Tm4a.GetLicenseInfo(out int maxFlyways, out int maxXbots);
                        // Returning here skips the edge-length limits and the PMC time offset
                        // below. The limits set earlier in this method stay updated.
                        if (pmbRtn != PMCRTN.PMC_SUCCESS)
                        {
                            ConfigurationLimits.LicensedXbotCountForRealMode = 1;
                            ConfigurationLimits.LicensedFlywayCountForRealMode = 1;
                            ConfigurationLimits.LicensedFlywayCountForEmulationMode = 1;
                            ConfigurationLimits.LicensedXbotCountForEmulationMode = 1;
                            return false;
                        }
                        else
                        {
                            // Zero or negative license counts are raised to 1, so one flyway and
                            // one xbot are always allowed in this version range.
                            if (maxFlyways <= 0)
                            {
                                ConfigurationLimits.LicensedFlywayCountForRealMode = 1;
                                ConfigurationLimits.LicensedFlywayCountForEmulationMode = 1;
                            }
                            else
                            {
                                ConfigurationLimits.LicensedFlywayCountForRealMode = maxFlyways;
                                ConfigurationLimits.LicensedFlywayCountForEmulationMode = maxFlyways;
                            }

                            if (maxXbots <= 0)
                            {
                                ConfigurationLimits.LicensedXbotCountForRealMode = 1;
                                ConfigurationLimits.LicensedXbotCountForEmulationMode = 1;
                            }
                            else
                            {
                                ConfigurationLimits.LicensedXbotCountForRealMode = maxXbots;
                                ConfigurationLimits.LicensedXbotCountForEmulationMode = maxXbots;
                            }
                        }
                    }
                    else if (PmcVersion >= 11300u)
                    {
                        pmbRtn = (PMCRTN)APIHelper.Tm4a.GetLicenseInfo(out TM4APmcLicInfo g);

                        // The expiry date is decoded from the license structure only from version
                        // 11612 on. Otherwise the fixed fallback date is used.
                        if (PmcVersion >= 11612u)
                        {
                            //APIHelper.Tm4a.GetLicenseInfo(out TM4APmcLicInfo info) only retrurn 2 digits of Year.
                            //It means Year + 2000 = Real Year
                            //So we need to update it manually to have 2000 + 25 = 2025
                            uint rawDateValue = g.licExpDate;

                            // Extract the Day, Month, and Year from the unsigned integer (YYMMDD)
                            // The 'licExpDate' is an unsigned integer in the format YYMMDD,
                            // where:
                            // - YY is the last two digits of the year (e.g., 25 for 2025)
                            // - MM is the month (e.g., 01 for January)
                            // - DD is the day (e.g., 05 for the 5th day)
                            // Example: If 'licExpDate' is 250105, the resulting date would be January 5th, 2025.

                            // Extract the day from the last two digits (DD)
                            uint day = rawDateValue % 100; // DD part (last 2 digits)

                            // Extract the month from the middle two digits (MM)
                            uint month = (rawDateValue / 100) % 100; // MM part (middle 2 digits)

                            // Extract the year from the first two digits (YY), adjust to full year
                            uint year = (rawDateValue / 10000) + 2000; // YY part (first 2 digits) + 2000

                            // Create a new DateTime object using the extracted year, month, and day
                            try
                            {
                                // An impossible month or day, such as a month of 0 or a day of 32,
                                // makes the constructor throw, and the fallback date is used
                                // instead.
                                PMCConstants.LicenseExpiryDate = new DateTime((int)year, (int)month, (int)day);
                            }
                            catch (System.ArgumentOutOfRangeException)
                            {
                                //Case for the PMCs without license. We read 101010 from the PMC but this is not valid date.
                                PMCConstants.LicenseExpiryDate = new DateTime(2027, 01, 30);
                            }
                        }
                        else
                        {
                            PMCConstants.LicenseExpiryDate = new DateTime(2027, 01, 30);
                        }



                        if (pmbRtn != PMCRTN.PMC_SUCCESS)
                        {
                            ConfigurationLimits.LicensedXbotCountForRealMode = 1;
                            ConfigurationLimits.LicensedFlywayCountForRealMode = 1;
                            ConfigurationLimits.LicensedFlywayCountForEmulationMode = 1;
                            ConfigurationLimits.LicensedXbotCountForEmulationMode = 1;
                            return false;
                        }

                        if (PmcVersion >= 11426u)
                        {
                            // BitArray indexes bits starting at the least significant bit of the
                            // first byte, so ba[4] is the 0x10 bit of licWord0's lowest byte on a
                            // little-endian host.
                            BitArray ba = new BitArray(BitConverter.GetBytes(g.licWord0));
                            PMCConstants.IsEmulationModeOnly = ba[4];
                        }
                        else
                        {
                            PMCConstants.IsEmulationModeOnly = false;
                        }


                        //Check the number of flyways
                        if (g.mFlw4R <= 0)
                        {
                            ConfigurationLimits.LicensedFlywayCountForRealMode = 1;
                        }
                        else
                        {
                            ConfigurationLimits.LicensedFlywayCountForRealMode = g.mFlw4R;
                        }

                        if (g.mFlw4S <= 0)
                        {
                            ConfigurationLimits.LicensedFlywayCountForEmulationMode = 1;
                        }
                        else
                        {
                            ConfigurationLimits.LicensedFlywayCountForEmulationMode = g.mFlw4S;
                        }

                        if (g.mMover4R <= 0)
                        {
                            ConfigurationLimits.LicensedXbotCountForRealMode = 1;
                        }
                        else
                        {
                            ConfigurationLimits.LicensedXbotCountForRealMode = g.mMover4R;
                        }

                        if (g.mMover4S <= 0)
                        {
                            ConfigurationLimits.LicensedXbotCountForEmulationMode = 1;
                        }
                        else
                        {
                            ConfigurationLimits.LicensedXbotCountForEmulationMode = g.mMover4S;
                        }

                        //Check Emulation mode only consistency
                        if (PMCConstants.IsEmulationModeOnly)
                        {
                            // An emulation-only license forces the real-mode counts to 0. This
                            // runs after the counts are clamped to at least 1 above, so it
                            // overrides them.
                            ConfigurationLimits.LicensedXbotCountForRealMode = 0;
                            ConfigurationLimits.LicensedFlywayCountForRealMode = 0;
                        }

                    }
                    else
                    {
                        //Version is lower than 1.12.4 we don't show any limit
                        ConfigurationLimits.LicensedXbotCountForRealMode = 150;
                        ConfigurationLimits.LicensedXbotCountForEmulationMode = 150;
                        ConfigurationLimits.LicensedFlywayCountForRealMode = 200;
                        ConfigurationLimits.LicensedFlywayCountForEmulationMode = 200;
                    }


                    //Update the EdgeLength limits base on license
                    ParameterLimitsNew.ParamLimitDictionary[VALIDATIONCMDS.CHECKLAYOUTXEDGELENGTH].MaxValue =
                        Math.Max(ConfigurationLimits.LicensedFlywayCountForRealMode, ConfigurationLimits.LicensedFlywayCountForEmulationMode);
                    ParameterLimitsNew.ParamLimitDictionary[VALIDATIONCMDS.CHECKLAYOUTYEDGELENGTH].MaxValue =
                        Math.Max(ConfigurationLimits.LicensedFlywayCountForRealMode, ConfigurationLimits.LicensedFlywayCountForEmulationMode);


                    //Get PMC Version and Time
                    if (PMCompatibility.IsPMCTimeAvailable)
                    {
                        APIHelper.Tm4a.GetPMCTime(out TM4ATimeStruct returnedTime);
                        // The PMC time's return code is not checked. Out-of-range fields make this
                        // constructor throw, and the method then returns false through the outer
                        // catch.
                        DateTime pmcDateTime = new DateTime(returnedTime.year, returnedTime.month, returnedTime.day, returnedTime.hour, returnedTime.minute, returnedTime.second);
                        // The offset is local time minus PMC time, so it is positive when the PMC
                        // clock is behind the PC clock.
                        PMCConstants.PMCTimeOffset = DateTime.Now - pmcDateTime;
                    }
                    else
                    {
                        PMCConstants.PMCTimeOffset = TimeSpan.Zero;
                    }
                }
                else
                {
                    return false;
                }

                return true;

            }
            catch (Exception)
            {
                return false;
            }
        }


        /// <summary>
        /// Requests the current configuration of the LantaVia Controller.
        /// Reads FC configuration file and retrieves machine constant from the PMC.
        /// </summary>
        /// <param name="isForceToReadyBinary">If true, the binary configuration is read even if the XML configuration is available.</param>
        /// <returns>PMCRTN return code.</returns>
        public async Task<PMCRTN> ReadConfigurationFromPMCAsync (bool isForceToReadyBinary = false)
        {

            try
            {
                // The blocking PMC calls run on a pool thread. Exceptions thrown inside surface
                // through the await and are reported as ExceptionErrorCode by the outer catch.
                int[] res = await Task.Run(() => {

                    // The factory description is read first. Its return code, and then each later
                    // one, decides whether the factory decode continues.
                    int rtn = APIHelper.Tm4a.ReadFCMCSDes(out _raw_FC_Configuration_Description);

                    try
                    {

                        if (rtn != 0)
                            throw new Exception();

                        //Get Raw Configuration from PMC for Changed Part
                        if (PMCompatibility.IsMultiPartConfigurationSupported)
                            rtn = APIHelper.Tm4a.GetFCMachineConstant(out _reading_raw_FC_Configuration, (uint)PMLibCpp.Cpp.CLI.PMC_Constants.PMFCSize);
                        else
                            rtn = APIHelper.Tm4a.GetFCMachineConstant(out _reading_raw_FC_Configuration, 469248u);



                        if (rtn != 0)
                            throw new Exception();


                        PMCMCS DesObj = new PMCMCS();

                        // The description must load before any ReadVariable or ReadArray call,
                        // because those calls decode the raw buffer through it.
                        rtn = DesObj.LoadDesFile(_raw_FC_Configuration_Description);


                        if (rtn != 0)
                            throw new Exception();

                        //Get Raw Configuration from Description for Full Configuration

                        DecodedFactoryConfig = new PMFactoryConfig();
                        DesObj.ReadVariable(_reading_raw_FC_Configuration, "sys-rt_sample_period", out DecodedFactoryConfig.RTSamplePeriod, "0");

                        DesObj.ReadVariable(_reading_raw_FC_Configuration, "xbot-limit-lamax", out DecodedFactoryConfig.MaxXYAccel, "0");
                        DesObj.ReadVariable(_reading_raw_FC_Configuration, "xbot-limit-lvmax", out DecodedFactoryConfig.MaxXYSpeed, "0");

                        DesObj.ReadVariable(_reading_raw_FC_Configuration, "flw-flwSize", out DecodedFactoryConfig.FlywaySize, "0");

                        if (PMCompatibility.IsFlywaySizeAvailableFor4Series) {
                            DesObj.ReadArray(_reading_raw_FC_Configuration, "flw-flwSizeX", out DecodedFactoryConfig.FlywaySizeXm, "0");
                            DesObj.ReadArray(_reading_raw_FC_Configuration, "flw-flwSizeY", out DecodedFactoryConfig.FlywaySizeYm, "0");
                        } else {
                            // Without per-size data from the PMC, a fixed three-entry table is
                            // used. It evaluates to 0.24 × 0.24 m, 0.48 × 0.12 m and 0.12 × 0.48
                            // m, with X and Y entries at matching indexes.
                            DecodedFactoryConfig.FlywaySizeXm = new double[] { 0.06 * 4, 0.24 * 2, 0.12 * 1 };
                            DecodedFactoryConfig.FlywaySizeYm = new double[] { 0.06 * 4, 0.12 * 1, 0.24 * 2 };
                        }
                        DesObj.ReadArray(_reading_raw_FC_Configuration, "xbot-mSize-x", out DecodedFactoryConfig.XBotSizeXm, "0");
                        DesObj.ReadArray(_reading_raw_FC_Configuration, "xbot-mSize-y", out DecodedFactoryConfig.XBotSizeYm, "0");

                        
                    }
                    catch
                    {
                        // A non-zero rtn is the PMC code that caused the throw, and it is kept so
                        // that a -1 timeout still reaches the caller as a timeout. Only exceptions
                        // raised while rtn is still 0, such as failures while decoding variables,
                        // are mapped to ExceptionErrorCode.
                        if (rtn == 0)
                        {
                            rtn = ExceptionErrorCode;
                        }
                    }


                    if (PMCompatibility.IsReadWriteXMLConfigurationAvailable && !isForceToReadyBinary)
                    {
                        _reading_raw_Traj_Configuration = null; //When booting up PMT, we clear the saved config cache so that it can be freshly loaded from PMC when it is loaded later again.
                        _reading_raw_Cam_Configuration = null; //When booting up PMT, we clear the saved config cache so that it can be freshly loaded from PMC when it is loaded later again.
                        int ret = APIHelper.Tm4a.GetPMCConfigXML(out byte[] XMLByte);
                        if (ret == 0)
                        {
                            try
                            {
                                XmlAttributeOverrides xOverrides = ConfigurationXMLWorker.CreateXmlOverridesWithoutOrder<XmlMM>();
                                // Encoding.Default depends on the runtime. It is the ANSI code
                                // page on .NET Framework and UTF-8 on .NET Core and later.
                                String scannedString = Encoding.Default.GetString(XMLByte);
                                XmlSerializer xmlSerializer = new XmlSerializer(typeof(LantaViaXMLConfig), xOverrides);
                                using (TextReader reader = new StringReader(scannedString))
                                {
                                    xmlConfig = (LantaViaXMLConfig)xmlSerializer.Deserialize(reader);
                                }

                                // If any loader constructor throws, the loaders assigned before
                                // the failure hold new data and the rest keep the values from the
                                // previous load. ret then becomes ExceptionErrorCode.
                                sysConfigLoader = new SystemConfigLoaderXML(xmlConfig.sys);
                                xbotConfigLoader = new XbotConfigLoaderXML(xmlConfig.mm, xmlConfig 
                                    .mc, xmlConfig.sys);
                                flywayConfigLoader = new FlywayConfigLoaderXML(xmlConfig.sys, xmlConfig.flw, xmlConfig.zone);
                                feedbackConfigLoader = new FeedbackConfigLoaderXML(xmlConfig.stm);
                            }
                            catch
                            {
                                ret = ExceptionErrorCode;
                            }


                        }

                        // The XML branch returns early. It never reads the binary user
                        // configuration, so _raw_UC_Configuration_Description and
                        // _reading_raw_User_Configuration keep whatever an earlier read left in
                        // them.
                        return new int[] { ret, rtn };
                    }


                    // In the binary path, res[0] is the user-configuration result. A failed
                    // description read skips the constant read and returns that code.
                    int rtn2 = APIHelper.Tm4a.ReadUCMCSDes(out _raw_UC_Configuration_Description);

                    if (rtn2 == 0)
                    {
                        //Get Raw Configuration from PMC for Changed Part
                         
                        if (PMCompatibility.IsMultiPartConfigurationSupported)
                        {
                            _reading_raw_Traj_Configuration = null; //When booting up PMT, we clear the saved config cache so that it can be freshly loaded from PMC when it is loaded later again.
                            _reading_raw_Cam_Configuration = null; //When booting up PMT, we clear the saved config cache so that it can be freshly loaded from PMC when it is loaded later again.
                            rtn2 = APIHelper.Tm4a.GetMachineConstant(ConfigurationHandlerNumber.UCONFIG, out _reading_raw_User_Configuration, 0);
                        }
                            
                        else
                            rtn2 = APIHelper.Tm4a.GetMachineConstant(ConfigurationHandlerNumber.UCONFIG, out _reading_raw_User_Configuration, 10034680u);

                    }

                    return new int[] { rtn2, rtn };

                });

                // res[0] is the XML or user-config result and res[1] is the factory-config result.
                // A -1 in either one is reported as a communication timeout. Any other non-zero
                // value in either one is reported as OtherErrorCode.
                if (-1 != res[0] && -1 != res[1])
                {
                    if (res[0] == 0 && res[1] == 0)
                    {
                        // This is the only place the loaded flag becomes true, and only when both
                        // reads succeeded. Every getter and the write path check this flag first.
                        _configurationLoaded = true;
                        return PMCRTN.PMC_SUCCESS;
                    }
                    else
                    {
                        return (PMCRTN)OtherErrorCode; //other error
                    }

                }
                else
                {
                    return (PMCRTN)CommTimeoutErrorCode; //communication timeout
                }

            }
            catch (Exception)
            {
                return (PMCRTN)ExceptionErrorCode; //exception during getting information
            }

        }

        //Get partial stuffs of configurations from PMC (used by load/store dialog)


        /// <summary>
        /// Interprates the value read from the PMC for the system part. This part is used for load/store dialog.
        /// </summary>
        /// <returns>Returns null if the configuration has not been loaded yet else returns the current system configuration data</returns>
        public ISystemSettingsInfo GetCurrentSystemSettings()
        {
            try
            {
                if (!_configurationLoaded)
                {
                    return null;
                }

                // In XML mode the same shared loader object is returned on every call instead of a
                // newly validated copy.
                if (PMCompatibility.IsReadWriteXMLConfigurationAvailable)
                {
                    return sysConfigLoader;
                }

                //IN CASE OF BINARY CONFIGURATION**
                SystemSettingsValidator copySysConfigInterface = new SystemSettingsValidator();
                PMSysConfig SysConfig = new PMSysConfig();


                ConfigInterpreter UCInterpreterModule = new ConfigInterpreter(_raw_UC_Configuration_Description);

                UCInterpreterModule.DecodeSystemSettings(_reading_raw_User_Configuration, out SysConfig);


                // If neither the decoded file nor a successful fieldbus read provides an address,
                // this stays empty and the placeholder address is used.
                int[] ethernetIPAddress = new int[0];

                //Check validity of numstring and parse the system configuration
                copySysConfigInterface.InputData(SysConfig.OperationMode.ToString(), VALIDATIONCMDS.CHECKOPERATIONMODE, out string _);
                copySysConfigInterface.InputData(SysConfig.XIDMode.ToString(), VALIDATIONCMDS.CHECKXIDMODE, out _);
                copySysConfigInterface.InputData(SysConfig.FieldbusType.ToString(), VALIDATIONCMDS.CHECKFIELDBUSTYPE, out _);
                copySysConfigInterface.InputData(SysConfig.FbInterfaceType.ToString(), VALIDATIONCMDS.CHECKFIELDBUSINTERFACE, out _);
                copySysConfigInterface.InputData(SysConfig.SystemSyncMode.ToString(), VALIDATIONCMDS.CHECKSYSTEMSYNCMODE, out _);
                copySysConfigInterface.InputData(SysConfig.FbDeviceName.ToString(), VALIDATIONCMDS.CHECKFIELDBUSNAME, out _);
                // The same device-name value feeds both the fieldbus-name check and the node-ID
                // check.
                copySysConfigInterface.InputData(SysConfig.FbDeviceName.ToString(), VALIDATIONCMDS.CHECKPOWERLINKNODEID, out _);
                copySysConfigInterface.InputData(SysConfig.nCycles.ToString(), VALIDATIONCMDS.CHECKPMCCYCLES, out _);

                ethernetIPAddress = SysConfig.EIPAddress;



                //Jenga H (variable time interval) PMCs required new GetConfigRequest method

                if (PMCompatibility.IsVariableCycleTimeSupported)
                {
                    //Get Configuration from PMC (V1.15.0)
                    if (APIHelper.Tm4a.GetFieldBusSetting(out TM4AFBUSConfig FieldBusSetting) == 0)
                    {
                        // Values read from the PMC's fieldbus settings are fed after the file
                        // values, so they are the last input for these checks.
                        copySysConfigInterface.InputData(FieldBusSetting.type.ToString(), VALIDATIONCMDS.CHECKFIELDBUSTYPE, out _);
                        copySysConfigInterface.InputData(FieldBusSetting.iface.ToString(), VALIDATIONCMDS.CHECKFIELDBUSINTERFACE, out _);
                        copySysConfigInterface.InputData(FieldBusSetting.isSync.ToString(), VALIDATIONCMDS.CHECKSYSTEMSYNCMODE, out _);
                        copySysConfigInterface.InputData(FieldBusSetting.dName.ToString(), VALIDATIONCMDS.CHECKFIELDBUSNAME, out _);
                        copySysConfigInterface.InputData(FieldBusSetting.dName.ToString(), VALIDATIONCMDS.CHECKPOWERLINKNODEID, out _);
                        ethernetIPAddress = FieldBusSetting.IPAddr;
                    }
                }
                else
                {
                    //Get Configuration from PMC (V1.13.3)
                    if (APIHelper.Tm4a.GetFieldBusSetting(out TM4AFBUSConfigV113 FieldBusSetting) == 0)
                    {
                        copySysConfigInterface.InputData(FieldBusSetting.type.ToString(), VALIDATIONCMDS.CHECKFIELDBUSTYPE, out _);
                        copySysConfigInterface.InputData(FieldBusSetting.iface.ToString(), VALIDATIONCMDS.CHECKFIELDBUSINTERFACE, out _);
                        copySysConfigInterface.InputData(FieldBusSetting.isSync.ToString(), VALIDATIONCMDS.CHECKSYSTEMSYNCMODE, out _);
                        copySysConfigInterface.InputData(FieldBusSetting.dName.ToString(), VALIDATIONCMDS.CHECKFIELDBUSNAME, out _);
                        copySysConfigInterface.InputData(FieldBusSetting.dName.ToString(), VALIDATIONCMDS.CHECKPOWERLINKNODEID, out _);
                        ethernetIPAddress = FieldBusSetting.IPAddr;
                    }

                }


                string s = "";
                for (int i = ethernetIPAddress.Length - 1; i >= 0; i--)
                {
                    if (i != 0)
                    {
                        s += ethernetIPAddress[i].ToString() + ".";
                    }
                    else
                    {
                        s += ethernetIPAddress[0];
                    }
                }

                // If the built address fails validation, for example because the array was empty,
                // the placeholder address is fed instead so the validator still holds a value for
                // this check.
                if (copySysConfigInterface.InputData(s, VALIDATIONCMDS.CHECKETHERNETIPADDRESSALLOWALL, out _) != VALIDSTATUS.VALID)
                {
                    copySysConfigInterface.InputData("1.2.3.4", VALIDATIONCMDS.CHECKETHERNETIPADDRESSALLOWALL, out _);
                }

                //IP address configuration is in the mother config file, not the user config file.
                copySysConfigInterface.InputData(NetConnManager.GetConfiguredPMCIP(), VALIDATIONCMDS.CHECKPMCIPADDRESS, out _);
                copySysConfigInterface.InputData(NetConnManager.GetCurrentPMCSubnet(), VALIDATIONCMDS.CHECKPMCSUBNETADDRESS, out _);
                copySysConfigInterface.InputData(NetConnManager.GetCurrentPMCGateway(), VALIDATIONCMDS.CHECKPMCGATEWAYADDRESS, out _);

                return copySysConfigInterface;



            }
            //Exception for the validity of the numstring
            catch (Exception)
            {
                return null;
            }
        }


        /// <summary>
        /// Interprates the value read from the PMC for the Flyway layout part. This part is used for load/store dialog.
        /// </summary>
        /// <returns>Returns null if the configuration has not been loaded yet else returns the current flyway layout configuration data</returns>
        public IFlywayFullSettings GetCurrentLayoutSettings()
        {

            try
            {
                if (!_configurationLoaded)
                {
                    return null;
                }

                if (PMCompatibility.IsReadWriteXMLConfigurationAvailable)
                {
                    return flywayConfigLoader;
                }


                FlywayLayoutValidator copyFlywayConfigInterface = new FlywayLayoutValidator();


                ConfigInterpreter UCInterpreterModule = new ConfigInterpreter(_raw_UC_Configuration_Description);

                UCInterpreterModule.DecodeFlwSettingsFromUCDesc(_reading_raw_User_Configuration, out PMFlywayLayoutBase _flwGlobalLayout, out FlywayGridPosition[] _flwDescription);



                //Check validity of numstring and parse the flyway layout configuration
                copyFlywayConfigInterface.InputData(_flwGlobalLayout.layoutXSize.ToString(), VALIDATIONCMDS.CHECKLAYOUTXEDGELENGTH, out string _);
                copyFlywayConfigInterface.InputData(_flwGlobalLayout.layoutYSize.ToString(), VALIDATIONCMDS.CHECKLAYOUTYEDGELENGTH, out _);
                // The gap position is stored in metres and validated in millimetres, so 0.12
                // becomes 120.
                copyFlywayConfigInterface.InputData((_flwGlobalLayout.gapXPosition * 1000).ToString(), VALIDATIONCMDS.CHECKLAYOUTFLYWAYGAPXPOSMM, out _);
                var inputLayoutDataResponse = copyFlywayConfigInterface.InputFlywayLayout(_flwDescription.ToList(), out _);

                if (PMCompatibility.IsFlywayOriginConfigurable)
                {
                    UCInterpreterModule.DecodeFlwOriginSettingsFromUCDesc(_reading_raw_User_Configuration, out FlywayOriginInfo _flwGlobalOriginInfo);

                    //Check validity of numstring and parse the flyway layout configuration
                    copyFlywayConfigInterface.InputData(_flwGlobalOriginInfo.xOffsetM.ToString(), VALIDATIONCMDS.CHECKXORIGIN, out _);
                    copyFlywayConfigInterface.InputData(_flwGlobalOriginInfo.yOffsetM.ToString(), VALIDATIONCMDS.CHECKYORIGIN, out _);
                    copyFlywayConfigInterface.InputData(_flwGlobalOriginInfo.rotationType.ToString(), VALIDATIONCMDS.CHECKORIGINROTATION, out _);
                }
                else
                {
                    // Without configurable origin support, the origin is fed as zero offset and
                    // zero rotation.
                    copyFlywayConfigInterface.InputData((0).ToString(), VALIDATIONCMDS.CHECKXORIGIN, out _);
                    copyFlywayConfigInterface.InputData((0).ToString(), VALIDATIONCMDS.CHECKYORIGIN, out _);
                    copyFlywayConfigInterface.InputData((0).ToString(), VALIDATIONCMDS.CHECKORIGINROTATION, out _);
                }

                if (PMCompatibility.IsBorderSupported)
                {
                    List<FlywayEdgesInfo> edgesList;

                    UCInterpreterModule.DecodeFlwBorderSettingsFromUCDesc(_reading_raw_User_Configuration, out edgesList);

                    copyFlywayConfigInterface.InputEdgeInfo(edgesList, out _);
                }



                return copyFlywayConfigInterface;

            }
            //Exception for the validity of the numstring
            catch (Exception)
            {
                return null;
            }

        }


        /// <summary>
        /// Interprates the value read from the PMC for the xbot part. This part is used for load/store dialog.
        /// </summary>
        /// <returns>Returns null if the configuration has not been loaded yet else returns the current xbot configuration data</returns>
        public IXbotSettingsInfo GetCurrentXbotSettings()
        {
            try
            {
                if (!_configurationLoaded)
                {
                    return null;
                }

                if (PMCompatibility.IsReadWriteXMLConfigurationAvailable)
                {
                    return xbotConfigLoader;
                }

                //IN CASE OF BINARY CONFIGURATION**
                XbotSettingsValidator copyXbotConfigInterface = new XbotSettingsValidator();

                ConfigInterpreter UCInterpreterModule = new ConfigInterpreter(_raw_UC_Configuration_Description, _raw_FC_Configuration_Description);

                UCInterpreterModule.DecodeXbotSettingsFromUCDesc(_reading_raw_User_Configuration, _reading_raw_FC_Configuration, out PMXbotConfig _xbotConfiguration);

                //Check validity of numstring and parse the xbot configuration
                copyXbotConfigInterface.InputData(_xbotConfiguration.DetectionType.ToString(), VALIDATIONCMDS.CHECKDETECTIONTYPE, out _);
                copyXbotConfigInterface.InputData(_xbotConfiguration.DefaultOrientationType.ToString(), VALIDATIONCMDS.CHECKDEFAULTORIENTATION, out _);

                copyXbotConfigInterface.InputData(_xbotConfiguration.XbotCount.ToString(), VALIDATIONCMDS.CHECKXBOTCOUNT, out _);
                copyXbotConfigInterface.InputData(_xbotConfiguration.DefaultZmm.ToString(), VALIDATIONCMDS.CHECKDEFAULTZHEIGHTMM, out _);
                copyXbotConfigInterface.InputData(_xbotConfiguration.MaxZSpeed.ToString(), VALIDATIONCMDS.CHECKMAXZSPEED, out _);
                copyXbotConfigInterface.InputData(_xbotConfiguration.MaxRxySpeed.ToString(), VALIDATIONCMDS.CHECKMAXRXYSPEED, out _);
                copyXbotConfigInterface.InputData(_xbotConfiguration.MaxRzSpeed.ToString(), VALIDATIONCMDS.CHECKMAXRZSPEED, out _);
                copyXbotConfigInterface.InputData(_xbotConfiguration.MaxEstopAccel.ToString(), VALIDATIONCMDS.CHECKESTOPACCELCONFIG, out _);
                copyXbotConfigInterface.InputData(_xbotConfiguration.DefaultXYSpeedRO.ToString(), VALIDATIONCMDS.CHECKDEFAULTSPEEDCONFIG, out _);
                copyXbotConfigInterface.InputData(_xbotConfiguration.DefaultXYAccelRO.ToString(), VALIDATIONCMDS.CHECKDEFAULTACCELCONFIG, out _);

                return copyXbotConfigInterface;

            }
            //Exception for the validity of the numstring
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Interprates the value read from the PMC for the feedback settings part. This part is used for load/store dialog.
        /// </summary>
        /// <returns>Returns null if the configuration has not been loaded yet else returns the current feedback configuration data</returns>
        public IFeedbackSettingsInfo GetCurrentFeedbackSettings()
        {
            try
            {
                if (!_configurationLoaded)
                {
                    return null;
                }

                if (PMCompatibility.IsReadWriteXMLConfigurationAvailable)
                {
                    return feedbackConfigLoader;
                }

                //IN CASE OF BINARY CONFIGURATION**
                FeedbackSettingsValidator copyConfigInterface = new FeedbackSettingsValidator();

                ConfigInterpreter UCInterpreterModule = new ConfigInterpreter(_raw_UC_Configuration_Description);

                UCInterpreterModule.DecodeFeedbackSettingsFromUCDesc(_reading_raw_User_Configuration, out int[] _feedbackConfig);

                List<int> shortConvertedFeedback = new List<int>();
                for(int i = 0; i<_feedbackConfig.Length; i++)
                {
                    shortConvertedFeedback.Add(_feedbackConfig[i]);
                }

                copyConfigInterface.InputFeedbackData(shortConvertedFeedback, out string _);

                return copyConfigInterface;

            }
            //Exception for the validity of the numstring
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Interprates the value read from the PMC for the flyway part. This part is used for the layout editing dialog
        /// and it is not part of the config dialog. The difference between this method and GetCurrentLayoutSettings is
        /// that this method returns the flywayLayout data and the GetCurrentLayoutSettings method returns a simple validator
        /// object to be used in loader store dialog later.
        /// </summary>
        /// <param name="flywayLayout">Detailed flyway layout from the  current PMC configuration</param>
        /// <returns>true if everything is OK else false</returns>
        public bool GetFlywayLayoutNew(out FlywaysLayoutData flywayLayout)
        {
            // The out parameter is assigned before any early return, so callers always receive a
            // non-null object even when false is returned.
            flywayLayout = new FlywaysLayoutData();
            if (!_configurationLoaded)
            {
                return false;
            }
            try
            {
                FlywayGridPosition[] tempResult;
                PMFlywayLayoutBase controllerSettings;
                List<FlywayEdgesInfo> tempEdges = new List<FlywayEdgesInfo>();
                if (PMCompatibility.IsReadWriteXMLConfigurationAvailable)
                {

                    // In XML mode gapXPosition is not set here and keeps its default, so
                    // FlywayGapXPositionmm ends up as 0 for this path.
                    controllerSettings = new PMFlywayLayoutBase()
                    {
                        layoutXSize = flywayConfigLoader.GetXDirectionFlywayCount(),
                        layoutYSize = flywayConfigLoader.GetYDirectionFlywayCount(),
                        flywayCount = xmlConfig.flw.layout.flwCount
                    };
                    
                    tempResult = flywayConfigLoader.GetFlywaysGridPositions().ToArray();

                    

                    tempEdges = flywayConfigLoader.GetFlywayEdgeInfos();

                    // The grid size is copied only in XML mode. The binary path leaves the
                    // layout's own value.
                    flywayLayout.GridSizemm = flywayConfigLoader.GridSizemm;

                }
                else
                {

                    ConfigInterpreter UCInterpreterModule = new ConfigInterpreter(_raw_UC_Configuration_Description);

                    UCInterpreterModule.DecodeFlwSettingsFromUCDesc(_reading_raw_User_Configuration, out controllerSettings, out tempResult);


                    if (PMCompatibility.IsBorderSupported)
                    {
                        UCInterpreterModule.DecodeFlwBorderSettingsFromUCDesc(_reading_raw_User_Configuration, out tempEdges);
                    }
                }
                



                flywayLayout.SetXDirectionFlywayCount(controllerSettings.layoutXSize);
                flywayLayout.SetYDirectionFlywayCount(controllerSettings.layoutYSize);

                flywayLayout.LoadFlywayMap(tempResult, controllerSettings.flywayCount);
                flywayLayout.FlywayGapXPositionmm = controllerSettings.gapXPosition * 1000.0;

                if (PMCompatibility.IsBorderSupported)
                {
                    // Edges are stored only with border support, even though the XML path reads
                    // them unconditionally.
                    flywayLayout._flywayEdgesInfo = tempEdges ;
                }


                return true;
            }
            catch
            {
                return false;
            }

        }


        /// <summary>
        /// Gets the home positions of the xbots
        /// </summary>
        /// <returns>The home position of the xbots.</returns>
        public SingleXbotHomeData[] GetXbotHomePositions()
        {

            try
            {
                if (!_configurationLoaded)
                {
                    return null;
                }

                if (PMCompatibility.IsReadWriteXMLConfigurationAvailable)
                {
                    return xbotConfigLoader.GetXbotHomeInfos().ToArray();
                }

                //IN CASE OF BINARY CONFIGURATION**
                SingleXbotHomeData[] resultHomeData = new SingleXbotHomeData[0];
                ConfigInterpreter UCInterpreterModule = new ConfigInterpreter(_raw_UC_Configuration_Description);

                // The buffer is passed by ref, so the callee may replace the shared static buffer.
                UCInterpreterModule.GetHomePositions(ref _reading_raw_User_Configuration, ref resultHomeData); //MCS class will handle the variable internally
                return resultHomeData;


            }
            catch (Exception)
            {
                return null;
            }

        }


        /// <summary>
        /// Gets the flyway link parameters of the flyways
        /// </summary>
        /// <returns>The flyway link params.</returns>
        public List<FlywayLinkParams> GetFlywayLinkParamsList()
        {

            try
            {
                if (!_configurationLoaded)
                {
                    return null;
                }

                if (PMCompatibility.IsReadWriteXMLConfigurationAvailable)
                {
                    // In XML mode the binary user configuration was not read at load time, so it
                    // is fetched here and overwrites the shared static buffers before link
                    // parameters are decoded.
                    int rtn2 = APIHelper.Tm4a.ReadUCMCSDes(out _raw_UC_Configuration_Description);

                    if (rtn2 == 0)
                    {
                        //Get Raw Configuration from PMC for Changed Part

                        rtn2 = APIHelper.Tm4a.GetMachineConstant(ConfigurationHandlerNumber.UCONFIG, out _reading_raw_User_Configuration, 0);

                        if (rtn2 != 0)
                        {
                            return null;
                        }

                    }
                    else
                    {
                        return null;
                    }
                }
                

                List<FlywayLinkParams> resultLinkParams = new List<FlywayLinkParams>();
                ConfigInterpreter UCInterpreterModule = new ConfigInterpreter(_raw_UC_Configuration_Description);

                UCInterpreterModule.DecodeFlwLinkParamsFromUCDesc(_reading_raw_User_Configuration, out resultLinkParams); //MCS class will handle the variable internally
                return resultLinkParams;


            }
            catch (Exception)
            {
                return null;
            }

        }

        /// <summary>
        /// Interprates the value read from the PMC for the Trajectory Table. This part is used while loading the trajectories to the PMC.
        /// </summary>
        /// <returns>Returns null if the trajectories could not be read else returns a simple trajectory validator with the current trajectory data from the PMC</returns>
        public async Task<ITrajectorySettingsInfo> GetCurrentTrajectorySettings()
        {
            try
            {


                if (PMCompatibility.IsMultiPartConfigurationSupported)
                {
                    //Get Raw Configuration from PMC for Changed Part
                    int ret = await Task.Run(() => {
                        // This refreshes the cached trajectory buffer that the write path later
                        // copies and compares against.
                        return APIHelper.Tm4a.GetMachineConstant(ConfigurationHandlerNumber.CONFIG_TRAJ, out _reading_raw_Traj_Configuration, 0);
                    });

                    if (ret != 0)
                        throw new Exception();

                    return CopyTrajectorySettingFromUC(_reading_raw_Traj_Configuration);
                }
                else
                {
                    // Without multi-part support, trajectories live inside the user configuration
                    // buffer.
                    return CopyTrajectorySettingFromUC(_reading_raw_User_Configuration);
                }

            }
            catch (Exception)
            {
                return null;
            }
        }


        /// <summary>
        /// Builds a trajectory validator from the raw configuration read from the PMC.
        /// </summary>
        /// <param name="inputUC">The raw configuration holding the trajectories.</param>
        /// <returns>Returns the trajectory validator if everything is read correctly else returns null</returns>
        internal TrajectorySettingsValidator CopyTrajectorySettingFromUC(byte[] inputUC)
        {
            // Even a freshly read buffer is ignored until the configuration has been loaded, and
            // null is returned.
            if (!_configurationLoaded)
            {
                return null;
            }

            TrajectorySettingsValidator copyTrajectoryConfigInterface = new TrajectorySettingsValidator();

            //Get Trajectory Data from PMC for LoadPage
            Logic LogicObj = new Logic();
            PMTrajectoryData[] readTrajectory = new PMTrajectoryData[0];

            int ret;
            if (PMCompatibility.IsMultiPartConfigurationSupported)
                ret = LogicObj.GetTrajectorySettings(ref inputUC, ref readTrajectory);
            else
                ret = LogicObj.GetTrajectorySettingsV113(ref inputUC, ref readTrajectory);

            //Get Configuration from PMC
            if (ret == 0)
            {

                for (int j = 0; j < readTrajectory.Length; j++)
                {
                    SingleTrajectoryData currentTrajectoryData = new SingleTrajectoryData();
                    // Seconds become milliseconds after the cast to float, so 0.002 s gives 2 ms.
                    currentTrajectoryData.TimeIntervalmsecs = (float)readTrajectory[j].timeIntervalSecs * 1000;
                    currentTrajectoryData.UserDescription = ConvertTrajOrCamDescToString(readTrajectory[j].description);

                    for (int i = 0; i < readTrajectory[j].trajPoints.Length; i++)
                    {
                        double[] temporary = new double[7];
                        // The first six position values are scaled from metres to millimetres. The
                        // seventh is copied unscaled.
                        for (int k = 0; k < 6; k++)
                        {
                            temporary[k] = readTrajectory[j].trajPoints[i].posData[k] * 1000;
                        }
                        temporary[6] = readTrajectory[j].trajPoints[i].posData[6];
                        currentTrajectoryData.AddPointmm(temporary);
                    }
                    currentTrajectoryData.TrajectoryID = readTrajectory[j].trajID;
                    currentTrajectoryData.MotionAxisSetting = (MotionAxisAction)readTrajectory[j].motionAxisMode;
                    currentTrajectoryData.SetActiveAxis(readTrajectory[j].activeAxis);
                    // The validator's message for each trajectory is discarded, so a rejected
                    // trajectory is skipped silently.
                    copyTrajectoryConfigInterface.LoadControllerTrajectory(currentTrajectoryData, out _);
                }
                return copyTrajectoryConfigInterface;
            }

            return null;

        }

        /// <summary>
        /// Interprates the value read from the PMC for the Cam Table. This part is used while loading the cam to the PMC.
        /// </summary>
        /// <returns>Returns null if the cams could not be read else returns a simple cam validator with the current cam data from the PMC</returns>
        public async Task<ICamSettingsInfo> GetCurrentCamSettings()
        {
            try
            {
                if (PMCompatibility.IsMultiPartConfigurationSupported)
                {
                    //Get Raw Configuration from PMC for Changed Part
                    int ret = await Task.Run(() => {
                        return APIHelper.Tm4a.GetMachineConstant(ConfigurationHandlerNumber.CONFIG_CAM, out _reading_raw_Cam_Configuration, 0);
                    });

                    if (ret != 0)
                        throw new Exception();

                    // The cam buffer read here is cached for the write path in the same way as the
                    // trajectory buffer.
                    return CopyCamSettingFromUC(_reading_raw_Cam_Configuration);
                }
                else
                {
                    return CopyCamSettingFromUC(_reading_raw_User_Configuration);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Builds a cam validator from the raw configuration read from the PMC.
        /// </summary>
        /// <param name="inputUC">The raw configuration holding the cams.</param>
        /// <returns>Returns the cam validator if everything is read correctly else returns null</returns>
        private CamSettingsValidator CopyCamSettingFromUC(byte[] inputUC)
        {
            if (!_configurationLoaded)
            {
                return null;
            }

            CamSettingsValidator copyCamConfigInterface = new CamSettingsValidator();

            //Get Cam Data from PMC for LoadPage
            Logic LogicObj = new Logic();
            PMCamData[] readCam = new PMCamData[0];


            int ret;
            if (PMCompatibility.IsMultiPartConfigurationSupported)
                ret = LogicObj.GetCamSettings(ref inputUC, ref readCam);
            else
                ret = LogicObj.GetCamSettingsV113(ref inputUC, ref readCam);

            //Get Configuration from PMC
            if (ret == 0)
            {

                for (int j = 0; j < readCam.Length; j++)
                {
                    SingleCamData readingCam = new SingleCamData();
                    readingCam.CamID = readCam[j].camID;
                    // The position interval becomes millimetres, while the cam points are added
                    // unscaled in metres.
                    readingCam.PosIntervalmm = (float)readCam[j].posIntervalm * 1000;
                    readingCam.UserDescription = ConvertTrajOrCamDescToString(readCam[j].description);
                    readingCam.MaxVRatio = (float)readCam[j].velFactor;
                    for (int i = 0; i < readCam[j].camPoints.Length; i++)
                    {
                        readingCam.AddPointm(readCam[j].camPoints[i]);
                    }
                    copyCamConfigInterface.AddCam(readingCam, out _);
                }

                return copyCamConfigInterface;
            }

            return null;

        }

        /// <summary>
        /// Converts the received trajectory or cam desc of type byte[] to string. This method is called during the loadpage creation.
        /// </summary>
        /// <param name="description">The description coming from PMC</param>
        /// <returns>Returns description as a string</returns>
        private string ConvertTrajOrCamDescToString(byte[] description)
        {
            try
            {
                byte[] tempByteArray = new byte[0];

                // Trailing zero padding is cut off by scanning back to the last non-zero byte. An
                // all-zero or empty description leaves tempByteArray empty and yields an empty
                // string.
                for (int i = description.Length - 1; i >= 0; i--)
                {
                    if (description[i] != 0)
                    {
                        // The kept length is rounded up to an even count so Encoding.Unicode
                        // always gets whole two-byte code units. For example, a last non-zero byte
                        // at index 5 gives 5 / 2 * 2 + 2 = 6 bytes, and index 4 also gives 6
                        // bytes, which pulls in the zero byte that completes that code unit.
                        int finalLen = i / 2;
                        finalLen = finalLen * 2 + 2;
                        tempByteArray = description.Take(finalLen).ToArray();
                        break;
                    }
                }
                return Encoding.Unicode.GetString(tempByteArray);
            }
            catch
            {
                // A null description or any decoding failure yields an empty string, not an
                // exception.
                return "";
            }
        }

        /// <summary>
        /// Writes all the changes to the PMC's configuration of the MCS. The first part, checks if the parameters entered are valid
        /// (which should be valid since this method is called after the checkup), then it writes the changes to the PMC.
        /// </summary>
        /// <returns>PMC return code</returns>
        public async Task<PMCRtnWithErrMessage> WriteToPMCAsyncNew(ISystemSettingsInfo systemConfig, IFlywayFullSettings flywayConfig, IXbotSettingsInfo xbotConfig, IFeedbackSettingsInfo feedbackConfig, TrajectorySettingsValidator trajectoryConfig, CamSettingsValidator inputCamConfiguration, SingleXbotHomeData[] xbotHomePos = null)
        {

            byte[] XMLByte;

            PMCRtnWithErrMessage fullRtnObject = new PMCRtnWithErrMessage();

            //for operational FW
            string errorMessage = "";


            try
            {


                if (!_configurationLoaded)
                {
                    // The exception text never reaches the caller. The catch returns errorMessage,
                    // which is still empty at this point, together with ExceptionErrorCode.
                    throw new Exception("This method is used in an unexpected way. Please restart the LantaVia Tool software and try again."); // Init time configuration hasn't comleted yet --> performed action is not valid at this point
                }


                //Check if, for the selected count of flyways on the layout page, PMC has valid licence for it.

                //1- Get list of flyways from config file to know the number od flyways
                //2- Get license count from PMC for flyways and xbots.
                //3- Compare list 1 and 2.
                //3-a- If number of flyways is more then available license, cancel the process. 
                //3-b- If number of flyways is valid, save the new configuration to the PMC.

                int numOfFlyways = flywayConfig.GetFlywaysGridPositions().ToArray().Length;
                int numOfXbots = 0;

                // The operation mode of the new configuration, not the current PMC mode, selects
                // which licensed xbot count applies.
                if (systemConfig.GetOperationMode() == (int)OperationModes.OPMODE_REAL_PMC)
                {
                    numOfXbots = ConfigurationLimits.LicensedXbotCountForRealMode;
                }
                else
                {
                    numOfXbots = ConfigurationLimits.LicensedXbotCountForEmulationMode;
                }

                // Compare number of xbots with the max xbot per flyway (4) and check the license

                if ((xbotConfig.GetXbotCount() > (numOfFlyways * 4)) || xbotConfig.GetXbotCount() > numOfXbots)
                {
                    // The text is added before the throw because the catch returns errorMessage
                    // and drops the exception's own message.
                    errorMessage += "Too many xbots selected" + System.Environment.NewLine;
                    throw (new Exception("Too many xbots selected"));       // the number of xbots exceeds the allowed limit
                }

                int numbOfFlywaysLicense = 0;

                if (systemConfig.GetOperationMode() == (int)OperationModes.OPMODE_REAL_PMC)
                {
                    numbOfFlywaysLicense = ConfigurationLimits.LicensedFlywayCountForRealMode;
                }
                else
                {
                    numbOfFlywaysLicense = ConfigurationLimits.LicensedFlywayCountForEmulationMode;
                }

                // Flyways are counted from the grid positions of the new layout. With an
                // emulation-only license the real-mode count is 0, so any real-mode layout fails
                // here.
                if (numOfFlyways > numbOfFlywaysLicense)
                {
                    if (systemConfig.GetOperationMode() == (int)OperationModes.OPMODE_REAL_PMC)
                    {
                        errorMessage += "This PMC is currently licensed to support up to " + numbOfFlywaysLicense + " Flyways in Real Mode. For using additional Flyways, please contact support@vendor.example" + System.Environment.NewLine;
                    }
                    else
                    {
                        errorMessage += "This PMC is currently licensed to support up to " + numbOfFlywaysLicense + " Flyways in Emulation Mode. For using additional Flyways, please contact support@vendor.example" + System.Environment.NewLine;
                    }

                    throw (new Exception("Too many flyways selected")); // the number of flawyway exceeds the allowed limit
                }




                //Propagate the changes to the PMC for the new PMT version

                //Traj
                PMTrajectoryData[] trajectorySettings = new PMTrajectoryData[0];
                // With no trajectory configuration this yields null. That is harmless because the
                // update calls below run only when the configuration is non-null.
                trajectorySettings = trajectoryConfig?.GetAllCTrajectories();

                //Cam
                PMCamData[] camSettings = new PMCamData[0];
                camSettings = inputCamConfiguration?.GetAllCCams();



                // A null XMLByte tells the send step to write the binary user configuration
                // instead of XML.
                XMLByte = null;

                if (PMCompatibility.IsReadWriteXMLConfigurationAvailable)
                {

                    LantaViaXMLConfig xmlObjectToBeSend = ConfigurationXMLWorker.GetXMLConfigObject(systemConfig, xbotConfig, flywayConfig, feedbackConfig, xbotHomePos?.ToList(), out List<Type> typesSet, out List<String> overridesSet);

                    XmlSerializer serializer2 = ConfigurationXMLWorker.CreateSerializerWithOverride(typeof(LantaViaXMLConfig), typesSet, overridesSet);

                    using (var stream2 = new MemoryStream())
                    {

                        serializer2.Serialize(stream2, xmlObjectToBeSend);
                        XMLByte = stream2.ToArray();
                    }

                }
                else
                {
                    PMSysConfig _sysControllerSettings = new PMSysConfig();
                    PMXbotConfig _xbotControllerSettings = new PMXbotConfig();
                    PMFlywayLayoutBase _flyLayout = new PMFlywayLayoutBase();
                    FlywayGridPosition[] _flywayNeededMap = new FlywayGridPosition[0];
                    FlywayLinkParams[] _clusterInfo = new FlywayLinkParams[0];
                    List<FlywayEdgesInfo> _edgesInfo = new List<FlywayEdgesInfo>();
                    List<ProvinceConfig> _provinceInfo = new List<ProvinceConfig>();
                    FlywayOriginInfo _flywayOriginInfo = new FlywayOriginInfo();

                    int[] _feedbackSettingsData = new int[0];

                    _sysControllerSettings.OperationMode = systemConfig.GetOperationMode();
                    _sysControllerSettings.ControlMode = (int)CONTROL_MODE.CMODE_XY_MOTION;         //Only XY motion is supported
                    _sysControllerSettings.FieldbusType = systemConfig.GetFieldbusType();
                    _sysControllerSettings.FbDeviceName = systemConfig.GetFieldbusName();
                    _sysControllerSettings.XIDMode = systemConfig.GetXIDMode();
                    _sysControllerSettings.XScanMode = 3;
                    _sysControllerSettings.FbInterfaceType = systemConfig.GetFieldbusInterfaceType();
                    _sysControllerSettings.SystemSyncMode = systemConfig.GetSystemSyncMode();
                    _sysControllerSettings.EIPAddress = systemConfig.GetEthernetIPAddress();
                    _sysControllerSettings.nCycles = systemConfig.GetPMCNumCycles();

                    _xbotControllerSettings.XbotType = xbotConfig.GetXbotType();
                    _xbotControllerSettings.XbotCount = xbotConfig.GetXbotCount();
                    _xbotControllerSettings.CGScalingFactor = 1;//(0.5 = 37.5, 0.25 = 18.75) (newVersion_1.13.1 = always 37.5 mm)
                    _xbotControllerSettings.DefaultZmm = xbotConfig.GetDefaultZHeightmm();
                    _xbotControllerSettings.DefaultRXmr = 0; //(newVersion_1.13.1 Deleted)
                    _xbotControllerSettings.DefaultRYmr = 0; //(newVersion_1.13.1 Deleted)
                    _xbotControllerSettings.DefaultRZmr = 0; //(newVersion_1.13.1 Deleted)
                    _xbotControllerSettings.MaxZSpeed = xbotConfig.GetMaxZSpeed();
                    _xbotControllerSettings.MaxRxySpeed = xbotConfig.GetMaxRxySpeed();
                    _xbotControllerSettings.MaxRzSpeed = xbotConfig.GetMaxRzSpeed();
                    _xbotControllerSettings.MaxEstopAccel = xbotConfig.GetMaxEStopAccel();
                    _xbotControllerSettings.DefaultXYSpeedRO = xbotConfig.GetDefaultXYSpeed();
                    _xbotControllerSettings.DefaultXYAccelRO = xbotConfig.GetDefaultXYAccel();
                    _xbotControllerSettings.DetectionType = xbotConfig.GetDetectionType();
                    _xbotControllerSettings.DefaultOrientationType = xbotConfig.GetDefaultOrientationType();

                    _flyLayout.layoutXSize = flywayConfig.GetXDirectionFlywayCount();
                    _flyLayout.layoutYSize = flywayConfig.GetYDirectionFlywayCount();
                    _flyLayout.gapXPosition = flywayConfig.FlywayGapXPositionmm / 1000.0;

                    _flywayNeededMap = flywayConfig.GetFlywaysGridPositions().ToArray();
                    _clusterInfo = flywayConfig.GetStatorClusterInfo().ToArray();

                    // The flyway count is taken from the map length, not from the layout's stored
                    // count.
                    _flyLayout.flywayCount = _flywayNeededMap.Length;

                    _flywayOriginInfo.xOffsetM = (float)flywayConfig.GetXOriginOffsetM();
                    _flywayOriginInfo.yOffsetM = (float)flywayConfig.GetYOriginOffsetM();
                    _flywayOriginInfo.rotationType = flywayConfig.GetOriginRotationType();

                    if (PMCompatibility.IsFlywayProvinceAvailable)
                    {
                        _provinceInfo = flywayConfig.GetFlywayProvinceInfo();
                    }

                    _edgesInfo = flywayConfig.GetFlywayEdgeInfos();

                    // In the binary path the feedback configuration must be non-null. A null value
                    // throws and is reported through the outer catch.
                    _feedbackSettingsData = feedbackConfig.GetFeedbackSettingsData().ToArray();


                    // The write buffer is a copy, so _reading_raw_User_Configuration stays as the
                    // unmodified baseline. A null read buffer, which is the case after an XML-mode
                    // load, throws here and is reported through the outer catch.
                    _writing_raw_User_Configuration = _reading_raw_User_Configuration.ToArray();
                    ConfigInterpreter InterpreterLogicObj = new ConfigInterpreter(_raw_UC_Configuration_Description, _raw_FC_Configuration_Description);




                    InterpreterLogicObj.UpdateSystemSettings(ref _writing_raw_User_Configuration, _sysControllerSettings);
                    InterpreterLogicObj.UpdateXbotSettings(ref _writing_raw_User_Configuration, _xbotControllerSettings); //V1.12.1
                    InterpreterLogicObj.UpdateFlywayLayout(ref _writing_raw_User_Configuration, _flyLayout, _flywayNeededMap, _clusterInfo);

                    if (PMCompatibility.IsFlywayOriginConfigurable)
                    {
                        InterpreterLogicObj.UpdateFlywayOrigin(ref _writing_raw_User_Configuration, _flywayOriginInfo);
                    }

                    if (PMCompatibility.IsBorderSupported)
                    {
                        InterpreterLogicObj.UpdateBorderLayout(ref _writing_raw_User_Configuration, _edgesInfo);
                    }

                    if (PMCompatibility.IsFlywayProvinceAvailable)
                    {
                        InterpreterLogicObj.UpdateFlywayProvince(ref _writing_raw_User_Configuration, _provinceInfo, flywayConfig); //V2.1
                    }


                    // The rotation enum is converted to radians for finalization.
                    double rotationRad = CoordHelper.EnumToRotAngle((FLYWAYROTATION)_flywayOriginInfo.rotationType);

                    InterpreterLogicObj.UpdateFeedbackSettings(ref _writing_raw_User_Configuration, _feedbackSettingsData);

                    // Finalization uses PMCConstants.FlywaySizem, which UpdateParameterLimitsNew
                    // sets from the factory configuration. All section updates above are applied
                    // before this call.
                    InterpreterLogicObj.FinalizeUserSettings(ref _writing_raw_User_Configuration, PMCConstants.FlywaySizem, _sysControllerSettings.OperationMode, _xbotControllerSettings.XbotType,
                        _xbotControllerSettings.XbotCount, _flyLayout.flywayCount, _flywayNeededMap, _flywayOriginInfo.xOffsetM, _flywayOriginInfo.yOffsetM, rotationRad);


                    //Xbot and flyway position and cluster
                    if (xbotHomePos != null && xbotHomePos.Length > 0)
                    {
                        InterpreterLogicObj.UpdateHomePositionsAfterFinalizing(ref _writing_raw_User_Configuration, xbotHomePos);
                    }

                }


                //Save the configuration part
                Logic LogicObj = new Logic();

                //Traj & Cam
                if (PMCompatibility.IsMultiPartConfigurationSupported)
                {
                    //Traj

                    _writing_raw_Traj_Configuration = _reading_raw_Traj_Configuration?.ToArray();
                    // Trajectories are written only if the cached read buffer is non-null. Because
                    // each configuration load clears that cache, GetCurrentTrajectorySettings must
                    // run after the last load for trajectory changes to reach the PMC.
                    if (_writing_raw_Traj_Configuration != null)
                    {
                        // Trajectories are rewritten only when the user changed them. Cams are
                        // rewritten whenever a cam configuration is given.
                        if (trajectoryConfig != null  && trajectoryConfig.HasUserModifications())
                        {
                            LogicObj.UpdateTrajectorySettings(ref _writing_raw_Traj_Configuration, trajectoryConfig.GetTrajectoryCount(), trajectorySettings);
                        }
                    }
                    //Cam
                    _writing_raw_Cam_Configuration = _reading_raw_Cam_Configuration?.ToArray();
                    // The same rule applies to cams: without a fresh GetCurrentCamSettings the
                    // write buffer stays null and no cam data is sent.
                    if (_writing_raw_Cam_Configuration != null)
                    {
                        if (inputCamConfiguration != null)
                        {
                            LogicObj.UpdateCamSettings(ref _writing_raw_Cam_Configuration, inputCamConfiguration.GetCamCount(), camSettings);
                        }
                    }
                    


                }
                else
                {
                    //Traj & Cam
                    if (trajectoryConfig != null)
                    {
                        // Without multi-part support, trajectories and cams are written into the
                        // user configuration buffer and sent with it as one block.
                        LogicObj.UpdateTrajectorySettingsV113(ref _writing_raw_User_Configuration, trajectoryConfig.GetTrajectoryCount(), trajectorySettings);
                    }

                    if (inputCamConfiguration != null)
                    {
                        LogicObj.UpdateCamSettingsV113(ref _writing_raw_User_Configuration, inputCamConfiguration.GetCamCount(), camSettings);
                    }


                }


                //Terminate the servers before writing the factory configuration
                if (!PMCConstants.HasExternalSourceBeenLost || !PMCConstants.IsExternalSourceSynchronized)
                {
                    int rtn = APIHelper.Tm4a.GetSystemStatus(out TM4ATMSStatus status);
                    // A failed status query is treated the same as an active state, so termination
                    // is attempted.
                    if ((status.ccSta != PMCLIB.CC_States.Configured && status.ccSta != PMCLIB.CC_States.Error && status.ccSta != PMCLIB.CC_States.Reset) || rtn != (int)PMCLIB.PMCRTN.PMC_SUCCESS)
                    {
                        rtn = APIHelper.Tm4a.TerminateTMS();

                        if (rtn != (int)PMCLIB.PMCRTN.PMC_SUCCESS)
                        {
                            fullRtnObject.PMCReturn = (PMCLIB.PMCRTN)rtn;
                            fullRtnObject.ErrorMessage = "Could not deactivate the system before writing configuration. Please deactivate the system and try again.";
                            return fullRtnObject;
                        }

                        // There are up to 60 polls spaced 500 ms apart, so the wait for an
                        // inactive state lasts about 30 seconds before it gives up.
                        int timeOutCounter = 60;
                        bool isInactive = false;
                        do
                        {
                            rtn = APIHelper.Tm4a.GetSystemStatus(out status);
                            if (rtn == (int)PMCLIB.PMCRTN.PMC_SUCCESS)
                            {
                                if (status.ccSta == PMCLIB.CC_States.Configured || status.ccSta == PMCLIB.CC_States.Error || status.ccSta == PMCLIB.CC_States.Reset)
                                {
                                    isInactive = true;
                                    break;
                                }
                            }

                            await Task.Delay(500);
                        } while (--timeOutCounter > 0);

                        // Reaching this point means the loop ran out without seeing Configured,
                        // Error or Reset. Nothing has been written to the PMC yet.
                        if (!isInactive)
                        {
                            fullRtnObject.PMCReturn = (PMCLIB.PMCRTN)ExceptionErrorCode;
                            fullRtnObject.ErrorMessage = "Timeout: could not deactivate the system before writing configuration. Please deactivate the system and try again.";
                            return fullRtnObject;
                        }

                    }

                }

                //Jenga H (variable time interval) PMCs required new GetConfigRequest method
                int Rtn = await Task.Run(() =>
                {
                    int rtn2 = -1;
                    if (PMCompatibility.IsMultiPartConfigurationSupported)
                    {
                        if(XMLByte != null)
                        {
                            // On failure, and when the firmware supplies one, the PMC's error text
                            // replaces errorMessage.
                            rtn2 = APIHelper.Tm4a.SetPMCConfigXML(XMLByte.Length, XMLByte, out TM4ASetPMCConfigXMLStruct SetXMLResult);
                            if (rtn2 != 0 && PMCompatibility.IsErrorMessageForConfigurationAvailable)
                            {
                                errorMessage = SetXMLResult.errMsg;
                            }
                        }
                        else
                        {
                            rtn2 = APIHelper.Tm4a.SetMachineConstant(ConfigurationHandlerNumber.UCONFIG, _writing_raw_User_Configuration);
                        }
                            
                        

                        // A table is sent only when its write buffer differs byte for byte from
                        // the buffer read from the PMC, so an unchanged table costs no write.
                        bool isNewTraj = (_writing_raw_Traj_Configuration != null ? !_writing_raw_Traj_Configuration.SequenceEqual(_reading_raw_Traj_Configuration) : false);
                        bool isNewCam = (_writing_raw_Cam_Configuration != null ? !_writing_raw_Cam_Configuration.SequenceEqual(_reading_raw_Cam_Configuration) : false);

                        // Each later write runs only if every step before it returned 0. The first
                        // non-zero code stops the chain and becomes the method's result. The &
                        // evaluates both sides, which here are plain bools.
                        if (rtn2 == 0 & isNewTraj)
                            rtn2 = APIHelper.Tm4a.SetMachineConstant(ConfigurationHandlerNumber.CONFIG_TRAJ, _writing_raw_Traj_Configuration);

                        if (rtn2 == 0 & isNewCam)
                            rtn2 = APIHelper.Tm4a.SetMachineConstant(ConfigurationHandlerNumber.CONFIG_CAM, _writing_raw_Cam_Configuration);
                    }
                    else
                    {
                        rtn2 = APIHelper.Tm4a.SetMachineConstant(ConfigurationHandlerNumber.UCONFIG, _writing_raw_User_Configuration);
                    }
                    return rtn2;
                });

                
                //Reboot
                if (Rtn == 0)
                {
                    int rtnReboot = await Task.Run(() => {
                        return APIHelper.Tm4a.RebootPMC(0);
                    });


                    if (rtnReboot != 0)
                    {

                        // A failed reboot only changes the message. The returned code remains the
                        // write result.
                        errorMessage = "For the new Flyway layout to take effect, please reboot the Flyways by powering off the Flyways, then powering them up again.";
                    }


                    //IP address of PMC auto change
                    try
                    {


                        //Version belov 12 doesn't support full IP change.
                        if (!PMCompatibility.IsFullIPConfigurable)
                        {
                            var pmcConfigurationIP = systemConfig.GetPMCIPAddressString();      //Get Stored PMC IP
                            var pcCurrentPMCIP = NetConnManager.GetCurrentPMCIP();      //Get Current Active PMC IP

                            // don't change PMC's IP address if it is unchanged or local host
                            if (!string.Equals(pmcConfigurationIP, pcCurrentPMCIP) && pcCurrentPMCIP.Substring(0, 4) != "127.")
                            {
                                PMCLIB.PMCRTN rtn_pmc_override = (PMCLIB.PMCRTN)APIHelper.Tm4a.SetPMCIPAddr(systemConfig.GetPMCIPAddress());
                                if (rtn_pmc_override != PMCLIB.PMCRTN.PMC_SUCCESS)
                                {
                                    switch (rtn_pmc_override)
                                    {
                                        // Unsupported firmware is not an error. The configuration
                                        // stays written and only the message changes.
                                        case PMCLIB.PMCRTN.PMC_ERR_FWNOTSUPPORTED:
                                            errorMessage = "IP Address change is not supported by this PMC, the PMC's IP address was not changed.";
                                            break;

                                        default:
                                            // Any other failure returns an error even though the
                                            // configuration was already written and a reboot
                                            // requested.
                                            fullRtnObject.PMCReturn = (PMCLIB.PMCRTN)ExceptionErrorCode;
                                            fullRtnObject.ErrorMessage = "Failed to change PMC IP Address. Code: " + rtn_pmc_override.ToString();
                                            return fullRtnObject;
                                    }

                                }


                                // This assignment replaces any reboot message set above.
                                if (rtn_pmc_override == PMCLIB.PMCRTN.PMC_SUCCESS)
                                {
                                    errorMessage = "For the PMC IP address change to take effect, please reboot the LantaVia Controller by powering it off, then turning it back on." + System.Environment.NewLine
                                        + System.Environment.NewLine;
                                    errorMessage += "New IP = " + pmcConfigurationIP;

                                    ////PMT LOG WRITE
                                    try
                                    {
                                        // The note is appended to a log in the user's Personal
                                        // folder. Any failure to write it is ignored.
                                        using (StreamWriter sw = File.AppendText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "LantaViaTool_log.txt")))
                                        {
                                            sw.Write("\r\nIP Address Changed : ");
                                            sw.WriteLine(DateTime.Now.ToLongTimeString() + " " + DateTime.Now.ToLongDateString() + System.Environment.NewLine);
                                            sw.WriteLine("IP:" + pmcConfigurationIP + System.Environment.NewLine);
                                            sw.WriteLine("-------------------------------");
                                        }
                                    }
                                    catch
                                    {

                                    }
                                }
                            }
                        }
                        else
                        {
                            //Version 12 and above supports IP + MACSubnet + DefaultGateway change.
                            string[] configuredNetworkStr = new string[3]; ;
                            string[] newNetworkStr = new string[3]; ;

                            //Get the current network settings from the PMC
                            configuredNetworkStr[0] = NetConnManager.GetConfiguredPMCIP();
                            configuredNetworkStr[1] = NetConnManager.GetCurrentPMCSubnet();
                            configuredNetworkStr[2] = NetConnManager.GetCurrentPMCGateway();

                            //Get the configured network settings
                            newNetworkStr[0] = systemConfig.GetPMCIPAddressString();
                            newNetworkStr[1] = systemConfig.GetPMCSubnetString();
                            newNetworkStr[2] = systemConfig.GetPMCGatewayString();

                            //Are there any changes?
                            bool isThereAnyChanges = false;
                            // Any difference in IP, subnet or gateway sends all three to the PMC
                            // together.
                            for (int i = 0; i < configuredNetworkStr.Length; i++)
                            {
                                if(configuredNetworkStr[i] != newNetworkStr[i])
                                {
                                    isThereAnyChanges = true;
                                    break;
                                }
                            }

                            if (isThereAnyChanges)
                            {
                                PMCLIB.PMCRTN rtn_pmc_override = (PMCLIB.PMCRTN)APIHelper.Tm4a.ConfigPMCIP(systemConfig.GetPMCIPAddress(), systemConfig.GetPMCSubnetAddress(), systemConfig.GetPMCGatewayAddress());
                                if (rtn_pmc_override != PMCLIB.PMCRTN.PMC_SUCCESS)
                                {
                                    switch (rtn_pmc_override)
                                    {
                                        case PMCLIB.PMCRTN.PMC_ERR_FWNOTSUPPORTED:
                                            errorMessage = "IP Address change is not supported by this PMC, the PMC's IP address was not changed.";
                                            break;

                                        default:
                                            fullRtnObject.PMCReturn = (PMCLIB.PMCRTN)ExceptionErrorCode;
                                            fullRtnObject.ErrorMessage = "Failed to change PMC IP Address. Code: " + rtn_pmc_override.ToString();
                                            return fullRtnObject;
                                    }

                                }


                                if (rtn_pmc_override == PMCLIB.PMCRTN.PMC_SUCCESS)
                                {
                                    errorMessage = "For the PMC IP address change to take effect, please reboot the LantaVia Controller by powering it off, then turning it back on." + System.Environment.NewLine
                                        + System.Environment.NewLine;
                                    errorMessage += "New Network Info: " + System.Environment.NewLine + "IP = " + newNetworkStr[0] + " \nSubnet Mask = " + newNetworkStr[1]+ "\nDefault Gateway = " +newNetworkStr[2];

                                    ////PMT LOG WRITE
                                    try
                                    {
                                        using (StreamWriter sw = File.AppendText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "LantaViaTool_log.txt")))
                                        {
                                            sw.Write("\r\nIP Address Changed : ");
                                            sw.WriteLine(DateTime.Now.ToLongTimeString() + " " + DateTime.Now.ToLongDateString() + System.Environment.NewLine);
                                            sw.WriteLine("IP:" + newNetworkStr[0] + "    Subnet Mask = " + newNetworkStr[1] + "    Default Gateway = " + newNetworkStr[2] + System.Environment.NewLine);
                                            sw.WriteLine("-------------------------------");
                                        }
                                    }
                                    catch
                                    {

                                    }
                                }
                            }

                        }
                    }

                    

                    catch
                    {
                        // Any exception during the IP step is reported as a failure, even though
                        // the configuration write and reboot request already happened.
                        fullRtnObject.PMCReturn = (PMCLIB.PMCRTN)ExceptionErrorCode;
                        fullRtnObject.ErrorMessage = "Failed to change PMC IP Address.";
                        return fullRtnObject;
                    }

                }

                // On success the message may still carry reboot or IP-change instructions for the
                // user.
                fullRtnObject.PMCReturn = (PMCLIB.PMCRTN)Rtn;
                fullRtnObject.ErrorMessage = errorMessage;
                return fullRtnObject;
            }
            catch (Exception)
            {
                // The returned message includes any license or xbot-count text gathered before the
                // failure.
                fullRtnObject.PMCReturn = (PMCLIB.PMCRTN)ExceptionErrorCode;
                fullRtnObject.ErrorMessage = errorMessage;
                return fullRtnObject;
            }
        }

        
    }
}
