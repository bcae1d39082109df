/*
 * Validates a short-axes motion command: xbot ID and command label, Z and RX/RY/RZ targets, the
 * matching speeds, a motion mode, a rotation center mode and a rotation center X/Y position.
 * InputData routes each field to the sub-validator that owns it, and all seven sub-validators are
 * added to the inherited _validityCheckers list. The ID, target and speed validators can be
 * swapped for caller-supplied instances, while the rest are created here. Getters either forward
 * to a sub-validator or, for the mode and center values, check that validator's status first and
 * throw when it is not VALID.
 */
using System;
using PMCLIB;
using System.Linq;

namespace RALVEVIK
{
[Serializable]
    partial class ShortAxesMotionValidator : ParamValidator, IXbotIDLabelInfo, IShortAxesTargetInfo, IShortAxesSpeedInfo, IShortAxesCmdInfo, IValidatorMultiplexer, IGeneralValidator
    {
        IDParamsValidator _idValidator;
        ShortAxesTargetParamsValidator _shortaxesValidator;
        ShortAxesSpeedParamsValidator _shortaxesSpeedValidator;
        SingleParamValidator _modeValidator;
        SingleParamValidator _rotationCenterValidator;
        SingleParamValidator _centerXmmValidator;
        SingleParamValidator _centerYmmValidator;

        /// <summary>
        /// the Constructor for ShortAxesMotionValidator class
        /// This class is composed of:
        /// IDParamsValidator - 
        /// ShortAxesTargetParamsValidator - 
        /// ShortAxesSpeedParamsValidator - 
        /// Motion Mode Validator - 
        /// </summary>
        public ShortAxesMotionValidator()
        {

            this._idValidator = new IDParamsValidator();
            // Set to false here and again in AssignIDValidator; InputData still forwards every
            // xbot ID as CHECKXBOTIDSTRICT.
            this._idValidator.StrictXbotIDCheck = false;

            this._shortaxesValidator = new ShortAxesTargetParamsValidator();
            this._shortaxesSpeedValidator = new ShortAxesSpeedParamsValidator();
            this._modeValidator = new SingleParamValidator();
            this._rotationCenterValidator = new SingleParamValidator();
            this._centerXmmValidator = new SingleParamValidator();
            this._centerYmmValidator = new SingleParamValidator();

            this._validityCheckers.Add(this._idValidator);
            this._validityCheckers.Add(this._shortaxesValidator);
            this._validityCheckers.Add(this._shortaxesSpeedValidator);
            this._validityCheckers.Add(this._modeValidator);
            this._validityCheckers.Add(this._rotationCenterValidator);
            this._validityCheckers.Add(this._centerXmmValidator);
            this._validityCheckers.Add(this._centerYmmValidator);

            string errorMessage;
            // The rotation center mode and center X/Y are seeded with "0" through the same
            // InputParamString path used later, so these three validators start out holding a
            // value instead of having no input; the narrow ranges and placeholder messages here
            // differ from those InputData applies.
            this._rotationCenterValidator.InputParamString("0",out errorMessage,typeof(Int32),0,1,"invalid","out of range");
            this._centerXmmValidator.InputParamString("0",out errorMessage, typeof(Double),Convert.ToDouble(-1),Convert.ToDouble(1), "invalid", "out of range");
            this._centerYmmValidator.InputParamString("0",out errorMessage, typeof(Double),Convert.ToDouble(-1),Convert.ToDouble(1), "invalid", "out of range");
            return;
        }

        public void AssignIDValidator(ref IDParamsValidator inputIDValidator)
        {
            // The old instance is removed before replacing it, or it would remain in
            // _validityCheckers alongside the new one; the non-strict setting is then reapplied to
            // the caller's validator.
            this._validityCheckers.Remove(this._idValidator);
            this._idValidator = inputIDValidator;
            this._idValidator.StrictXbotIDCheck = false;
            this._validityCheckers.Add(this._idValidator);
        }

        public void AssignShortAxesTargetValidator(ref ShortAxesTargetParamsValidator inputShortAxesTargetValidator)
        {
            // Same remove, store and add order as AssignIDValidator, with no extra configuration
            // applied to the caller's instance.
            this._validityCheckers.Remove(this._shortaxesValidator);
            this._shortaxesValidator = inputShortAxesTargetValidator;
            this._validityCheckers.Add(this._shortaxesValidator);
        }

