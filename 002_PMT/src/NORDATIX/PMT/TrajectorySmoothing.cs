/*
 * Returns a new path in which each corner passed at a non-zero end speed is cut back on both sides
 * and bridged by a three-point rational Bezier whose middle control point is the old corner. The
 * first loop only records trimmed ends and blends in arrays, so the input geometries are left
 * unchanged. The second loop rebuilds each motion with its new ends and inserts each blend right
 * after the motion it follows. RationalBezierFunction evaluates such a curve one coordinate at a
 * time.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NORDATIX
{
    /// <summary>
    /// Blends the corner between two motions that keep a non-zero speed through it with a rational
    /// quadratic Bezier curve that the XBot can follow at that speed.
    /// </summary>
    public static class TrajectorySmoothing
    {
        private const double EPS = 1e-9;

        /// <summary>
        /// Rational Bezier curve through control points <paramref name="pts"/> with weights <paramref name="w"/>, at t in [0,1].
        /// </summary>
        public static double RationalBezierFunction(double t, double[] pts, double[] w)
        {
            int degree = pts.Length - 1;
            double numerator = 0, denominator = 0;
            for (int i = 0; i <= degree; i++)
            {
                // This is the Bernstein basis times the weight. For example, t 0.5, pts {0, 1, 2}
                // and w {1, 0.707, 1} give bases 0.25, 0.354 and 0.25, and 0.854 / 0.854 = 1.
                double basis = Binomial(degree, i) * Math.Pow(t, i) * Math.Pow(1 - t, degree - i) * w[i];
                numerator += basis * pts[i];
                denominator += basis;
            }
            return numerator / denominator;
        }

        /// <summary>
        /// Returns the path with every corner that is passed at speed (EndSpeed &gt; 0) replaced by a blend.
        /// The blend starts v²/a before the corner; when a motion is too short for that, the blend is clipped
        /// to half the motion and <paramref name="ClipErrorOccurred"/> is set with the reason in <paramref name="ErrorMessage"/>.
        /// </summary>
        public static List<IGeometries> RunTrajectorySmoothing(List<IGeometries> geometries, ref string ErrorMessage, out bool ClipErrorOccurred)
        {
            ClipErrorOccurred = false;
            int n = geometries.Count;
            Coordinates[] starts = geometries.Select(g => g.StartCoords).ToArray();
            Coordinates[] ends = geometries.Select(g => g.EndCoords).ToArray();
            BezierCurvePath[] blends = new BezierCurvePath[n];

            for (int i = 0; i < n - 1; i++)
            {
                IGeometries g = geometries[i];
                IGeometries h = geometries[i + 1];
                // Corners that end at rest need no blend. Corners next to a Bezier are left alone,
                // so blends already in the path are not blended again.
                if (g.EndSpeed <= EPS || g is BezierCurvePath || h is BezierCurvePath)
                {
                    continue;
                }
                double accel = Math.Min(g.MaxAccel, h.MaxAccel);
                // The blend length per side is v²/a; for example, 0.5 m/s with 10 m/s² gives 0.025
                // m. With zero acceleration the length is unbounded, so it is always clipped.
                double distance = accel > EPS ? g.EndSpeed * g.EndSpeed / accel : double.MaxValue;
                // Half of the shorter motion keeps this blend from meeting the blend at that
                // motion's other end. For example, motions of 0.04 m and 0.03 m cap the 0.025 m
                // above at 0.015 m, reported as 15.0 mm.
                double maxDistance = Math.Min(g.Length, h.Length) / 2;
                if (distance > maxDistance)
                {
                    distance = maxDistance;
                    ClipErrorOccurred = true;
                    ErrorMessage += $"Motions {i + 1} and {i + 2} are too short to blend at {g.EndSpeed} m/s; the blend was clipped to {distance * 1000:F1} mm." + Environment.NewLine;
                }
                if (distance <= EPS)
                {
                    continue;
                }

                Coordinates p0 = g.GetPointAt(g, distance, GETPOINTDIRECTION.BACKWARD);
                Coordinates p2 = h.GetPointAt(h, distance, GETPOINTDIRECTION.FORWARD);
                Coordinates corner = new Coordinates(g.EndCoords.X, g.EndCoords.Y);
                // atan2 of the cross and dot products of the incoming and outgoing directions
                // gives the turn angle: 0 when going straight and π for a full reversal.
                double turn = Math.Abs(Math.Atan2(
                    (corner.X - p0.X) * (p2.Y - corner.Y) - (corner.Y - p0.Y) * (p2.X - corner.X),
                    (corner.X - p0.X) * (p2.X - corner.X) + (corner.Y - p0.Y) * (p2.Y - corner.Y)));
                // cos(turn / 2) is the weight that makes a symmetric three-point rational Bezier a
                // circular arc, for example 0.707 for a 90° turn. The floor of 0.1 keeps near
                // reversals from giving the middle point no pull.
                double middleWeight = Math.Max(Math.Cos(turn / 2), 0.1);

                ends[i] = p0;
                starts[i + 1] = p2;
                blends[i] = new BezierCurvePath(new Coordinates[] { p0, corner, p2 }, g.EndSpeed, g.EndSpeed, accel,
                    new double[] { 1, middleWeight, 1 });
            }

            List<IGeometries> smoothed = new List<IGeometries>();
            for (int i = 0; i < n; i++)
            {
                smoothed.Add(Rebuild(geometries[i], starts[i], ends[i]));
                if (blends[i] != null)
                {
                    smoothed.Add(blends[i]);
                }
            }
            return smoothed;
        }

        /// <summary>
        /// Deep copy of a path (new geometries and coordinates).
        /// </summary>
        public static List<IGeometries> Copy(this List<IGeometries> geometries)
        {
            // Only line, arc and Bezier geometries are copied; any other geometry is passed on as
            // the same instance.
            return geometries.Select(g => Rebuild(g, g.StartCoords, g.EndCoords)).ToList();
        }

        private static IGeometries Rebuild(IGeometries geometry, Coordinates start, Coordinates end)
        {
            Coordinates newStart = new Coordinates(start.X, start.Y);
            Coordinates newEnd = new Coordinates(end.X, end.Y);
            switch (geometry)
            {
                case LinePath line:
                    return new LinePath(newStart, newEnd, line.MaxSpeed, line.EndSpeed, line.MaxAccel);
                case ArcPath arc:
                    // Each trimmed end removes the angle its chord subtends, so the arc type is
                    // recomputed. For example, a 200° major arc with 30° removed becomes a 170°
                    // minor arc.
                    double removed = ChordAngle(start, arc.StartCoords, arc.Radius) + ChordAngle(end, arc.EndCoords, arc.Radius);
                    double angle = ArcPath.GetTotalArcAngle(arc.StartCoords, arc.EndCoords, arc.Radius, arc.ArcType) - removed;
                    PMCLIB.ARCTYPE arcType = angle > Math.PI ? PMCLIB.ARCTYPE.MAJOR : PMCLIB.ARCTYPE.MINOR;
                    return new ArcPath(newStart, newEnd, arc.MaxSpeed, arc.EndSpeed, arc.MaxAccel, arc.Radius, arc.ArcDirection, arcType);
                case BezierCurvePath curve:
                    Coordinates[] points = curve.ControlPoints.Select(p => new Coordinates(p.X, p.Y)).ToArray();
                    return new BezierCurvePath(points, curve.MaxSpeed, curve.EndSpeed, curve.MaxAccel, (double[])curve.Weights.Clone());
                default:
                    return geometry;
            }
        }

        private static double ChordAngle(Coordinates a, Coordinates b, double radius)
        {
            double chord = MotionCalculators.GetMagnitude(a.X - b.X, a.Y - b.Y);
            // Clamping the ratio at 1 keeps Asin defined when rounding puts the chord slightly
            // above the diameter.
            return 2 * Math.Asin(Math.Min(1, chord / (2 * radius)));
        }

        private static double Binomial(int n, int k)
        {
            double result = 1;
            for (int i = 1; i <= k; i++)
            {
                // This is the multiplicative form of n choose k; for example, n 2 and k 1 give 1 ×
                // 2 / 1 = 2.
                result = result * (n - k + i) / i;
            }
            return result;
        }
    }
}
