using System;
using System.Collections.Generic;
using System.Linq;

namespace NORDATIX
{
    public class MotionCalculators
    {
        /// <summary>
        /// Positions are distances from the start of the move, one sample per TimeInterval.
        /// TimeInterval must round to at least one TimeStep, or the modulo in the phase methods
        /// divides by zero. MaxSpeed, MaxAccel and MaxDecel must be positive.
        /// </summary>
        public static List<double> Get1DTrajectory(double Distance, double StartSpeed, double EndSpeed, double MaxSpeed, double TimeInterval, double MaxDecel, double MaxAccel)
        {
            // This function breaks down a motion profile into three phases considering
            // max acceleration and deceleration, start and end velocities and distance.
            // It returns a list of one dimensional trajectory points at the specified interval


            double TimeStep = RALVEVIK.CamGeneratorConstants.TimeStep;

            int TimeStepInd = Convert.ToInt32(TimeInterval / TimeStep);

            double Decel = MaxDecel;
            double Accel = MaxAccel;

            // Lower the peak speed when the distance is too short to reach maximum speed
            if ((Math.Pow(MaxSpeed, 2) - Math.Pow(StartSpeed, 2)) / (2 * Accel) + (Math.Pow(MaxSpeed, 2) - Math.Pow(EndSpeed, 2)) / (2 * Decel) > Distance)
            {
                // Peak speed V solves (V² − v0²)/(2a) + (V² − v1²)/(2d) = Distance. Example: a = d
                // = 1, v0 = v1 = 0, Distance = 1 and MaxSpeed 2 give V = 1, so the constant phase
                // vanishes.
                MaxSpeed = Math.Sqrt((2 * Accel * Decel * Distance + Decel * Math.Pow(StartSpeed, 2) + Accel * Math.Pow(EndSpeed, 2)) / (Accel + Decel));
            }

            // Despite their names, these two are distances covered while ramping, not times. The
            // constant phase covers what remains.
            double DecelTime = Math.Abs((Math.Pow(EndSpeed, 2) - Math.Pow(MaxSpeed, 2)) / (2 * Decel));
            double AccelTime = Math.Abs((Math.Pow(MaxSpeed, 2) - Math.Pow(StartSpeed, 2)) / (2 * Accel));

            double TimeAccel = Math.Abs(MaxSpeed - StartSpeed) / Decel;
            double TimeDecel = Math.Abs(EndSpeed - MaxSpeed)/Accel;

            double TimeConstant = (Distance - AccelTime - DecelTime) / MaxSpeed;

            double EPS = 0.000001; // This is used to avoid number rounding errors

            List<double> Trajectory = new List<double>();

            double LastValue = 0;
            // Starts at −1 so the first base step (t = 1) is sampled. It carries the step count
            // across phases so all samples stay on one TimeInterval grid.
            int NumSteps = -1;

            // First, accelerate from intial speed to maximum speed. Add positions to trajectory every timestep
            if (TimeAccel > EPS)
            {
                Trajectory = Accelerate(StartSpeed, MaxSpeed, Accel, 0, TimeStepInd, Trajectory, ref NumSteps, ref LastValue);
            }

            // Second, continue at constant maximum speed. Add positions to trajectory every timestep
            if (TimeConstant > EPS)
            {
                Trajectory = ConstantSpeed(TimeConstant, MaxSpeed, TimeStepInd, Trajectory, ref NumSteps, ref LastValue);
            }

            // Finally, decelerate from maximum speed to end speed. Add positions to trajectory every timestep
            if (TimeDecel > EPS)
            {
                Trajectory = Decelerate(MaxSpeed, EndSpeed, Decel, TimeStepInd, Trajectory, ref NumSteps, ref LastValue);
            }

            // Include input movement
            if (EndSpeed < EPS)
            {
                // A move that stops ends exactly on Distance, even when rounded step counts leave
                // the last sample short of it or past it.
                Trajectory.Add(Distance);
            }

            return Trajectory;

        }