        public void AssignShortAxesSpeedValidator(ref ShortAxesSpeedParamsValidator inputShortAxesSpeedValidator)
        {
            this._validityCheckers.Remove(this._shortaxesSpeedValidator);
            this._shortaxesSpeedValidator = inputShortAxesSpeedValidator;
            this._validityCheckers.Add(this._shortaxesSpeedValidator);
        }

        /// <summary>
        /// InputData's CHECKMOTIONMODE case calls this; it accepts integers from 0 to
        /// ParameterLimits.MaxMotionMode inclusive, and the message is built from the same limit.
        /// </summary>
        public VALIDSTATUS InputMotionMode(string motionMode, out string errorMessage)
        {
            errorMessage = "";
            string expectedDataTypeString = "Please enter only integers for motion mode";
            string expectedRange = "The motion mode is limited to the range of [0, " + ParameterLimits.MaxMotionMode.ToString() + "].";
            return this._modeValidator.InputParamString(motionMode, out errorMessage, typeof(Int32), 0,
                ParameterLimits.MaxMotionMode, expectedDataTypeString, expectedRange);
        }

        public POSITIONMODE GetMotionMode()
        {
            // Only VALID is accepted; the stored integer is cast to POSITIONMODE.
            if (this._modeValidator.CheckAllValidity() == VALIDSTATUS.VALID)
            {
                return (POSITIONMODE)this._modeValidator.GetiParamValue();
            }
            else
            {
                throw new Exception("Invalid motion mode");
            }
        }

        public VALIDSTATUS InputData(string dataString, VALIDATIONCMDS validateType, out string errorMessage)
        {
            VALIDSTATUS currRetStatus = VALIDSTATUS.INVALID;
            errorMessage = "Invalid data type for this field";
            string expectedDataTypeString;
            string expectedRange;
            switch (validateType)
            {
                case VALIDATIONCMDS.CHECKXBOTID:
                case VALIDATIONCMDS.CHECKXBOTIDSTRICT:
                    // Both xbot ID types are forwarded as CHECKXBOTIDSTRICT.
                    return this._idValidator.InputData(dataString, VALIDATIONCMDS.CHECKXBOTIDSTRICT, out errorMessage);
                case VALIDATIONCMDS.CHECKCMDLABEL:
                    return this._idValidator.InputData(dataString, validateType, out errorMessage);
                case VALIDATIONCMDS.CHECKTARGETZMM:
                case VALIDATIONCMDS.CHECKTARGETRXMR:
                case VALIDATIONCMDS.CHECKTARGETRYMR:
                case VALIDATIONCMDS.CHECKTARGETRZMR:
                    // Target fields are validated and stored by the short-axes target validator,
                    // and the target getters below read them back from it.
                    return this._shortaxesValidator.InputData(dataString, validateType, out errorMessage);
                case VALIDATIONCMDS.CHECKZSPEED:
                case VALIDATIONCMDS.CHECKRXSPEED:
                case VALIDATIONCMDS.CHECKRYSPEED:
                case VALIDATIONCMDS.CHECKRZSPEED:
                    // Speed fields are validated and stored by the short-axes speed validator,
                    // which may be a shared instance installed through
                    // AssignShortAxesSpeedValidator.
                    return this._shortaxesSpeedValidator.InputData(dataString, validateType, out errorMessage);
                case VALIDATIONCMDS.CHECKMOTIONMODE:
                    currRetStatus = this.InputMotionMode(dataString, out errorMessage);
                    break;
                case VALIDATIONCMDS.CHECKSHORTAXESCENTERMODE:
                    expectedDataTypeString = "Please enter only integers for the rotation center Option";
                    expectedRange = "The rotation center option is limited to the range of [0, " + Enum.GetValues(typeof(SHORTAXESCENTERMODE)).Cast<int>().Max().ToString() + "].";
                    // The range is 0 up to the largest integer value in SHORTAXESCENTERMODE, so
                    // adding a higher enum member widens it.
                    currRetStatus = this._rotationCenterValidator.InputParamString(dataString, out errorMessage, typeof(Int32), 0,
                        Enum.GetValues(typeof(SHORTAXESCENTERMODE)).Cast<int>().Max(), expectedDataTypeString, expectedRange);
                    break;
                case VALIDATIONCMDS.CHECKSHORTAXESCENTERXMM:
                    expectedDataTypeString = "Please enter only numbers for the short axes center x";
                    expectedRange = "The short axes center x is limited to the range of [" + Single.MinValue.ToString() + ", " + Single.MaxValue.ToString() + "].";
                    // The bounds are float limits widened to double, so a number such as 1e39,
                    // beyond Single.MaxValue, falls outside the range even though it parses as a
                    // double.
                    currRetStatus = this._centerXmmValidator.InputParamString(dataString, out errorMessage, typeof(Double), (Double)Single.MinValue,
                        (Double)Single.MaxValue, expectedDataTypeString, expectedRange);
                    break;
                case VALIDATIONCMDS.CHECKSHORTAXESCENTERYMM:
                    expectedDataTypeString = "Please enter only numbers for the short axes center y";
                    expectedRange = "The short axes center y is limited to the range of [" + Single.MinValue.ToString() + ", " + Single.MaxValue.ToString() + "].";
                    currRetStatus = this._centerYmmValidator.InputParamString(dataString, out errorMessage, typeof(Double), (Double)Single.MinValue,
                        (Double)Single.MaxValue, expectedDataTypeString, expectedRange);
                    break;
                // These types are recognised but not handled, so they return INVALID with the
                // generic message.
                case VALIDATIONCMDS.CHECKXBOTIDREAL:
                case VALIDATIONCMDS.CHECKXBOTIDREALWITHZERO:
                case VALIDATIONCMDS.CHECKLEVITATION:
                    break;
            }

            return currRetStatus;
        }

