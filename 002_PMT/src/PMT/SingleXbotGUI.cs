/*
 * Draws one xbot (real, virtual or preview) as an XbotGuiCtrl2 positioned by a render transform
 * and keeps it in step with XbotsMonitor data. Callers set the pixel factor, bind an index with
 * AssignXbot or AssignVirtualXbot, then repeatedly call the matching update method, UpdateDisplay
 * or UpdateDisplayForVirtualXBot. The first call, or one after the xbot type changes, builds a
 * rotate, scale and translate group; later calls replace only the rotate or translate child when
 * the pose moved beyond a threshold. Popup toggling goes through the base class, so opening this
 * popup closes the others.
 */
using PMCLIB;
using RALVEVIK;
using System;
using System.Windows;
using System.Windows.Media;

namespace NORDATIX
{
    internal class SingleXbotGUI : PopupableDisplays, ISingleXbotGUI
    {
        /// <summary>
        /// Last pose applied to the transforms, in converted coordinates; each update compares
        /// against it to skip redundant transform swaps.
        /// </summary>
        private PositionData previousPosData;
        private XbotGuiCtrl2 sharedXbotGuiCtrl;
        private SingleXbotData _xbotPreviewData;
        /// <summary>
        /// Index into XbotsDataList after AssignXbot, or into VirtualXbotDataList after
        /// AssignVirtualXbot; the update method must match the list it was bound to.
        /// </summary>
        private int sharedXbotIndex;
        private int sharedXbotID;
        /// <summary>
        /// Multiplied into every translation and scale; left at 0, all of them collapse to zero.
        /// </summary>
        private double sharedMeterToPixelsFactor;
        /// <summary>
        /// Values match the positions of the rotate, scale and translate children in the group
        /// built on initialization.
        /// </summary>
        private enum TRANSFORMTYPE {ROTATETRANSFORM = 0, SCALETRANSFORM = 1, TRANSLATETRANSFORM = 2}
        private bool _isPreview;
        /// <summary>
        /// Written by UpdatePreviewPosition, then overwritten in UpdateDisplay with coordinates
        /// converted from _xbotPreviewData.
        /// </summary>
        private double _previewX;
        private double _previewY;
        private double _previewZ;
        private double _previewRx;
        private double _previewRy;
        private double _previewRz;
        private bool _isMacroID;
        /// <summary>
        /// Counts non-initializing updates so the position text refreshes only every third call.
        /// </summary>
        private int _timerCycleCounter;
        private int _xbotType;//2nd time perhaps the xbot type changed, so need to initialize positions
        /// <summary>
        /// The base constructor has already subscribed this instance to the shared popup event;
        /// here only the toggle's own events are hooked.
        /// </summary>
        internal SingleXbotGUI()
        {
            sharedXbotGuiCtrl = new XbotGuiCtrl2();
            previousPosData = new PositionData();
            _xbotPreviewData = new SingleXbotData();
            _isPreview = false;
            _isMacroID = false;
            sharedXbotGuiCtrl.XbotToggleDisp.Checked += XbotToggleDisp_Checked;
            sharedXbotGuiCtrl.XbotToggleDisp.Unchecked += XbotToggleDisp_Unchecked;
            _timerCycleCounter = 0;
            _xbotType = 0;// NONE
        }

