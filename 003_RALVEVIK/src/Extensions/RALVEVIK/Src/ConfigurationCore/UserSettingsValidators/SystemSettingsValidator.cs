/*
 * Validates system-level settings entered as text and returns the accepted values as integers,
 * dotted IPv4 strings or octet arrays in reversed order. InputData sends each validation command
 * either to one of twelve SingleParamValidator slots with an integer range, or to the address
 * checkers. The address checkers store the last accepted PMC IP, subnet, gateway and Ethernet/IP
 * addresses in fields and clear a field when its input fails. The Get methods read slots and
 * fields back and throw when a value is missing or invalid, and CheckAllValidity relies on that
 * throwing. PMCompatibility flags change several checks and getters.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;

namespace RALVEVIK
{
    #region Specific Param Interface

    /// <summary>
    /// One instance both accepts UI strings through InputData and serves them back through the
    /// ISystemSettingsInfo getters, so its whole state lives in _systemSettings and the four
    /// address fields, and a getter only sees what an earlier InputData call accepted.
    /// </summary>
    [Serializable]
    internal class SystemSettingsValidator : ParamValidator, ISystemSettingsInfo, IValidatorMultiplexer
    {
        #region enum

        /// <summary>
        /// Gives each integer setting its slot in _systemSettings; the members carry no explicit
        /// values, so they run 0 through 11 and every slot access in this class goes through this
        /// enum.
        /// </summary>
        private enum ValidatorIndex
        {
            OPERATIONMODE,
            FIELDBUSTYPE,
            FIELDBUSINTERFACE,
            FIELDBUSNAME,
            XIDMODE,
            SYNCMODE,
            /// <summary>
            /// Read back only through GetFieldbusName, and only when the fieldbus type is the
            /// PowerLink value.
            /// </summary>
            POWERLINKNODEID,
            /// <summary>
            /// Bounded by the PMCNUMCYCLES enum rather than by a ConfigurationLimits value.
            /// </summary>
            PMCNUMCYCLES,
            NETWORKNUMBER,
            SYSTEMSERIES,
            LOSTCOMMUNICATIONCONFIG,
            FAILFLYWAYMODE
        }

        #endregion

        #region Data Member
        /// <summary>
        /// One validator per ValidatorIndex member, created in the constructor and never replaced.
        /// </summary>
        private SingleParamValidator[] _systemSettings;
        /// <summary>
        /// Last accepted PMC IP address; null until a CHECKPMCIPADDRESS input succeeds and set back
        /// to null by any failed one, which makes GetPMCIPAddress and its string twin throw.
        /// </summary>
        private IPAddress _pmcIPAddress;
        /// <summary>
        /// Same life cycle as the IP field, but filled by the subnet-mask rules;
        /// GetPMCSubnetAddress throws while it is null.
        /// </summary>
        private IPAddress _pmcSubnetAddress;
        /// <summary>
        /// Filled by the same rules as the PMC IP address and nulled on a failed input.
        /// </summary>
        private IPAddress _pmcGatewayAddress;
        /// <summary>
        /// Set and cleared inside InputEthernetIPAddress itself, not in InputData, so calling that
        /// method directly also updates it.
        /// </summary>
        private IPAddress _ethernetIPAddress;

        #endregion

        #region Constructor

        public SystemSettingsValidator()
        {
            // The largest member value, 11, plus one gives 12 slots, matching the member count
            // because the values start at 0 with no gaps.
            int index = Enum.GetValues(typeof(ValidatorIndex)).Cast<int>().Max() + 1; //Fixed Index Value every time.
            _systemSettings = new SingleParamValidator[index];
            for (int i = 0; i < index; ++i)
            {
                _systemSettings[i] = new SingleParamValidator();
                // Each slot also goes into the _validityCheckers list inherited from
                // ParamValidator, which is where base.CheckAllValidity finds the per-field
                // validators.
                _validityCheckers.Add(_systemSettings[i]);
            }
        }

        #endregion  

        #region interface

        /// <summary>
        /// This function inputs the string and checks all the requirements for a valid input and returns the status.
        /// </summary>
        /// <param name="dataString"></param>
        /// <param name="validateType"></param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        public VALIDSTATUS InputData(string dataString, VALIDATIONCMDS validateType, out string errorMessage)
        {
            // Defaults kept only for a command no case handles: INVALID with the generic type
            // message; every handled case overwrites both.
            VALIDSTATUS status = VALIDSTATUS.INVALID;
            errorMessage = "Invalid data type for this field";
            string typeErrorMessage;
            string rangeErrorMessage;

            // Integer cases share one pattern: the slot's InputParamString parses dataString as
            // int, compares it with the given minimum and maximum, and reports the type or the
            // range message through errorMessage.
            switch (validateType)
            {
                // This function inputs the operation mode and will return the vaid status.
                case VALIDATIONCMDS.CHECKOPERATIONMODE:
                    typeErrorMessage = "Please enter only integers for the Operation mode.";
                    rangeErrorMessage = "The Operation Mode is limited to the range of [0, " + ConfigurationLimits.MaxOperationMode + "].";
                    // Upper bound for the operation mode comes from
                    // ConfigurationLimits.MaxOperationMode, and the range message is built from
                    // the same constant.
                    status = _systemSettings[(int)ValidatorIndex.OPERATIONMODE].InputParamString(
                        dataString,
                        out errorMessage,
                        typeof(int),
                        0,
                        ConfigurationLimits.MaxOperationMode,
                        typeErrorMessage,
                        rangeErrorMessage
                    );
                    break;

                //This is for FieldBus Type
                case VALIDATIONCMDS.CHECKFIELDBUSTYPE:
                    typeErrorMessage = "Please enter only integers for the Fieldbus type";
                    rangeErrorMessage = "The Fieldbus Type is limited to the range of [0, " + ConfigurationLimits.NoLimitMaxInt + "].";
                    // Fieldbus type, interface and sync mode use NoLimitMaxInt as the upper bound,
                    // so in practice only the lower bound of 0 constrains them.
                    status =  _systemSettings[(int)ValidatorIndex.FIELDBUSTYPE].InputParamString(
                        dataString,
                        out errorMessage,
                        typeof(int),
                        0,
                        ConfigurationLimits.NoLimitMaxInt,
                        typeErrorMessage,
                        rangeErrorMessage
                    );
                    break;

                // This is for the Fieldbus interface
                case VALIDATIONCMDS.CHECKFIELDBUSINTERFACE:
                    typeErrorMessage = "Please enter only integers for the Fieldbus Interface";
                    rangeErrorMessage = "The Fieldbus Interface Type is limited to the range of [0, " + ConfigurationLimits.NoLimitMaxInt + "].";
                    status = _systemSettings[(int)ValidatorIndex.FIELDBUSINTERFACE].InputParamString(
                        dataString,
                        out errorMessage,
                        typeof(int),
                        0,
                        ConfigurationLimits.NoLimitMaxInt,
                        typeErrorMessage,
                        rangeErrorMessage
                    );
                    break;

                // This is for the System Sync Mode
                case VALIDATIONCMDS.CHECKSYSTEMSYNCMODE:
                    typeErrorMessage = "Please enter only integers for the system sync mode";
                    rangeErrorMessage = "The sync mode is limited to the range of [0, " + ConfigurationLimits.NoLimitMaxInt + "].";
                    status = _systemSettings[(int)ValidatorIndex.SYNCMODE].InputParamString(
                        dataString,
                        out errorMessage,
                        typeof(int),
                        0,
                        ConfigurationLimits.NoLimitMaxInt,
                        typeErrorMessage,
                        rangeErrorMessage
                    );
                    break;

                // This is for the Fieldbus Name
                case VALIDATIONCMDS.CHECKFIELDBUSNAME:
                    typeErrorMessage = "Please enter only integers for the Fieldbus name";
                    rangeErrorMessage = "The Fieldbus Name is limited to the range of [0, " + ConfigurationLimits.MaxFieldbusName + "].";
                    // The fieldbus name is parsed as an integer, not as text, and is bounded by
                    // MaxFieldbusName.
                    status = _systemSettings[(int)ValidatorIndex.FIELDBUSNAME].InputParamString(
                        dataString,
                        out errorMessage,
                        typeof(int),
                        0,
                        ConfigurationLimits.MaxFieldbusName,
                        typeErrorMessage,
                        rangeErrorMessage
                    );
                    break;

                // The station number is written into the same FIELDBUSNAME slot as the fieldbus
                // name, so whichever of the two was entered last is what GetFieldbusName returns
                // for fieldbuses other than PowerLink.
                case VALIDATIONCMDS.CHECKSTATIONNUMBER:
                    typeErrorMessage = "Please enter only integers for the Station Number";
                    rangeErrorMessage = "The Station Number is limited to the range of [1, 120].";
                    status = _systemSettings[(int)ValidatorIndex.FIELDBUSNAME].InputParamString(
                        dataString,
                        out errorMessage,
                        typeof(int),
                        1,
                        120,
                        typeErrorMessage,
                        rangeErrorMessage
                    );
                    break;

                // This is for the Network Number Field (MC Protocol Only).
                case VALIDATIONCMDS.CHECKNETWORKNUMBER:
                    typeErrorMessage = "Please enter only integers for the Network Number";
                    rangeErrorMessage = "The Network Number is limited to the range of [1, 239].";
                    // Network number is accepted from 1 to 239 and is kept in its own slot, read
                    // back by GetNetworkNumber.
                    status = _systemSettings[(int)ValidatorIndex.NETWORKNUMBER].InputParamString(
                        dataString,
                        out errorMessage,
                        typeof(int),
                        1,
                        239,
                        typeErrorMessage,
                        rangeErrorMessage
                    );
                    break;

                //This is for the PowerLink Node ID
                case VALIDATIONCMDS.CHECKPOWERLINKNODEID:
                    typeErrorMessage = "Please enter only integers for the PowerLink Node ID";
                    rangeErrorMessage = "The PowerLink Node ID is limited to the range of [1, 239].";
                    status = _systemSettings[(int)ValidatorIndex.POWERLINKNODEID].InputParamString(
                        dataString,
                        out errorMessage,
                        typeof(int),
                        0,
                        239,
                        typeErrorMessage,
                        rangeErrorMessage
                    );
                    break;

                case VALIDATIONCMDS.CHECKPMCCYCLES:
                    // Upper bound is one more than the largest PMCNUMCYCLES value, recomputed on
                    // each call; if that largest value were 5, the range passed on would be 0 to
                    // 6.
                    int maxCycle = Enum.GetValues(typeof(PMCNUMCYCLES)).Cast<int>().Max() + 1; //Fixed Index Value every time.
                    typeErrorMessage = "Please enter only integers for the PowerLink Node ID";
                    rangeErrorMessage = "The PowerLink Node ID is limited to the range of [0," + maxCycle + " ].";
                    status = _systemSettings[(int)ValidatorIndex.PMCNUMCYCLES].InputParamString(
                        dataString,
                        out errorMessage,
                        typeof(int),
                        0,
                        maxCycle,
                        typeErrorMessage,
                        rangeErrorMessage
                    );
                    break;

                //This is for the XID Mode
                case VALIDATIONCMDS.CHECKXIDMODE:
                    typeErrorMessage = "Please enter only integers for the XID Mode";
                    rangeErrorMessage = "The XID Mode is limited to the range of [0, " + ConfigurationLimits.MaxXIDMode + "].";

                    // The XID mode range comes from ConfigurationLimits.MaxXIDMode, with the
                    // message built from the same constant.
                    status = _systemSettings[(int)ValidatorIndex.XIDMODE].InputParamString(
                        dataString,
                        out errorMessage,
                        typeof(int),
                        0,
                        ConfigurationLimits.MaxXIDMode,
                        typeErrorMessage,
                        rangeErrorMessage
                    );
                    break;

                //This is for the IP Address
                case VALIDATIONCMDS.CHECKPMCIPADDRESS:
                    // The out argument writes the parsed address straight into _pmcIPAddress, even
                    // when a later check in InputPMCNetAddress rejects it, so it is nulled here to
                    // keep a rejected address from being read back.
                    status = InputPMCNetAddress(dataString, out errorMessage, out _pmcIPAddress);
                    if (status != VALIDSTATUS.VALID)
                    {
                        _pmcIPAddress = null;
                    }
                    break;
                case VALIDATIONCMDS.CHECKPMCSUBNETADDRESS:
                    // Passing true switches InputPMCNetAddress from the first-octet rule to the
                    // subnet-mask rules.
                    status = InputPMCNetAddress(dataString, out errorMessage, out _pmcSubnetAddress, true);
                    if (status != VALIDSTATUS.VALID)
                    {
                        _pmcSubnetAddress = null;
                    }
                    break;

                case VALIDATIONCMDS.CHECKPMCGATEWAYADDRESS:
                    // Gateway uses the same first-octet rule as the IP address and is likewise
                    // nulled when rejected.
                    status = InputPMCNetAddress(dataString, out errorMessage, out _pmcGatewayAddress);
                    if (status != VALIDSTATUS.VALID)
                    {
                        _pmcGatewayAddress = null;
                    }
                    break;

                case VALIDATIONCMDS.CHECKETHERNETIPADDRESS:
                    // Three outcomes map to three messages: a parse or part-count failure gives
                    // INVALID, a last octet of 0 or 255 gives OUTOFRANGE, which falls to the final
                    // else branch.
                    status = InputEthernetIPAddress(dataString);

                    if (status == VALIDSTATUS.INVALID)
                    {
                        errorMessage = "Not a valid Ethernet/IP Address";
                    }
                    else if (status == VALIDSTATUS.VALID)
                    {
                        errorMessage = "";
                    }
                    else
                    {
                        errorMessage = "EIP Address of x.x.x.0 and x.x.x.255 are not valid addresses. Please choose another address";
                    }

                    break;

                case VALIDATIONCMDS.CHECKETHERNETIPADDRESSALLOWALL:
                    // With allowAllIPs set the last-octet check is skipped, so OUTOFRANGE cannot
                    // come back and any non-VALID result means the text did not parse.
                    status = InputEthernetIPAddress(dataString, true);
                    if (status != VALIDSTATUS.VALID)
                    {
                        errorMessage = "Not a valid Ethernet/IP Address";
                    }
                    else
                    {
                        errorMessage = "";
                    }

                    break;

                case VALIDATIONCMDS.CHECKSYSTEMSERIES: // This function inputs the System Series Types and will return the vaid status.
                    typeErrorMessage = "Please enter only integers for the System Series.";
                    rangeErrorMessage = "The System Series is limited to the range of [3, 4].";
                    // System series accepts only 3 or 4; GetSystemSeries may ignore this slot
                    // entirely when series 4 is unavailable.
                    status = _systemSettings[(int)ValidatorIndex.SYSTEMSERIES].InputParamString(
                        dataString,
                        out errorMessage,
                        typeof(int),
                        3,
                        4,                        
                        typeErrorMessage,
                        rangeErrorMessage
                    );
                    break;

                case VALIDATIONCMDS.CHECKLOSTCOMMUNICATIONCONFIG: // This function inputs the Lost PLC Communication Config and will return the vaid status.
                    typeErrorMessage = "Please enter only integers for the Lost PLC Communication Config.";
                    rangeErrorMessage = "The Lost PLC Communication Config is limited to the range of [0, 3].";
                    // Lost PLC communication config accepts 0 to 3.
                    status = _systemSettings[(int)ValidatorIndex.LOSTCOMMUNICATIONCONFIG].InputParamString(
                        dataString,
                        out errorMessage,
                        typeof(int),
                        0,
                        3,                        
                        typeErrorMessage,
                        rangeErrorMessage
                    );
                    break;

                case VALIDATIONCMDS.CHECKFAILFLYWAYMODE: // This function inputs the Fail Flyway Mode Config and will return the vaid status.
                    typeErrorMessage = "Please enter only integers for the Fail Flyway Mode Config.";
                    rangeErrorMessage = "The Fail Flyway Mode is limited to the range of [0, 1].";
                    // Fail flyway mode accepts only 0 or 1.
                    status = _systemSettings[(int)ValidatorIndex.FAILFLYWAYMODE].InputParamString(
                        dataString,
                        out errorMessage,
                        typeof(int),
                        0,
                        1,
                        typeErrorMessage,
                        rangeErrorMessage
                    );
                    break;

                // An unknown command returns at once with the INVALID status and generic message
                // set at the top.
                default:
                    return status;
            }

            return status;
        }

        /// <summary>
        /// This function checks the validity of all settings, including the pmc and ethernet addresses.
        /// </summary>
        /// <returns></returns>
        public override VALIDSTATUS CheckAllValidity()
        {
            // The per-field validators are checked first; the address checks run only when they
            // pass, otherwise their status is returned unchanged.
            var status = base.CheckAllValidity();
            if (status == VALIDSTATUS.VALID)
            {
                try
                {
                    // The getters are called only because they throw on a null address field; the
                    // arrays they return are discarded.
                    GetPMCIPAddress();
                    GetEthernetIPAddress();
                    // Subnet and gateway are required only when full IP configuration is
                    // supported; otherwise they may stay null and the result is still VALID.
                    if (PMCompatibility.IsFullIPConfigurable)
                    {
                        GetPMCSubnetAddress();
                        GetPMCGatewayAddress();
                    }
                    return VALIDSTATUS.VALID;
                }
                catch 
                {
                    // Any exception from the getters, for example an Ethernet/IP address never
                    // entered, becomes INVALID with no message.
                    return VALIDSTATUS.INVALID;
                }
            }
            return status;
        }

        #endregion

        #region checker

        /// <summary>
        /// This method inputs the the ip address that is provided by the user
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <param name="errMsg">The resulting error message, if any.</param>
        /// <param name="parsedIP">The resulting parsed IP address, if valid.</param>
        /// <returns></returns>
        public VALIDSTATUS InputPMCNetAddress(string ipAddress, out string errMsg, out IPAddress parsedIP, bool isSubnetMask = false)
        {
            errMsg = "";
            // TryParse already assigns parsedIP, which callers pass as one of the address fields,
            // so that field holds the parsed value from here on whatever the later checks decide.
            bool Parsed = IPAddress.TryParse(ipAddress, out parsedIP);
            try
            {
                // Rejects text that does not parse and text that parses as IPv6, such as "::1".
                if (Parsed == false || parsedIP?.AddressFamily != AddressFamily.InterNetwork)
                {
                    throw new Exception("Not a valid IPv4 Address.");
                }
                // When full IP configuration is unsupported or the PMC is virtual, any IPv4
                // address is accepted as it is, subnet masks included.
                if (!PMCompatibility.IsFullIPConfigurable || PMCConstants.IsVirtualPMC)
                {
                    return VALIDSTATUS.VALID;  // No need to check each number.
                }
                byte[] bytes = parsedIP.GetAddressBytes();
                if (isSubnetMask)
                {
                    // All-zero and all-ones masks are rejected first because both would pass the
                    // contiguous-bits pattern below.
                    if (bytes.All(b => b == 0))
                    {
                        throw new Exception("Invalid subnet mask: 0.0.0.0 is not allowed.");
                    }

                    if (bytes.All(b => b == 255))
                    {
                        throw new Exception("Invalid subnet mask: 255.255.255.255 is not allowed.");
                    }

                    string subnetBinary = string.Join("", 
                        bytes.Select(b => Convert.ToString(b, 2).PadLeft(8, '0')));

                    if (!System.Text.RegularExpressions.Regex.IsMatch(subnetBinary, "^1*0*$"))
                    {
                        throw new Exception("Invalid subnet mask: bits must be a series of contiguous 1s followed by 0s.");
                    }
                }
                else
                {
                    if (bytes[0] < 1 || bytes[0] > 223 || bytes[0] == 127)
                    {
                        throw new Exception("The first number of IP and Gateway address should be between 1 and 223, except for 127.");
                    }
                }

                return VALIDSTATUS.VALID;
            }
            catch (Exception e)
            {
                // Every rejection above is a thrown exception, so its text becomes errMsg and the
                // status INVALID; the out address keeps whatever TryParse produced.
                errMsg = e.Message ?? "";
                return VALIDSTATUS.INVALID;
            }


        }

        /// <summary>
        /// This function checks the validity of a valid pmc network combination of ip address and subnet mask
        /// </summary>
        /// <returns></returns>
        public VALIDSTATUS CheckFullPMCNetworkValidity(out string errorMessage)
        {
            errorMessage = "";
            
            // Without full IP configuration the IP and mask pair is not examined at all.
            if (!PMCompatibility.IsFullIPConfigurable)
            {
                return VALIDSTATUS.VALID;
            }
            try
            {
                // Both fields are null until InputData accepts them and after any failed input, so
                // this check needs both earlier inputs to have succeeded.
                if (_pmcIPAddress == null || _pmcSubnetAddress == null)
                {
                    throw new Exception("The IP address and subnet mask are not valid.");
                }
                byte[] ipBytes = _pmcIPAddress.GetAddressBytes();
                byte[] maskBytes = _pmcSubnetAddress.GetAddressBytes();

                byte[] networkPart = new byte[4];
                byte[] hostPart = new byte[4];

                for (int i = 0; i < 4; i++)
                {
                    networkPart[i] = (byte)(ipBytes[i] & maskBytes[i]);
                    hostPart[i] = (byte)(ipBytes[i] & ~maskBytes[i]);
                }

                bool isNetworkZero = networkPart.All(b => b == 0);
                bool isNetworkMax = networkPart.All(b => b == 255);
                bool isHostZero = hostPart.All(b => b == 0);
                bool isHostMax = hostPart.Select((b, i) => b == (byte)~maskBytes[i])
                                         .All(result => result); // Ensures no broadcast

                if (isNetworkZero || isNetworkMax)
                {
                    throw new Exception(
                    "he IP address and subnet mask combination is not valid." + Environment.NewLine +
                    "The network portion of the IP address cannot be all 0's or all 1's."
                    );
                }
                if (isHostZero || isHostMax)
                {
                    throw new Exception(
                    "he IP address and subnet mask combination is not valid." + Environment.NewLine +
                    "The host portion of the IP address cannot be all 0's or all 1's."
                    );
                }
                return VALIDSTATUS.VALID;
            }
            catch (Exception e)
            {
                // Thrown messages end up in errorMessage, and the status becomes INVALID.
                errorMessage = e.Message ?? "";
                return VALIDSTATUS.INVALID;
            }
        }

        /// <summary>
        /// This method inputs the Ethernet/IP address that is provided by the user.
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <param name="allowAllIPs"></param>
        /// <returns></returns>
        public VALIDSTATUS InputEthernetIPAddress(string ipAddress, bool allowAllIPs = false)
        {
            IPAddress tempIP;

            // Any text TryParse accepts, IPv6 included, passes this step; the dotted-quad checks
            // apply only when allowAllIPs is false.
            if (IPAddress.TryParse(ipAddress, out tempIP) == false)
            {
                _ethernetIPAddress = null;
                return VALIDSTATUS.INVALID;
            }

            if (allowAllIPs == false)
            {
                // Splits the original text rather than the parsed address, so forms TryParse
                // accepts with fewer than four parts, such as "10.1", fail here.
                string[] numbers = ipAddress.Split('.');
                if (numbers.Length != 4)
                {
                    _ethernetIPAddress = null;
                    return VALIDSTATUS.INVALID;
                }
                if (Convert.ToInt32(numbers[3]) == 0 || Convert.ToInt32(numbers[3]) == 255)
                {
                    _ethernetIPAddress = null;
                    return VALIDSTATUS.OUTOFRANGE;
                }

                _ethernetIPAddress = tempIP;
                return VALIDSTATUS.VALID;
            }

            // In allow-all mode the parsed address is stored without any part-count or last-octet
            // check.
            _ethernetIPAddress = tempIP;
            return VALIDSTATUS.VALID;
        }

        /// <summary>
        /// This function will arrange the ip address in the order that is required by the PMC.
        /// For eg: The laptop requires an ip of format [192][168][100][100], where as the PMC
        /// requires an order of [100][100][168][192].
        /// </summary>
        /// <param name="ipString"></param>
        /// <returns></returns>
        private int[] ipArrayFlipper(string ipString)
        {
            string[] numbers = ipString.Split('.');
            int[] flipped = new int[4];
            if (numbers.Length != 4)
            {
                // Text without exactly four dot-separated parts returns [0, 0, 0, 0] instead of
                // throwing.
                return flipped;
            }
            for(int i = 0; i < 4; i++)
            {
                flipped[i] = Convert.ToInt32(numbers[3-i]);
            }

            return flipped;
        }

        #endregion

        #region ISystemSettingsInfo members

        /// <summary>
        /// This method return the IP address that is set for the PMC.
        /// </summary>
        /// <returns></returns>
        public int[] GetPMCIPAddress()
        {
            // Returns the octets reversed by ipArrayFlipper; a null field means no valid address
            // was accepted and throws, which CheckAllValidity depends on.
            if (_pmcIPAddress != null)
            {
                return ipArrayFlipper(_pmcIPAddress.ToString());
            }
            else
            {
                throw new Exception("Invalid pmc ip address");
            }
        }

        /// <summary>
        /// This method return the subnet address that is set for the PMC.
        /// </summary>
        /// <returns></returns>
        public int[] GetPMCSubnetAddress()
        {
            if (_pmcSubnetAddress != null)
            {
                return ipArrayFlipper(_pmcSubnetAddress.ToString());
            }
            else
            {
                throw new Exception("Invalid pmc subnet address");
            }
        }

        /// <summary>
        /// This method return the gateway address that is set for the PMC.
        /// </summary>
        /// <returns></returns>
        public int[] GetPMCGatewayAddress()
        {
            if (_pmcGatewayAddress != null)
            {
                return ipArrayFlipper(_pmcGatewayAddress.ToString());
            }
            else
            {
                throw new Exception("Invalid pmc gateway address");
            }
        }

        /// <summary>
        /// This method return the ip address that is set for the Ethernet communications.
        /// </summary>
        /// <returns></returns>
        public int[] GetEthernetIPAddress()
        {
            if (_ethernetIPAddress != null)
            {
                return ipArrayFlipper(_ethernetIPAddress.ToString());
            }
            else
            {
                throw new Exception("Invalid ethernet ip address");
            }
        }


        public string GetPMCIPAddressString()
        {

            if (_pmcIPAddress != null)
            {
                return (_pmcIPAddress.ToString());
            }
            else
            {
                throw new Exception("Invalid pmc ip address");
            }
        }



        public string GetEthernetIPAddressString()
        {
            if (_ethernetIPAddress != null)
            {
                return (_ethernetIPAddress.ToString());
            }
            else
            {
                throw new Exception("Invalid ethernet ip address");
            }
        }


        public string GetPMCSubnetString()
        {
            if (_pmcSubnetAddress != null)
            {
                return (_pmcSubnetAddress.ToString());
            }
            else
            {
                throw new Exception("Invalid pmc subnet address");
            }
        }


        public string GetPMCGatewayString()
        {
            if (_pmcGatewayAddress != null)
            {
                return (_pmcGatewayAddress.ToString());
            }
            else
            {
                throw new Exception("Invalid pmc gateway address");
            }
        }

        /// <summary>
        ///This returns the operation mode to the controller class.
        /// </summary>
        /// <returns></returns>
        public int GetOperationMode()
        {
            // Each integer getter asks its own slot's CheckAllValidity before reading, so a caller
            // gets either an accepted value or an exception.
            if (_systemSettings[(int)ValidatorIndex.OPERATIONMODE].CheckAllValidity() == VALIDSTATUS.VALID)
            {
                return _systemSettings[(int)ValidatorIndex.OPERATIONMODE].GetiParamValue();
            }
            else
            {
                throw new Exception("Invalid operation mode");
            }
        }

        /// <summary>
        /// This gets the fieldbus type that is set.
        /// </summary>
        /// <returns></returns>
        public int GetFieldbusType()
        {
            if (_systemSettings[(int)ValidatorIndex.FIELDBUSTYPE].CheckAllValidity() == VALIDSTATUS.VALID)
            {
                return _systemSettings[(int)ValidatorIndex.FIELDBUSTYPE].GetiParamValue();
            }
            else
            {
                throw new Exception("Invalid fieldbus type");
            }
        }

        /// <summary>
        /// Thsi methods gets the fieldbus name that is set.
        /// </summary>
        /// <returns></returns>
        public int GetFieldbusName()
        {
            //If it is PLC , then it is pl node id to be returned, If it is MC protocol, then return the station number.
            if (GetFieldbusType() == (int)PMCFIELDBUS.EDSDNET_PLINK)
            {
                // For the PowerLink fieldbus type the node ID slot is returned; GetFieldbusType
                // throws first if the type itself is invalid.
                return GetPowerLinkNodeID();
            }
            else
            {
                // For every other type the FIELDBUSNAME slot, which CHECKSTATIONNUMBER also
                // writes, supplies the value.
                if (_systemSettings[(int)ValidatorIndex.FIELDBUSNAME].CheckAllValidity() == VALIDSTATUS.VALID)
                {
                    return _systemSettings[(int)ValidatorIndex.FIELDBUSNAME].GetiParamValue();
                }
            }

            // Reached only when the fieldbus type is not PowerLink and the FIELDBUSNAME slot is
            // not valid.
            throw new Exception("Invalid fieldbus name");
        }

        public int GetNetworkNumber()
        {
            if (_systemSettings[(int)ValidatorIndex.NETWORKNUMBER].CheckAllValidity() == VALIDSTATUS.VALID)
            {
                return _systemSettings[(int)ValidatorIndex.NETWORKNUMBER].GetiParamValue();
            }

            throw new Exception("Invalid Network Number");
        }

        /// <summary>
        /// This gets the powerlink node id that is set in the UI (Integrity for PLC only).
        /// </summary>
        /// <returns></returns>
        private int GetPowerLinkNodeID()
        {
            if (_systemSettings[(int)ValidatorIndex.POWERLINKNODEID].CheckAllValidity() == VALIDSTATUS.VALID)
            {
                return _systemSettings[(int)ValidatorIndex.POWERLINKNODEID].GetiParamValue();
            }
            else
            {
                throw new Exception("Invalid PowerLink Node ID");
            }
        }

        /// <summary>
        /// This gets the XID Mode that is set in the UI.
        /// </summary>
        /// <returns></returns>
        public int GetXIDMode()
        {
            if (_systemSettings[(int)ValidatorIndex.XIDMODE].CheckAllValidity() == VALIDSTATUS.VALID)
            {
                return _systemSettings[(int)ValidatorIndex.XIDMODE].GetiParamValue();
            }
            else
            {
                throw new Exception("Invalid XID mode");
            }
        }

        /// <summary>
        /// This function gets the Fieldbus interface type that is set in the UI.
        /// </summary>
        /// <returns></returns>
        public int GetFieldbusInterfaceType()
        {
            if (_systemSettings[(int)ValidatorIndex.FIELDBUSINTERFACE].CheckAllValidity() == VALIDSTATUS.VALID)
            {
                return _systemSettings[(int)ValidatorIndex.FIELDBUSINTERFACE].GetiParamValue();
            }
            else
            {
                throw new Exception("Invalid fieldbus interface type");
            }
        }

        /// <summary>
        /// This function gets the sync mode that is set in the UI.
        /// </summary>
        /// <returns></returns>
        public int GetSystemSyncMode()
        {
            if (_systemSettings[(int)ValidatorIndex.SYNCMODE].CheckAllValidity() == VALIDSTATUS.VALID)
            {
                return _systemSettings[(int)ValidatorIndex.SYNCMODE].GetiParamValue();
            }
            else
            {
                throw new Exception("Invalid sync mode");
            }
        }

        public int GetPMCNumCycles()
        {
            if (_systemSettings[(int)ValidatorIndex.PMCNUMCYCLES].CheckAllValidity() == VALIDSTATUS.VALID)
            {
                return _systemSettings[(int)ValidatorIndex.PMCNUMCYCLES].GetiParamValue();
            }
            else
            {
                throw new Exception("Invalid PMC Cycle number");
            }
        }

        // This function gets the System Series that is set in the UI.
        public int GetSystemSeries()
        {
            // Without series-4 support the result is always 3 and the slot is not read, so an
            // empty or invalid series entry does not throw.
            if (PMCompatibility.IsSeries4SystemAvailable == false)
            {
                return 3;
            }

            if (_systemSettings[(int)ValidatorIndex.SYSTEMSERIES].CheckAllValidity() == VALIDSTATUS.VALID)
            {
                return _systemSettings[(int)ValidatorIndex.SYSTEMSERIES].GetiParamValue();
            }
            else
            {
                throw new Exception("Invalid System Series");
            }
        }

        // This function gets the Lost PLC Communication Type that is set in the UI.
        public int GetLostCommunicationConfig()
        {
            // Without this feature the result is 0 and the slot is never checked.
            if (PMCompatibility.IsLostPLCCommunicationConfigAvailable == false)
            {
                return 0;
            }

            if (_systemSettings[(int)ValidatorIndex.LOSTCOMMUNICATIONCONFIG].CheckAllValidity() == VALIDSTATUS.VALID)
            {
                return _systemSettings[(int)ValidatorIndex.LOSTCOMMUNICATIONCONFIG].GetiParamValue();
            }
            else
            {
                throw new Exception("Invalid Lost Communication Config");
            }
        }

        // This function gets the Fail Flyway Mode Type that is set in the UI.
        public int GetFailFlywayMode()
        {
            // Returns 0 without consulting the slot when fail flyway mode configuration is
            // unavailable.
            if (PMCompatibility.IsFailFlywayModeConfigurationAvailable == false)
            {
                return 0;
            }

            if (_systemSettings[(int)ValidatorIndex.FAILFLYWAYMODE].CheckAllValidity() == VALIDSTATUS.VALID)
            {
                return _systemSettings[(int)ValidatorIndex.FAILFLYWAYMODE].GetiParamValue();
            }
            else
            {
                throw new Exception("Invalid Flyway Mode");
            }
        }
        #endregion
    }
    #endregion
}
