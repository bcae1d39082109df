/*
 * Holds the jerk unit label and the zero-based axis index for the jerk limit control, raising
 * change notifications through SetField.
 */
namespace NORDATIX
{
    public class JerkLimitGuiCtrlViewModel : PropertyChangedViewModelBase
    {
        private string jerkLabelUnit;
        private int selectedAxis;

        public string JerkLabelUnit
        {
            get => jerkLabelUnit;
            set => SetField(ref jerkLabelUnit, value);
        }

        public int SelectedAxis
        {
            get => selectedAxis;
            set => SetField(ref selectedAxis, value);
        }

        public void UpdateJerkUnit()
        {
            // Indices 3 to 5 are the rotational axes and get rad/s³, while indices 0 to 2 get
            // m/s³.
            if (SelectedAxis >= 3) // Rx, Ry and Rz
            {
                JerkLabelUnit = "(rad/s³)";
            }
            else
            {
                JerkLabelUnit = "(m/s³)";
            }
        }
    }
}