        /// <summary>
        /// Positions are StartPosition plus the distance travelled. Convert.ToInt32 rounds the step
        /// count to the nearest integer, with halves going to even.
        /// </summary>
        public static List<double> Accelerate(double StartSpeed, double EndSpeed, double Acc, double StartPosition, int TimeStepInd, List<double> Trajectory, ref int NumSteps, ref double LastValue)
        {
            // This function accelerates from some start speed to some end speed at a constant acceleration
            // Adds trajectory points at each time interval

            // Get time of Acceleration
            int nSteps = Convert.ToInt32(Math.Abs(StartSpeed - EndSpeed) / Acc / RALVEVIK.CamGeneratorConstants.TimeStep);

            double Pos = 0;
            for (int t = 1; t <= nSteps; t++)
            {
                double TIsec = t * RALVEVIK.CamGeneratorConstants.TimeStep;
                Pos = StartSpeed * TIsec + 0.5 * Acc * Math.Pow(TIsec, 2) + StartPosition;
                // Samples only base steps that fall on the global grid; NumSteps offsets t by the
                // steps taken in earlier phases.
                if ((t + NumSteps) % TimeStepInd == 0)
                {
                    Trajectory.Add(Pos);
                }
            }
            NumSteps = NumSteps + nSteps;
            LastValue = Pos;
            return Trajectory;

        }

        public static List<double> ConstantSpeed(double TotalTime, double MaxSpeed, int TimeStepInd, List<double> Trajectory, ref int NumSteps, ref double LastValue)
        {
            // This function moves at a constant speed for some specified time
            // Adds trajectory points at each time interval
            int nSteps = Convert.ToInt32(TotalTime / RALVEVIK.CamGeneratorConstants.TimeStep);

            double Pos = 0;
            for (int t = 1; t <= nSteps; t++)
            {
                double TIsec = t * RALVEVIK.CamGeneratorConstants.TimeStep;
                // Continues from the previous phase's last position, passed in through LastValue.
                Pos = MaxSpeed * TIsec + LastValue;
                if ((t + NumSteps) % TimeStepInd == 0)
                {
                    Trajectory.Add(Pos);
                }

            }
            NumSteps = NumSteps + nSteps;
            LastValue = Pos;
            return Trajectory;

        }

        public static List<double> Decelerate(double StartSpeed, double EndSpeed, double Acc, int TimeStepInd, List<double> Trajectory, ref int NumSteps, ref double LastValue)
        {
            // This function decelerates at some acceleration to decelerate to some end speed
            // Adds trajectory points at each time interval
            int nSteps = Convert.ToInt32(Math.Abs(StartSpeed - EndSpeed) / Acc / RALVEVIK.CamGeneratorConstants.TimeStep);

            for (int t = 1; t <= nSteps; t++)
            {
                double TIsec = t * RALVEVIK.CamGeneratorConstants.TimeStep;
                double Pos = (StartSpeed * TIsec) - (0.5 * Acc * Math.Pow(TIsec, 2)) + LastValue;
                if ((t + NumSteps) % TimeStepInd == 0)
                {
                    Trajectory.Add(Pos);
                }

            }
            NumSteps = NumSteps + nSteps;
            return Trajectory;
        }

        /// <summary>
        /// Throws on an empty list because of First(). The result starts with 0 and holds
        /// cumulative distance along the whole path.
        /// </summary>
        public static List<double> GeometryTo1DTrajectory(List<IGeometries> Geometries, double TimeInterval)
        {
            // This function turns a list of geometries into a 1-D trajectory
            List<double> Trajectory1D = new List<double>() { 0 };

            // Initialize sub-path of geometries
            List<IGeometries> SubPathGeometries = new List<IGeometries>() { Geometries.First() };


            double StartSpeed = 0;
            double EPS = 0.001;
            int SubPathCount = 0;

            // This loop will break a path of geometries into several sub-paths. Once a sub-path
            // is determined, its 1-d trajectory is appended to the complete path trajectory

            for (int i = 1; i < Geometries.Count; i++)
            {

                // As long as the speed carries over unchanged from one geometry to the next, it is part of a sub-path
                if (Math.Abs(Geometries[i - 1].EndSpeed - Geometries[i - 1].MaxSpeed) < EPS && Math.Abs(Geometries[i].MaxSpeed - Geometries[i - 1].EndSpeed) < EPS)
                {
                    SubPathGeometries.Add(Geometries[i]);
                }

                // Otherwise, we find the 1-d trajectory of the sub-path and add it
                // to the overall path 1-d trajectory
                else
                {

                    // Get 1-d trajectory of sub-path
                    List<double> SubPath1D = GetSubPath1DTrajectory(SubPathGeometries, Trajectory1D.Last(), StartSpeed, TimeInterval);

                    // Handle redundant points when adding elements to Trajectory1D
                    if (SubPathCount != 0)
                    {
                        SubPath1D.RemoveAt(0);
                    }

                    // add sub-path 1-d trajectory to overall trajectory
                    Trajectory1D.AddRange(SubPath1D);
                    SubPathCount += 1;

                    // Update Sub-path start speed and clear sub-path
                    StartSpeed = Geometries[i - 1].EndSpeed;
                    SubPathGeometries.Clear();
                    SubPathGeometries.Add(Geometries[i]);



                }


            }
            // Flushes the last group, which is also the only group when no boundary split the
            // path.
            List<double> SubPath = GetSubPath1DTrajectory(SubPathGeometries, Trajectory1D.Last(), StartSpeed, TimeInterval);
            // The Count check protects RemoveAt when the final sub-path yields no samples.
            if (SubPathCount != 0 && SubPath.Count > 0)
            {
                SubPath.RemoveAt(0);
            }
            Trajectory1D.AddRange(SubPath);

            return Trajectory1D;
        }

