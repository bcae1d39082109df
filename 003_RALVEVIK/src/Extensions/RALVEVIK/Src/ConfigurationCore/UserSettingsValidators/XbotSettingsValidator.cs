/*
 * Validates XBot settings entered as text and returns them as integers or doubles. InputData maps
 * each validation command to one of eleven SingleParamValidator slots, choosing int or double
 * parsing and bounds mostly from ConfigurationLimits. InputDetectionList keeps a separately chosen
 * list of mover types. The Get methods read each slot back and throw when it is not valid, while a
 * few return fixed values or defaults when PMCompatibility reports a feature as unavailable. Every
 * slot is also registered in the inherited _validityCheckers list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RALVEVIK
{
    #region Specific Param Interface

    /// <summary>
    /// The same instance accepts UI input through InputData and InputDetectionList and later
    /// answers the IXbotSettingsInfo getters, so a getter only sees values an earlier input call
    /// accepted.
    /// </summary>
    [Serializable]
    internal class XbotSettingsValidator : ParamValidator, IXbotSettingsInfo, IValidatorMultiplexer
    {
        #region enum

        /// <summary>
        /// Slot positions in _xbotSettings; the constructor sizes the array by the member count, so
        /// adding a member adds a slot automatically.
        /// </summary>
        private enum ValidatorIndex
        {
            DETECTIONTYPE,
            XBOTCOUNT,
            DEFAULTZ,
            MAXCFGOVERHANG,
            ZSPEED,
            RXYSPEED,
            RZSPEED,
            ESTOPACCEL,
            DEFAULTSPEED,
            DEFAULTACCEL,
            DEFAULTORIENTATION
        }

        #endregion

        #region Data Member

        /// <summary>
        /// One validator per ValidatorIndex member, created once in the constructor.
        /// </summary>
        private SingleParamValidator[] _xbotSettings;
        /// <summary>
        /// Starts empty and is replaced only by a non-empty list from InputDetectionList, so
        /// GetDetectionList returns an empty array until one is accepted.
        /// </summary>
        private List<int> detectionList = new List<int>();

        #endregion

        #region Constructor

        public XbotSettingsValidator()
        {
            // Enum.GetValues gives eleven members here, so eleven slots are created.
            _xbotSettings = new SingleParamValidator[Enum.GetValues(typeof(XbotSettingsValidator.ValidatorIndex)).Length];
            for (int i = 0; i < _xbotSettings.Length; ++i)
            {
                _xbotSettings[i] = new SingleParamValidator();
                // Each slot is also added to the _validityCheckers list inherited from
                // ParamValidator.
                _validityCheckers.Add(_xbotSettings[i]);
            }
        }

        #endregion  

        /// <summary>
        /// This function inputs the string and checks all the requirements for a valid input and returns the status.
        /// </summary>
        /// <param name="dataString"></param>
        /// <param name="validateType"></param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        public VALIDSTATUS InputData(string dataString, VALIDATIONCMDS validateType, out string errorMessage)
        {
            // No default case follows, so an unhandled command leaves this INVALID status and the
            // generic message as the result.
            VALIDSTATUS status = VALIDSTATUS.INVALID;
            errorMessage = "Invalid data type for this field";
            string typeErrorMessage;
            string rangeErrorMessage;

            switch (validateType)
            {
                //This is for Detection type
                case VALIDATIONCMDS.CHECKDETECTIONTYPE:

                    typeErrorMessage = "Please enter only integers for the detection type.";
                    rangeErrorMessage = "The detection type is limited to the range of [-1, " + ConfigurationLimits.MaxXbotType + "].";

                    // The lower bound of -1 is accepted for the detection type; GetXbotType later
                    // turns -1 into 0 while GetDetectionType returns it unchanged.
                    status = _xbotSettings[(int)ValidatorIndex.DETECTIONTYPE].InputParamString(
                        dataString,
                        out errorMessage,
                        typeof(int),
                        -1,
                        ConfigurationLimits.MaxXbotType,
                        typeErrorMessage,
                        rangeErrorMessage
                    );

                    break;

                case VALIDATIONCMDS.CHECKDEFAULTORIENTATION:
                    typeErrorMessage = "Please enter only integers for the default orientation.";
                    rangeErrorMessage = "The default orientation is limited to the range of [0, 3]";

                    // Default orientation accepts 0 to 3 and is read back only when
                    // PMCompatibility reports the feature available.
                    status = _xbotSettings[(int)ValidatorIndex.DEFAULTORIENTATION].InputParamString(
                        dataString,
                        out errorMessage,
                        typeof(int),
                        0,
                        3,
                        typeErrorMessage,
                        rangeErrorMessage
                    );
                    break;

                //This is for number of XBots
                case VALIDATIONCMDS.CHECKXBOTCOUNT:
                    typeErrorMessage = "Please enter only integers for the number of XBOTs.";
                    // Upper bound is the larger of the two licensed counts, so with 10 for real
                    // mode and 20 for emulation, 20 passes here whichever mode is in use; message
                    // and check use the same expression.
                    rangeErrorMessage = "The number of XBots is limited to the range of [1, " + Math.Max(ConfigurationLimits.LicensedXbotCountForRealMode, ConfigurationLimits.LicensedXbotCountForEmulationMode) + "].";

                    status = _xbotSettings[(int)ValidatorIndex.XBOTCOUNT].InputParamString(
                        dataString,
                        out errorMessage,
                        typeof(int),
                        1,
                        Math.Max(ConfigurationLimits.LicensedXbotCountForRealMode, ConfigurationLimits.LicensedXbotCountForEmulationMode),
                        typeErrorMessage,
                        rangeErrorMessage
                    );
                    break;

                //This is for Default levitation height
                case VALIDATIONCMDS.CHECKDEFAULTZHEIGHTMM:
                    typeErrorMessage = "Please enter only numbers for the default levitation height.";
                    rangeErrorMessage = "The default levitation height is limited to the range of [" + ConfigurationLimits.MinDefaultZHeightmm + ", " + ConfigurationLimits.MaxDefaultZHeightmm + "].";

                    // From here on the settings are parsed as double, and their getters read them
                    // with GetdParamValue instead of GetiParamValue.
                    status = _xbotSettings[(int)ValidatorIndex.DEFAULTZ].InputParamString(
                        dataString,
                        out errorMessage,
                        typeof(double),
                        ConfigurationLimits.MinDefaultZHeightmm,
                        ConfigurationLimits.MaxDefaultZHeightmm,
                        typeErrorMessage,
                        rangeErrorMessage
                    );
                    break;

                //This is for Maximum XBot overhang
                case VALIDATIONCMDS.CHECKMAXCFGOVERHANG:
                    typeErrorMessage = "Please enter only numbers for the maximum XBot overhang.";
                    rangeErrorMessage = "The maximum XBot overhang is limited to the range of [" + ConfigurationLimits.MinMoverOverhangmm + ", " + ConfigurationLimits.MaxMoverOverhangmm + "].";

                    // Overhang bounds come from the MinMoverOverhangmm and MaxMoverOverhangmm
                    // limits, with the message built from the same constants.
                    status = _xbotSettings[(int)ValidatorIndex.MAXCFGOVERHANG].InputParamString(
                        dataString,
                        out errorMessage,
                        typeof(double),
                        ConfigurationLimits.MinMoverOverhangmm,
                        ConfigurationLimits.MaxMoverOverhangmm,
                        typeErrorMessage,
                        rangeErrorMessage
                    );
                    break;

                //This is for maximum Z Speed
                case VALIDATIONCMDS.CHECKMAXZSPEED:
                    typeErrorMessage = "Please enter only numbers for the maximum Z speed";
                    rangeErrorMessage = "The maximum Z speed is limited to the range of [" + ConfigurationLimits.MinZSpeed + ", " + ConfigurationLimits.MaxZSpeed + "].";

                    // Z, tilt and rotation speeds each have their own Min and Max pair in
                    // ConfigurationLimits.
                    status = _xbotSettings[(int)ValidatorIndex.ZSPEED].InputParamString(
                        dataString,
                        out errorMessage,
                        typeof(double),
                        ConfigurationLimits.MinZSpeed,
                        ConfigurationLimits.MaxZSpeed,
                        typeErrorMessage,
                        rangeErrorMessage
                    );
                    break;

                //This is for maximum tilt speed
                case VALIDATIONCMDS.CHECKMAXRXYSPEED:
                    typeErrorMessage = "Please enter only numbers for the maximum tilt speed";
                    rangeErrorMessage = "The maximum tilt speed is limited to the range of [" + ConfigurationLimits.MinRXYSpeed + ", " + ConfigurationLimits.MaxRXYSpeed + "].";
                    status = _xbotSettings[(int)ValidatorIndex.RXYSPEED].InputParamString(
                        dataString,
                        out errorMessage,
                        typeof(double),
                        ConfigurationLimits.MinRXYSpeed,
                        ConfigurationLimits.MaxRXYSpeed,
                        typeErrorMessage,
                        rangeErrorMessage
                    );
                    break;

                //This is for Maximum Rotation Speed
                case VALIDATIONCMDS.CHECKMAXRZSPEED:
                    typeErrorMessage = "Please enter only numbers for the maximum rotation speed";
                    rangeErrorMessage = "The maximum rotation speed is limited to the range of [" + ConfigurationLimits.MinRZSpeed + ", " + ConfigurationLimits.MaxRZSpeed + "].";

                    status = _xbotSettings[(int)ValidatorIndex.RZSPEED].InputParamString(
                        dataString,
                        out errorMessage,
                        typeof(double),
                        ConfigurationLimits.MinRZSpeed,
                        ConfigurationLimits.MaxRZSpeed,
                        typeErrorMessage,
                        rangeErrorMessage
                    );
                    break;

                //This is for EStopAccel config
                case VALIDATIONCMDS.CHECKESTOPACCELCONFIG:
                    typeErrorMessage = "Please enter only numbers for the EStop Acceleration Limit";
                    rangeErrorMessage = "The EStop acceleration setting is limited to the range of [" + ConfigurationLimits.MinXYAccel + ", " + ConfigurationLimits.MaxXYAccel + "].";

                    // The E-stop acceleration uses the same MinXYAccel and MaxXYAccel bounds as
                    // the default routing acceleration below.
                    status = _xbotSettings[(int)ValidatorIndex.ESTOPACCEL].InputParamString(
                        dataString,
                        out errorMessage,
                        typeof(double),
                        ConfigurationLimits.MinXYAccel,
                        ConfigurationLimits.MaxXYAccel,
                        typeErrorMessage,
                        rangeErrorMessage
                    );
                    break;

                //This is for Default speed config
                case VALIDATIONCMDS.CHECKDEFAULTSPEEDCONFIG:
                    typeErrorMessage = "Please enter only numbers for the automatic routing speed";
                    rangeErrorMessage = "The automatic routing speed is limited to the range of [" + ConfigurationLimits.MinXYSpeed + ", " + ConfigurationLimits.MaxXYSpeed + "].";

                    // Default routing speed is bounded by MinXYSpeed and MaxXYSpeed.
                    status = _xbotSettings[(int)ValidatorIndex.DEFAULTSPEED].InputParamString(
                        dataString,
                        out errorMessage,
                        typeof(double),
                        ConfigurationLimits.MinXYSpeed,
                        ConfigurationLimits.MaxXYSpeed,
                        typeErrorMessage,
                        rangeErrorMessage
                    );
                    break;

                //This is for default acceleration config
                case VALIDATIONCMDS.CHECKDEFAULTACCELCONFIG:
                    typeErrorMessage = "Please enter only numbers for the automatic routing acceleration";
                    rangeErrorMessage = "The automatic routing acceleration is limited to the range of [" + ConfigurationLimits.MinXYAccel + ", " + ConfigurationLimits.MaxXYAccel + "].";

                    status = _xbotSettings[(int)ValidatorIndex.DEFAULTACCEL].InputParamString(
                        dataString,
                        out errorMessage,
                        typeof(double),
                        ConfigurationLimits.MinXYAccel,
                        ConfigurationLimits.MaxXYAccel,
                        typeErrorMessage,
                        rangeErrorMessage
                    );
                    break;
            }
            return status;
        }

        #region checker

        /// <summary>
        /// This method inputs the the detection list that is selected by the user
        /// </summary>
        /// <param name="detectionListInput"></param>
        /// <param name="errorMessageIn"></param>
        /// <param name="errorMessageOut"></param>
        /// <returns></returns>
        public VALIDSTATUS InputDetectionList(List<int> detectionListInput, string errorMessageIn, out string errorMessageOut)
        {
            // Starts from the caller's message so this check can append its text to errors already
            // collected elsewhere.
            errorMessageOut = errorMessageIn;
            VALIDSTATUS status = VALIDSTATUS.VALID;

            // An empty list is rejected and the previously stored list is kept; only a list with
            // at least one entry replaces it.
            if (detectionListInput.Count >= 1)
            {
                // Stores a reference to the caller's list, not a copy, so later changes the caller
                // makes to that list show up in GetDetectionList.
                detectionList = detectionListInput;
            }
            else
            {
                status = VALIDSTATUS.INVALID;
                // Appended after a newline, so the caller's earlier message stays first.
                errorMessageOut = errorMessageOut + Environment.NewLine + "Atleast 1 mover type should be selected for Detection Types.";
            }
            return status;
        }

        #endregion

        #region IXbotSettingsInfo members

        /// <summary>
        /// This method returns the Xbot type to the controller class.
        /// </summary>
        /// <returns></returns>
        public int GetXbotType()
        {
            // Only a valid detection-type slot is read; -1 becomes 0 here, so 2 returns 2 and -1
            // returns 0.
            if (_xbotSettings[(int)ValidatorIndex.DETECTIONTYPE].CheckAllValidity() == VALIDSTATUS.VALID)
            {
                // For parsing in controller class, -1 is always converted to 0
                if (_xbotSettings[(int)ValidatorIndex.DETECTIONTYPE].GetiParamValue() == -1)
                {
                    return 0;
                }
                return _xbotSettings[(int)ValidatorIndex.DETECTIONTYPE].GetiParamValue();
            }
            else
            {
                throw new Exception("Invalid Xbot type");
            }
        }

        /// <summary>
        /// This method returns the detection type to the XbotSettingsViewModel
        /// </summary>
        /// <returns></returns>
        public int GetDetectionType()
        {
            // Unlike GetXbotType, the raw value is returned, so -1 reaches the caller as -1.
            if (_xbotSettings[(int)ValidatorIndex.DETECTIONTYPE].CheckAllValidity() == VALIDSTATUS.VALID)
            {
                return _xbotSettings[(int)ValidatorIndex.DETECTIONTYPE].GetiParamValue();
            }
            else
            {
                throw new Exception("Invalid detection type");
            }
        }

        /// <summary>
        /// This returns the detection list to the controller class
        /// </summary>
        /// <returns></returns>
        public int[] GetDetectionList()
        {
            // When the detection list is unavailable an empty array is returned regardless of what
            // InputDetectionList stored.
            if (PMCompatibility.IsDetectionListAvailable == false)
            {
                return new int[0];
            }

            // ToArray makes a copy, so callers cannot change the stored list through the returned
            // array.
            return detectionList.ToArray();
        }
        /// <summary>
        /// This method returns the number of xbots to the controller class.
        /// </summary>
        /// <returns></returns>
        public int GetXbotCount()
        {
            // Throws unless the count slot holds a value its own check accepts.
            if (_xbotSettings[(int)ValidatorIndex.XBOTCOUNT].CheckAllValidity() == VALIDSTATUS.VALID)
            {
                return _xbotSettings[(int)ValidatorIndex.XBOTCOUNT].GetiParamValue();
            }
            else
            {
                throw new Exception("Invalid Xbot count");
            }
        }

        /// <summary>
        /// This function returns the default orientation type.
        /// </summary>
        /// <returns></returns>
        public int GetDefaultOrientationType()
        {
            // Without the default-orientation feature the result is 0 and the slot is not read, so
            // an empty orientation entry does not throw.
            if (PMCompatibility.IsDetectionDefaultOrientationAvailable == false)
            {
                return 0;
            }

            if (_xbotSettings[(int)ValidatorIndex.DEFAULTORIENTATION].CheckAllValidity() == VALIDSTATUS.VALID)
            {
                return _xbotSettings[(int)ValidatorIndex.DEFAULTORIENTATION].GetiParamValue();
            }
            else
            {
                throw new Exception("Invalid Xbot count");
            }
        }

        /// <summary>
        /// This method returns the default z height in mm to the controller class.
        /// </summary>
        /// <returns></returns>
        public double GetDefaultZHeightmm()
        {
            if (_xbotSettings[(int)ValidatorIndex.DEFAULTZ].CheckAllValidity() == VALIDSTATUS.VALID)
            {
                // The double getters follow the integer pattern: check the slot, then read it with
                // GetdParamValue, else throw.
                return _xbotSettings[(int)ValidatorIndex.DEFAULTZ].GetdParamValue();
            }
            else
            {
                throw new Exception("Invalid default levitation height");
            }
        }

        /// <summary>
        /// This method returns the maximum xBot overhang in mm to the controller class.
        /// </summary>
        /// <returns></returns>
        public double GetMaxCfgOverhangmm()
        {
            if (_xbotSettings[(int)ValidatorIndex.MAXCFGOVERHANG].CheckAllValidity() == VALIDSTATUS.VALID)
            {
                return _xbotSettings[(int)ValidatorIndex.MAXCFGOVERHANG].GetdParamValue();
            }
            else
            {
                throw new Exception("Invalid maximum XBot overhang");
            }
        }

        /// <summary>
        /// This method returns the maximum Z speed to the controller class.
        /// </summary>
        /// <returns></returns>
        public double GetMaxZSpeed()
        {
            if (_xbotSettings[(int)ValidatorIndex.ZSPEED].CheckAllValidity() == VALIDSTATUS.VALID)
            {
                return _xbotSettings[(int)ValidatorIndex.ZSPEED].GetdParamValue();
            }
            else
            {
                throw new Exception("Invalid max z speed");
            }
        }

        /// <summary>
        /// This method returns the maximum Rxy speed to the controller class.
        /// </summary>
        /// <returns></returns>
        public double GetMaxRxySpeed()
        {
            if (_xbotSettings[(int)ValidatorIndex.RXYSPEED].CheckAllValidity() == VALIDSTATUS.VALID)
            {
                return _xbotSettings[(int)ValidatorIndex.RXYSPEED].GetdParamValue();
            }
            else
            {
                throw new Exception("Invalid max Rxy speed");
            }
        }

        /// <summary>
        /// This method returns the maximum Rz rotation speed to the controller class.
        /// </summary>
        /// <returns></returns>
        public double GetMaxRzSpeed()
        {
            if (_xbotSettings[(int)ValidatorIndex.RZSPEED].CheckAllValidity() == VALIDSTATUS.VALID)
            {
                return _xbotSettings[(int)ValidatorIndex.RZSPEED].GetdParamValue();
            }
            else
            {
                throw new Exception("Invalid max Rz speed");
            }
        }

        /// <summary>
        /// This method returns the default rotation around the x axis release position to the controller class.
        /// </summary>
        /// <returns></returns>
        public double GetDefaultRXmr()
        {
            // The default release rotations have no slot or input behind them; this one and the
            // two after always return 0.0.
            return 0.0;
        }

        /// <summary>
        /// This method returns the default rotation around the y axis release position to the controller class.
        /// </summary>
        /// <returns></returns>
        public double GetDefaultRYmr()
        {
            return 0.0;
        }

        /// <summary>
        /// This method returns the default rotation around the z axis release position to the controller class.
        /// </summary>
        /// <returns></returns>
        public double GetDefaultRZmr()
        {
            return 0.0;
        }

        /// <summary>
        /// This method returns the default XY Speed to the controller class.
        /// </summary>
        /// <returns></returns>
        public double GetDefaultXYSpeed()
        {
            // Returns the routing speed accepted under CHECKDEFAULTSPEEDCONFIG.
            if (_xbotSettings[(int)ValidatorIndex.DEFAULTSPEED].CheckAllValidity() == VALIDSTATUS.VALID)
            {
                return _xbotSettings[(int)ValidatorIndex.DEFAULTSPEED].GetdParamValue();
            }
            else
            {
                throw new Exception("Invalid default XY Speed");
            }
        }

        /// <summary>
        /// This method returns the default XY Acceleration to the controller class.
        /// </summary>
        /// <returns></returns>
        public double GetDefaultXYAccel()
        {
            if (_xbotSettings[(int)ValidatorIndex.DEFAULTACCEL].CheckAllValidity() == VALIDSTATUS.VALID)
            {
                return _xbotSettings[(int)ValidatorIndex.DEFAULTACCEL].GetdParamValue();
            }
            else
            {
                throw new Exception("Invalid default XY Speed");
            }
        }

        /// <summary>
        /// This method returns the default emergency stop acceleration to the controller class.
        /// </summary>
        /// <returns></returns>
        public double GetMaxEStopAccel()
        {
            // Returns the value accepted under CHECKESTOPACCELCONFIG, bounded by the XY
            // acceleration limits.
            if (_xbotSettings[(int)ValidatorIndex.ESTOPACCEL].CheckAllValidity() == VALIDSTATUS.VALID)
            {
                return _xbotSettings[(int)ValidatorIndex.ESTOPACCEL].GetdParamValue();
            }
            else
            {
                throw new Exception("Invalid default emergency stop acceleration");
            }
        }

        #endregion
    }
    #endregion
}
