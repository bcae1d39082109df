/*
 * Builds a planar motion path from line and arc moves, keeps it in two parallel lists and draws it
 * as a scaled WPF path. Validated user moves are appended to an unsmoothed list and to a second
 * list, which a background worker later replaces with the smoothing library's output; that output
 * can hold Bezier entries that have no counterpart among the user's moves. After changing the
 * lists, the commands call UpdatePathDisplay, which rebuilds the figure and the history text from
 * whichever list DisplayUnsmoothedGeometries selects. They then call UpdatePathScale, which
 * derives the grid scale and transform from the rebuilt bounds. The smoothable flags decide
 * whether the toggle command starts smoothing or only swaps the displayed list.
 */
using System;
using NORDATIX;
using PMCLIB;
using RALVEVIK;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using System.IO;
using System.Collections.Generic;
using System.Xml.Serialization;
using static NORDATIX.Properties.Settings;
using System.Windows.Documents;
using System.Linq;
using System.Windows.Media.Animation;

namespace NORDATIX
{
    class CamGeneratorWindowViewMode : PropertyChangedViewModelBase
    {
        private bool displayUnsmoothedGeometries;
        /// <summary>
        /// Size in metres of one grid cell for UpdatePathScale; the half length (0.12) is added as
        /// margin before the cell count is rounded up.
        /// </summary>
        public static double FlywayLength = 0.24; //[m]
        public static double FlywayHalfLength = FlywayLength / 2;
        /// <summary>
        /// Selects which list UpdatePathDisplay draws and how GetUnsmoothedIndex reads a history
        /// selection; the worker's completion sets it false and ToggleSmoothing flips it.
        /// </summary>
        public bool DisplayUnsmoothedGeometries
        {
            get { return displayUnsmoothedGeometries; }
            set { SetField(ref displayUnsmoothedGeometries, value); }
        }

        //dictates whether to show unsmoothed or smoothed list values
        private List<IGeometries> UnsmoothedGeometries = new List<IGeometries>(); // stored values prior to running through path smoother
        /// <summary>
        /// Every user move is added here too, but it starts from this list's own last end point, so
        /// moves added after smoothing chain from the smoothed path. Smoothing replaces this list
        /// wholesale and can add Bezier entries, so its count can exceed the unsmoothed list's
        /// count.
        /// </summary>
        private List<IGeometries> SmoothedGeometries = new List<IGeometries>(); // stored values, smoothed per switch to unsmoothed values

        /// <summary>
        /// SmoothTrajectory clears the add and toggle flags before starting this worker, and its
        /// completed handler sets them again on both success and error.
        /// </summary>
        private readonly BackgroundWorker smoothingWorker = new BackgroundWorker(); //worker to run smoothing outside of main/dispatch thread

        private CamGeneratorMotionValidator _camGeneratorMotionValidator;

        //variables to dictate UI behavior
        private Visibility _arcMotionInputVisibility;
        private int _linearInputColumnSpan;
        private MOTIONTYPE _motionSelection;
        private ARCDIRECTION arcDirection;
        private ARCTYPE arcType;
        private double radius;
        private POSITIONMODE positionMode;

        //Variables to dictate display of points 
        private double _gridScale;
        /// <summary>
        /// One figure is reused across redraws: UpdatePathDisplay clears its segments, refills
        /// them, and wraps the figure in a new PathGeometry.
        /// </summary>
        private PathFigure _pathFigures = new PathFigure(); //Encapsulates path segments/motions
        private PathGeometry _pathGeometries = new PathGeometry(); //Encapuslates smoothed sections of path


        //viewmodel behavior
        private bool addMotionAvailable;
        private bool toggleSmoothingAvailable;
        private bool isPathSmoothable;
        /// <summary>
        /// Rebuilt with one line per drawn entry in the displayed list's order, so a selected index
        /// equals that entry's position in the displayed list.
        /// </summary>
        private ObservableCollection<string> commandHistory = new ObservableCollection<string>();
        /// <summary>
        /// Index into the displayed list; EditMotion maps it to the unsmoothed list through
        /// GetUnsmoothedIndex before using it.
        /// </summary>
        private int commandHistorySelection;

        private double xTarget;
        private double yTarget;
        private double endSpeed;
        private double maxSpeed;
        private double maxAccel;
        
