/*
 * Backs a modal dialog that edits the speed limits of one path geometry. The constructor copies
 * the geometry's end speed, max speed and max acceleration into editable properties and keeps the
 * geometry object itself. OK validates the end coordinates and the edited values and, only when
 * they pass, writes the three values back into that same object. OK and Cancel both close the
 * window through CloseAction, which the caller must set before showing it; the caller then reads
 * GeometryEdit after ShowDialog returns.
 */
using PMCLIB;
using System;
using NORDATIX;
using System.Windows.Input;
using RALVEVIK;
using System.Windows;

namespace NORDATIX
{
    class EditMotionWindowViewModel : PropertyChangedViewModelBase
    {

        private CamGeneratorMotionValidator _camGeneratorMotionValidator;

        private IGeometries geometryEdit;
        private double endSpeed;
        private double maxSpeed;
        private double maxAccel;


        public IGeometries GeometryEdit
        {
            get { return geometryEdit; }
            set { SetField(ref geometryEdit, value); }
        }



        /// <summary>
        /// The geometry's fields are read before it is stored, so a null argument throws on the
        /// first read.
        /// </summary>
        public EditMotionWindowViewModel(IGeometries geometryEdit)
        {

            _camGeneratorMotionValidator = new CamGeneratorMotionValidator();

            EndSpeed = geometryEdit.EndSpeed;
            MaxSpeed = geometryEdit.MaxSpeed;
            MaxAccel = geometryEdit.MaxAccel;
            GeometryEdit = geometryEdit;
            
            OK_Click = new DelegateCommand(OKClick);
            Cancel_Click = new DelegateCommand(CancelClick);
        }

        public double EndSpeed
        {
            get { return endSpeed; }
            set { SetField(ref endSpeed, value); }
        }
        public double MaxSpeed
        {
            get { return maxSpeed; }
            set { SetField(ref maxSpeed, value); }
        }
        public double MaxAccel
        {
            get { return maxAccel; }
            set { SetField(ref maxAccel, value); }
        }

        /// <summary>
        /// The geometry's current end coordinates go through the same position checks as a new
        /// move, so an out-of-range end blocks the update.
        /// </summary>
        public bool ValidateInputs()
        {
            string ErrorMessage = "";

            // do X
            ValidatorHelper.ValidateInput(_camGeneratorMotionValidator, GeometryEdit.EndCoords.X.ToString(), VALIDATIONCMDS.CAM_POS_X_VALIDATION, ErrorMessage, out ErrorMessage);
            // do Y
            ValidatorHelper.ValidateInput(_camGeneratorMotionValidator, GeometryEdit.EndCoords.Y.ToString(), VALIDATIONCMDS.CAM_POS_Y_VALIDATION, ErrorMessage, out ErrorMessage);
            // do end speed
            ValidatorHelper.ValidateInput(_camGeneratorMotionValidator, EndSpeed.ToString(), VALIDATIONCMDS.CAM_END_SPEED_VALIDATION, ErrorMessage, out ErrorMessage);
            // do max speed
            ValidatorHelper.ValidateInput(_camGeneratorMotionValidator, MaxSpeed.ToString(), VALIDATIONCMDS.CAM_MAX_SPEED_VALIDATION, ErrorMessage, out ErrorMessage);
            // do max accel
            ValidatorHelper.ValidateInput(_camGeneratorMotionValidator, MaxAccel.ToString(), VALIDATIONCMDS.CAM_MAX_ACCEL_VALIDATION, ErrorMessage, out ErrorMessage);

            //check all validity

            VALIDSTATUS Validity = _camGeneratorMotionValidator.CheckAllValidity();

            if (Validity == VALIDSTATUS.VALID)
            {
                return true;
            }
            else
            {
                MessageBox.Show(ErrorMessage, "Invalid Inputs");
                return false;
            }

        }



        public ICommand OK_Click { get; set; }

        private void OKClick(object input)
        {
            if (ValidateInputs())
            {
                //update all motion parameters
                GeometryEdit.MaxSpeed = MaxSpeed;
                GeometryEdit.MaxAccel = MaxAccel;
                GeometryEdit.EndSpeed = EndSpeed;
            }
            else
            {
                MessageBox.Show("Parameters Invalid");
            }
            // CloseAction runs whether or not validation passed; after a failed check the geometry
            // keeps its old values.
            this.CloseAction.Invoke();
            
            
        }
        public ICommand Cancel_Click { get; set; }
        private void CancelClick(object input)
        {
            this.CloseAction.Invoke();
        }
        public Action CloseAction { get; set; }
    }
}
