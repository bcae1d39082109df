/*
 * View model for drawing one arc segment of an XBot trajectory. It holds the start and end points,
 * radius, sweep direction, major/minor flag and velocity for an arc shape to bind to. It can be
 * built from explicit values or from a buffered circular motion entry. In the second case the
 * positions are multiplied by 1000, and the radius is either given directly or derived from a
 * centre point.
 */
using PMCLIB;
using RALVEVIK;
using System.Windows;
using System.Windows.Media;

namespace NORDATIX
{
    internal class ArcPathDispViewModel : TrajectoryPathDisplayBase
    {
        private double _vel;
        private double _radius = 120;
        /// <summary>
        /// Neither constructor assigns Size, so it stays 3 unless it is changed through its public
        /// setter.
        /// </summary>
        private double _size = 3;
        private bool _isMajorArc = true;
        private SweepDirection _arcDirection = SweepDirection.Clockwise;

        public ArcPathDispViewModel(int cmdLb, int xbotId, double vel, Point startPoint, Point endPoint, double radius, bool isMajor, bool isClockWise)
        {
            StartPoint = startPoint;
            EndPoint = endPoint;
            CmdLabel = cmdLb;
            XbotID = xbotId;
            Vel = vel;
            Radius = radius;
            IsMajorArc = isMajor;

            if (isClockWise)
            {
                ArcDirection = SweepDirection.Clockwise;
            }
            else
            {
                ArcDirection = SweepDirection.Counterclockwise;
            }
        }

        public ArcPathDispViewModel(MotionInfoExtended command, int xbotID)
        {
            StartPoint = new Point() { X = command.StartVector.pos.x * 1000, Y = command.StartVector.pos.y * 1000 };
            EndPoint = new Point() { X = command.EndVector.pos.x * 1000, Y = command.EndVector.pos.y * 1000 };
            CmdLabel = command.CmdLabel;
            XbotID = xbotID;
            AM4ACircleParams arcInfo = (AM4ACircleParams)command.Info;
            // Only dir 1 means clockwise; any other value produces counterclockwise.
            if (arcInfo.dir == 1)
            {
                ArcDirection = SweepDirection.Clockwise;
            }
            else
            {
                ArcDirection = SweepDirection.Counterclockwise;
            }
            Vel = arcInfo.mvel;
            double radius;
            // When aDef is 1, ExorCx and EyorCy hold the centre, and the radius is its distance
            // from the start point. For example, centre (0.1, 0) and start (0, 0) scale to (100,
            // 0) and (0, 0), giving a radius of 100. Otherwise RorA is the radius itself.
            if (arcInfo.aDef == 1)
            {
                Point center = new Point() { X = arcInfo.ExorCx * 1000, Y = arcInfo.EyorCy * 1000 };
                radius = (center - StartPoint).Length;
            }
            else
            {
                radius = arcInfo.RorA * 1000;
            }
            Radius = radius;
            // arcType 1 selects the major arc; any other value selects the minor arc.
            IsMajorArc = (arcInfo.arcType == 1);
        }

        public double Size
        {
            get { return _size; }
            set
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
        public override string CommandName { get => "Arc Motion"; }
        public SweepDirection ArcDirection
        {
            get => _arcDirection; private set
            {
                SetField(ref _arcDirection, value, nameof(ArcDirection));
            }
        }
        public double Radius
        {
            get => _radius; private set
            {
                SetField(ref _radius, value, 1E-6);
            }
        }

        public bool IsMajorArc
        {
            get => _isMajorArc; private set
            {
                SetField(ref _isMajorArc, value, nameof(IsMajorArc));
            }
        }
    }
}