        /// <summary>
        /// Setting MotionSelection here runs its setter, so the arc inputs start hidden and the
        /// linear span starts at 0. The worker handlers are attached once, so every smoothing run
        /// reports through the same completion handler.
        /// </summary>
        public CamGeneratorWindowViewMode()
        {
            //class constants for display values
            CanvasHeight = 450; //[mm]
            CanvasWidth = 450; //[mm]

            //viewmodel behavior
            XTarget = 0.12;
            YTarget = 0.12;
            MaxSpeed = 1;
            EndSpeed = 0;
            MaxAccel = 10;
            ArcType = ARCTYPE.MINORARC; // default to minor arc
            ArcDirection = ARCDIRECTION.CW; // default to clockwise
            MotionSelection = MOTIONTYPE.LINEARMOTION; // default to linear motion
            PositionMode = POSITIONMODE.ABS; // default to absolute positioning
            // An empty path has no end speeds to smooth; only CheckPathSmoothability, the load
            // branch, undo, edit and the worker's error path set this true.
            IsPathSmoothable = false;
            AddMotionAvailable = true;
            DisplayUnsmoothedGeometries = true;

            //button bindings
            AddMotion_Click = new DelegateCommand(AddMotion);
            SaveTrajectory_Click = new DelegateCommand(SaveTrajectory);
            LoadTrajectory_Click = new DelegateCommand(LoadTrajectory);
            Undo_Click = new DelegateCommand(UndoMotion);
            Clear_Click = new DelegateCommand(ClearMotions);
            ToggleSmoothing_Click = new DelegateCommand(ToggleSmoothing);
            EditMotion_Click = new DelegateCommand(EditMotion);

            //input validators
            _camGeneratorMotionValidator = new CamGeneratorMotionValidator();

            //worker assignments
            smoothingWorker.DoWork += smoothingWorker_DoWork;
            smoothingWorker.RunWorkerCompleted += smoothingWorker_RunWorkerCompleted;
        }

        //properties and behavior to dictate input visibilities
        public Visibility ArcMotionInputVisibility
        {
            get { return _arcMotionInputVisibility; }
            set { _arcMotionInputVisibility = value; OnPropertyChanged("ArcMotionInputVisibility"); }
        }
        public int LinearInputColumnSpan
        {
            get { return _linearInputColumnSpan; }
            set { SetField(ref _linearInputColumnSpan, value); }
        }
        /// <summary>
        /// Besides storing the choice, the setter drives the arc inputs. Linear hides them with a
        /// column span of 0, arc shows them with a span of 250, and any other value leaves both as
        /// they were.
        /// </summary>
        public MOTIONTYPE MotionSelection
        {
            get { return _motionSelection; }
            set
            {
                SetField(ref _motionSelection, value);
                if (value == MOTIONTYPE.LINEARMOTION)
                {
                    LinearInputColumnSpan = 0;
                    ArcMotionInputVisibility = Visibility.Hidden;
                }
                else if (value == MOTIONTYPE.ARCMOTION)
                {
                    LinearInputColumnSpan = 250;
                    ArcMotionInputVisibility = Visibility.Visible;
                }
            }
        }
        public ARCDIRECTION ArcDirection
        {
            get { return arcDirection; }
            set { SetField(ref arcDirection, value); }
        }
        public ARCTYPE ArcType
        {
            get { return arcType; }
            set { SetField(ref arcType, value); }
        }
        public double Radius
        {
            get { return radius; }
            set { SetField(ref radius, value); }
        }
        public POSITIONMODE PositionMode
        {
            get { return positionMode; }
            set { SetField(ref positionMode, value); }
        }

        //getters and setters defining canvas height dimensions
        public double CanvasHeight
        {
            get;
            private set;
        }
        public double CanvasWidth
        {
            get;
            private set;
        }

