/*
 * Keeps the list of configured cams and accepts a new cam only after its content, ID range and ID
 * uniqueness pass. It also converts the list into binary configuration records in metres.
 * CheckCamValidity runs the content checks selected by flags and is shared by AddCam and
 * CheckAllValidity. CheckAllValidity rechecks every stored cam plus duplicate IDs and records the
 * outcome in the inherited _allParamsValid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RALVEVIK.Configuration;

namespace RALVEVIK
{
    /// <summary>
    /// Holds and checks the cam table of the configuration
    /// </summary>
    [Serializable]
    internal class CamSettingsValidator : ParamValidator, ICamSettingsInfo
    {
        /// <summary>
        /// Selects which content checks CheckCamValidity runs; ALL runs the point, position
        /// interval and description checks together.
        /// </summary>
        [Flags]
        internal enum CAM_VALIDATION_FLAGS
        {
            POSINTERVAL = 1,
            POINTS = 2,
            DESCRIPTION = 4,
            ALL = POSINTERVAL | POINTS | DESCRIPTION
        }

        private List<SingleCamData> _cams = new List<SingleCamData>();

        public List<SingleCamData> GetAllCams()
        {
            // A new list holding the same cam objects: adding to or removing from it leaves the
            // table alone, while edits to a cam still reach the stored one.
            return new List<SingleCamData>(_cams);
        }

        public int GetCamCount()
        {
            return _cams.Count;
        }

        /// <returns>The 0 based index of the cam, -1 if there is none with this ID</returns>
        public int GetCamIndex(int camID)
        {
            return _cams.FindIndex(x => x.CamID == camID);
        }

        public VALIDSTATUS AddCam(SingleCamData cam, out string errorMessage)
        {
            // Content is checked first, so a cam with a bad interval is reported before its ID is
            // looked at.
            VALIDSTATUS status = CheckCamValidity(cam, out errorMessage, CAM_VALIDATION_FLAGS.ALL);
            if (!IsAccepted(status))
                return status;

            if (cam.CamID < ParameterLimits.MinCamID || cam.CamID > ParameterLimits.MaxCamID)
            {
                errorMessage = "The cam ID is limited to the range of [" + ParameterLimits.MinCamID + ", " + ParameterLimits.MaxCamID + "].";
                return VALIDSTATUS.OUTOFRANGE;
            }

            // IDs must be unique; the first cam added with an ID keeps it, and any later cam with
            // the same ID is refused.
            if (GetCamIndex(cam.CamID) >= 0)
            {
                errorMessage = "Cam ID " + cam.CamID + " is a duplicate, please enter an unique ID.";
                return VALIDSTATUS.INVALID;
            }

            _cams.Add(cam);
            return status;
        }

        /// <summary>
        /// The cams in the form of the binary configuration (m)
        /// </summary>
        public PMCamData[] GetAllCCams()
        {
            PMCamData[] result = new PMCamData[_cams.Count];
            for (int i = 0; i < result.Length; i++)
            {
                result[i].camID = _cams[i].CamID;
                // Millimetres to metres: a 2.5 mm interval becomes 0.0025.
                result[i].posIntervalm = _cams[i].PosIntervalmm / 1000.0;
                // UTF-16 bytes, two per character for most text; this is the same measure the
                // description length check uses.
                result[i].description = Encoding.Unicode.GetBytes(_cams[i].UserDescription ?? "");
                result[i].velFactor = _cams[i].MaxVRatio;
                result[i].camPoints = _cams[i].CamPointsm.ToArray();
            }
            return result;
        }

        public override VALIDSTATUS CheckAllValidity()
        {
            _allParamsValid = VALIDSTATUS.VALID;

            // Duplicate IDs show up as fewer distinct IDs than cams, e.g. IDs 1, 2, 2 give 2
            // distinct IDs against 3 cams.
            if (_cams.Select(x => x.CamID).Distinct().Count() != _cams.Count
                || _cams.Any(x => !IsAccepted(CheckCamValidity(x, out _, CAM_VALIDATION_FLAGS.ALL))))
            {
                _allParamsValid = VALIDSTATUS.INVALID;
            }

            return _allParamsValid;
        }

        /// <summary>
        /// Checks the content of one cam (not its ID)
        /// </summary>
        public static VALIDSTATUS CheckCamValidity(SingleCamData cam, out string errorMessage, CAM_VALIDATION_FLAGS flags)
        {
            if (cam == null)
            {
                errorMessage = "No cam data.";
                return VALIDSTATUS.INVALID;
            }

            VALIDSTATUS status = VALIDSTATUS.VALID;
            errorMessage = "";

            // Problems are collected rather than returned at the first one, with each message on
            // its own line.
            if (flags.HasFlag(CAM_VALIDATION_FLAGS.POINTS) && cam.CamPointsm.Count == 0)
            {
                errorMessage += "The cam contains no points." + Environment.NewLine;
                status = VALIDSTATUS.INVALID;
            }

            if (flags.HasFlag(CAM_VALIDATION_FLAGS.POSINTERVAL) && (cam.PosIntervalmm < 0.001 || cam.PosIntervalmm > 1000.0))
            {
                errorMessage += "The Position Interval (mm) is limited to the range of [0.001, 1000]." + Environment.NewLine;
                // An INVALID result from the points check is not downgraded: a cam with no points
                // and a bad interval stays INVALID, but both messages are listed.
                if (status == VALIDSTATUS.VALID)
                    status = VALIDSTATUS.OUTOFRANGE;
            }

            if (flags.HasFlag(CAM_VALIDATION_FLAGS.DESCRIPTION) && Encoding.Unicode.GetByteCount(cam.UserDescription ?? "") > ConfigurationLimits.PMCXIMaxTrajLabelSize)
            {
                // Halved because the limit counts UTF-16 bytes.
                errorMessage += "The description is limited to " + ConfigurationLimits.PMCXIMaxTrajLabelSize / 2 + " characters." + Environment.NewLine;
                if (status == VALIDSTATUS.VALID)
                    status = VALIDSTATUS.OUTOFRANGE;
            }

            // Removes the trailing newline left by the last message.
            errorMessage = errorMessage.TrimEnd();
            return status;
        }

        private static bool IsAccepted(VALIDSTATUS status)
        {
            return status == VALIDSTATUS.VALID || status == VALIDSTATUS.VALIDWITHWARNING;
        }
    }
}
