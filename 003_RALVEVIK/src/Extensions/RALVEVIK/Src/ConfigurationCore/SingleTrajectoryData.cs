/*
 * Stores one trajectory as a list of seven-value points, plus per-axis activity flags and its ID,
 * interval, description and additional axis action. AddPointmm and SetActiveAxis both check for
 * seven values before storing anything. GetActiveAxis and SetActiveAxis copy the flag array, so a
 * caller never shares it with the stored one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RALVEVIK
{
    /// <summary>
    /// One configured trajectory: points in mm / mrad plus the additional axis, time interval and active axes
    /// </summary>
    [Serializable]
    internal class SingleTrajectoryData
    {
        /// <summary>
        /// Seven slots, in the index order that AddPointmm reads and ToArray writes: X, Y, Z, RX,
        /// RY, RZ and the additional axis.
        /// </summary>
        private const int AxisCount = 7;

        private bool[] _activeAxis = new bool[AxisCount];
        private List<SingleTrajectoryPoint> _trajPoints = new List<SingleTrajectoryPoint>();

        public float TimeIntervalmsecs { get; set; }
        public string UserDescription { get; set; } = "";
        public int TrajectoryID { get; set; } = -1;
        public MotionAxisAction MotionAxisSetting { get; set; }
        public string ErrorInfo { get; set; } = "";
        public bool IsFromController { get; set; }

        public int PointCount => _trajPoints.Count;
        /// <summary>
        /// Exposes the stored list itself, not a copy, so changes made through it alter this
        /// trajectory directly.
        /// </summary>
        public List<SingleTrajectoryPoint> TrajPoints => _trajPoints;
        /// <summary>
        /// Counts the true flags; 0 means no axis is selected, and the trajectory checks reject
        /// that.
        /// </summary>
        public int ActiveAxisCount => _activeAxis.Count(x => x);

        /// <summary>
        /// Adds a point: X, Y, Z (mm), RX, RY, RZ (mrad), additional axis
        /// </summary>
        public void AddPointmm(double[] point)
        {
            // Values past the seventh are ignored; null, or fewer than seven values, throws
            // instead of adding a partial point.
            if (point == null || point.Length < AxisCount)
                throw new ArgumentException("A trajectory point needs " + AxisCount + " values");

            _trajPoints.Add(new SingleTrajectoryPoint
            {
                XPosmm = point[0],
                YPosmm = point[1],
                ZPosmm = point[2],
                RXPosmr = point[3],
                RYPosmr = point[4],
                RZPosmr = point[5],
                AdditionalAxis = point[6]
            });
        }

        public bool[] GetActiveAxis()
        {
            return _activeAxis.ToArray();
        }

        /// <returns>0 if the selection was taken, -1 if it is not one flag per axis</returns>
        public int SetActiveAxis(bool[] activeAxis)
        {
            if (activeAxis == null || activeAxis.Length != AxisCount)
                return -1;

            // Stores a copy, so later writes to the caller's array do not change the selection.
            _activeAxis = activeAxis.ToArray();
            return 0;
        }
    }

    [Serializable]
    internal class SingleTrajectoryPoint
    {
        public double XPosmm { get; set; }
        public double YPosmm { get; set; }
        public double ZPosmm { get; set; }
        public double RXPosmr { get; set; }
        public double RYPosmr { get; set; }
        public double RZPosmr { get; set; }
        public double AdditionalAxis { get; set; }

        /// <summary>
        /// Returns the values in the order AddPointmm expects, so a point can be duplicated by
        /// passing this result back to AddPointmm.
        /// </summary>
        internal double[] ToArray()
        {
            return new double[] { XPosmm, YPosmm, ZPosmm, RXPosmr, RYPosmr, RZPosmr, AdditionalAxis };
        }
    }
}