        //method to update the displayed path
        public void UpdatePathDisplay() //callback to update the PathGeometry
        {
            //instance variable to allow swapping between smoothed and unsmoothed display
            List<IGeometries> GeometryToDisplay; 
            // Rebuilds everything drawn from scratch: it picks the list, clears the geometry,
            // segments and history, then re-adds one segment and one history line per entry.
            // Clearing first keeps repeated calls from doubling segments.
            if (DisplayUnsmoothedGeometries)
                GeometryToDisplay = UnsmoothedGeometries;
            else
                GeometryToDisplay = SmoothedGeometries;

            PathGeometries.Clear();
            PathFigures.Segments.Clear();
            CommandHistory.Clear();

            // Every end point gets the same 0.06 offset, so the figure starts away from the canvas
            // edge. For example, an end at (0.12, 0) is drawn at (0.18, 0.06).
            Point Origin = new Point(0.06, 0.06);
            PathFigures.StartPoint = Origin; // translate start point to have a margin

            //loop through display variable to add different motions to path object
            foreach (IGeometries Geometry in GeometryToDisplay)
            {
                // A WPF arc segment takes its start from the previous segment's end, so entries
                // must stay in path order. Radius is used for both axes, giving a circular arc,
                // and MAJORARC maps to IsLargeArc.
                if (Geometry is ArcPath)
                {
                    ArcPath A = Geometry as ArcPath;
                    ArcSegment segment = new ArcSegment();
                    segment.Point = new Point(Origin.X + A.EndCoords.X, Origin.Y + A.EndCoords.Y);
                    segment.Size = new Size(A.Radius, A.Radius);
                    segment.SweepDirection = A.ArcDirection == ARCDIRECTION.CW ? SweepDirection.Clockwise : SweepDirection.Counterclockwise;
                    segment.IsLargeArc = A.ArcType == ARCTYPE.MAJORARC;
                    segment.IsStroked = true;
                    PathFigures.Segments.Add(segment);
                }
                else if (Geometry is LinePath)
                {
                    LineSegment segment = new LineSegment();
                    segment.Point = new Point(Origin.X + Geometry.EndCoords.X, Origin.Y + Geometry.EndCoords.Y);
                    segment.IsStroked = true;
                    PathFigures.Segments.Add(segment);

                }
                else if (Geometry is BezierCurvePath)
                {
                    // Only control points 1 and 2 are drawn: the quadratic segment uses point 1 as
                    // its control and point 2 as its end, which the next segment then starts from.
                    var B = Geometry as BezierCurvePath;
                    QuadraticBezierSegment segment = new QuadraticBezierSegment(); //Opted to use the Quadratic Bezier Segment due to the presence of midpoint
                    segment.Point1 = new Point(Origin.X + B.ControlPoints[1].X, Origin.Y + B.ControlPoints[1].Y);
                    segment.Point2 = new Point(Origin.X + B.ControlPoints[2].X, Origin.Y + B.ControlPoints[2].Y);
                    PathFigures.Segments.Add(segment);
                    
                }
                // A history line is added for every non-null entry, because the message builder
                // only reports invalid for null.
                bool GeometryValid;
                string Message = GetCommandHistMessage(Geometry, out GeometryValid);

                if (GeometryValid) CommandHistory.Add(Message);
            }
            //create path Geometries
            PathGeometry E = new PathGeometry();
            // Because the geometry object is replaced rather than refilled, the transform from the
            // previous UpdatePathScale is not carried over, so UpdatePathScale must follow this
            // call.
            E.Figures.Add(PathFigures);
            PathGeometries = E;
            
        }

        //getters and setters to dictate path figures and path geometries
        public PathFigure PathFigures
        {
            get { return _pathFigures; }
            set { SetField(ref _pathFigures, value); }
        }
        public PathGeometry PathGeometries
        {
            get { return _pathGeometries; }
            set { SetField(ref _pathGeometries, value); }
        }


        //method to scale path geometries from motion array
        void UpdatePathScale()
        {
            // The cell count comes from the larger side of the bounds plus half a cell, rounded
            // up. For example, bounds of 0.30 × 0.18 m give (0.30 + 0.12) / 0.24 = 1.75, which
            // rounds up to 2 cells and a GridScale of 0.5.
            int NumberOfGrids = Convert.ToInt32(Math.Ceiling((Math.Max(PathGeometries.Bounds.Width, PathGeometries.Bounds.Height) + FlywayHalfLength) / FlywayLength));
            GridScale = 1 / Convert.ToDouble(NumberOfGrids);
            // With the default canvas height of 450 and a GridScale of 0.5, this gives 1000 ×
            // 1.875 × 0.5 = 937.5.
            double Scalefactor =  1000 * (CanvasHeight / 240) * _gridScale; 

            TransformGroup A = new TransformGroup();
            ScaleTransform B = new ScaleTransform();
            B.ScaleX = Scalefactor;
            B.ScaleY = Scalefactor;
            TranslateTransform C = new TranslateTransform();

            // A negative left or top edge is shifted by a whole number of cells so the figure
            // lines up with the grid. For example, X = −0.30 gives ceil(1.25) = 2 cells, a shift
            // of 0.48 m; the translate is added to the group before the scale, so the shift is in
            // metres.
            if (PathGeometries.Bounds.X < 0)
            {
                C.X = FlywayLength * Math.Ceiling(Math.Abs(PathGeometries.Bounds.X) / FlywayLength);
                
            }
                

            if (PathGeometries.Bounds.Y < 0)
            {
                C.Y = FlywayLength * Math.Ceiling(Math.Abs(PathGeometries.Bounds.Y / FlywayLength));
            }

            A.Children.Add(C);
            A.Children.Add(B);

            PathGeometries.Transform = A;

        }


