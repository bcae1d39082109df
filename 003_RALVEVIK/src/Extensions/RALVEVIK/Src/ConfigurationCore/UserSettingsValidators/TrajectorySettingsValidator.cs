/*
 * Keeps the trajectory table and admits, replaces and removes entries after checking content, ID
 * range, ID uniqueness, table size and the shared PMC buffer budget. It also converts the table
 * into binary configuration records in metres, radians and seconds. CheckTrajectoryValidity judges
 * one trajectory on its own, and CheckNewTrajectory adds the checks that depend on the rest of the
 * table. Entries loaded from the controller are marked as such, and any user add, replace or
 * remove sets a flag, so HasUserModifications can report whether the user has changed the table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RALVEVIK.Configuration;

namespace RALVEVIK
{
    /// <summary>
    /// Holds and checks the trajectory table of the configuration
    /// </summary>
    [Serializable]
    internal class TrajectorySettingsValidator : ParamValidator, ITrajectorySettingsInfo
    {
        private List<SingleTrajectoryData> _trajectories = new List<SingleTrajectoryData>();
        /// <summary>
        /// Set by user adds, replaces and removes; nothing in this class clears it, so removing a
        /// user-added trajectory does not reset it.
        /// </summary>
        private bool _userModified;

        public List<SingleTrajectoryData> GetAllTrajectories()
        {
            return new List<SingleTrajectoryData>(_trajectories);
        }

        public int GetTrajectoryCount()
        {
            return _trajectories.Count;
        }

        /// <returns>The 0 based index of the trajectory, -1 if there is none with this ID</returns>
        public int GetTrajectoryIndex(int trajectoryID)
        {
            return _trajectories.FindIndex(x => x.TrajectoryID == trajectoryID);
        }

        public bool HasUserModifications()
        {
            // Also true when any stored trajectory was not loaded from the controller, even if no
            // user call has run.
            return _userModified || _trajectories.Any(x => !x.IsFromController);
        }

        /// <summary>
        /// Adds a trajectory read from the PMC
        /// </summary>
        public VALIDSTATUS LoadControllerTrajectory(SingleTrajectoryData trajectory, out string errorMessage)
        {
            VALIDSTATUS status = CheckNewTrajectory(trajectory, -1, out errorMessage);
            if (IsAccepted(status))
            {
                // Marked before storing, so HasUserModifications does not count it as a user
                // change.
                trajectory.IsFromController = true;
                _trajectories.Add(trajectory);
            }
            return status;
        }

        public VALIDSTATUS AddTrajectory(SingleTrajectoryData trajectory, out string errorMessage)
        {
            VALIDSTATUS status = CheckNewTrajectory(trajectory, -1, out errorMessage);
            if (IsAccepted(status))
            {
                trajectory.IsFromController = false;
                _trajectories.Add(trajectory);
                _userModified = true;
            }
            return status;
        }

        public VALIDSTATUS ReplaceTrajectory(int replaceTrajectoryID, SingleTrajectoryData trajectory, out string errorMessage)
        {
            // The slot to replace is found by its old ID; the new trajectory may carry a different
            // ID as long as that ID is free.
            int index = GetTrajectoryIndex(replaceTrajectoryID);
            if (index < 0)
            {
                errorMessage = "Trajectory ID " + replaceTrajectoryID + " is not part of the saved trajectories list.";
                return VALIDSTATUS.INVALID;
            }

            // Passing the index lets the trajectory keep its own ID and leaves the old entry's
            // buffer use out of the budget.
            VALIDSTATUS status = CheckNewTrajectory(trajectory, index, out errorMessage);
            if (IsAccepted(status))
            {
                trajectory.IsFromController = false;
                _trajectories[index] = trajectory;
                _userModified = true;
            }
            return status;
        }

        public bool RemoveTrajectory(int trajectoryID)
        {
            int index = GetTrajectoryIndex(trajectoryID);
            if (index < 0)
                return false;

            _trajectories.RemoveAt(index);
            _userModified = true;
            return true;
        }

        /// <summary>
        /// Returns the stored object itself; changes made to it are not checked until
        /// CheckAllValidity runs.
        /// </summary>
        public SingleTrajectoryData GetOneTrajectoryRef(int trajectoryID)
        {
            int index = GetTrajectoryIndex(trajectoryID);
            return index < 0 ? null : _trajectories[index];
        }

        public SingleTrajectoryData GetOneTrajectoryCopy(int trajectoryID)
        {
            return Copy(GetOneTrajectoryRef(trajectoryID));
        }

        public SingleTrajectoryData GetOneTrajectoryCopyBy0Index(int index)
        {
            // An out-of-range index gives null rather than throwing.
            return (index < 0 || index >= _trajectories.Count) ? null : Copy(_trajectories[index]);
        }

        /// <summary>
        /// The trajectories in the form of the binary configuration (m, rad, s)
        /// </summary>
        public PMTrajectoryData[] GetAllCTrajectories()
        {
            PMTrajectoryData[] result = new PMTrajectoryData[_trajectories.Count];
            for (int i = 0; i < result.Length; i++)
            {
                SingleTrajectoryData t = _trajectories[i];
                result[i].trajID = t.TrajectoryID;
                // Milliseconds to seconds: 5 ms becomes 0.005.
                result[i].timeIntervalSecs = t.TimeIntervalmsecs / 1000.0;
                result[i].motionAxisMode = (int)t.MotionAxisSetting;
                result[i].description = Encoding.Unicode.GetBytes(t.UserDescription ?? "");
                result[i].activeAxis = t.GetActiveAxis();
                result[i].trajPoints = t.TrajPoints.Select(p =>
                {
                    double[] pos = p.ToArray();
                    // Scales X, Y, Z from mm to m and RX, RY, RZ from mrad to rad; the seventh
                    // value, the additional axis, is passed through unscaled.
                    for (int k = 0; k < 6; k++)
                        pos[k] /= 1000.0;
                    return new PM7DofData { posData = pos };
                }).ToArray();
            }
            return result;
        }

        public override VALIDSTATUS CheckAllValidity()
        {
            _allParamsValid = VALIDSTATUS.VALID;

            // Table-wide limits: the entry count, unique IDs, and the total buffer use of all
            // trajectories together.
            if (_trajectories.Count > ConfigurationLimits.MaxTrajectoryCount
                || _trajectories.Select(x => x.TrajectoryID).Distinct().Count() != _trajectories.Count
                || _trajectories.Sum(x => BuffersUsed(x)) > ConfigurationLimits.PMCXIMaxTrajBuf)
            {
                _allParamsValid = VALIDSTATUS.INVALID;
            }

            foreach (SingleTrajectoryData t in _trajectories)
            {
                if (!IsAccepted(CheckTrajectoryValidity(t, out _)))
                {
                    _allParamsValid = VALIDSTATUS.INVALID;
                    break;
                }
            }

            return _allParamsValid;
        }

        /// <summary>
        /// Checks the content of one trajectory (not its ID)
        /// </summary>
        public static VALIDSTATUS CheckTrajectoryValidity(SingleTrajectoryData trajectory, out string errorMessage)
        {
            if (trajectory == null)
            {
                errorMessage = "No trajectory data.";
                return VALIDSTATUS.INVALID;
            }

            VALIDSTATUS status = VALIDSTATUS.VALID;
            errorMessage = "";

            if (trajectory.PointCount == 0)
            {
                errorMessage += "The trajectory contains no points." + Environment.NewLine;
                status = VALIDSTATUS.INVALID;
            }

            if (trajectory.ActiveAxisCount == 0)
            {
                errorMessage += "Please select at least 1 active axis." + Environment.NewLine;
                status = VALIDSTATUS.INVALID;
            }

            if (!Enum.IsDefined(typeof(MotionAxisAction), trajectory.MotionAxisSetting))
            {
                errorMessage += "The additional axis action is not valid." + Environment.NewLine;
                status = VALIDSTATUS.INVALID;
            }

            // Range checks run only when the structural checks passed, so an INVALID result lists
            // just the structural problems.
            if (status == VALIDSTATUS.VALID)
            {
                if (trajectory.TimeIntervalmsecs < ConfigurationLimits.MinTrajTimeIntervalms || trajectory.TimeIntervalmsecs > ConfigurationLimits.MaxTrajTimeIntervalms)
                {
                    errorMessage += "The Time Interval (ms) is limited to the range of [" + ConfigurationLimits.MinTrajTimeIntervalms + ", " + ConfigurationLimits.MaxTrajTimeIntervalms + "]." + Environment.NewLine;
                    status = VALIDSTATUS.OUTOFRANGE;
                }

                if (Encoding.Unicode.GetByteCount(trajectory.UserDescription ?? "") > ConfigurationLimits.PMCXIMaxTrajLabelSize)
                {
                    errorMessage += "The description is limited to " + ConfigurationLimits.PMCXIMaxTrajLabelSize / 2 + " characters." + Environment.NewLine;
                    // Any failing range check gives OUTOFRANGE, and the messages of every failing
                    // check are listed.
                    status = VALIDSTATUS.OUTOFRANGE;
                }

                if (BuffersUsed(trajectory) > ConfigurationLimits.PMCXIMaxTrajBuf)
                {
                    errorMessage += "The trajectory has too many points for the PMC's trajectory buffers." + Environment.NewLine;
                    status = VALIDSTATUS.OUTOFRANGE;
                }
            }

            errorMessage = errorMessage.TrimEnd();
            return status;
        }

        private VALIDSTATUS CheckNewTrajectory(SingleTrajectoryData trajectory, int replaceIndex, out string errorMessage)
        {
            VALIDSTATUS status = CheckTrajectoryValidity(trajectory, out errorMessage);
            if (!IsAccepted(status))
                return status;

            // IDs run from 1 up to the table capacity, so every slot of a full table can hold a
            // distinct ID.
            if (trajectory.TrajectoryID < 1 || trajectory.TrajectoryID > ConfigurationLimits.MaxTrajectoryCount)
            {
                errorMessage = "The trajectory ID is limited to the range of [1, " + ConfigurationLimits.MaxTrajectoryCount + "].";
                return VALIDSTATUS.OUTOFRANGE;
            }

            int index = GetTrajectoryIndex(trajectory.TrajectoryID);
            // Finding the ID in the slot being replaced is allowed, so a replacement can keep its
            // ID.
            if (index >= 0 && index != replaceIndex)
            {
                errorMessage = "Trajectory ID " + trajectory.TrajectoryID + " is a duplicate, please enter an unique ID.";
                return VALIDSTATUS.INVALID;
            }

            // The count limit applies only to adds, since a replacement does not grow the table.
            if (replaceIndex < 0 && _trajectories.Count >= ConfigurationLimits.MaxTrajectoryCount)
            {
                errorMessage = "No more than " + ConfigurationLimits.MaxTrajectoryCount + " trajectories can be saved.";
                return VALIDSTATUS.OUTOFRANGE;
            }

            // Sums the buffers of every stored trajectory except the one being replaced, then adds
            // the buffers of the new one.
            int buffers = _trajectories.Where((x, i) => i != replaceIndex).Sum(x => BuffersUsed(x)) + BuffersUsed(trajectory);
            if (buffers > ConfigurationLimits.PMCXIMaxTrajBuf)
            {
                errorMessage = "The saved trajectories have too many points for the PMC's trajectory buffers.";
                return VALIDSTATUS.OUTOFRANGE;
            }

            return status;
        }

        /// <summary>
        /// Each active axis takes one PMC buffer per PMCXIMaxTrajLen points
        /// </summary>
        private static int BuffersUsed(SingleTrajectoryData trajectory)
        {
            // Ceiling division of points by buffer length, times the number of active axes: if
            // PMCXIMaxTrajLen were 100, then 250 points on 3 active axes would use 3 × 3 = 9
            // buffers.
            return trajectory.ActiveAxisCount * ((trajectory.PointCount + ConfigurationLimits.PMCXIMaxTrajLen - 1) / ConfigurationLimits.PMCXIMaxTrajLen);
        }

        private static bool IsAccepted(VALIDSTATUS status)
        {
            return status == VALIDSTATUS.VALID || status == VALIDSTATUS.VALIDWITHWARNING;
        }

        private static SingleTrajectoryData Copy(SingleTrajectoryData source)
        {
            if (source == null)
                return null;

            SingleTrajectoryData copy = new SingleTrajectoryData
            {
                TimeIntervalmsecs = source.TimeIntervalmsecs,
                UserDescription = source.UserDescription,
                TrajectoryID = source.TrajectoryID,
                MotionAxisSetting = source.MotionAxisSetting,
                ErrorInfo = source.ErrorInfo,
                IsFromController = source.IsFromController
            };
            // Copies the flags and every point through the public setters, so the copy shares no
            // array or point object with the source.
            copy.SetActiveAxis(source.GetActiveAxis());
            foreach (SingleTrajectoryPoint p in source.TrajPoints)
                copy.AddPointmm(p.ToArray());
            return copy;
        }
    }
}
