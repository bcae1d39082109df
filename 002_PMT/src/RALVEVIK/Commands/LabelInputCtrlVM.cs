/*
 * Holds one input value for a labelled text box, passing each assigned value through
 * ParameterLimitsNew.CheckValidity with the current PMValidType before storing it and raising the
 * change notification.
 */
using RALVEVIK;

namespace NORDATIX
{
    class LabelInputCtrlVM : PropertyChangedViewModelBase
    {
        private object _textVar;

        public VALIDATIONCMDS PMValidType;
        public object TextBoxInput 
        { 
            get => _textVar;  
            set
            { 
                // The dynamic cast makes the CheckValidity call bind at run time against the
                // value's actual type.
                _textVar =  ParameterLimitsNew.CheckValidity(PMValidType, (dynamic)value);
                OnPropertyChanged("TextBoxInput");
            }
        }
        public object GetValue()
        {
            return _textVar;
        }
    }
}