        //getters and setters to dictate grid scale
        public double GridScale
        {
            get { return _gridScale; }
            set { _gridScale = value; OnPropertyChanged("GridScale"); }
        }

        //Delegate command to bind add motion button
        public ICommand AddMotion_Click { get; set; }
        public static bool CanExecute
        {
            get { return true; }
        }

        //method to construct associated command history message depending on geometry type
        public static string GetCommandHistMessage(IGeometries geometry, out bool geometryValid)
        {
            // Null input gives an empty string with geometryValid false. Otherwise end coordinates
            // are shown in millimetres rounded to three decimals, so 0.1234567 m shows as 123.457,
            // while speeds are printed unrounded.
            geometryValid = false;
            string Message = "";
            if (geometry != null) 
            {
                Message = $"[{geometry.MotionType}]\t  Ending at {Math.Round(geometry.EndCoords.X * 1000, 3)} , {Math.Round(geometry.EndCoords.Y * 1000, 3)} " +
                $"\nMax Speed : {geometry.MaxSpeed}m/s" +
                $"   End Speed : {geometry.EndSpeed} m/s";
                geometryValid = true;
            }

            return Message;
        }

        //collection of commands to add to command history
        public ObservableCollection<string> CommandHistory
        {
            get { return commandHistory; }
            set { commandHistory = value; OnPropertyChanged("CommandHistory"); }
        }

        //to disable add motion button when executing correct commands
        public bool AddMotionAvailable
        {
            get { return addMotionAvailable; }
            set { SetField(ref addMotionAvailable, value); }
        }

        //callback to validate inputs and add motion to list
        public void AddMotion(object input)
        {

            // Nothing is added unless every input passes validation; a valid move is then added to
            // both lists together, keeping one unsmoothed entry per user move.
            if (ValidateInputs())
            {
                Coordinates PrimaryStartCoords;
                Coordinates BackedUpStartCoords;
                // Each list's own last end point is used as the start, so the smoothed copy chains
                // from the smoothed path; with an empty path both copies start at (0, 0).
                if (UnsmoothedGeometries.Count > 0)
                {
                    PrimaryStartCoords = UnsmoothedGeometries.Last().EndCoords;
                    BackedUpStartCoords = SmoothedGeometries.Last().EndCoords;
                }
                else
                {
                    PrimaryStartCoords = new Coordinates(0, 0);
                    BackedUpStartCoords = new Coordinates(0, 0);
                }
;
                Coordinates PrimaryEndCoords;

                // In absolute mode the targets are the end point itself; in relative mode they are
                // added to the start. For example, start (0.12, 0.12) with targets (0.05, −0.02)
                // ends at (0.17, 0.10). Both branches refuse a move with no XY change before
                // anything is built.
                if (positionMode == POSITIONMODE.ABS)
                {
                    PrimaryEndCoords = new Coordinates(XTarget, YTarget);
                    if (PrimaryEndCoords.X == PrimaryStartCoords.X && PrimaryEndCoords.Y == PrimaryStartCoords.Y)
                    {
                        MessageBox.Show("Cannot add motion with no XY change");
                        return;
                    }
                }
                else
                {
                    PrimaryEndCoords = new Coordinates(PrimaryStartCoords.X + XTarget, PrimaryStartCoords.Y + YTarget);
                    if (XTarget == 0 & YTarget == 0)
                    {
                        MessageBox.Show("Cannot add motion with no XY change");
                        return;
                    }
                }

                if (!(PrimaryStartCoords == PrimaryEndCoords))
                {
                    if (MotionSelection == MOTIONTYPE.LINEARMOTION)
                    {
                        LinePath primaryLine = new LinePath(PrimaryStartCoords, PrimaryEndCoords, MaxSpeed, EndSpeed, MaxAccel);
                        // The smoothed-list copy starts from BackedUpStartCoords but uses the same
                        // end point, speeds and acceleration as the unsmoothed one.
                        LinePath backedUpLine = new LinePath(BackedUpStartCoords, PrimaryEndCoords, MaxSpeed, EndSpeed, MaxAccel);
                        UnsmoothedGeometries.Add(primaryLine);
                        SmoothedGeometries.Add(backedUpLine);
                    }
                    else if (MotionSelection == MOTIONTYPE.ARCMOTION)
                    {
                        ArcPath primaryArc = new ArcPath(PrimaryStartCoords, PrimaryEndCoords, MaxSpeed, EndSpeed, maxAccel, Radius, ArcDirection, ArcType);
                        ArcPath backedUpArc = new ArcPath(BackedUpStartCoords, PrimaryEndCoords, MaxSpeed, EndSpeed, MaxAccel, Radius, ArcDirection, ArcType);
                        UnsmoothedGeometries.Add(primaryArc);
                        SmoothedGeometries.Add(backedUpArc);
                    }
                    // Order matters: smoothability is checked on the updated lists, then the
                    // figure is rebuilt, then it is scaled from the rebuilt bounds.
                    CheckPathSmoothability();
                    UpdatePathDisplay();
                    UpdatePathScale();

                }
                else
                {
                    MessageBox.Show("Invalid Motion, no XY movement");
                }

            }
        }

