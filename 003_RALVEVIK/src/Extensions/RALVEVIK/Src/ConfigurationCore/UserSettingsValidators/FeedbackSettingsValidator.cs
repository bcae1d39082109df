/*
 * Checks and stores the set of feedback axes, each an integer from 1 to 6 that may be used only
 * once; an empty list is accepted as valid. A rejected input leaves the previously stored axes in
 * place, but it still sets the status that CheckAllValidity reports.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RALVEVIK
{
    /// <summary>
    /// Holds and checks the feedback axes of the configuration (X = 1, Y = 2, Z = 3, RX = 4, RY = 5, RZ = 6)
    /// </summary>
    [Serializable]
    internal class FeedbackSettingsValidator : ParamValidator, IFeedbackSettingsInfo
    {
        private const int MinFeedbackAxis = 1;
        private const int MaxFeedbackAxis = 6;

        private List<int> _feedbackAxes = new List<int>();

        public VALIDSTATUS InputFeedbackData(List<int> feedbackAxes, out string errorMessage)
        {
            // Set before any check, so every early return leaves a failing status behind.
            _allParamsValid = VALIDSTATUS.INVALID;

            if (feedbackAxes == null)
            {
                errorMessage = "No feedback axes given.";
                return _allParamsValid;
            }

            if (feedbackAxes.Any(x => x < MinFeedbackAxis || x > MaxFeedbackAxis))
            {
                errorMessage = "The feedback axes are limited to the range of [" + MinFeedbackAxis + ", " + MaxFeedbackAxis + "] (X, Y, Z, RX, RY, RZ).";
                _allParamsValid = VALIDSTATUS.OUTOFRANGE;
                return _allParamsValid;
            }

            if (feedbackAxes.Distinct().Count() != feedbackAxes.Count)
            {
                errorMessage = "Each feedback axis can be selected only once.";
                return _allParamsValid;
            }

            // Stores a copy, so later changes to the caller's list have no effect.
            _feedbackAxes = new List<int>(feedbackAxes);
            errorMessage = "";
            _allParamsValid = VALIDSTATUS.VALID;
            return _allParamsValid;
        }

        public List<int> GetFeedbackSettingsData()
        {
            return new List<int>(_feedbackAxes);
        }

        public override VALIDSTATUS CheckAllValidity()
        {
            return _allParamsValid;
        }
    }
}
