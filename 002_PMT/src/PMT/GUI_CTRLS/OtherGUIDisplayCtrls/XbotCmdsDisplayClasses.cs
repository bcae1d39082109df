/*
 * Collects the drawable trajectory segments of one XBot's motion buffer into an observable list,
 * together with the brush and trace flag used to draw them. AddCommands picks a segment view model
 * by motion type (linear, six-degree-of-freedom or circular) and appends it, skipping any other
 * type. The list overload processes entries in order, so segments appear in buffer order.
 */
using PMCLIB;
using RALVEVIK;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace NORDATIX
{
    internal class CommandBufferDisplayViewModel : OtherGuiDisplayVMBase
    {
        private int _xbotID;
        private SolidColorBrush _PathColor = null;
        /// <summary>
        /// Created in the constructor. AddCommands appends to whatever collection DispPathsSegments
        /// holds at that moment, so assigning a new collection through the public setter starts a
        /// fresh list.
        /// </summary>
        private ObservableCollection<TrajectoryPathDisplayBase> _DispPathsSegments = null;
        private bool _IsTrace = false;

        public int XBotID
        {
            get => _xbotID; private set
            {
                SetField(ref _xbotID, value, nameof(XBotID));
            }
        }
        public SolidColorBrush PathColor
        {
            get => _PathColor; private set
            {
                SetField(ref _PathColor, value, nameof(PathColor));
            }
        }
        public ObservableCollection<TrajectoryPathDisplayBase> DispPathsSegments
        {
            get => _DispPathsSegments; set
            {
                SetField(ref _DispPathsSegments, value, nameof(DispPathsSegments));
            }
        }
        public bool IsTrace
        {
            get => _IsTrace; set
            {
                SetField(ref _IsTrace, value, nameof(IsTrace));
            }
        }

        public CommandBufferDisplayViewModel(int xbotID, Color pathColor, bool isTrace)
        {
            DispPathsSegments = new ObservableCollection<TrajectoryPathDisplayBase>();
            XBotID = xbotID;
            // A new SolidColorBrush is built from the colour, so each buffer display has its own
            // brush.
            PathColor = new SolidColorBrush(pathColor);
            IsTrace = isTrace;
        }

        public void AddCommands(MotionInfoExtended commandInfo)
        {
            // Motion types other than the three below add no segment.
            switch (commandInfo.CmdType)
            {
                default:
                    return;
                case AM4AMOTIONTYPE.LINEAR:
                    DispPathsSegments.Add(new LinePathDispViewModel(commandInfo, XBotID));
                    return;
                case AM4AMOTIONTYPE.SIX_DOF:
                    // SIX_DOF entries get their own model so that the segment is labelled 6DOF
                    // Motion rather than Linear Motion.
                    DispPathsSegments.Add(new SixDofPathViewModel(commandInfo, XBotID));
                    return;
                case AM4AMOTIONTYPE.CIRCLE:
                    DispPathsSegments.Add(new ArcPathDispViewModel(commandInfo, XBotID));
                    return;
            }
        }

        public void AddCommands(List<MotionInfoExtended> commandInfo)
        {
            // An empty list adds nothing; each entry goes through the single-entry overload above.
            foreach (MotionInfoExtended command in commandInfo)
            {
                AddCommands(command);
            }
        }

    }
}
