/*
 * A dialog for editing one cam's position interval in millimetres, its description and its cam ID.
 * The constructor fills the text boxes from the given cam data and proposes an ID. The OK handler
 * checks the interval first, then the whole cam, then the ID. It writes the accepted values into
 * _camData and closes only on PASS or WARNING. Cancel sets the cam data's ID to -1 and clears its
 * description before closing.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for CamInterval.xaml
    /// </summary>
    public partial class CamInterval : Window
    {
        private RALVEVIK.SingleCamData _camData;
        /// <summary>
        /// Looks up whether a cam ID is already taken: GetCamIndex returns a negative value for an
        /// unused ID.
        /// </summary>
        private RALVEVIK.CamSettingsValidator _camValidator;
        /// <summary>
        /// Stays -1 unless an existing cam is being replaced; its ID then passes the duplicate
        /// check even though it is in use.
        /// </summary>
        private int _replaceCamID = -1;

        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="inputCam">The cam data to construct the cam</param>
        /// <param name="replaceCamID">To indicate user chose to replace an existing generated cam. </param>
        internal CamInterval(ref RALVEVIK.SingleCamData inputCam, RALVEVIK.CamSettingsValidator camValidator, int replaceCamID = -1)
        {
            InitializeComponent();
            _camData = inputCam;
            if (camValidator != null)
            {
                _camValidator = camValidator;
            }
            else
            {
                // With no validator passed, a new one is used, so the ID lookups run against its
                // state.
                _camValidator = new RALVEVIK.CamSettingsValidator();
            }

            // A zero or negative interval leaves the box at its XAML default rather than showing a
            // meaningless value.
            if (_camData.PosIntervalmm > 0)
            {
                PosIntervalTxtBox.TextboxContent = _camData.PosIntervalmm.ToString("F3");
            }
            if (_camData.UserDescription.Length > 0)
            {
                DescriptionTxtBox.Text = _camData.UserDescription;
            }
            // A replacement ID of 128 or more is shown as is, and the free-ID search is skipped.
            if(replaceCamID >= 128)
            {
                CamIDTxtBox.TextboxContent = replaceCamID.ToString();
            }
            else if(inputCam.CamID < 128)
            {
                //search for an unused index in range
                for (int i = 128; i <= 191; i++)
                {
                    // Proposes the first unused ID in 128..191; for example, if 128 and 129 are
                    // taken, 130 is shown. If all are taken, the box keeps its default.
                    if (_camValidator.GetCamIndex(i) < 0)
                    {
                        CamIDTxtBox.TextboxContent = i.ToString();
                        break;
                    }
                }
            }
            else
            {
                CamIDTxtBox.TextboxContent = inputCam.CamID.ToString();
            }
            _replaceCamID = replaceCamID;
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            string errorMsg = "";
            RALVEVIK.VALIDSTATUS status;
            // Nothing is saved unless the interval text passes; on other statuses this handler
            // shows nothing itself.
            status = ValidatorHelper.ValidateInput(PosIntervalTxtBox.TextboxContent.ToString(), RALVEVIK.VALIDATIONCMDS.FLOAT_CAM_POSINTERVAL, true);
            if (status == RALVEVIK.VALIDSTATUS.PASS)
            {
                float tmpFloat;
                if(float.TryParse(PosIntervalTxtBox.TextboxContent.ToString(), out tmpFloat))
                {
                    _camData.PosIntervalmm = tmpFloat;
                    _camData.UserDescription = DescriptionTxtBox.Text.ToString();
                    // The full validity check runs on the already updated interval and
                    // description, and its message is kept in ErrorInfo even when the result is
                    // only a warning.
                    status = RALVEVIK.CamSettingsValidator.CheckCamValidity(_camData, out errorMsg, RALVEVIK.CamSettingsValidator.CAM_VALIDATION_FLAGS.ALL);
                    _camData.ErrorInfo = errorMsg;

                    if (status == RALVEVIK.VALIDSTATUS.PASS || status == RALVEVIK.VALIDSTATUS.WARNING)
                    {
                        // The ID is checked only after the cam itself passes or warns, so a
                        // failing cam never gets a new ID.
                        status = ValidatorHelper.ValidateInput(CamIDTxtBox.TextboxContent.ToString(), RALVEVIK.VALIDATIONCMDS.INT_CAM_ID, true);
                        if (status == RALVEVIK.VALIDSTATUS.PASS)
                        {
                            int tmpInt;
                            if (int.TryParse(CamIDTxtBox.TextboxContent.ToString(), out tmpInt))
                            {
                                // An unchanged ID skips the duplicate lookup, because the cam
                                // being edited already holds that ID.
                                if (tmpInt != _camData.CamID)
                                {
                                    // A taken ID counts as a duplicate unless it is the ID being
                                    // replaced.
                                    if (_camValidator.GetCamIndex(tmpInt) >= 0 && tmpInt != _replaceCamID)
                                    {
                                        errorMsg += Environment.NewLine + "Cam ID is a duplicate, please enter an unique ID.";
                                        status = RALVEVIK.VALIDSTATUS.FAIL;
                                    }
                                    else
                                    {
                                        _camData.CamID = tmpInt;
                                    }
                                }
                                else
                                {
                                    _camData.CamID = tmpInt;
                                }
                            }
                            else
                            {
                                errorMsg += Environment.NewLine + "Cam ID is invalid, please enter an integer.";
                            }
                        }
                    }
                    if(status == RALVEVIK.VALIDSTATUS.PASS || status == RALVEVIK.VALIDSTATUS.WARNING)
                    {
                        Close();
                    }
                    else
                    {
                        // On a failure with an empty message, no box appears and the dialog stays
                        // open.
                        if(errorMsg != "")
                        {
                            MessageBox.Show(errorMsg, "Error");
                        }
                    }
                }
                else
                {
                    MessageBox.Show("Cam interval data is invalid, please enter a number.", "Error");
                }
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // An ID of -1 and an empty description mark the edit as cancelled.
            _camData.CamID = -1;
            _camData.UserDescription = "";
            Close();
        }
    }
}