        /// <summary>
        /// Half the magnitude that MotionCalculators returns for the raw X and Y targets, whatever
        /// the position mode; ValidateInputs uses it as the lower bound for an arc radius.
        /// </summary>
        public double MinRadius
        {
            get { return MotionCalculators.GetMagnitude(XTarget, YTarget) / 2; }
        }




        //callback for worker
        private void smoothingWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Sets SmoothedGeometries to UnsmoothedGeometries.Copy(), passes that to the smoother
            // and returns the smoother's list through e.Result for the completed handler to store.
            // A clip error shows its message, but the result is still returned. Exceptions are
            // rethrown so that they reach the completed handler as e.Error.
            try
            {
                string ErrorMessage = "";
                SmoothedGeometries = UnsmoothedGeometries.Copy();
                bool ClipErrorOccurred = false;
                List<IGeometries> SmoothedGeometriesCopy = TrajectorySmoothing.RunTrajectorySmoothing(SmoothedGeometries, ref ErrorMessage, out ClipErrorOccurred);
                e.Result = SmoothedGeometriesCopy;
                if (ClipErrorOccurred)
                {
                    MessageBox.Show(ErrorMessage);
                }
            }
            catch
            {
                throw;
            }

        }

        //callback for worker upon completion
        private void smoothingWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // On error the display keeps its current list, and the flags, including
            // IsPathSmoothable, are restored so the user can retry. On success the smoothed list
            // is stored, and DisplayUnsmoothedGeometries is set false before redrawing and
            // rescaling so that the new result is what gets shown.
            if (e.Cancelled)
            {
                //Never canceled in current implementation
            }
            else if (e.Error != null)
            {
                //args errored
                MessageBox.Show(e.Error.Message);
                IsPathSmoothable = true;
                AddMotionAvailable = true; // reenable add motion
                ToggleSmoothingAvailable = true; //reenable toggle smoothing
            }