        private void XbotToggleDisp_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                // The flag is cleared only when the toggle has focus; an uncheck while it lacks
                // focus leaves ReadAdditionalXBOTInfo as it is, so a popup opened on another xbot
                // keeps the reads it just turned on.
                if ((sender as System.Windows.Controls.Primitives.ToggleButton)?.IsFocused ?? false)
                {
                    XbotsMonitor.ReadAdditionalXBOTInfo = false;
                }
            }
            catch (Exception)
            {
            }
        }

        private void XbotToggleDisp_Checked(object sender, RoutedEventArgs e)
        {
            // Broadcasting first means every other display closes before ReadAdditionalXBOTInfo is
            // set to true.
            OpenedMyPopup();
            XbotsMonitor.ReadAdditionalXBOTInfo = true;
            FlywaysMonitorWorker.ReadAdditionalFlywayInfo = false;
        }

        /// <summary>
        /// Runs inside the shared event's invocation; a thrown exception there would stop the
        /// remaining subscribers from being called, so failures are swallowed.
        /// </summary>
        protected override void CloseMyPopup()
        {
            try
            {
                sharedXbotGuiCtrl.HidePopup();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// _isMacroID only reaches the control through UpdateXbotID, so this must run before
        /// AssignXbot for the macro option to show.
        /// </summary>
        public void ConvertToPreview(bool isMacroOption = false)
        {
            sharedXbotGuiCtrl.Opacity = 0.25;
            sharedXbotGuiCtrl.XbotToggleDisp.IsEnabled=false;
            sharedXbotGuiCtrl.IsHitTestVisible = false;
            _isPreview=true;
            _isMacroID = isMacroOption;
        }
        public void AssignXbot(int xbotIndex)
        {
            try
            {
                // Set before the lookup, so an out-of-range index is still stored even though the
                // lookup throws and is swallowed; UpdateDisplay then returns early on it.
                sharedXbotIndex = xbotIndex;
                sharedXbotID = XbotsMonitor.XbotsDataList[sharedXbotIndex].XbotID;
                sharedXbotGuiCtrl.UpdateXbotID(sharedXbotID, XbotsMonitor.XbotsDataList[sharedXbotIndex].RealTimeXbotID, _isMacroID);
            }
            catch (Exception)
            {
            }

        }

        public void AssignVirtualXbot(int virtualXbotIndex)
        {
            try
            {
                sharedXbotIndex = virtualXbotIndex;
                sharedXbotID = XbotsMonitor.VirtualXbotDataList[sharedXbotIndex].XbotID;
                // Virtual xbots pass their ID for both IDs and never use the macro form; the
                // toggle is hidden and hit testing is off, so no popup can open.
                sharedXbotGuiCtrl.UpdateXbotID(sharedXbotID, sharedXbotID, false);
                sharedXbotGuiCtrl.Opacity = 0.5;
                sharedXbotGuiCtrl.XbotToggleDisp.Visibility = System.Windows.Visibility.Hidden;
                sharedXbotGuiCtrl.IsHitTestVisible = false;
            }
            catch (Exception)
            {
            }
        }

        public void AssignMeterToPixelFactor(double inputMeterToPixelFactor)
        {
            sharedMeterToPixelsFactor = inputMeterToPixelFactor;
        }
        /// <summary>
        /// isInitialization true rebuilds the whole transform group; false updates only what moved.
        /// A change of xbot type forces a rebuild whatever the caller passes.
        /// </summary>
        public void UpdateDisplay(bool isInitialization = true)
        {
            // A stale index beyond the list makes the call a no-op instead of throwing.
            if (sharedXbotIndex > XbotsMonitor.XbotsDataList.Count - 1)
            {
                return;
            }

            // Converted coordinates are written into the Clone result rather than into the list
            // entry itself.
            PositionData deepCopyPosData = (PositionData)XbotsMonitor.XbotsDataList[sharedXbotIndex].Clone();
            if (_isPreview)
            {
                _previewX = _xbotPreviewData.XPos;
                _previewY = _xbotPreviewData.YPos;
                _previewRz = _xbotPreviewData.RZPos;
                // Preview pose comes from _xbotPreviewData, filled by UpdatePreviewPosition, not
                // from the live list; the list is still read for size, type and stereotype.
                CoordHelper.UserToPMCCoord(ref _previewX, ref _previewY, ref _previewRz, PMCConstants.XOriginOffsetM, PMCConstants.YOriginOffsetM, PMCConstants.RzOriginRotationRad);

            }
            else
            {
                double realX = deepCopyPosData.XPos;
                double realY = deepCopyPosData.YPos;
                double realRz = deepCopyPosData.RZPos;
                // Converts the live pose from user coordinates to PMC coordinates using the
                // configured origin offsets and rotation.
                CoordHelper.UserToPMCCoord(ref realX, ref realY, ref realRz, PMCConstants.XOriginOffsetM, PMCConstants.YOriginOffsetM, PMCConstants.RzOriginRotationRad);
                deepCopyPosData.XPos = realX;
                deepCopyPosData.YPos = realY;
                deepCopyPosData.RZPos = realRz;
            }
            // Size and orientation depend on the list entry, so a new type needs the full rebuild
            // path.
            if (_xbotType != XbotsMonitor.XbotsDataList[sharedXbotIndex].XbotType)
            {
                isInitialization = true;
            }
            if (isInitialization)
            {
                TransformGroup tGroup = new TransformGroup();
                TranslateTransform tTransform = new TranslateTransform();
                RotateTransform rTransform = new RotateTransform();
                ScaleTransform sTransform = new ScaleTransform();

                if (!_isPreview)
                {
                    // Subtracting half the size (mm / 2000) moves from the xbot's centre to its
                    // corner; e.g. X 0.24, size 120 mm, factor 500 gives (0.24 - 0.06) * 500 = 90
                    // px. Y is negated because screen Y grows downward.
                    tTransform.X = (deepCopyPosData.XPos - XbotsMonitor.XbotsDataList[sharedXbotIndex].XbotSizeXmm / 2000) * sharedMeterToPixelsFactor;
                    tTransform.Y = (deepCopyPosData.YPos - XbotsMonitor.XbotsDataList[sharedXbotIndex].XbotSizeYmm / 2000) * -sharedMeterToPixelsFactor;

                }
                else
                {
                    tTransform.X = (_previewX - XbotsMonitor.XbotsDataList[sharedXbotIndex].XbotSizeXmm / 2000) * sharedMeterToPixelsFactor;
                    tTransform.Y = (_previewY - XbotsMonitor.XbotsDataList[sharedXbotIndex].XbotSizeYmm / 2000) * -sharedMeterToPixelsFactor;
                }

                //inital setup
                sharedXbotGuiCtrl.AdjustXYSize(XbotsMonitor.XbotsDataList[sharedXbotIndex].XbotSizeXmm, XbotsMonitor.XbotsDataList[sharedXbotIndex].XbotSizeYmm);
                
                sTransform.CenterX = 0;
                // ScaleX reduces to factor / 2000 regardless of size; e.g. factor 500 gives 0.25.
                // CenterY is set from the size in mm times 2.
                sTransform.CenterY = XbotsMonitor.XbotsDataList[sharedXbotIndex].XbotSizeYmm * 2;
                sTransform.ScaleX = XbotsMonitor.XbotsDataList[sharedXbotIndex].XbotSizeXmm / 1000 * sharedMeterToPixelsFactor / (XbotsMonitor.XbotsDataList[sharedXbotIndex].XbotSizeXmm * 2);
                sTransform.ScaleY = XbotsMonitor.XbotsDataList[sharedXbotIndex].XbotSizeYmm / 1000 * sharedMeterToPixelsFactor / (XbotsMonitor.XbotsDataList[sharedXbotIndex].XbotSizeYmm * 2);
                _xbotType = XbotsMonitor.XbotsDataList[sharedXbotIndex].XbotType;
                if (!_isPreview)
                {
                    double degreeZ = -deepCopyPosData.RZPosDegrees;
                    // Convert.ToInt32 rounds to the nearest integer, folding the angle into about
                    // -90..90; e.g. 100 degrees gives round(0.556) = 1, so 100 - 180 = -80.
                    rTransform.Angle = degreeZ - Convert.ToInt32(degreeZ / 180) * 180;
                    
                }
                else
                {
                    // 57.2958 converts radians to degrees.
                    double degreeZ = -_previewRz * 57.2958;
                    rTransform.Angle = degreeZ - Convert.ToInt32(degreeZ / 180) * 180;
                }
                sharedXbotGuiCtrl.UpdateOrientation(XbotsMonitor.XbotsDataList[sharedXbotIndex].XbotOrientation);
                // Width and Height are read after AdjustXYSize and UpdateOrientation have run, so
                // the rotation pivots on the control's current centre.
                rTransform.CenterX = sharedXbotGuiCtrl.Width / 2;
                rTransform.CenterY = sharedXbotGuiCtrl.Height / 2;

                // Order is rotate at 0, scale at 1, translate at 2; the update branch replaces
                // Children[0] and Children[2] by index, so this order must not change.
                tGroup.Children.Add(rTransform);
                tGroup.Children.Add(sTransform);
                tGroup.Children.Add(tTransform);
                sharedXbotGuiCtrl.RenderTransform = tGroup;
                previousPosData.LoadFromArray(deepCopyPosData.ToDblArray());
                // An impossible angle makes diffZ exceed the threshold on the next
                // non-initializing call, so the rotation branch always runs once after a rebuild.
                previousPosData.RZPos = -1e6; //make sure it is initialized.
                if (!_isPreview)
                {
                    sharedXbotGuiCtrl.UpdatePositionDisplay(XbotsMonitor.XbotsDataList[sharedXbotIndex], sharedMeterToPixelsFactor);
                }
                else
                {
                    sharedXbotGuiCtrl.UpdatePositionDisplay(_xbotPreviewData, sharedMeterToPixelsFactor);
                }

            }
            else
            {
                // Threshold 10e-6 is 1e-5 in position units; in preview mode the live-data
                // difference is irrelevant, so _isPreview forces the update every call.
                double diffX = deepCopyPosData.XPos - previousPosData.XPos;
                double diffY = deepCopyPosData.YPos - previousPosData.YPos;
                if (diffX > 10e-6 || diffX < -10e-6 || diffY > 10e-6 || diffY < -10e-6||_isPreview)
                {

                    // The group built on initialization; this branch assumes a rebuild has
                    // happened at least once.
                    var group = sharedXbotGuiCtrl.RenderTransform as TransformGroup;

                    TranslateTransform tTransform = new TranslateTransform();
                    if (!_isPreview)
                    {
                        tTransform.X = (deepCopyPosData.XPos - XbotsMonitor.XbotsDataList[sharedXbotIndex].XbotSizeXmm / 2000) * sharedMeterToPixelsFactor;
                        tTransform.Y = (deepCopyPosData.YPos - XbotsMonitor.XbotsDataList[sharedXbotIndex].XbotSizeYmm / 2000) * -sharedMeterToPixelsFactor;

                    }
                    else
                    {
                        tTransform.X = (_previewX - XbotsMonitor.XbotsDataList[sharedXbotIndex].XbotSizeXmm / 2000) * sharedMeterToPixelsFactor;
                        tTransform.Y = (_previewY - XbotsMonitor.XbotsDataList[sharedXbotIndex].XbotSizeYmm / 2000) * -sharedMeterToPixelsFactor;
                    }

                    // Only the translate child is swapped; rotate and scale stay as they are.
                    group.Children[2] = tTransform;
                    previousPosData.XPos = deepCopyPosData.XPos;
                    previousPosData.YPos = deepCopyPosData.YPos;

                }

                double diffZ = deepCopyPosData.RZPos - previousPosData.RZPos;
                // Rotation threshold is 1e-4 in RZPos units; preview again forces the update.
                if (diffZ > 1e-4||diffZ<-1e-4 || _isPreview)
                {
                    var group = sharedXbotGuiCtrl.RenderTransform as TransformGroup;

                    RotateTransform rTransform = new RotateTransform();
                    double degreeZ;
                    if (!_isPreview)
                    {
                        degreeZ = deepCopyPosData.RZPosDegrees;
                        sharedXbotGuiCtrl.UpdateOrientation(XbotsMonitor.XbotsDataList[sharedXbotIndex].XbotOrientation);
                    }

                    else
                    {
                        degreeZ = _previewRz * 57.2958;
                        // Preview always draws with orientation 0 instead of the list entry's
                        // orientation.
                        sharedXbotGuiCtrl.UpdateOrientation(0);
                    }

                    // Angle is negated without the fold used on initialization, so values outside
                    // -90..90 pass through as they are.
                    rTransform.Angle = -degreeZ;
                    rTransform.CenterX = sharedXbotGuiCtrl.Width / 2;
                    rTransform.CenterY = sharedXbotGuiCtrl.Height / 2;
                    group.Children[0] = rTransform;
                    previousPosData.RZPos = deepCopyPosData.RZPos;
                }
                ;
                // The rebuild path shows the text immediately and does not count; here text
                // refreshes on every third call, e.g. calls 3, 6, 9.
                _timerCycleCounter++;
                if(_timerCycleCounter >= 3)
                {
                    if (!_isPreview)
                    {
                        sharedXbotGuiCtrl.UpdatePositionDisplay(XbotsMonitor.XbotsDataList[sharedXbotIndex], sharedMeterToPixelsFactor);
                        // With AbsoluteXID on, the ID label shows only after XID scanning is done;
                        // until then HideXbotID receives whether the xbot is scanned.
                        if (PMCConstants.AbsoluteXID)
                        {
                            if(XbotsMonitor.XbotsDataList[sharedXbotIndex].XIDScanningDone)
                                sharedXbotGuiCtrl.ShowXbotID();
                            else
                                sharedXbotGuiCtrl.HideXbotID(XbotsMonitor.XbotsDataList[sharedXbotIndex].IsScanned);
                        }
                        else
                        {
                            sharedXbotGuiCtrl.ShowXbotID();
                        }
                    }
                    else
                    {
                        sharedXbotGuiCtrl.UpdatePositionDisplay(_xbotPreviewData, sharedMeterToPixelsFactor);
                    }

                    _timerCycleCounter = 0;
                }    
                


            }
            // Stereotype values are copied on every call, in both branches and in preview, scaled
            // by 1000; mass is narrowed to float.
            sharedXbotGuiCtrl.XNegStereo = XbotsMonitor.XbotsDataList[sharedXbotIndex].AssignedStereotypeData.nx*1000;
            sharedXbotGuiCtrl.XPosStereo = XbotsMonitor.XbotsDataList[sharedXbotIndex].AssignedStereotypeData.px*1000;
            sharedXbotGuiCtrl.YNegStereo = XbotsMonitor.XbotsDataList[sharedXbotIndex].AssignedStereotypeData.ny * 1000;
            sharedXbotGuiCtrl.YPosStereo = XbotsMonitor.XbotsDataList[sharedXbotIndex].AssignedStereotypeData.py * 1000;
            sharedXbotGuiCtrl.StereoID = XbotsMonitor.XbotsDataList[sharedXbotIndex].AssignedStereotypeID;
            sharedXbotGuiCtrl.StereoPL = XbotsMonitor.XbotsDataList[sharedXbotIndex].AssignedStereotypeData.pLevel;
            sharedXbotGuiCtrl.StereoMass = (float)XbotsMonitor.XbotsDataList[sharedXbotIndex].AssignedStereotypeData.mass;
            sharedXbotGuiCtrl.StereoCgX = XbotsMonitor.XbotsDataList[sharedXbotIndex].AssignedStereotypeData.cgx * 1000;
            sharedXbotGuiCtrl.StereoCgY = XbotsMonitor.XbotsDataList[sharedXbotIndex].AssignedStereotypeData.cgy * 1000;
            sharedXbotGuiCtrl.StereoCgZ = XbotsMonitor.XbotsDataList[sharedXbotIndex].AssignedStereotypeData.cgz * 1000;
            sharedXbotGuiCtrl.PartType = XbotsMonitor.XbotsDataList[sharedXbotIndex].PartType;

            // The slot at this index may now hold a different xbot, so the label is refreshed when
            // its ID changes.
            if(XbotsMonitor.XbotsDataList[sharedXbotIndex].XbotID != sharedXbotID)
            {
                sharedXbotID = XbotsMonitor.XbotsDataList[sharedXbotIndex].XbotID;
                sharedXbotGuiCtrl.UpdateXbotID(sharedXbotID, XbotsMonitor.XbotsDataList[sharedXbotIndex].RealTimeXbotID, _isMacroID);
            }
        }

        /// <summary>
        /// Same flow as UpdateDisplay but reading VirtualXbotDataList, with no preview pose and no
        /// stereotype copy; sharedXbotIndex must come from AssignVirtualXbot.
        /// </summary>
        public void UpdateDisplayForVirtualXBot(bool isInitialization = true)
        {
            if (sharedXbotIndex > XbotsMonitor.VirtualXbotDataList.Count - 1)
            {
                return;
            }

            PositionData deepCopyPosData = (PositionData)XbotsMonitor.VirtualXbotDataList[sharedXbotIndex].Clone();

            double realX = deepCopyPosData.XPos;
            double realY = deepCopyPosData.YPos;
            double realRz = deepCopyPosData.RZPos;
            // Virtual poses get the same user-to-PMC conversion as live ones.
            CoordHelper.UserToPMCCoord(ref realX, ref realY, ref realRz, PMCConstants.XOriginOffsetM, PMCConstants.YOriginOffsetM, PMCConstants.RzOriginRotationRad);
            deepCopyPosData.XPos = realX;
            deepCopyPosData.YPos = realY;
            deepCopyPosData.RZPos = realRz;

            if (_xbotType != XbotsMonitor.VirtualXbotDataList[sharedXbotIndex].XbotType)
            {
                isInitialization = true;
            }
            if (isInitialization)
            {
                TransformGroup tGroup = new TransformGroup();
                TranslateTransform tTransform = new TranslateTransform();
                RotateTransform rTransform = new RotateTransform();
                ScaleTransform sTransform = new ScaleTransform();

                
                // Same corner-offset translation as live xbots: half size in mm / 2000, Y negated.
                tTransform.X = (deepCopyPosData.XPos - XbotsMonitor.VirtualXbotDataList[sharedXbotIndex].XbotSizeXmm / 2000) * sharedMeterToPixelsFactor;
                tTransform.Y = (deepCopyPosData.YPos - XbotsMonitor.VirtualXbotDataList[sharedXbotIndex].XbotSizeYmm / 2000) * -sharedMeterToPixelsFactor;

                

                //inital setup
                sharedXbotGuiCtrl.AdjustXYSize(XbotsMonitor.VirtualXbotDataList[sharedXbotIndex].XbotSizeXmm, XbotsMonitor.VirtualXbotDataList[sharedXbotIndex].XbotSizeYmm);

                sTransform.CenterX = 0;
                sTransform.CenterY = XbotsMonitor.VirtualXbotDataList[sharedXbotIndex].XbotSizeYmm * 2;
                // As with live xbots, ScaleX and ScaleY reduce to factor / 2000.
                sTransform.ScaleX = XbotsMonitor.VirtualXbotDataList[sharedXbotIndex].XbotSizeXmm / 1000 * sharedMeterToPixelsFactor / (XbotsMonitor.VirtualXbotDataList[sharedXbotIndex].XbotSizeXmm * 2);
                sTransform.ScaleY = XbotsMonitor.VirtualXbotDataList[sharedXbotIndex].XbotSizeYmm / 1000 * sharedMeterToPixelsFactor / (XbotsMonitor.VirtualXbotDataList[sharedXbotIndex].XbotSizeYmm * 2);
                _xbotType = XbotsMonitor.VirtualXbotDataList[sharedXbotIndex].XbotType;

                {
                    double degreeZ = -deepCopyPosData.RZPosDegrees;
                    // Same nearest-integer fold into about -90..90 as on the live rebuild path.
                    rTransform.Angle = degreeZ - Convert.ToInt32(degreeZ / 180) * 180;

                }
             
                sharedXbotGuiCtrl.UpdateOrientation(XbotsMonitor.VirtualXbotDataList[sharedXbotIndex].XbotOrientation);
                rTransform.CenterX = sharedXbotGuiCtrl.Width / 2;
                rTransform.CenterY = sharedXbotGuiCtrl.Height / 2;

                // Same child order, rotate 0, scale 1, translate 2, that the update branch below
                // replaces by index.
                tGroup.Children.Add(rTransform);
                tGroup.Children.Add(sTransform);
                tGroup.Children.Add(tTransform);
                sharedXbotGuiCtrl.RenderTransform = tGroup;
                previousPosData.LoadFromArray(deepCopyPosData.ToDblArray());
                // Forces the rotation branch on the next non-initializing call, as for live xbots.
                previousPosData.RZPos = -1e6; //make sure it is initialized.
                {
                    sharedXbotGuiCtrl.UpdatePositionDisplay(XbotsMonitor.VirtualXbotDataList[sharedXbotIndex], sharedMeterToPixelsFactor);
                }


            }
            else
            {
                double diffX = deepCopyPosData.XPos - previousPosData.XPos;
                double diffY = deepCopyPosData.YPos - previousPosData.YPos;
                // _isPreview still forces this update, although ConvertToPreview is not part of
                // the virtual setup.
                if (diffX > 10e-6 || diffX < -10e-6 || diffY > 10e-6 || diffY < -10e-6 || _isPreview)
                {

                    var group = sharedXbotGuiCtrl.RenderTransform as TransformGroup;

                    TranslateTransform tTransform = new TranslateTransform();

                    tTransform.X = (deepCopyPosData.XPos - XbotsMonitor.VirtualXbotDataList[sharedXbotIndex].XbotSizeXmm / 2000) * sharedMeterToPixelsFactor;
                    tTransform.Y = (deepCopyPosData.YPos - XbotsMonitor.VirtualXbotDataList[sharedXbotIndex].XbotSizeYmm / 2000) * -sharedMeterToPixelsFactor;

                    group.Children[2] = tTransform;
                    previousPosData.XPos = deepCopyPosData.XPos;
                    previousPosData.YPos = deepCopyPosData.YPos;

                }

                double diffZ = deepCopyPosData.RZPos - previousPosData.RZPos;
                // Same 1e-4 rotation threshold; the angle below is negated without folding.
                if (diffZ > 1e-4 || diffZ < -1e-4 || _isPreview)
                {
                    var group = sharedXbotGuiCtrl.RenderTransform as TransformGroup;

                    RotateTransform rTransform = new RotateTransform();
                    double degreeZ;
                    {
                        degreeZ = deepCopyPosData.RZPosDegrees;
                        sharedXbotGuiCtrl.UpdateOrientation(XbotsMonitor.VirtualXbotDataList[sharedXbotIndex].XbotOrientation);
                    }

                    rTransform.Angle = -degreeZ;
                    rTransform.CenterX = sharedXbotGuiCtrl.Width / 2;
                    rTransform.CenterY = sharedXbotGuiCtrl.Height / 2;
                    group.Children[0] = rTransform;
                    previousPosData.RZPos = deepCopyPosData.RZPos;
                }
                ;
                _timerCycleCounter++;
                // Every third non-initializing call refreshes the text, as in UpdateDisplay.
                if (_timerCycleCounter >= 3)
                {
                  
                    sharedXbotGuiCtrl.UpdatePositionDisplay(XbotsMonitor.VirtualXbotDataList[sharedXbotIndex], sharedMeterToPixelsFactor);

                    _timerCycleCounter = 0;
                }



            }

            // Both ID arguments come from the virtual entry, matching AssignVirtualXbot.
            if (XbotsMonitor.VirtualXbotDataList[sharedXbotIndex].XbotID != sharedXbotID)
            {
                sharedXbotID = XbotsMonitor.VirtualXbotDataList[sharedXbotIndex].XbotID;
                sharedXbotGuiCtrl.UpdateXbotID(sharedXbotID,XbotsMonitor.VirtualXbotDataList[sharedXbotIndex].XbotID, _isMacroID);
            }
        }

        /// <summary>
        /// Only stores the pose; nothing is redrawn until UpdateDisplay runs. Values are scaled by
        /// 1000 into the millimetre and milliradian fields, and the state is forced to AIR.
        /// </summary>
        public void UpdatePreviewPosition(double posX, double posY, double posZ, double posRx, double posRy, double posRz)
        {
            _previewX = posX;
            _previewY = posY;
            _previewZ = posZ;
            _previewRx = posRx;
            _previewRy = posRy;
            _previewRz = posRz;
            _xbotPreviewData.XbotState = XBOTSTATE.AIR;
            _xbotPreviewData.XPosmm = _previewX*1000;
            _xbotPreviewData.YPosmm = _previewY*1000;
            _xbotPreviewData.ZPosmm = _previewZ * 1000;
            _xbotPreviewData.RXPosmr = _previewRx * 1000;
            _xbotPreviewData.RYPosmr = _previewRy * 1000;
            _xbotPreviewData.RZPosmr = _previewRz * 1000;

        }

        /// <summary>
        /// Exposes the control so a caller can place it in the visual tree.
        /// </summary>
        public XbotGuiCtrl2 GetXbotGuiCtrl2() { return sharedXbotGuiCtrl; }
    }
}
