/*
 * View model for one straight-line trajectory segment. It turns a start point, an end point and a
 * LINEARPATHTYPE into PathPoints, the polyline to draw. Like the arc model, it is built either
 * from explicit values or from a buffered linear motion entry whose positions are multiplied by
 * 1000. Both constructors set the endpoints and the path type before calling GeneratePathPoints,
 * which reads them.
 */
using PMCLIB;
using RALVEVIK;
using System.Windows;

namespace NORDATIX
{
    internal class LinePathDispViewModel : TrajectoryPathDisplayBase
    {
        private double _vel;
        private LINEARPATHTYPE _pathType;
        public LINEARPATHTYPE PathType => _pathType;
        /// <summary>
        /// No constructor assigns Size and its setter is private, so it keeps this value.
        /// </summary>
        private double _size = 3;
        public LinePathDispViewModel(int cmdLb, int xbotId, double vel, Point startPoint, Point endPoint, LINEARPATHTYPE pathType)
        {
            StartPoint = startPoint;
            EndPoint = endPoint;
            CmdLabel = cmdLb;
            XbotID = xbotId;
            Vel = vel;
            _pathType = pathType;
            GeneratePathPoints();
        }

        private void GeneratePathPoints()
        {
            // NORMALPATH draws the direct segment. HORZONTAL travels along X first, through the
            // corner (EndX, StartY); VERTICAL travels along Y first, through (StartX, EndY). For
            // example, start (0, 0) and end (100, 50) with HORZONTAL give (0, 0), (100, 0), (100,
            // 50). Any other type leaves PathPoints null.
            switch (_pathType)
            {
                default:
                    return;
                case LINEARPATHTYPE.NORMALPATH:
                    PathPoints = new Point[2] { StartPoint, EndPoint };
                    return;
                case LINEARPATHTYPE.HORZONTAL:
                    PathPoints = new Point[3] { StartPoint, new Point() { X = EndPoint.X, Y = StartPoint.Y }, EndPoint };
                    return;
                case LINEARPATHTYPE.VERTICAL:
                    PathPoints = new Point[3] { StartPoint, new Point() { X = StartPoint.X, Y = EndPoint.Y }, EndPoint };
                    return;
            }
        }

        public LinePathDispViewModel(MotionInfoExtended inputInfo, int xid)
        {
            StartPoint = new Point() { X = inputInfo.StartVector.pos.x * 1000, Y = inputInfo.StartVector.pos.y * 1000 };
            EndPoint = new Point() { X = inputInfo.EndVector.pos.x * 1000, Y = inputInfo.EndVector.pos.y * 1000 };
            CmdLabel = inputInfo.CmdLabel;
            XbotID = xid;
            AM4ALinearMotionBuffer linearInfo = (AM4ALinearMotionBuffer)inputInfo.Info;
            // mode is cast directly to LINEARPATHTYPE, so any value outside the named cases falls
            // through to the default branch in GeneratePathPoints.
            _pathType = (LINEARPATHTYPE)linearInfo.mode;
            Vel = linearInfo.info.mvel;
            GeneratePathPoints();
        }

        public Point[] PathPoints
        {
            get; private set;
        }
        public double Size
        {
            get { return _size; }
            private set
            {
                SetField(ref _size, value, 0.001);
            }
        }
        public double Vel
        {
            get { return _vel; }

            private set
            {
                SetField(ref _vel, value, 0.001);
            }
        }
        public override string CommandName { get => "Linear Motion"; }
    }
}
