/*
 * Tests whether a move crosses the line through (xMin, yMin) and (xMax, yMax) using, in order, a
 * bounding-box rejection, a parallel check and a side-of-line comparison.
 */
using System;

namespace RALVEVIK
{
    internal class BoundaryInfo
    {
        public double xMin { get; private set; }
        public double yMin { get; private set; }
        public double xMax { get; private set; }
        public double yMax { get; private set; }
        double slope;
        double offst;

        internal BoundaryInfo(double inXMin, double inXMax, double inYMin, double inYMax)
        {
            xMin = inXMin; xMax = inXMax; yMin = inYMin; yMax = inYMax;
            slope = (yMax - yMin) / (xMax - xMin);
            offst = yMax - slope * xMax;
        }

        internal bool CheckIntersect(double xOld, double yOld, double xNew, double yNew)
        {
            if (xOld > xMax && xNew > xMax)
                return false; // right
            if (xOld < xMin && xNew < xMin)
                return false; // left
            if (yOld > yMax && yNew > yMax)
                return false; // above
            if (yOld < yMin && yNew < yMin)
                return false; // below

            // A move with the same slope as the boundary never counts as crossing. A vertical move
            // divides by zero, giving infinity, so it goes on to the side test.
            if (Math.Abs((yNew - yOld) / (xNew - xOld) - slope).Equals(0.0))
                return false;
            int oldSide = CrossProductFindSide(xOld, yOld);
            int newSide = CrossProductFindSide(xNew, yNew);
            // A point exactly on the line has side 0, so touching it also counts. With a boundary
            // from (0,0) to (10,10), moving from (2,5) to (5,2) gives sides +1 and -1 and returns
            // true.
            if (oldSide != newSide) return true; else return false;
        }

        public int CrossProductFindSide(double x, double y)
        {
            double d;
            d = (xMax - xMin) * (y - yMin) - (yMax - yMin) * (x - xMin);
            return Math.Sign(d);
        }
    }
}
