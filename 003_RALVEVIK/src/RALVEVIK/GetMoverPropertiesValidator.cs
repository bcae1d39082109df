using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using PMCLIB;

namespace RALVEVIK
{
    /// <summary>
    /// Validator class for GetMoverProperties command in GUI
    /// </summary>
    [Serializable()]
    class GetMoverPropertiesValidator : ParamValidator, IGetMoverPropertiesInfo
    {
        IDParamsValidator _idValidator;

        SingleParamValidator _startingIndexValidator;


        /// <summary>
        /// Constructor for the class
        /// </summary>
        public GetMoverPropertiesValidator() : base()
        {
            _idValidator = new IDParamsValidator();
            _idValidator.IsCmdLabelUsed(false);
            // Registering in _validityCheckers makes the ID checks count toward the base validity
            // status.
            _validityCheckers.Add(_idValidator);

            // This validator is not added to _validityCheckers. Its state is only checked when
            // GetStartingPropertyID is called.
            _startingIndexValidator = new SingleParamValidator();

        }


        /// <summary>
        /// Function to assign an IDparams validator. This is used when the command is being collated from different 
        /// sources, mainly for mini queueing
        /// </summary>
        /// <param name="inputIDValidator">IDParamsValidator object</param>
        public void AssignIDValidator(ref IDParamsValidator inputIDValidator)
        {
            // The old validator is removed first so that it no longer affects validity and the
            // list never holds two ID validators.
            _validityCheckers.Remove(_idValidator);
            _idValidator = inputIDValidator;
            _idValidator.IsCmdLabelUsed(false);
            _idValidator.StrictXbotIDCheck = true;

            _validityCheckers.Add(_idValidator);
        }

        /// <summary>
        /// Returns the command label
        /// </summary>
        /// <returns>The command label</returns>
        public ushort GetCmdLabel()
        {
            return ((IXbotIDLabelInfo)_idValidator).GetCmdLabel();
        }

        /// <summary>
        /// Returns the xbot id
        /// </summary>
        /// <returns>the xbot id</returns>
        public int GetXbotID()
        {
            return _idValidator.GetXbotID();
        }

        /// <summary>
        /// Get the starting property id
        /// </summary>
        /// <returns>starting property id</returns>
        public int GetStartingPropertyID()
        {
            // An invalid or never-entered index throws instead of returning a default value.
            if (_startingIndexValidator.CheckAllValidity() == VALIDSTATUS.VALID)
            {
                return _startingIndexValidator.GetiParamValue();
            }
            else
            {
                throw new Exception("Invalid starting property index");
            }
        }

        public VALIDSTATUS InputData(string dataString, VALIDATIONCMDS validateType, out string errorMessage)
        {
            VALIDSTATUS inputStatus = VALIDSTATUS.INVALID;
            // Any validateType not handled below keeps this message and returns INVALID.
            errorMessage = "Invalid data type for this field";

            switch (validateType)
            {
                case VALIDATIONCMDS.CHECKXBOTID:
                case VALIDATIONCMDS.CHECKCMDLABEL:
                    inputStatus = _idValidator.InputData(dataString, validateType, out errorMessage);
                    break;
                case VALIDATIONCMDS.CHECKMOVERPROPERTYINDEX:
                    string moverPropertyErrorMessage = "Please enter only numbers for the mover property index";
                    // The upper bound is the largest MOVERPROPERTY value, computed at run time, so
                    // adding enum members widens the range. For example, if the largest value is
                    // 5, the range is [0, 5].
                    string moverPropertyRangeErrorMessage = "The mover property index is limited to the range of [0, " + 
                        Enum.GetValues(typeof(MOVERPROPERTY)).Cast<int>().Max().ToString() + "].";
                    
                    inputStatus = _startingIndexValidator.InputParamString(dataString, out errorMessage, typeof(Int32), 0,
                        Enum.GetValues(typeof(MOVERPROPERTY)).Cast<int>().Max(), moverPropertyErrorMessage, moverPropertyRangeErrorMessage);
                    break;
                default:
                    break;
            }

            return inputStatus;

        }

    }
}
