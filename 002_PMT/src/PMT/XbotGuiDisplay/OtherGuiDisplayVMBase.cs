/*
 * Base for items other than XBots that are drawn on the XBot canvas. It gives each one a position
 * and a stacking order that raise change notifications, and X and Y pass SetField a tolerance of
 * 1e-06.
 */
namespace NORDATIX
{
    /// <summary>
    /// This is base class for GUICommandDiplay
    /// </summary>
    public abstract class OtherGuiDisplayVMBase : PropertyChangedViewModelBase, IXBotCanvasDrawable
    {
        private double _x;
        private double _y;
        private int _zIndex;
        public double X
        {
            get => _x;
            set => SetField(ref _x, value, 1e-06);
        }

        public double Y
        {
            get => _y;
            set => SetField(ref _y, value, 1e-06);
        }

        public int ZIndex
        {
            get => _zIndex;
            set => SetField(ref _zIndex, value);
        }
    }
}