            else
            {
                //pull worker result into stored values
                SmoothedGeometries = ((List<IGeometries>)e.Result);
                DisplayUnsmoothedGeometries = false;
                UpdatePathDisplay();
                UpdatePathScale();
                AddMotionAvailable = true; // reenable add motion
                ToggleSmoothingAvailable = true; //reenable toggle smoothing
            }
        }

        //delegate command callback dependent on smoothing values
        private void SmoothTrajectory(object input)
        {
            // IsPathSmoothable is cleared before the worker starts, so a later toggle only swaps
            // the display unless the error path or a new smoothable pair sets it again.
            if (IsPathSmoothable) //Perform path smoothing
            {
                ToggleSmoothingAvailable = false;
                IsPathSmoothable = false;
                AddMotionAvailable = false;
                smoothingWorker.RunWorkerAsync("Smoothing in progress");
            }
            else
            {
                MessageBox.Show("Trajectory does not need to be smoothed because no consecutive motions have a non-zero end speed", "Invalid Command");
            }
        }

        //Delegate command to toggle smoothing
        public ICommand ToggleSmoothing_Click { get; set; }

        /// <summary>
        /// When there is nothing to smooth, this flips the displayed list and redraws. The check
        /// afterwards can turn smoothing back on if the smoothed list still holds a qualifying
        /// pair.
        /// </summary>
        private void ToggleSmoothing(object input)
        {
            if (IsPathSmoothable) //this condition has higher precedence. So if geoms are unsmoothed and smoothable, smooth, otherwise toggle display
            {
                SmoothTrajectory(input);
            }
            else
            {
                DisplayUnsmoothedGeometries = !DisplayUnsmoothedGeometries; // toggle the display value
                UpdatePathDisplay();
                UpdatePathScale();
                CheckPathSmoothability();
            }
        }

        //check to make sure path smoothing works. call when motions are added
        private void CheckPathSmoothability()
        {
            // A pair qualifies when the earlier entry's end speed exceeds errorMargin and neither
            // entry is a Bezier curve; for example, two lines where the first ends at 0.5 m/s. A
            // list with fewer than two entries never qualifies, and this method never sets the
            // flags false.
            for (int i = 0; i < SmoothedGeometries.Count - 1; i++) //check every motion End speed
            {
                if (SmoothedGeometries[i].EndSpeed > errorMargin && SmoothedGeometries[i + 1].GetType() != typeof(BezierCurvePath) &&
                    SmoothedGeometries[i].GetType() != typeof(BezierCurvePath)) //no motion should have an end speed other than bezier curves
                {
                    IsPathSmoothable = true;
                    ToggleSmoothingAvailable = true;
                }
            }
        }
        public bool ToggleSmoothingAvailable //to toggle button enable
        {
            get { return toggleSmoothingAvailable; }
            set { SetField(ref toggleSmoothingAvailable, value); }
        }
        public bool IsPathSmoothable // to toggle button text.
        {
            get { return isPathSmoothable; }
            set { SetField(ref isPathSmoothable, value); }
        }

        //delegate to call saving when clicked
        public ICommand SaveTrajectory_Click { get; set; }

        //save trajectories path geometries to flatfile values
        private void SaveTrajectory(object input)
        {
            // Only the unsmoothed list is handed to the save window; ShowDialog is modal, so this
            // method returns after the window closes.
            if (UnsmoothedGeometries.Count > 0)
            {
                MessageBox.Show("Program will automatically save smoothed path to trajectory/cam format, and unsmoothed path to reloadable JSON. \nTo change this, change motion end speeds to zero.");
                SaveTrajectoryWindow SaveWindow = new SaveTrajectoryWindow(UnsmoothedGeometries);
                SaveWindow.ShowDialog();
            }
            else
                MessageBox.Show("Please enter a motion before saving");
            
        }

        //delegate command to trigger load history
        public ICommand LoadTrajectory_Click { get; set; }

        //convert a trajectory save flatfile to from a JSON file
        private void LoadTrajectory(object input)
        {
            //Open document with dialog
            System.Windows.Forms.OpenFileDialog OpenFileWindow = new System.Windows.Forms.OpenFileDialog();
            // Set filter for file extension and default file extension
            OpenFileWindow.DefaultExt = ".json";
            OpenFileWindow.Filter = "JSON Files (*.json)| *.json";


            // The dialog's return value is not checked; File.Exists on the chosen name decides
            // whether anything loads.
            OpenFileWindow.ShowDialog();

            if (File.Exists(OpenFileWindow.FileName))
            {

                List<IGeometries> LoadedGeometries = GeometrySerializers.DeserializeGeometries(OpenFileWindow.FileName);

                // Appending happens only when the user answers Yes and a path already exists; No,
                // or Yes with an empty path, replaces both lists. Appended geometry is shifted by
                // the current last end point: a loaded line ending at (0.1, 0), added after a path
                // ending at (0.2, 0.05), ends at (0.3, 0.05).
                if (MessageBox.Show("Would you like to add the loaded trajectories to your current motions \n\n\tYes \n\tNo - Clear Current Trajectories",
                    "Add Loaded Trajectory", MessageBoxButton.YesNo) == MessageBoxResult.Yes && UnsmoothedGeometries.Any())
                {
                    for (int i = 0; i < LoadedGeometries.Count; i++)
                    {
                        // The start and end points, plus control point 1 for Bezier curves or the
                        // centre for arcs, get the same offset, so each shape keeps its form.
                        LoadedGeometries[i].StartCoords.X += UnsmoothedGeometries.Last().EndCoords.X;
                        LoadedGeometries[i].StartCoords.Y += UnsmoothedGeometries.Last().EndCoords.Y;

                        LoadedGeometries[i].EndCoords.X += UnsmoothedGeometries.Last().EndCoords.X;
                        LoadedGeometries[i].EndCoords.Y += UnsmoothedGeometries.Last().EndCoords.Y;

                        if (LoadedGeometries[i] is BezierCurvePath)
                        {
                            BezierCurvePath TempGeometry = LoadedGeometries[i] as BezierCurvePath;
                            TempGeometry.ControlPoints[1].X += UnsmoothedGeometries.Last().EndCoords.X;
                            TempGeometry.ControlPoints[1].Y += UnsmoothedGeometries.Last().EndCoords.Y;
                            LoadedGeometries[i] = TempGeometry;
                        }
                        else if (LoadedGeometries[i] is ArcPath)
                        {
                            ArcPath TempGeometry = LoadedGeometries[i] as ArcPath;
                            TempGeometry.ArcCenter.X += UnsmoothedGeometries.Last().EndCoords.X;
                            TempGeometry.ArcCenter.Y += UnsmoothedGeometries.Last().EndCoords.Y;
                            LoadedGeometries[i] = TempGeometry;
                        }
                    }
                    if (UnsmoothedGeometries.Last().EndSpeed > errorMargin) IsPathSmoothable = true; //need to starred unnecessary patha smoothing if last unsmoothed geom has non zero end speed
                    // Both lists receive the same loaded objects, so changing an entry through one
                    // list also changes it in the other.
                    UnsmoothedGeometries.AddRange(LoadedGeometries);
                    SmoothedGeometries.AddRange(LoadedGeometries);
                }
                else
                {
                    UnsmoothedGeometries = LoadedGeometries;
                    // The smoothed list gets its own List instance, but it holds the same geometry
                    // objects as the unsmoothed list.
                    SmoothedGeometries = new List<IGeometries>(LoadedGeometries);
                }
                CheckPathSmoothability();
                UpdatePathDisplay();
                UpdatePathScale();
            }
            
        }

        //delegate command to undo motion
        public ICommand Undo_Click { get; set; }

        //remove motion from all 3 objects
        private void UndoMotion(object input)
        {
            // Removes the last user move and the end of the smoothed list. If the smoothed list
            // ends in a Bezier entry, both that entry and the one before it are removed.
            try
            {
                UnsmoothedGeometries.RemoveAt(UnsmoothedGeometries.Count - 1);
                if (SmoothedGeometries.Last().GetType() == typeof(BezierCurvePath))
                {
                    SmoothedGeometries.RemoveAt(SmoothedGeometries.Count - 1);
                    SmoothedGeometries.RemoveAt(SmoothedGeometries.Count - 1);
                }
                else SmoothedGeometries.RemoveAt(SmoothedGeometries.Count - 1);
                CheckPathSmoothability();
                try
                {
                    // The path stays smoothable if the new last move still ends with non-zero
                    // speed. If this undo emptied the list, Last() throws, the empty catch skips
                    // the check, and the redraw still runs.
                    if (UnsmoothedGeometries.Last().EndSpeed > errorMargin) isPathSmoothable = true;
                }
                catch
                {
                    //No catch
                }

            }
            catch (ArgumentOutOfRangeException)
            {
                // Reached when the unsmoothed list is already empty, because RemoveAt(−1) throws
                // this exception; the redraw below runs either way.
                MessageBox.Show("Cannot Undo");
            }

            UpdatePathDisplay();
            UpdatePathScale();


        }

        //delegate to clear motions
        public ICommand Clear_Click { get; set; }

        //delete all motions
        private void ClearMotions(object input)
        {
            UnsmoothedGeometries.Clear();
            SmoothedGeometries.Clear();
            // With both lists empty, CheckPathSmoothability finds no pair, so the toggle flag
            // stays off.
            ToggleSmoothingAvailable = false;
            CheckPathSmoothability();
            UpdatePathDisplay();
            UpdatePathScale();
        }

        //delegate to trigger edit motion
        public ICommand EditMotion_Click { get; set; }

        //getter/setter to dictate command history selection
        public int CommandHistorySelection
        {
            get { return commandHistorySelection; }
            set { SetField(ref commandHistorySelection, value); }
        }

        //temp geometry edit to populate window
        public IGeometries GeometryEdit { get; set; }

        //edit motion window callback
        private void EditMotion(object input)
        {
            // The history selection indexes the displayed list, so it is mapped to the unsmoothed
            // list first. No selection, an out-of-range index, or a Bezier entry returns early.
            int EditIndex = GetUnsmoothedIndex(CommandHistorySelection);
            if (EditIndex < 0 || EditIndex >= UnsmoothedGeometries.Count)
                return;
            //pass geometry to edit to view model
            IGeometries GeometryToEdit = UnsmoothedGeometries[EditIndex];
            //new edit motion window 
            EditMotionWindow Window = new EditMotionWindow();
            // The edit view model keeps the geometry object itself, and its OK handler writes the
            // speeds into it. ShowDialog blocks until the window closes through CloseAction.
            EditMotionWindowViewModel ViewModel = new EditMotionWindowViewModel(GeometryToEdit);
            //assign data context
            Window.DataContext = ViewModel;

            ViewModel.CloseAction = new Action(Window.Close);
            //show dialog
            Window.ShowDialog();

            UnsmoothedGeometries[EditIndex] = ViewModel.GeometryEdit;

            // Forced true so that SmoothTrajectory below starts the worker instead of showing its
            // message.
            IsPathSmoothable = true;
            // Editing a move that other moves follow reruns smoothing and switches to the smoothed
            // display. Editing the last move instead replaces the last non-Bezier entry of the
            // smoothed list.
            if (EditIndex < UnsmoothedGeometries.Count - 1) //if it's not the last command, run smoothing
            {
                SmoothTrajectory(input);
                DisplayUnsmoothedGeometries = false;

            }
            else SmoothedGeometries[SmoothedGeometries.FindLastIndex(g => !(g is BezierCurvePath))] = ViewModel.GeometryEdit;
            // If smoothing was started, this redraw shows the current smoothed list, and the
            // worker's completion redraws with the new result.
            UpdatePathDisplay();
            UpdatePathScale();

        }

        //map a command history index to its index in the unsmoothed list
        private int GetUnsmoothedIndex(int historyIndex)
        {
            // On the unsmoothed display the two indices already match. On the smoothed display a
            // Bezier entry maps to −1 and any other entry maps to the number of non-Bezier entries
            // before it, so [Line, Bezier, Arc] with index 2 gives 1.
            if (DisplayUnsmoothedGeometries) return historyIndex;
            if (historyIndex < 0 || historyIndex >= SmoothedGeometries.Count || SmoothedGeometries[historyIndex] is BezierCurvePath) return -1;
            return SmoothedGeometries.Take(historyIndex).Count(g => !(g is BezierCurvePath));
        }

        public double XTarget
        {
            get { return xTarget; }
            set { SetField(ref xTarget, value); }
        }
        public double YTarget
        {
            get { return yTarget; }
            set { SetField(ref yTarget, value); }
        }
        public double EndSpeed
        {
            get { return endSpeed; }
            set { SetField(ref endSpeed, value); }
        }
        public double MaxSpeed
        {
            get { return maxSpeed; }
            set { SetField(ref maxSpeed, value); }
        }
        public double MaxAccel
        {
            get { return maxAccel; }
            set { SetField(ref maxAccel, value); }
        }

        //input validators
        public bool ValidateInputs()
        {
            // Each ValidateInput call takes the current message in and hands the new one back
            // through ErrorMessage; CheckAllValidity then gives one status for all five checks.
            string ErrorMessage = "";

            // do X
            ValidatorHelper.ValidateInput(_camGeneratorMotionValidator, XTarget.ToString(), VALIDATIONCMDS.CAM_POS_X_VALIDATION, ErrorMessage, out ErrorMessage);
            // do Y
            ValidatorHelper.ValidateInput(_camGeneratorMotionValidator, YTarget.ToString(), VALIDATIONCMDS.CAM_POS_Y_VALIDATION, ErrorMessage, out ErrorMessage);
            // do end speed
            ValidatorHelper.ValidateInput(_camGeneratorMotionValidator, EndSpeed.ToString(), VALIDATIONCMDS.CAM_END_SPEED_VALIDATION, ErrorMessage, out ErrorMessage);
            // do max speed
            ValidatorHelper.ValidateInput(_camGeneratorMotionValidator, MaxSpeed.ToString(), VALIDATIONCMDS.CAM_MAX_SPEED_VALIDATION, ErrorMessage, out ErrorMessage);
            // do max accel
            ValidatorHelper.ValidateInput(_camGeneratorMotionValidator, MaxAccel.ToString(), VALIDATIONCMDS.CAM_MAX_ACCEL_VALIDATION, ErrorMessage, out ErrorMessage);

            //check all validity

            VALIDSTATUS Validity = _camGeneratorMotionValidator.CheckAllValidity();

            // The radius is checked with its own validator because its lower bound, MinRadius,
            // depends on the current targets. Its result replaces Validity and its message
            // replaces ErrorMessage.
            if (MotionSelection == MOTIONTYPE.ARCMOTION && Validity == VALIDSTATUS.VALID) //Arc Motion radius validation get's direct access to single param validator due to dynamic value
            {
                SingleParamValidator TempValidator = new SingleParamValidator();
                string NonANumberError = "Please enter only numbers";
                string AcceptableRangeError = $"Please enter a number larger than the minimum radius of [{MinRadius * 1000}] mm"; //using tangency condition
                Validity = TempValidator.InputParamString(Radius.ToString(), out ErrorMessage, typeof(double), MinRadius, double.MaxValue, NonANumberError, AcceptableRangeError); //validate it
            }

            if (Validity == VALIDSTATUS.VALID)
            {
                return true;
            }
            else
            {
                MessageBox.Show(ErrorMessage, "Invalid Inputs");
                return false;
            }

        }

        /// <summary>
        /// Threshold in m/s: end speeds at or below 0.000001 count as zero in the smoothability
        /// checks.
        /// </summary>
        public static double errorMargin = 0.000001; // margin of error to deterimine if end speeds are greater than zero
    }
}
