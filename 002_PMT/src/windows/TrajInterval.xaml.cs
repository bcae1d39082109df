/*
 * A dialog that edits a trajectory record handed to the constructor: it fills the interval,
 * description, ID and axis controls from that record and proposes an ID when the record has none.
 * OKButton_Click then runs its checks in a fixed order: interval text, axis selection,
 * whole-trajectory validity, then the ID format and uniqueness. Accepted values go into
 * _trajectoryData as each check passes, so values written before a later failure stay written. Any
 * failure keeps the window open and shows the collected messages. Cancel writes an interval of -1
 * and an empty description into the same record.
 */
using System;
using System.Windows;

namespace NORDATIX {
    /// <summary>
    /// Defines behavior for TrajInterval.xaml.cs
    /// </summary>
    public partial class TrajInterval : Window {
        /// <summary>
        /// Record being edited; every value the dialog accepts is written here.
        /// </summary>
        private RALVEVIK.SingleTrajectoryData _trajectoryData;
        /// <summary>
        /// Its GetTrajectoryIndex is used both to find a free ID and to detect duplicates; a fresh
        /// validator is made when the caller passes null.
        /// </summary>
        private RALVEVIK.TrajectorySettingsValidator _trajectoryValidator;
        /// <summary>
        /// Stays -1 unless a replacement ID is given; an ID equal to it is not treated as a
        /// duplicate in OKButton_Click.
        /// </summary>
        private int _replaceTrajectoryID;
        internal TrajInterval(ref RALVEVIK.SingleTrajectoryData inputTrajectory, RALVEVIK.TrajectorySettingsValidator trajValidator, int replaceTrajectoryID = -1) {
            InitializeComponent();
            _trajectoryData = inputTrajectory;

            if (trajValidator != null)
                _trajectoryValidator = trajValidator;
            else
                _trajectoryValidator = new RALVEVIK.TrajectorySettingsValidator();

            // An interval of zero or below leaves the box at its default, so the -1 that Cancel
            // writes shows as empty when the dialog is reopened.
            if (_trajectoryData.TimeIntervalmsecs > 0) TimeIntervalTxtBox.TextboxContent = _trajectoryData.TimeIntervalmsecs.ToString();
            if (_trajectoryData.UserDescription.Length > 0) DescriptionTxtBox.Text = _trajectoryData.UserDescription;
            // A positive replacement ID takes priority over the record's own ID; the default -1
            // and 0 both fall through to the record.
            if (replaceTrajectoryID > 0) {
                TrajectoryIDTxtBox.TextboxContent = replaceTrajectoryID.ToString(); //Ensures replace trajectory sets proper index when loaded from HW, uses existing function to process axis selection.
            } else {
                if (inputTrajectory.TrajectoryID <= 0) {
                    // Proposes the first ID from 1 to 64 that the validator reports as absent
                    // (negative index); with 1 and 2 in use, 3 is shown, and if all 64 are used
                    // the box keeps its content.
                    for (int i = 1; i <= 64; i++) {
                        if (_trajectoryValidator.GetTrajectoryIndex(i) < 0) { //Only add the smallest unused value
                            TrajectoryIDTxtBox.TextboxContent = (i).ToString();
                            break;
                        }
                    }
                } else TrajectoryIDTxtBox.TextboxContent = inputTrajectory.TrajectoryID.ToString();
            }

            _replaceTrajectoryID = replaceTrajectoryID;
            //Axis list initialization
            bool[] activeAxis = inputTrajectory.GetActiveAxis();
            // If GetActiveAxis returns fewer than seven entries, the indexing throws and the catch
            // only logs, leaving the remaining checkboxes unchanged.
            try {
                xAxisChkBox.IsChecked = activeAxis[0];
                yAxisChkBox.IsChecked = activeAxis[1];
                zAxisChkBox.IsChecked = activeAxis[2];
                rxAxisChkBox.IsChecked = activeAxis[3];
                ryAxisChkBox.IsChecked = activeAxis[4];
                rzAxisChkBox.IsChecked = activeAxis[5];
                additionalAxisChkBox.IsChecked = activeAxis[6];
            } catch { Console.WriteLine("Failed to load active axis"); }
        }

