/*
 * A WPF ComboBox whose UInputText reports the current selection as a string, either the selected
 * value or the selected index depending on IsValueValidation. A static constructor registers the
 * control's dependency properties and points its default style key at its own type.
 * PMValidationType is stored for other code to read and is not used within this class.
 */
using RALVEVIK;
using System;
using System.Windows;
using System.Windows.Controls;



namespace NORDATIX
{
    public class PM_ComboCtrl : ComboBox, IGuiInputTextInfo
    {
      

        /// <summary>
        /// Runs once, before any instance exists. The style override makes WPF look for a default
        /// style keyed by PM_ComboCtrl instead of ComboBox.
        /// </summary>
        static PM_ComboCtrl()
        {
            UInputTextProperty = DependencyProperty.Register("UInputText", typeof(string), typeof(PM_ComboCtrl));
            PMValidationTypeProperty = DependencyProperty.Register("PMValidationType", typeof(VALIDATIONCMDS), typeof(PM_ComboCtrl));
            IsValueValidationProperty = DependencyProperty.Register("IsValueValidation", typeof(Boolean), typeof(PM_ComboCtrl),new PropertyMetadata(false));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(PM_ComboCtrl), new FrameworkPropertyMetadata(typeof(PM_ComboCtrl)));
        }
        /// <summary>
        /// With IsValueValidation false and the third item selected, this gives "2". With no
        /// selection it gives "-1", or null when IsValueValidation is true.
        /// </summary>
        public string UInputText
        {
            get
            {
                if (IsValueValidation)
                {
                    return this.SelectedValue?.ToString();
                }
                else
                {
                    return this.SelectedIndex.ToString();
                }

            }
        }
        public static readonly DependencyProperty UInputTextProperty;

        #region PMValidationType 속성
        public static readonly DependencyProperty PMValidationTypeProperty;
        /// <summary>
        /// If never set, this reads as the enum's zero value, because no default metadata was
        /// registered.
        /// </summary>
        public VALIDATIONCMDS PMValidationType
        {
            get
            {
                return (VALIDATIONCMDS)GetValue(PMValidationTypeProperty);
            }
            set
            {
                SetValue(PMValidationTypeProperty, value);
            }
        }
        #endregion

        #region IsValueValidation
        public static readonly DependencyProperty IsValueValidationProperty;
        /// <summary>
        /// Defaults to false, so UInputText reports the index unless this is set.
        /// </summary>
        public bool IsValueValidation
        {
            get
            {
                return (bool)GetValue(IsValueValidationProperty);
            }
            set
            {
                SetValue(IsValueValidationProperty, value);
            }
        }
        #endregion
    }

   
}
