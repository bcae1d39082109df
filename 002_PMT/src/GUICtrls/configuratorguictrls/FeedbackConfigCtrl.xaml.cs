/*
 * A WPF control that maps six degree-of-freedom checkboxes to the integer codes 1 to 6 and back.
 * ValidateInputs collects the checked codes through GetFeedbackSelection and passes them to
 * FeedbackSettingsValidator.InputFeedbackData. A VALID or WARNING result is accepted; any other
 * result fails and, with prompts on, shows the validator's message. LoadSettingsToGUI does the
 * reverse: it clears every box and then ticks the boxes whose codes appear in the given settings.
 * GetFullValidator and SerializedCopy both return a serialized copy of the validator.
 */
using RALVEVIK;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using WinForms = System.Windows.Forms;


namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for FeedbackConfigCtrl.xaml
    /// </summary>
    public partial class FeedbackConfigCtrl : System.Windows.Controls.UserControl, IGuiInputsValidator, IGeneralValidator
    {
        private FeedbackSettingsValidator _feedbackValidator;

        public FeedbackConfigCtrl()
        {
            InitializeComponent();
            this._feedbackValidator = new FeedbackSettingsValidator();
        }

        public bool ValidateInputs(out string errorMessage, bool showPrompts = false)
        {
            errorMessage = "";
            // The out argument overwrites the empty message with whatever the validator reports.
            VALIDSTATUS result = this._feedbackValidator.InputFeedbackData(this.GetFeedbackSelection(), out errorMessage);
            // A WARNING is accepted as valid input, so its message is never shown.
            if (result == VALIDSTATUS.VALID || result == VALIDSTATUS.WARNING)
            {
                return true;
            }
            if (showPrompts)
            {
                MessageBox.Show(errorMessage, "Invalid Inputs");
            }
            return false;
        }

        /// <summary>
        /// Codes are added in checkbox order, so the list is always ascending. For example, X and
        /// RZ checked gives [1, 6]. With nothing checked, the list is empty and is still passed to
        /// the validator.
        /// </summary>
        private List<int> GetFeedbackSelection()
        {
            //X = 1, Y = 2, Z = 3, XR = 4, YR = 5, ZR = 6
            List<int> feedbackColSelection = new List<int>();

            // Any exception is swallowed, and whatever codes were already added are returned.
            try
            {
                //Feedback selection correlates with Degrees of Freedom
                if (XFeedbackCheckbox.IsChecked == true)
                {
                    feedbackColSelection.Add(1); //X = 1
                }
                if (YFeedbackCheckbox.IsChecked == true)
                {
                    feedbackColSelection.Add(2); //Y = 2
                }
                if (ZFeedbackCheckbox.IsChecked == true)
                {
                    feedbackColSelection.Add(3); //Z = 3
                }
                if (RXFeedbackCheckbox.IsChecked == true)
                {
                    feedbackColSelection.Add(4); //XR = 4
                }
                if (RYFeedbackCheckbox.IsChecked == true)
                {
                    feedbackColSelection.Add(5); //YR = 5
                }
                if (RZFeedbackCheckbox.IsChecked == true)
                {
                    feedbackColSelection.Add(6); //ZR = 6
                }
            }
            catch (Exception)
            {
            }

            return feedbackColSelection;
        }

        public VALIDSTATUS CheckAllValidity()
        {
            return ValidatorHelper.GuiValidateAll(this);
        }

        public object GetFullValidator()
        {
            return this._feedbackValidator.SerializedCopy();
        }

        public object SerializedCopy()
        {
            return this._feedbackValidator.SerializedCopy();
        }

        //Load the settings into the GUI for the corresponding Feedback settings info (e.g. Qualisys, Trackstar, etc.)
        internal void LoadSettingsToGUI(IUserFeedbackSettingsInfo inputSettings)
        {
            if (inputSettings != null)
            {
                try
                {
                    // A null list throws at the Count check below, which the catch block handles.
                    List<int> FeedbackDOFs = inputSettings.GetFeedbackSettingsData();

                    //Only update if there's data to update with. If not, then do nothing.
                    if (FeedbackDOFs.Count > 0)
                    {
                        //Initialize all checkboxes to false in case settings added on the fly.
						this.XFeedbackCheckbox.IsChecked = false;
						// Clearing first keeps a box from staying ticked when its code is missing
						// from the new settings.
						this.YFeedbackCheckbox.IsChecked = false;
						this.ZFeedbackCheckbox.IsChecked = false;
						this.RXFeedbackCheckbox.IsChecked = false;
						this.RYFeedbackCheckbox.IsChecked = false;
						this.RZFeedbackCheckbox.IsChecked = false;

						for (int i = 0; i < FeedbackDOFs.Count; i++)
                        {
                            // Codes outside 1 to 6 match no case and are skipped. Duplicate codes
                            // just tick the same box again. For example, [2, 5] ticks Y and RY.
                            switch (FeedbackDOFs[i])
                            {
                                case 1:
                                    {
                                        XFeedbackCheckbox.IsChecked = true;
                                        break;
                                    }
                                case 2:
                                    {
                                        YFeedbackCheckbox.IsChecked = true;
                                        break;
                                    }
                                case 3:
                                    {
                                        ZFeedbackCheckbox.IsChecked = true;
                                        break;
                                    }
                                case 4:
                                    {
                                        RXFeedbackCheckbox.IsChecked = true;
                                        break;
                                    }
                                case 5:
                                    {
                                        RYFeedbackCheckbox.IsChecked = true;
                                        break;
                                    }
                                case 6:
                                    {
                                        RZFeedbackCheckbox.IsChecked = true;
                                        break;
                                    }
                            }
                        }
                    }
                }
                catch (Exception exp)
                {
                    // A failure after clearing leaves the boxes partly updated; it is only logged
                    // to the console.
                    Console.WriteLine(exp);
                    Console.WriteLine("Failed to display previously configured feedback info.");
                }
            }
        }
    }
}
