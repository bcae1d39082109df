/*
 * Base for trajectory training commands drawn as arrows. It holds the XBot ID and command label
 * with change notifications, plus the arrow's start and end points.
 */
using System.Windows;

namespace NORDATIX
{
    /// <summary>
    /// base class to handle trajectory training command as an arrow
    /// </summary>
    internal abstract class TrajectoryPathDisplayBase:OtherGuiDisplayVMBase
    {
        private int _xbotID;
        private int _cmdLabel;

        public abstract string CommandName { get; }
        public int XbotID { 
            get => _xbotID;
            protected set => SetField(ref _xbotID, value);
        }

        public int CmdLabel 
        { 
            get => _cmdLabel;
            protected set => SetField(ref _cmdLabel, value);
        }

        /// <summary>
        /// Until a subclass constructor sets them, the arrow runs from (0,0) to (240,240), and only
        /// subclasses can change either point.
        /// </summary>
        public Point StartPoint { get; protected set; } = new Point() { X = 0, Y = 0 };
        public Point EndPoint { get; protected set; } = new Point() { X = 240, Y = 240 };
    }
}
