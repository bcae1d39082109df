/*
 * Defines three path segment shapes behind IGeometries: a straight line, a circular arc and a
 * three-point rational Bezier curve. Each reports its length and the point lying a given distance
 * along it, measured from either end. A geometry list can be saved to JSON and rebuilt by
 * switching on each entry's stored MotionType number. Bezier point lookup keeps a cursor in
 * instance state, so ResetGetPointAt must run before each new forward walk of increasing
 * distances.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Xml.Linq;

namespace NORDATIX
{
    public class GeometrySerializers
    {
        public static void SerializeGeometries(List<IGeometries> _geometries, string jsonFileName)
        {
            
            // Copying into object[] makes System.Text.Json serialize each element by its runtime
            // type. Class-specific properties such as Radius, ArcType, ControlPoints and Weights
            // are written, but the private Bezier cursor properties are not. Length is written
            // too, but loading ignores it.
            object[] InterpolatedPath = _geometries.ToArray();
            var path = InterpolatedPath;
            var options = new JsonSerializerOptions { WriteIndented = true };

            string importString = "";

            importString += JsonSerializer.Serialize(path, options);

            File.WriteAllText(jsonFileName, string.Empty);

            File.WriteAllText(jsonFileName, importString);
        }
        /// <summary>
        /// File.ReadAllText is outside the try, so a missing file throws to the caller. Text that
        /// fails to parse gives an empty list. Any exception while rebuilding an element ends the
        /// loop, and the entries already added are kept.
        /// </summary>
        public static List<IGeometries> DeserializeGeometries(string jsonFileName)
        {
            List<IGeometries> DeserializedGeometries = new List<IGeometries>();
            string SerializedList = File.ReadAllText(jsonFileName);
            try 
            {
                foreach (JsonNode geometry in JsonNode.Parse(SerializedList).AsArray())
                {
                    DeserializedGeometries.Add(AddDeserializedGeometry(geometry));
                
                }
            }
            catch { }
            

            return DeserializedGeometries;
        }
        /// <summary>
        /// The shared fields are read before the try, so a missing or non-numeric coordinate or
        /// speed field throws out to DeserializeGeometries and stops loading. Failures in the
        /// type-specific fields are caught below and give null.
        /// </summary>
        private static IGeometries AddDeserializedGeometry(JsonNode geometry)
        {
            Coordinates StartCoords = new Coordinates((double)geometry["StartCoords"]["X"],
                                                            (double)geometry["StartCoords"]["Y"]);

            Coordinates EndCoords = new Coordinates((double)geometry["EndCoords"]["X"],
                                                           (double)geometry["EndCoords"]["Y"]);

            double MaxSpeed =(double)geometry["MaxSpeed"];
            double EndSpeed = (double)geometry["EndSpeed"];
            double MaxAccel = (double)geometry["MaxAccel"];

            try
            {
                // MotionType is read as an integer, which matches System.Text.Json's default of
                // writing enums as numbers.
                switch ((int)geometry["MotionType"])
                {
                    case (int)MOTIONTYPE.LINEARMOTION:
                        return new LinePath(StartCoords, EndCoords, MaxSpeed, EndSpeed, MaxAccel);

                    case (int)MOTIONTYPE.ARCMOTION:
                        // Enum.ToObject does not check the integer, so an undefined number still
                        // becomes an ArcDirection value without error.
                        PMCLIB.ARCDIRECTION ArcDirection = (PMCLIB.ARCDIRECTION)Enum.ToObject(typeof(PMCLIB.ARCDIRECTION), (int)geometry["ArcDirection"]);
                        PMCLIB.ARCTYPE ArcType = (PMCLIB.ARCTYPE)Enum.ToObject(typeof(PMCLIB.ARCTYPE), (int)geometry["ArcType"]);

                        

                        return new ArcPath(StartCoords, EndCoords, MaxSpeed, EndSpeed, MaxAccel, (double)geometry["Radius"], ArcDirection, ArcType);

                    case (int)MOTIONTYPE.BEZIERMOTION:

                        // Only the first three control points and weights are read. Extra entries
                        // are ignored, and fewer entries throw, which gives null.
                        Coordinates cp0 = new Coordinates((double)geometry["ControlPoints"][0]["X"],
                                                          (double)geometry["ControlPoints"][0]["Y"]);

                        Coordinates cp1 = new Coordinates((double)geometry["ControlPoints"][1]["X"],
                                                          (double)geometry["ControlPoints"][1]["Y"]);

                        Coordinates cp2 = new Coordinates((double)geometry["ControlPoints"][2]["X"],
                                                          (double)geometry["ControlPoints"][2]["Y"]);

                        double[] weights = new double[3] { (double)geometry["Weights"][0],
                                                               (double)geometry["Weights"][1],
                                                               (double)geometry["Weights"][2] };

                        return new BezierCurvePath(new Coordinates[] { cp0, cp1, cp2 }, MaxSpeed, EndSpeed, MaxAccel, weights);

                }

                // A MotionType outside the three cases yields null, and the caller adds that null
                // to the list as it is.
                return null;


            }
            catch { return null; }


        }

    }


    [Serializable]
    public class LinePath : IGeometries
    {
        /// <summary>
        /// Leaves MotionType at the enum default, because the property has no setter.
        /// </summary>
        public LinePath() { }

        public LinePath(Coordinates startCoords, Coordinates endCoords, double maxSpeed, double endSpeed, double maxAccel)
        {
            EndCoords = endCoords;
            StartCoords = startCoords;
            MaxSpeed = maxSpeed;
            EndSpeed = endSpeed;
            MaxAccel = maxAccel;
            MotionType = MOTIONTYPE.LINEARMOTION;

        }


        // Interface Methods

        public Coordinates EndCoords { get; set; }
        public Coordinates StartCoords { get; set; }

        public double MaxSpeed { get; set; }
        public double EndSpeed { get; set; }
        public double MaxAccel { get; set; }

        public MOTIONTYPE MotionType { get; }
        /// <summary>
        /// Straight-line distance between the endpoints; for example, (0,0) to (3,4) gives 5.
        /// </summary>
        public double Length => MotionCalculators.GetMagnitude(EndCoords.X - StartCoords.X, EndCoords.Y - StartCoords.Y);

        /// <summary>
        /// Reads coordinates from the Geometry argument cast to LinePath, not from this instance.
        /// FORWARD measures Distance from the start, and BACKWARD measures it from the end toward
        /// the start. Example for (0,0)-(3,4) with Distance 2.5: cos is 0.6 and sin is 0.8, so both
        /// directions give (1.5, 2). An unrecognised direction returns (0, 0), and Distance is not
        /// clamped to Length.
        /// </summary>
        public Coordinates GetPointAt(IGeometries Geometry, double Distance, GETPOINTDIRECTION direction)
        {
            double XPoint = 0;
            double YPoint = 0;

            LinePath Line = Geometry as LinePath;
            double LineAngle = LinePath.GetLineAngle(Line);

            if (direction == GETPOINTDIRECTION.FORWARD)
            {
                XPoint = Line.StartCoords.X + Distance * Math.Cos(LineAngle);
                YPoint = Line.StartCoords.Y + Distance * Math.Sin(LineAngle);
            }
            else if (direction == GETPOINTDIRECTION.BACKWARD)
            {
                XPoint = Line.EndCoords.X - Distance * Math.Cos(LineAngle);
                YPoint = Line.EndCoords.Y - Distance * Math.Sin(LineAngle);
            }

            return new Coordinates(XPoint, YPoint);

        }


        // Custom Methods

        public static double GetLineAngle(LinePath Line)
        {
            double XDiff = Line.EndCoords.X - Line.StartCoords.X;
            double Angle = Math.Atan2(Line.EndCoords.Y - Line.StartCoords.Y, XDiff);

            return Angle;


        }
    }

    [Serializable]
    public class ArcPath : IGeometries
    {
        public ArcPath() { }
        public ArcPath(Coordinates startCoords, Coordinates endCoords, double maxSpeed, double endSpeed, double maxAccel, double radius, PMCLIB.ARCDIRECTION arcDirection, PMCLIB.ARCTYPE arcType)
        {
            EndCoords = endCoords;
            StartCoords = startCoords;
            MaxSpeed = maxSpeed;
            EndSpeed = endSpeed;
            MaxAccel = maxAccel;
            Radius = radius;
            ArcDirection = arcDirection;
            ArcType = arcType;
            MotionType = MOTIONTYPE.ARCMOTION;
        }


        // Interface methods

        public Coordinates EndCoords { get; set; }
        public Coordinates StartCoords { get; set; }

        public double MaxSpeed { get; set; }
        public double EndSpeed { get; set; }
        public double MaxAccel { get; set; }

        public MOTIONTYPE MotionType { get; }

        /// <summary>
        /// Together with the endpoints, these fixed values pick which of the two possible centers
        /// is used and whether the short or the long way round is travelled.
        /// </summary>
        public double Radius { get; private set; }
        public PMCLIB.ARCDIRECTION ArcDirection { get; private set; }
        public PMCLIB.ARCTYPE ArcType { get; private set; }

        /// <summary>
        /// Recomputed on every read, so GetPointAt evaluates it several times per call and always
        /// reflects the current endpoints.
        /// </summary>
        public Coordinates ArcCenter { get => GetArcCenter(StartCoords, EndCoords, Radius, ArcDirection, ArcType); }
        /// <summary>
        /// Swept angle in radians times the radius. Example with radius √2 and chord 2: MINOR gives
        /// π/2 × √2 ≈ 2.22, and MAJOR gives 3π/2 × √2 ≈ 6.66.
        /// </summary>
        public double Length => GetTotalArcAngle(StartCoords, EndCoords, Radius, ArcType) * Radius;

        /// <summary>
        /// Works in polar form around ArcCenter: the endpoint's angle is offset by Distance/Radius
        /// and then converted back to x,y. BACKWARD starts from EndCoords and negates Distance, so
        /// GetNextAngle steps against the arc direction, back toward the start. An unrecognised
        /// direction returns (0, 0).
        /// </summary>
        public Coordinates GetPointAt(IGeometries Geometry, double Distance, GETPOINTDIRECTION direction)
        {
            double xPoint = 0;
            double yPoint = 0;

            ArcPath Arc = Geometry as ArcPath;

            if (direction == GETPOINTDIRECTION.FORWARD)
            {
                // Get angle from start to center
                double StartAngle = GetStartAngle(Arc.StartCoords, Arc.ArcCenter);

                // Get angle at some fraction of distance
                double NextAngle = GetNextAngle(Distance, Arc.Radius, StartAngle, Arc.ArcDirection);

                // Convert to Cartesian Coordinates to get reference point
                xPoint = Arc.ArcCenter.X + Arc.Radius * Math.Cos(NextAngle);
                yPoint = Arc.ArcCenter.Y + Arc.Radius * Math.Sin(NextAngle);

            }

            else if (direction == GETPOINTDIRECTION.BACKWARD)
            {
                // Get angle from end to center
                double EndAngle = GetStartAngle(Arc.EndCoords, Arc.ArcCenter);

                // Get angle at some fraction of distance
                double NextAngle = GetNextAngle(-1 * Distance, Arc.Radius, EndAngle, Arc.ArcDirection);

                // Convert to Cartesian Coordinates to get reference point
                xPoint = Arc.ArcCenter.X + Arc.Radius * Math.Cos(NextAngle);
                yPoint = Arc.ArcCenter.Y + Arc.Radius * Math.Sin(NextAngle);

            }

            return new Coordinates(xPoint, yPoint);

        }



        // Custom Methods

        public static Coordinates GetArcCenter(Coordinates StartCoords, Coordinates EndCoords, double Radius, PMCLIB.ARCDIRECTION ArcDirection, PMCLIB.ARCTYPE ArcType)
        {
            double StartXValue = StartCoords.X;
            double StartYValue = StartCoords.Y;
            double EndXValue = EndCoords.X;
            double EndYValue = EndCoords.Y;

            // Get refX and refY, the mid point between the start and end of the arc
            double refX = (StartXValue + EndXValue) / 2;
            double refY = (StartYValue + EndYValue) / 2;

            // Get length of subsegment -->

            double SubSegLen = MotionCalculators.GetMagnitude(EndXValue - StartXValue, EndYValue - StartYValue);

            // Get arc center from reference and radius -->

            double ArcCenterXValue; double ArcCenterYValue;

            // The center lies on the chord's perpendicular bisector. It is offset from the
            // midpoint by half the chord, turned 90°, and scaled by sqrt((2R/L)² - 1); this
            // condition picks the side. Example with start (0,0), end (2,0) and R = √2: the scale
            // is 1, so CW MAJOR or CCW MINOR gives (1, 1) and the other pairs give (1, -1).
            if ((ArcDirection == PMCLIB.ARCDIRECTION.CW && ArcType == PMCLIB.ARCTYPE.MAJOR) || (ArcDirection == PMCLIB.ARCDIRECTION.CCW && ArcType == PMCLIB.ARCTYPE.MINOR))
            {
                ArcCenterXValue = refX + (StartYValue - EndYValue) / 2 * Math.Sqrt(Math.Pow((2 * Radius / SubSegLen), 2) - 1);
                ArcCenterYValue = refY - (StartXValue - EndXValue) / 2 * Math.Sqrt(Math.Pow((2 * Radius / SubSegLen), 2) - 1);
            }
            else
            {
                ArcCenterXValue = refX - (StartYValue - EndYValue) / 2 * Math.Sqrt(Math.Pow((2 * Radius / SubSegLen), 2) - 1);
                ArcCenterYValue = refY + (StartXValue - EndXValue) / 2 * Math.Sqrt(Math.Pow((2 * Radius / SubSegLen), 2) - 1);
            }

            // handle div by zero
            if (double.IsNaN(ArcCenterXValue))
                ArcCenterXValue = refX;


            // NaN comes from a radius below half the chord, where the square root is negative, or
            // from coincident points, where 0 multiplies infinity. Either way the center falls
            // back to the chord midpoint. A radius of exactly half the chord scales the offset by
            // 0 and also yields the midpoint.
            if (double.IsNaN(ArcCenterYValue))
                ArcCenterYValue = refY;

            Coordinates ArcCenter = new Coordinates(ArcCenterXValue, ArcCenterYValue);

            return ArcCenter;

        }

        /// <summary>
        /// Applies the law of cosines to the isosceles triangle of center, start and end: cos θ =
        /// (2R² - d²)/(2R²), which gives the minor angle in [0, π]. MAJOR takes the rest of the
        /// full turn. A chord longer than 2R pushes the Acos argument below -1, and the result is
        /// NaN.
        /// </summary>
        public static double GetTotalArcAngle(Coordinates StartCoords, Coordinates EndCoords, double Radius, PMCLIB.ARCTYPE ArcType)
        {
            double DistanceBetweenPts = MotionCalculators.GetMagnitude(EndCoords.X - StartCoords.X, EndCoords.Y - StartCoords.Y);

            double ArcAngle = Math.Acos((Math.Pow(Radius, 2) * 2 - Math.Pow(DistanceBetweenPts, 2)) / (2 * Math.Pow(Radius, 2)));

            if (ArcType == PMCLIB.ARCTYPE.MAJOR)
                ArcAngle = 2 * Math.PI - ArcAngle;

            return ArcAngle;

        }
        /// <summary>
        /// Turns arc length into radians. CW subtracts, because clockwise travel lowers the polar
        /// angle, and any other direction adds. Example: Radius 2, Distance π and StartAngle 0 give
        /// -π/2 for CW and π/2 for CCW. The result is not wrapped into a range.
        /// </summary>
        public static double GetNextAngle(double Distance, double Radius, double StartAngle, PMCLIB.ARCDIRECTION ArcDirection)
        {
            // Get amount part of arc to solve for
            double DeltaAngle = Distance / Radius;

            double NextAngle;

            if (ArcDirection == PMCLIB.ARCDIRECTION.CW)
            {
                NextAngle = StartAngle - DeltaAngle;
            }
            else
            {
                NextAngle = StartAngle + DeltaAngle;
            }

            return NextAngle;
        }

        /// <summary>
        /// Polar angle of the given point as seen from ArcCenter; it is used for either endpoint.
        /// </summary>
        public static double GetStartAngle(Coordinates StartCoords, Coordinates ArcCenter)
        {
            double StartXValue = StartCoords.X;
            double StartYValue = StartCoords.Y;
            double ArcCenterXValue = ArcCenter.X;
            double ArcCenterYValue = ArcCenter.Y;

            return Math.Atan2(StartYValue - ArcCenterYValue, StartXValue - ArcCenterXValue);
        }

    }

    [Serializable]
    public class BezierCurvePath : IGeometries
    {
        /// <summary>
        /// Leaves ControlPoints and Weights null and Length 0.
        /// </summary>
        public BezierCurvePath() { }

        /// <summary>
        /// Needs at least three control points and three weights: index 0 is the start, 1 is the
        /// middle control point and 2 is the end. The arrays are kept by reference.
        /// </summary>
        public BezierCurvePath(Coordinates[] controlPoints, double maxSpeed, double endSpeed, double maxAccel, double[] weights)
        {
            EndCoords = controlPoints[2];
            StartCoords = controlPoints[0];
            MaxSpeed = maxSpeed;
            EndSpeed = endSpeed;
            MaxAccel = maxAccel;
            ControlPoints = controlPoints;
            Weights = weights;
            MotionType = MOTIONTYPE.BEZIERMOTION;
            // Computed once here and not refreshed if StartCoords or EndCoords are set later.
            Length = BezierCurvePath.GetBezierLength(ControlPoints, Weights);
            // Must come after StartCoords is assigned, because the cursor is seeded from the start
            // point.
            ResetGetPointAt();

        }


        // Interface methods

        public Coordinates EndCoords { get; set; }
        public Coordinates StartCoords { get; set; }

        public double MaxSpeed { get; set; }
        public double EndSpeed { get; set; }
        public double MaxAccel { get; set; }

        public MOTIONTYPE MotionType { get; }
        public double[] Weights { get; private set; }
        public Coordinates[] ControlPoints { get; private set; }
        public double Length { get; private set; }

        // Run before generating new motion geometry
        public void ResetGetPointAt()
        {
            // Returns the forward cursor to sample 0 at the start point with no distance walked.
            // Without this, a later walk resumes from the old position and overshoots smaller
            // distances.
            Lasti = 0;
            LastXValue = StartCoords.X;
            LastYValue = StartCoords.Y;
            LastDist = 0;
        }
        /// <summary>
        /// Cursor shared by forward GetPointAt calls: the last sample index, its point, and the
        /// polyline distance from the start up to it.
        /// </summary>
        private int Lasti { get; set; }
        private double LastXValue { get; set; }
        private double LastYValue { get; set; }
        private double LastDist { get; set; }

        /// <summary>
        /// Finds the point at arc length Distance by stepping the parameter in nSteps equal steps
        /// and summing chord lengths. FORWARD resumes from the saved cursor, so calls within one
        /// walk need non-decreasing distances. BACKWARD walks down from the end and never moves the
        /// cursor. Curve data come from the Geometry argument, while the cursor belongs to this
        /// instance.
        /// </summary>
        public Coordinates GetPointAt(IGeometries Geometry, double Distance, GETPOINTDIRECTION direction)
        {
            BezierCurvePath Curve = Geometry as BezierCurvePath;
            double NewPointX = 0;
            double NewPointY = 0;

            double OldPointX = LastXValue;
            double OldPointY = LastYValue;

            // Same sample count as GetBezierLength, so the distances here line up with Length.
            int nSteps = RALVEVIK.CamGeneratorConstants.BezierSteps * 100;

            double LastPtDist = LastDist;
            double NewPtDist = LastDist;

            double Pt1X = Curve.ControlPoints[0].X;
            double Pt1Y = Curve.ControlPoints[0].Y;
            double Pt2X = Curve.ControlPoints[1].X;
            double Pt2Y = Curve.ControlPoints[1].Y;
            double Pt3X = Curve.ControlPoints[2].X;
            double Pt3Y = Curve.ControlPoints[2].Y;

            //              Forward

            if (direction == GETPOINTDIRECTION.FORWARD)
            {
                // Starts one past the saved index. If the cursor already sits at nSteps, the loop
                // does not run and (0, 0) is returned.
                for (int i = Lasti + 1; i <= nSteps; i++)
                {


                    double t = Convert.ToDouble(i) / Convert.ToDouble(nSteps);

                    NewPointX = TrajectorySmoothing.RationalBezierFunction(t, new double[3] { Pt1X, Pt2X, Pt3X }, Curve.Weights);
                    NewPointY = TrajectorySmoothing.RationalBezierFunction(t, new double[3] { Pt1Y, Pt2Y, Pt3Y }, Curve.Weights);

                    NewPtDist += MotionCalculators.GetMagnitude(NewPointX - OldPointX, NewPointY - OldPointY);

                    // The first sample whose running distance passes Distance becomes the new
                    // cursor before t is refined.
                    if (NewPtDist > Distance)
                    {
                        Lasti = i;
                        LastXValue = NewPointX;
                        LastYValue = NewPointY;
                        LastDist = NewPtDist;

                        //Because we are using nPts+1, it can be assumed that 
                        //the last measurement was at i-1.  Using this, we can
                        //determine the distance from nPts[-1] to d.  Using the
                        //the total distance of the curve B[0]->B[i], we can
                        //determine a percentage along the curve.  Then, by 
                        //multiplying by the total parametric space of the 
                        //curve (i/nPts), we can caculate the actual estimation
                        //for t.
                        t = (Convert.ToDouble(i - 1) + (Distance - LastPtDist) / (NewPtDist - LastPtDist)) / Convert.ToDouble(nSteps);

                        // Example: if nSteps were 1000, with 2.0 walked at sample 399, 2.1 at
                        // sample 400 and Distance 2.05, the fraction is 0.5 and t = 399.5/1000.
                        NewPointX = TrajectorySmoothing.RationalBezierFunction(t, new double[3] { Pt1X, Pt2X, Pt3X }, Curve.Weights);
                        NewPointY = TrajectorySmoothing.RationalBezierFunction(t, new double[3] { Pt1Y, Pt2Y, Pt3Y }, Curve.Weights);
                        break;
                    }


                    // If no sample passes Distance, the loop ends at t = 1, the end point is
                    // returned, and the cursor is left unchanged.
                    LastPtDist = NewPtDist;
                    OldPointX = NewPointX;
                    OldPointY = NewPointY;

                }

            }

            //             Backward

            else if (direction == GETPOINTDIRECTION.BACKWARD)
            {
                // Backward distances are measured from the end, so the walk starts there and its
                // first sample, t = 1, adds zero length.
                OldPointX = Pt3X;
                OldPointY = Pt3Y;

                for (int i = nSteps; i > 0; i--)
                {


                    double t = Convert.ToDouble(i) / Convert.ToDouble(nSteps);

                    NewPointX = TrajectorySmoothing.RationalBezierFunction(t, new double[3] { Pt1X, Pt2X, Pt3X }, Curve.Weights);
                    NewPointY = TrajectorySmoothing.RationalBezierFunction(t, new double[3] { Pt1Y, Pt2Y, Pt3Y }, Curve.Weights);

                    NewPtDist += MotionCalculators.GetMagnitude(NewPointX - OldPointX, NewPointY - OldPointY);

                    if (NewPtDist > Distance)
                    {

                        // In this descending walk the previous sample is i + 1, so t moves down
                        // from it by the fraction of the last chord needed to reach Distance.
                        t = (Convert.ToDouble(i + 1) - (Distance - LastPtDist) / (NewPtDist - LastPtDist)) / Convert.ToDouble(nSteps);

                        NewPointX = TrajectorySmoothing.RationalBezierFunction(t, new double[3] { Pt1X, Pt2X, Pt3X }, Curve.Weights);
                        NewPointY = TrajectorySmoothing.RationalBezierFunction(t, new double[3] { Pt1Y, Pt2Y, Pt3Y }, Curve.Weights);
                        break;
                    }


                    LastPtDist = NewPtDist;
                    OldPointX = NewPointX;
                    OldPointY = NewPointY;

                }
            }

            return new Coordinates(NewPointX, NewPointY);


        }

        // Custom Methods

        public static double GetBezierLength(Coordinates[] ControlPoints, double[] Weights)
        {
            // Sums chord lengths between nSteps + 1 evenly spaced parameter samples. The sample at
            // i = 0 is the start point itself and adds nothing.
            double length = 0;
            double Pt1X = ControlPoints[0].X;
            double Pt1Y = ControlPoints[0].Y;
            double Pt2X = ControlPoints[1].X;
            double Pt2Y = ControlPoints[1].Y;
            double Pt3X = ControlPoints[2].X;
            double Pt3Y = ControlPoints[2].Y;

            int nSteps = RALVEVIK.CamGeneratorConstants.BezierSteps * 100;

            double PrevXVal = Pt1X;
            double PrevYVal = Pt1Y;

            for (int i = 0; i <= nSteps; i++)
            {
                double t = Convert.ToDouble(i) / Convert.ToDouble(nSteps);

                double XVal = TrajectorySmoothing.RationalBezierFunction(t, new double[] { Pt1X, Pt2X, Pt3X }, Weights);
                double YVal = TrajectorySmoothing.RationalBezierFunction(t, new double[] { Pt1Y, Pt2Y, Pt3Y }, Weights);

                length += MotionCalculators.GetMagnitude(XVal - PrevXVal, YVal - PrevYVal);
                PrevXVal = XVal;
                PrevYVal = YVal;
            }

            return length;
        }
    }
}
