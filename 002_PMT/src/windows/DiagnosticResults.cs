/*
 * Holds one diagnosis row for display: a flyway number, a result text and the brush used to colour
 * that result, each set through the base class's SetField.
 */
using System.Windows.Media;

namespace NORDATIX
{
    public class DiagnosisResult : PropertyChangedViewModelBase
    {
        private int _FlywayId;
        public int FlywayID
        {
            get => _FlywayId; 
            // Each setter passes its own property name as a literal string, which has to be kept
            // in step if a property is renamed.
            set => SetField(ref _FlywayId, value, "FlywayID");
        }

        private string _Result;
        public string Result
        {
            get => _Result;
            set => SetField(ref _Result, value, "Result");
        }

        private Brush _ResultColor;
        public Brush ResultColor
        {
            get => _ResultColor;
            set => SetField(ref _ResultColor, value, "ResultColor");
        }


    }

}