        private void OKButton_Click(object sender, RoutedEventArgs e) {
            // Only SUCCESS proceeds; any other result of the interval check leaves the window open
            // without a message.
            RALVEVIK.VALIDSTATUS status = ValidatorHelper.ValidateInput(TimeIntervalTxtBox.TextboxContent.ToString(), RALVEVIK.VALIDATIONCMDS.TIME_INTERVAL);
            if (status == RALVEVIK.VALIDSTATUS.SUCCESS) {
                int newID;
                // The text is parsed as a double and stored as a float, so "2.5" becomes 2.5f.
                if (double.TryParse(TimeIntervalTxtBox.TextboxContent.ToString(), out double timeInterval)) {
                    _trajectoryData.TimeIntervalmsecs =(float) timeInterval;
                    _trajectoryData.UserDescription = DescriptionTxtBox.Text.ToString();
                    //Read axis selection
                    string outputMessage = "";
                    if (status == RALVEVIK.VALIDSTATUS.SUCCESS || status == RALVEVIK.VALIDSTATUS.NO_ACTION) { //Can only set axis OK if time interval input is OK
                        // Indexed by the Axis enum values, while the constructor reads positions 0
                        // to 6 directly.
                        bool[] axisSelect = new bool[(int)RALVEVIK.Axis.AXIS_SIZE];
                        try {
                            axisSelect[(int)RALVEVIK.Axis.X] = xAxisChkBox.IsChecked.Value;
                            axisSelect[(int)RALVEVIK.Axis.Y] = yAxisChkBox.IsChecked.Value;
                            axisSelect[(int)RALVEVIK.Axis.Z] = zAxisChkBox.IsChecked.Value;
                            axisSelect[(int)RALVEVIK.Axis.RX] = rxAxisChkBox.IsChecked.Value;
                            axisSelect[(int)RALVEVIK.Axis.RY] = ryAxisChkBox.IsChecked.Value;
                            axisSelect[(int)RALVEVIK.Axis.RZ] = rzAxisChkBox.IsChecked.Value;
                            axisSelect[(int)RALVEVIK.Axis.ADDITIONAL_AXIS] = additionalAxisChkBox.IsChecked.Value;
                            // Checking the additional axis switches the record to AXIS_ADDITIONAL;
                            // otherwise it uses AXIS_MAIN.
                            _trajectoryData.MotionAxisSetting = additionalAxisChkBox.IsChecked == true ? RALVEVIK.MotionAxisAction.AXIS_ADDITIONAL : RALVEVIK.MotionAxisAction.AXIS_MAIN;
                            // Checked boxes are counted so that an empty selection is rejected,
                            // but only after SetActiveAxis has accepted it.
                            int activeCount = 0;
                            for (int i = 0; i < (int)RALVEVIK.Axis.AXIS_SIZE; ++i) {
                                if (axisSelect[i]) ++activeCount;
                            }
                            // Any nonzero return from SetActiveAxis is treated as a rejected
                            // selection.
                            if (_trajectoryData.SetActiveAxis(axisSelect) != 0) {
                                status = RALVEVIK.VALIDSTATUS.ERROR;
                                outputMessage += System.Environment.NewLine + "Active axis selection is invalid.";
                            } else if (activeCount == 0) {
                                status = RALVEVIK.VALIDSTATUS.ERROR;
                                outputMessage += System.Environment.NewLine + "Please select at least 1 active axis. If you no longer wish to use this trajectory, please close this window, then choose Delete Trajectory.";
                            }
                        } catch { Console.WriteLine("Failed to set active axis"); }

                    }
                    // CheckTrajectoryValidity replaces outputMessage, so the axis messages survive
                    // only when this step is skipped because of an error.
                    if (status != RALVEVIK.VALIDSTATUS.ERROR) {//All checks after passing initial input check.
                        status = RALVEVIK.TrajectorySettingsValidator.CheckTrajectoryValidity(_trajectoryData, out outputMessage);
                    }

                    // Stored even when empty, so a successful pass clears any earlier error text
                    // on the record.
                    _trajectoryData.ErrorInfo = outputMessage;
                    if (status == RALVEVIK.VALIDSTATUS.SUCCESS || status == RALVEVIK.VALIDSTATUS.NO_ACTION) {
                        status = ValidatorHelper.ValidateInput(TrajectoryIDTxtBox.TextboxContent.ToString(), RALVEVIK.VALIDATIONCMDS.TRAJ_ID); //check if trajectory ID is unique
                        if (status == RALVEVIK.VALIDSTATUS.SUCCESS) {
                            if (int.TryParse(TrajectoryIDTxtBox.TextboxContent.ToString(), out newID)) {
                                // An unchanged ID skips the duplicate lookup, so editing an
                                // existing trajectory can keep its own ID.
                                if (newID != _trajectoryData.TrajectoryID) {//Check if trajectory ID changed, then we check if it already exists
                                    // A changed ID is rejected when the validator already holds
                                    // it, unless it is the ID being replaced.
                                    if ((_trajectoryValidator.GetTrajectoryIndex(newID) >= 0) && (newID != _replaceTrajectoryID)) { //Trajectory ID changed AND Trajectory ID aready exists
                                        outputMessage += System.Environment.NewLine + "Trajectory ID is a duplicate, please enter an unique ID.";
                                        status = RALVEVIK.VALIDSTATUS.ERROR;
                                    } else {
                                        _trajectoryData.TrajectoryID = newID;
                                    }
                                } else {
                                    _trajectoryData.TrajectoryID = newID; //Trajectory ID did not change either a new trajectory with the original ID or a modify of existing
                                }
                            } else {
                                outputMessage += System.Environment.NewLine + "Trajectory ID is invalid, please enter an integer.";
                            }
                        }
                    }

                    if (status == RALVEVIK.VALIDSTATUS.SUCCESS || status == RALVEVIK.VALIDSTATUS.NO_ACTION) {//Inputs look okay, close window
                        // Any accepted edit marks the trajectory as local.
                        _trajectoryData.IsFromController = false; //If user changes parameters, forces trajectory to be treated as local
                        Close();
                    } else {
                        // With an empty message no dialog appears, and the window stays open.
                        if (outputMessage != "") MessageBox.Show(outputMessage, "Error");
                    }
                } else {
                    MessageBox.Show("Time interval data is invalid, please enter an integer.", "Error");
                }
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e) {
            // These values signal cancellation on the record, and the constructor treats them as
            // unset when the dialog opens again.
            _trajectoryData.TimeIntervalmsecs = -1;
            _trajectoryData.UserDescription = "";
            Close();
        }

        private void AdditionalAxisChkBox_Checked(object sender, RoutedEventArgs e) {

        }

        private void AdditionalAxisChkBox_Unchecked(object sender, RoutedEventArgs e) {

        }
    }
}
