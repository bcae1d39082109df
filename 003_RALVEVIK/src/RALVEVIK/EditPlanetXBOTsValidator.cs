/*
 * Validates an edit-planets command, made up of the XBot whose planets are edited, the
 * add-or-remove action and the list of planet XBot IDs. Two ID validators are kept apart.
 * _idValidator, set to strict checking with no command label, holds the main XBot ID entered
 * through InputData. _idValidator2, set to non-strict, checks each planet row in
 * InputPlanetXBOTsData. CheckAllValidity accepts the command only if the planet list is valid and
 * both the action and the main XBot ID can be read, while GetPlanetXBOTsList looks at the list
 * status alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using PMLib;
using PMCLIB;

namespace RALVEVIK
{
    /// <summary>
    /// Validator class for Edit Planet XBOTS command in GUI
    /// </summary>
    [Serializable()]
    partial class EditPlanetXBOTsValidator : ParamValidator, IEditPlanetsCmdInfo
    {
        IDParamsValidator _idValidator;
        SingleParamValidator _actionValidator;
        List<SinglePlanetXBOTData> _planetXBOTsList;
        /// <summary>
        /// Checks planet row IDs only, with strict checking turned off, so the planet list never
        /// depends on the main ID validator's settings.
        /// </summary>
        IDParamsValidator _idValidator2;

        /// <summary>
        /// _idValidator is not added to _validityCheckers here; it joins that list only through
        /// AssignIDValidator.
        /// </summary>
        public EditPlanetXBOTsValidator() : base()
        {
            _idValidator = new IDParamsValidator();
            _idValidator.StrictXbotIDCheck = true;
            _idValidator.IsCmdLabelUsed(false);
            _planetXBOTsList = new List<SinglePlanetXBOTData>();
            _idValidator2 = new IDParamsValidator();
            _idValidator2.StrictXbotIDCheck = false;
            _actionValidator = new SingleParamValidator();
        }

        /// <summary>
        /// Function to assign an IDparams validator. This is used when the command is being collated from different 
        /// sources, mainly for mini queueing
        /// </summary>
        /// <param name="inputIDValidator">IDParamsValidator object</param>
        public void AssignIDValidator(ref IDParamsValidator inputIDValidator)
        {
            // Removes the current ID validator from the checker list before the swap, so only the
            // assigned one ends up registered.
            _validityCheckers.Remove(_idValidator);
            _idValidator = inputIDValidator;
            // The strict and no-label settings are applied to the caller's own object, because it
            // replaces the validator set up in the constructor.
            _idValidator.StrictXbotIDCheck = true;
            _idValidator.IsCmdLabelUsed(false);
            _validityCheckers.Add(_idValidator);
        }

        /// <summary>
        /// Validates the planet xbots data from the input list
        /// </summary>
        /// <param name="planetXBOTsList">planet xbots list to be validated</param>
        /// <param name="errorMessage">Output containing any error information</param>
        /// <returns>Status of validation</returns>
        public VALIDSTATUS InputPlanetXBOTsData(IList<SinglePlanetXBOTData> planetXBOTsList, out string errorMessage)
        {
            errorMessage = "";
            string tempMsg;
            VALIDSTATUS planetXBOTsStatus = VALIDSTATUS.VALID;

            _planetXBOTsList.Clear();

            // The status stays invalid until the loop completes, so a partial rebuild never reads
            // as valid.
            _allParamsValid = VALIDSTATUS.INVALID;

            for (int i = 0; i < planetXBOTsList.Count; i++)
            {

                VALIDSTATUS tempRowStatus = VALIDSTATUS.VALID;

                // Each planet ID goes through the CHECKXBOTIDREAL check on the non-strict
                // validator. A failure is reported as "Row n: ..." with n counted from 1.
                tempRowStatus = _idValidator2.InputData(planetXBOTsList[i].PlanetXbotID.ToString(),
                    VALIDATIONCMDS.CHECKXBOTIDREAL, out tempMsg);

                if (tempRowStatus != VALIDSTATUS.VALID)
                {
                    errorMessage += ("Row " + (i + 1).ToString() + ": " + tempMsg + System.Environment.NewLine);
                }


                // A failed row does not stop the loop, but it makes the overall result INVALID
                // even when other rows are kept.
                if (tempRowStatus == VALIDSTATUS.VALID)
                {
                    try
                    {
                        _planetXBOTsList.Add(planetXBOTsList[i]);
                    }
                    catch (Exception)
                    {
                        planetXBOTsStatus = VALIDSTATUS.INVALID;
                        break;
                    }
                }
                else
                {
                    planetXBOTsStatus = VALIDSTATUS.INVALID;
                }

            }

            // The upper limit is ConfigurationLimits.MaxXBotsPerRegion. Going over it replaces all
            // row messages with the single limit message, while an empty result appends its
            // message.
            if (_planetXBOTsList.Count == 0)
            {
                planetXBOTsStatus = VALIDSTATUS.INVALID;
                errorMessage += ("Please enter at least 1 valid entry for planet xbots");
            }
            else if (_planetXBOTsList.Count > ConfigurationLimits.MaxXBotsPerRegion)
            {
                planetXBOTsStatus = VALIDSTATUS.INVALID;
                errorMessage = ("Please limit the number of configure stream feedback entries to between 1 and " + ConfigurationLimits.MaxXBotsPerRegion.ToString());
            }

            _allParamsValid = planetXBOTsStatus;

            return planetXBOTsStatus;
        }

        /// <summary>
        /// Checks if all the validators are valid and overall validility is set
        /// </summary>
        /// <returns> status of validation</returns>
        public override VALIDSTATUS CheckAllValidity()
        {
            // Reads the action and the main XBot ID here, so if either getter throws, the catch
            // turns the result into INVALID.
            if (_allParamsValid == VALIDSTATUS.VALID)
            {
                try
                {
                    AddOrRemovePlanets();
                    GetXbotID();
                    return VALIDSTATUS.VALID;
                }
                catch
                {
                    return VALIDSTATUS.INVALID;
                }
            }
            else
                return _allParamsValid;
        }

        /// <summary>
        /// Returns the validated and sanitized planet xbots list
        /// </summary>
        public List<SinglePlanetXBOTData> GetPlanetXBOTsList()
        {
            // Checks only the list status, so the list can be read even while the action or the
            // main XBot ID is not yet valid.
            if (_allParamsValid == VALIDSTATUS.VALID)
            {
                // Returns the validator's own list, which the next InputPlanetXBOTsData call
                // clears.
                return _planetXBOTsList;

            }
            else
            {
                throw new Exception("Invalid planet xbots list");
            }
        }

        /// <summary>
        /// Returns the XBOT ID
        /// </summary>
        /// <returns>XBOT ID</returns>
        public int GetXbotID()
        {
            return ((IXbotIDLabelInfo)_idValidator).GetXbotID();
        }

        /// <summary>
        /// Returns the command label
        /// </summary>
        /// <returns>command label</returns>
        public ushort GetCmdLabel()
        {
            return ((IXbotIDLabelInfo)_idValidator).GetCmdLabel();
        }

        public VALIDSTATUS InputData(string dataString, VALIDATIONCMDS validateType, out string errorMessage)
        {
            VALIDSTATUS inputStatus = VALIDSTATUS.INVALID;
            errorMessage = "Invalid data type for this field";

            switch (validateType)
            {
                case VALIDATIONCMDS.CHECKXBOTID:
                case VALIDATIONCMDS.CHECKCMDLABEL:
                    // Both the XBot ID field and the command label field go to the main ID
                    // validator as a strict XBot ID check, whichever of the two types was passed.
                    inputStatus = _idValidator.InputData(dataString, VALIDATIONCMDS.CHECKXBOTIDSTRICT, out errorMessage);
                    break;
                case VALIDATIONCMDS.CHECKEDITPLANETSACTION:
                    string actionErrorMessage = "Please enter only integers for the edit planet action.";
                    string actionRangeErrorMessage = "The Edit Planet Action is limited to the range of [0, " +
                        Enum.GetValues(typeof(PLANETOPTIONS)).Cast<int>().Max().ToString() + "].";

                    // The action must be an Int32 from 0 up to the largest PLANETOPTIONS value.
                    // The upper bound comes from the enum itself.
                    inputStatus = _actionValidator.InputParamString(dataString, out errorMessage, typeof(Int32), 0,
                        Enum.GetValues(typeof(PLANETOPTIONS)).Cast<int>().Max(), actionErrorMessage, actionRangeErrorMessage);
                    break;
                default:
                    break;
            }

            return inputStatus;

        }

        /// <summary>
        /// Returns the edit planet action option
        /// </summary>
        /// <returns>Action option</returns>
        public PLANETOPTIONS AddOrRemovePlanets()
        {
            if (_actionValidator.CheckAllValidity() == VALIDSTATUS.VALID)
            {
                // Casts the validated integer straight to PLANETOPTIONS.
                return (PLANETOPTIONS)_actionValidator.GetiParamValue();
            }
            else
            {
                throw new Exception("Invalid edit planets action");
            }
        }
    }
}
