/*
 * Backs a WPF user control that shows one xbot: an ID label, four notch flags for its facing,
 * position text, a popup, and a stereotype footprint rectangle with a centre-of-gravity marker.
 * Callers push state in through UpdatePositionDisplay (real or virtual data), UpdateOrientation,
 * UpdateXbotID, HideXbotID, ShowXbotID and AdjustXYSize. Plain properties raise PropertyChanged
 * for XAML bindings, while the notch and stereotype values are dependency properties. Each
 * stereotype property change recomputes the footprint from the current Width and Height, so
 * AdjustXYSize should run before stereotype values arrive, because resizing alone does not redraw
 * it. All writes to the ID label share the _xidLocker lock.
 */
using PMCLIB;
using RALVEVIK;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace NORDATIX {
    /// <summary>
    /// Interaction logic for XbotGuiCtrl2.xaml
    /// </summary>
    public partial class XbotGuiCtrl2 : UserControl, INotifyPropertyChanged {
        /// <summary>
        /// The notch flags have no metadata, so each defaults to false. After UpdateOrientation,
        /// orientations 0 to 3 leave exactly one flag true and any other value leaves all four
        /// false.
        /// </summary>
        public static readonly DependencyProperty NotchOnEastProperty = DependencyProperty.Register("NotchOnEast", typeof(bool), typeof(XbotGuiCtrl2));
        public static readonly DependencyProperty NotchOnWestProperty = DependencyProperty.Register("NotchOnWest", typeof(bool), typeof(XbotGuiCtrl2));
        public static readonly DependencyProperty NotchOnSouthProperty = DependencyProperty.Register("NotchOnSouth", typeof(bool), typeof(XbotGuiCtrl2));
        public static readonly DependencyProperty NotchOnNorthProperty = DependencyProperty.Register("NotchOnNorth", typeof(bool), typeof(XbotGuiCtrl2));

        /// <summary>
        /// Held around every write to XbotIDLabel.Text in UpdateXbotID, HideXbotID and ShowXbotID,
        /// so two ID updates cannot interleave their label writes.
        /// </summary>
        private readonly object _xidLocker;
        private XBOTSTATE xbotState;
        /// <summary>
        /// Starts at 0 to match NotchOnEast being set true in the constructor, so a first
        /// UpdateOrientation(0) changes nothing.
        /// </summary>
        private int _currentOrientation;
        /// <summary>
        /// _xbotID and _realTimeID are handed to the popup together by SetXbotID whenever the ID
        /// changes or the popup toggle is checked.
        /// </summary>
        private int _xbotID;
        private int _realTimeID;
        private int _xbotLabel;
        private bool _hiddenID;
        private bool isScanned;
        private bool isMacroPreview;
        private int _partType;

        /// <summary>
        /// HideXbotID sets this true and ShowXbotID sets it false; while it is true, UpdateXbotID
        /// stores a new ID but leaves the label text alone.
        /// </summary>
        public bool HiddenID {
            get => _hiddenID;
            set {
                if (_hiddenID != value) {
                    _hiddenID = value;
                    this.OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Only HideXbotID changes this, and only when manual XID scanning is supported.
        /// </summary>
        public bool IsScanned {
            get => isScanned;
            set {
                if (isScanned != value) {
                    isScanned = value;
                    this.OnPropertyChanged();
                }
            }
        }

        public bool IsMacroPreview {
            get => isMacroPreview;
            set {
                if (isMacroPreview != value) {
                    isMacroPreview = value;
                    this.OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Refreshed from real xbot data, and only in detailed UI mode.
        /// </summary>
        public int XBotLabel {
            get => _xbotLabel;
            set {
                if (this._xbotLabel != value) {
                    this._xbotLabel = value;
                    this.OnPropertyChanged();
                }
            }
        }

        public XBOTSTATE XBotState {
            get {
                return xbotState;
            }
            set {
                if (this.xbotState != value) {
                    this.xbotState = value;
                    this.OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// InitializeComponent must run first so the named elements exist before anything else
        /// touches them. _hiddenID is assigned through the field, so it raises no PropertyChanged
        /// event.
        /// </summary>
        public XbotGuiCtrl2() {
            InitializeComponent();
            _currentOrientation = 0;
            NotchOnEast = true;
            XBotState = XBOTSTATE.XBOT_UNKNOWN;
            _hiddenID = false;
            _xidLocker = new object();
            IsScanned = false;
        }

        /// <summary>
        /// Unchecking the toggle closes the popup; any exception, for example from a call on a
        /// thread that does not own the control, is written to the console and swallowed.
        /// </summary>
        public void HidePopup() {
            try {
                XbotToggleDisp.IsChecked = false;
            }
            catch (Exception) {
                Console.WriteLine("failed to hide popup");
            }

        }

        /// <summary>
        /// XBotState is updated on every call. In detailed mode the position labels and XBotLabel
        /// are rewritten; the popup is refreshed whenever the toggle is checked, in either mode.
        /// </summary>
        internal void UpdatePositionDisplay(SingleXbotData xbotData, double meterToPixelsFactor) {
            XBotState = xbotData.XbotState;
            if (SystemInfoBindingClass.Instance.IsUIDetailedMode) {
                // Values above -1 get a space after the colon, and lower values do not, so a minus
                // sign takes that space: 12.4 gives "RX: 12" and -7 gives "RX:-7".
                var formattedRXPos = xbotData.RXPosmr > -1 ? "RX: " + xbotData.RXPosmr.ToString("F0") : "RX:" + xbotData.RXPosmr.ToString("F0");
                var formattedRYPos = xbotData.RYPosmr > -1 ? "RY: " + xbotData.RYPosmr.ToString("F0") : "RY:" + xbotData.RYPosmr.ToString("F0");
                // RZ is reduced by the nearest whole multiple of 1570.79632679 (Convert.ToInt32
                // rounds to nearest, ties to even). For example, 2000 divides to 1.27, rounds to 1
                // and shows "RZ: 429"; 3000 divides to 1.91, rounds to 2 and shows "RZ: -142",
                // because the prefix is chosen from the unreduced value.
                var formattedRZPos = xbotData.RZPosmr > -1 ? "RZ: " + (xbotData.RZPosmr - Convert.ToInt32(xbotData.RZPosmr / 1570.79632679) * 1570.79632679).ToString("F0") : "RZ:" + (xbotData.RZPosmr - Convert.ToInt32(xbotData.RZPosmr / 1570.79632679) * 1570.79632679).ToString("F0");

                // X and Y are shown with no decimals and Z with one.
                XbotPositionLabelLeft.Text =
                    "X: " + xbotData.XPosmm.ToString("F0") + Environment.NewLine +
                    "Z: " + xbotData.ZPosmm.ToString("F1") + Environment.NewLine +
                    formattedRYPos;
                XbotPositionLabelRight.Text =
                    "Y: " + xbotData.YPosmm.ToString("F0") + Environment.NewLine +
                    formattedRXPos + Environment.NewLine +
                    formattedRZPos;
                // The macro-preview labels get the same text as the normal pair, so both stay
                // current whichever is visible.
                XbotPositionLabelLeftMacro.Text =
                    "X: " + xbotData.XPosmm.ToString("F0") + Environment.NewLine +
                    "Z: " + xbotData.ZPosmm.ToString("F1") + Environment.NewLine +
                    formattedRYPos;
                XbotPositionLabelRightMacro.Text =
                    "Y: " + xbotData.YPosmm.ToString("F0") + Environment.NewLine +
                    formattedRXPos + Environment.NewLine +
                    formattedRZPos;
                XBotLabel = xbotData.XBotLAbel;
                if (XbotToggleDisp.IsChecked == true) {
                    XbotPopup.UpdatePopupData(xbotData);
                }
            }
            else if (XbotToggleDisp.IsChecked == true) {
                XbotPopup.UpdatePopupData(xbotData);
            }
        }

        /// <summary>
        /// The virtual-data overload updates only the state and the detailed-mode labels: it leaves
        /// XBotLabel unchanged and does not refresh the popup.
        /// </summary>
        internal void UpdatePositionDisplay(SingleVirtualXBotData xbotData, double meterToPixelsFactor) {
            XBotState = xbotData.XbotState;
            if (SystemInfoBindingClass.Instance.IsUIDetailedMode) {
                var formattedRXPos = xbotData.RXPosmr > -1 ? "RX: " + xbotData.RXPosmr.ToString("F0") : "RX:" + xbotData.RXPosmr.ToString("F0");
                var formattedRYPos = xbotData.RYPosmr > -1 ? "RY: " + xbotData.RYPosmr.ToString("F0") : "RY:" + xbotData.RYPosmr.ToString("F0");
                var formattedRZPos = xbotData.RZPosmr > -1 ? "RZ: " + (xbotData.RZPosmr - Convert.ToInt32(xbotData.RZPosmr / 1570.79632679) * 1570.79632679).ToString("F0") : "RZ:" + (xbotData.RZPosmr - Convert.ToInt32(xbotData.RZPosmr / 1570.79632679) * 1570.79632679).ToString("F0");

                XbotPositionLabelLeft.Text =
                    "X: " + xbotData.XPosmm.ToString("F0") + Environment.NewLine +
                    "Z: " + xbotData.ZPosmm.ToString("F1") + Environment.NewLine +
                    formattedRYPos;
                XbotPositionLabelRight.Text =
                    "Y: " + xbotData.YPosmm.ToString("F0") + Environment.NewLine +
                    formattedRXPos + Environment.NewLine +
                    formattedRZPos;
                XbotPositionLabelLeftMacro.Text =
                    "X: " + xbotData.XPosmm.ToString("F0") + Environment.NewLine +
                    "Z: " + xbotData.ZPosmm.ToString("F1") + Environment.NewLine +
                    formattedRYPos;
                XbotPositionLabelRightMacro.Text =
                    "Y: " + xbotData.YPosmm.ToString("F0") + Environment.NewLine +
                    formattedRXPos + Environment.NewLine +
                    formattedRZPos;
            }
        }

        /// <summary>
        /// Opening the popup hands it the current IDs, so it knows which xbot to show before the
        /// next data update.
        /// </summary>
        private void XbotToggleDisp_Checked(object sender, RoutedEventArgs e) {
            XbotPopup.SetXbotID(_xbotID, _realTimeID);
        }

        /// <summary>
        /// An unchanged orientation returns at once. Otherwise all four flags are cleared before
        /// one is set, so an earlier notch never remains; for example, 2 leaves only NotchOnWest
        /// true.
        /// </summary>
        public void UpdateOrientation(int orientation) {
            if (_currentOrientation != orientation) {
                _currentOrientation = orientation;
                NotchOnEast = false;
                NotchOnWest = false;
                NotchOnNorth = false;
                NotchOnSouth = false;
                switch (orientation) {
                    case 0:
                        NotchOnEast = true;
                        return;
                    case 1:
                        NotchOnNorth = true;
                        return;
                    case 2:
                        NotchOnWest = true;
                        return;
                    case 3:
                        NotchOnSouth = true;
                        return;
                    // An unknown value such as 4 leaves all notches false but is still stored, so
                    // repeating it does nothing.
                    default:
                        return;
                }
            }
        }

        /// <summary>
        /// A macro preview always shows "M". Otherwise the number is written only when the ID is
        /// not hidden, so a hidden label keeps its "?" text until ShowXbotID.
        /// </summary>
        public void UpdateXbotID(int xbotID, int realtimeID, bool isMacroPreview = false) {
            lock (_xidLocker) {
                _xbotID = xbotID;
                IsMacroPreview = isMacroPreview;
                if (isMacroPreview) {
                    XbotIDLabel.Text = "M";
                }
                else if (!HiddenID) {
                   XbotIDLabel.Text = xbotID.ToString();
                }
            }
            // The real-time ID is stored outside the lock, then both IDs are passed to the popup
            // on every call.
            _realTimeID = realtimeID;
            XbotPopup.SetXbotID(_xbotID, _realTimeID);
        }



        /// <summary>
        /// With manual scanning supported, the label keeps the number with a question mark (ID 12
        /// shows "12?") and IsScanned takes the argument; otherwise it shows only "?" and IsScanned
        /// is left unchanged.
        /// </summary>
        internal void HideXbotID(bool isScanned = false) {
            lock (_xidLocker) {
                if (SystemInfoBindingClass.Instance.IsManualXIDScanSupported) {
                    XbotIDLabel.Text = $"{_xbotID}?";
                    this.IsScanned = isScanned;
                }
                else {
                    XbotIDLabel.Text = $"?";
                }
                HiddenID = true;
            }
        }

        /// <summary>
        /// Restores the stored number; HiddenID is cleared after the lock is released.
        /// </summary>
        internal void ShowXbotID() {
            lock (_xidLocker) {
                XbotIDLabel.Text = _xbotID.ToString();
            }
            HiddenID = false;
        }

        /// <summary>
        /// The size is scaled by 2, so a 120 by 80 xbot gives a 240 by 160 control. This does not
        /// call UpdateStereotypeGUI.
        /// </summary>
        public void AdjustXYSize(double xSizemm, double ySizemm) {
            this.Width = xSizemm * 2;
            this.Height = ySizemm * 2;
        }

        public bool NotchOnEast {
            get { return (bool)GetValue(NotchOnEastProperty); }
            set { SetValue(NotchOnEastProperty, value); }
        }
        public bool NotchOnWest {
            get { return (bool)GetValue(NotchOnWestProperty); }
            set { SetValue(NotchOnWestProperty, value); }
        }
        public bool NotchOnSouth {
            get { return (bool)GetValue(NotchOnSouthProperty); }
            set { SetValue(NotchOnSouthProperty, value); }
        }
        public bool NotchOnNorth {
            get { return (bool)GetValue(NotchOnNorthProperty); }
            set { SetValue(NotchOnNorthProperty, value); }
        }

        /// <summary>
        /// Every stereotype property registers StereotypeChanged, so a change to any of them
        /// recomputes the footprint.
        /// </summary>
        public int StereoID {
            get { return (int)GetValue(StereoIDProperty); }
            set { SetValue(StereoIDProperty, value); }
        }

        public static readonly DependencyProperty StereoIDProperty =
            DependencyProperty.Register("StereoID", typeof(int), typeof(XbotGuiCtrl2), new PropertyMetadata(0, StereotypeChanged));

        public int StereoPL {
            get { return (int)GetValue(StereoPLProperty); }
            set { SetValue(StereoPLProperty, value); }
        }

        public static readonly DependencyProperty StereoPLProperty =
            DependencyProperty.Register("StereoPL", typeof(int), typeof(XbotGuiCtrl2), new PropertyMetadata(0, StereotypeChanged));

        public float StereoMass {
            get { return (float)GetValue(StereoMassProperty); }
            set { SetValue(StereoMassProperty, value); }
        }

        public static readonly DependencyProperty StereoMassProperty =
            DependencyProperty.Register("StereoMass", typeof(float), typeof(XbotGuiCtrl2), new PropertyMetadata((float)0.0, StereotypeChanged));

        public double StereoCgZ {
            get { return (double)GetValue(StereoCgZProperty); }
            set { SetValue(StereoCgZProperty, value); }
        }

        public static readonly DependencyProperty StereoCgZProperty =
            DependencyProperty.Register("StereoCgZ", typeof(double), typeof(XbotGuiCtrl2), new PropertyMetadata(0.0, StereotypeChanged));

        public double StereoCgY {
            get { return (double)GetValue(StereoCgYProperty); }
            set { SetValue(StereoCgYProperty, value); }
        }

        public static readonly DependencyProperty StereoCgYProperty =
            DependencyProperty.Register("StereoCgY", typeof(double), typeof(XbotGuiCtrl2), new PropertyMetadata(0.0, StereotypeChanged));

        public double StereoCgX {
            get { return (double)GetValue(StereoCgXProperty); }
            set { SetValue(StereoCgXProperty, value); }
        }

        public static readonly DependencyProperty StereoCgXProperty =
            DependencyProperty.Register("StereoCgX", typeof(double), typeof(XbotGuiCtrl2), new PropertyMetadata(0.0, StereotypeChanged));

        public double XPosStereo {
            get { return (double)GetValue(XPosStereoProperty); }
            set { SetValue(XPosStereoProperty, value); }
        }

        public static readonly DependencyProperty XPosStereoProperty =
            DependencyProperty.Register("XPosStereo", typeof(double), typeof(XbotGuiCtrl2), new PropertyMetadata(0.0, StereotypeChanged));

        public double XNegStereo {
            get { return (double)GetValue(XNegStereoProperty); }
            set { SetValue(XNegStereoProperty, value); }
        }

        public static readonly DependencyProperty XNegStereoProperty =
            DependencyProperty.Register("XNegStereo", typeof(double), typeof(XbotGuiCtrl2), new PropertyMetadata(0.0, StereotypeChanged));

        public double YPosStereo {
            get { return (double)GetValue(YPosStereoProperty); }
            set { SetValue(YPosStereoProperty, value); }
        }

        public static readonly DependencyProperty YPosStereoProperty =
            DependencyProperty.Register("YPosStereo", typeof(double), typeof(XbotGuiCtrl2), new PropertyMetadata(0.0, StereotypeChanged));

        public double YNegStereo {
            get { return (double)GetValue(YNegStereoProperty); }
            set { SetValue(YNegStereoProperty, value); }
        }

        public static readonly DependencyProperty YNegStereoProperty =
            DependencyProperty.Register("YNegStereo", typeof(double), typeof(XbotGuiCtrl2), new PropertyMetadata(0.0, StereotypeChanged));

        /// <summary>
        /// Routes the static dependency-property callback to the instance that changed.
        /// </summary>
        private static void StereotypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            (d as XbotGuiCtrl2)?.UpdateStereotypeGUI();
        }

        /// <summary>
        /// Half the control size is the xbot size itself, since Width is twice the size. Each
        /// extent is raised to at least a quarter of the control size: with Width 240, the floor is
        /// 60, so XPosStereo 30 becomes 60 and XNegStereo -80 stays, giving a width extent of 140.
        /// </summary>
        private void UpdateStereotypeGUI() {
            double XBotHalfSize = this.Width / 2;
            double XBotHalfHeight = this.Height / 2;
            double XPosAdjusted = XPosStereo < XBotHalfSize / 2 ? XBotHalfSize / 2 : XPosStereo;
            double XNegAdjusted = Math.Abs(XNegStereo) < XBotHalfSize / 2 ? -XBotHalfSize / 2 : XNegStereo;
            double YPosAdjusted = YPosStereo < XBotHalfHeight / 2 ? XBotHalfHeight / 2 : YPosStereo;
            double YNegAdjusted = Math.Abs(YNegStereo) < XBotHalfHeight / 2 ? -XBotHalfHeight / 2 : YNegStereo;
            double stereotypeWidth = XPosAdjusted - XNegAdjusted;
            double stereotypeHeight = YPosAdjusted - YNegAdjusted;
            // Outside the mover coordinate system the extents are rotated by CoordHelper, and
            // absolute values keep them non-negative after the rotation.
            if (!PMCompatibility.IsStereotypeInMoverCS) {
                CoordHelper.UserToPMCCoordRotateXY(ref stereotypeWidth, ref stereotypeHeight);
                stereotypeWidth = Math.Abs(stereotypeWidth);
                stereotypeHeight = Math.Abs(stereotypeHeight);
            }

            // && binds tighter than ||, so any ID other than 0 and 255 counts, as does any nonzero
            // CG, mass or payload value, or a footprint larger than the control.
            bool isStereotypeAvailable = StereoID != 0 && StereoID != 255 || StereoCgX != 0 || StereoCgY != 0 || StereoCgZ != 0 || StereoMass != 0 || StereoPL != 0 || stereotypeWidth * 2 > this.Width || stereotypeHeight * 2 > this.Height;

            // If neither condition holds, the canvas is collapsed and the rectangle and marker
            // positions are left as they were.
            if ((stereotypeWidth >= 0 || stereotypeHeight >= 0) && isStereotypeAvailable) {
                // Each extent is raised to at least half the control size, so the rectangle is
                // never smaller than the control: an extent of 140 gives a rectangle 280 wide on a
                // 240-wide control.
                stereotypeWidth = stereotypeWidth < XBotHalfSize ? XBotHalfSize : stereotypeWidth;
                stereotypeHeight = stereotypeHeight < XBotHalfHeight ? XBotHalfHeight : stereotypeHeight;
                stereotypeRect.Width = stereotypeWidth * 2;
                stereotypeRect.Height = stereotypeHeight * 2;
                // Continuing the example, (-80 + 60) × 2 = -40 places the rectangle 40 units left
                // of the control's edge. The top offset is negated because canvas Y grows
                // downward; YPosAdjusted 100 with half-height 120 gives -(100 - 60) × 2 = -80.
                double leftCoord = (XNegAdjusted + (XBotHalfSize / 2)) * 2;
                double topCoord = -(YPosAdjusted - (XBotHalfHeight / 2)) * 2;
                Canvas.SetLeft(stereotypeRect, leftCoord);
                Canvas.SetTop(stereotypeRect, topCoord);

                // The CG offsets are doubled like the size and measured from the control centre,
                // with Y subtracted for the downward axis: CgX 10 on a 240-wide control gives 140.
                double CGLeftCoord = XBotHalfSize + 2 * StereoCgX;
                double CGTopCoord = XBotHalfHeight - 2 * StereoCgY;
                Canvas.SetLeft(stereotypeCgEllipse, CGLeftCoord);
                Canvas.SetTop(stereotypeCgEllipse, CGTopCoord);

                // Visibility is written only when it differs, so repeated updates do not reassign
                // it.
                if (StereotypeCanvas.Visibility != Visibility.Visible) {
                    StereotypeCanvas.Visibility = Visibility.Visible;
                }
            } else {
                StereotypeCanvas.Visibility = Visibility.Collapsed;
            }
        }



        /// <summary>
        /// Raises PropertyChanged only when the value actually changes.
        /// </summary>
        public int PartType {
            get { return _partType; }
            set {
                if (_partType != value) {
                    this._partType = value;
                    OnPropertyChanged();
                }
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so the setters pass no argument.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string name = null) {
            this.PropertyChanged?.Invoke((object)this, new PropertyChangedEventArgs(name));
        }
    }
}