        public int GetXbotID()
        {
            return this._idValidator.GetXbotID();
        }

        /// <summary>
        /// The target getters hold no data of their own; both the Zmm/Zm and RXmr/RXr-style pairs
        /// are served by _shortaxesValidator.
        /// </summary>
        public double GetTargetZmm()
        {
            return this._shortaxesValidator.GetTargetZmm();
        }

        public double GetTargetZm()
        {
            return this._shortaxesValidator.GetTargetZm();
        }

        public double GetTargetRXr()
        {
            return this._shortaxesValidator.GetTargetRXr();
        }

        public double GetTargetRXmr()
        {
            return this._shortaxesValidator.GetTargetRXmr();
        }

        public double GetTargetRYr()
        {
            return this._shortaxesValidator.GetTargetRYr();
        }

        public double GetTargetRYmr()
        {
            return this._shortaxesValidator.GetTargetRYmr();
        }

        public double GetTargetRZr()
        {
            return this._shortaxesValidator.GetTargetRZr();
        }

        public double GetTargetRZmr()
        {
            return this._shortaxesValidator.GetTargetRZmr();
        }

        /// <summary>
        /// The speed getters read from _shortaxesSpeedValidator and apply no check here.
        /// </summary>
        public double GetZSpeed()
        {
            return this._shortaxesSpeedValidator.GetZSpeed();
        }

        public double GetRXSpeed()
        {
            return this._shortaxesSpeedValidator.GetRXSpeed();
        }

        public double GetRYSpeed()
        {
            return this._shortaxesSpeedValidator.GetRYSpeed();
        }

        public double GetRZSpeed()
        {
            return this._shortaxesSpeedValidator.GetRZSpeed();
        }

        public ushort GetCmdLabel()
        {
            return ((IXbotIDLabelInfo)this._idValidator).GetCmdLabel();
        }

        public SHORTAXESCENTERMODE GetRotationCenterMode()
        {
            // Throws when the mode is not VALID; if the constructor's seed of 0 was accepted, this
            // can succeed before any center mode is entered.
            if (this._rotationCenterValidator.CheckAllValidity() == VALIDSTATUS.VALID)
            {
                return (SHORTAXESCENTERMODE)this._rotationCenterValidator.GetiParamValue();
            }
            else
            {
                throw new Exception("Invalid rotation center mode");
            }
        }

        public double GetCenterXm()
        {
            if (this._centerXmmValidator.CheckAllValidity() == VALIDSTATUS.VALID)
            {
                // Divides the stored value by 1000; an entry of 250 returns 0.25.
                return this._centerXmmValidator.GetdParamValue() / 1000;
            }
            else
            {
                throw new Exception("Invalid rotation center x parameter");
            }
        }

        public double GetCenterYm()
        {
            if (this._centerYmmValidator.CheckAllValidity() == VALIDSTATUS.VALID)
            {
                // Same conversion for Y: an entry of -40 returns -0.04.
                return this._centerYmmValidator.GetdParamValue() / 1000;
            }
            else
            {
                throw new Exception("Invalid rotation center y parameter");
            }
        }

    }
}