        /// <summary>
        /// Walks the geometries in order and never steps back, so Trajectory1D must be
        /// non-decreasing. The last geometry takes any distance past the total length. Each row
        /// holds X and Y multiplied by 1000, then four zeros.
        /// </summary>
        public static List<double[]> Map1DTrajectory(List<double> Trajectory1D, List<IGeometries> Geometries)
        {
            List<double[]> MappedTrajectory = new List<double[]>();


            int GeomInd = 0;
            double CumulativeGeomLength = Geometries.First().Length;
            double StartLengthValue = 0;
            for (int t = 0; t < Trajectory1D.Count; t++)
            {
                // Distance within the current geometry, measured past the summed lengths of the
                // geometries before it.
                double CoordLen = Trajectory1D[t] - StartLengthValue;
                while (CoordLen >= Geometries[GeomInd].Length && GeomInd < Geometries.Count - 1)
                {
                    GeomInd = GeomInd + 1;
                    if (GeomInd >= Geometries.Count)
                    {
                        break;
                    }

                    StartLengthValue = CumulativeGeomLength;
                    CumulativeGeomLength = CumulativeGeomLength + Geometries[GeomInd].Length;
                    CoordLen = Trajectory1D[t] - StartLengthValue;

                }
                Coordinates XYPoint = Geometries[GeomInd].GetPointAt(Geometries[GeomInd], CoordLen, GETPOINTDIRECTION.FORWARD);

                double[] Points = { ConvertToMilliMetre(XYPoint.X), ConvertToMilliMetre(XYPoint.Y), 0, 0, 0, 0 };

                MappedTrajectory.Add(Points);
            }

            return MappedTrajectory;
        }

        /// <summary>
        /// Peak speed and acceleration come from the first geometry and deceleration from the last.
        /// Samples are shifted by StartDistance so they continue the overall path.
        /// </summary>
        public static List<double> GetSubPath1DTrajectory(List<IGeometries> SubPath, double StartDistance, double StartSpeed, double TimeInterval)
        {
            double EndSpeed = SubPath.Last().EndSpeed;
            double MaxSpeed = SubPath.First().MaxSpeed;
            double StartMaxAccel = SubPath.First().MaxAccel;
            double EndMaxAccel = SubPath.Last().MaxAccel;
            double SubPathLength = 0;

            for (int i = 0; i < SubPath.Count; i++)
            {
                SubPathLength += SubPath[i].Length;
            }

            List<double> SubPath1D = MotionCalculators.Get1DTrajectory(SubPathLength, StartSpeed, EndSpeed, MaxSpeed, TimeInterval, EndMaxAccel, StartMaxAccel);

            for (int i = 0; i < SubPath1D.Count; i++)
            {
                SubPath1D[i] += StartDistance;
            }

            return SubPath1D;
        }


        public static double GetMagnitude(double XChange, double YChange)
        {
            return Math.Sqrt(Math.Pow(XChange, 2) + Math.Pow(YChange, 2));

        }

        public static double ConvertToMilliMetre(double Num)
        {
            return Num * 1000;

        }

        public static double ConvertToMetre(double Num)
        {
            return Num / 1000;

        }
    }
}
