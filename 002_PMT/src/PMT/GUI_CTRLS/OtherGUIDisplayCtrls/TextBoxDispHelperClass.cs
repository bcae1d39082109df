/*
 * Bindable text item for the display overlay: a string plus a font size that defaults to 12, each
 * raising change notification through SetField.
 */
using RALVEVIK;
using System.Windows;
namespace NORDATIX
{

    public class TextDisplayViewModel : OtherGuiDisplayVMBase
    {
        private string _text;
        public string Text
        {
            get => _text; set
            {
                SetField(ref _text, value, nameof(Text));
            }
        }

        private int _fontSize = 12;

        public int FontSize
        {
            get => _fontSize; set
            {
                SetField(ref _fontSize, value, nameof(FontSize));
            }
        }
    }

}
