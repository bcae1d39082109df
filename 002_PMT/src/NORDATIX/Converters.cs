/*
 * Defines grid-placed wiring view models and the WPF value converters that bindings use to size,
 * place and show them. OriginWiringModel holds a grid position and a footprint in grid cells, and
 * every property setter goes through the base class's SetField. SingleFlywayWiringModel picks its
 * footprint from the flyway type name and holds a wire direction, an island number and a brush for
 * each of its four sides. The four classes derived from it add nothing but a type of their own.
 * The converters turn bound values into visibility, path geometry, popup offsets, a part record
 * lookup, and a layout scale or margin.
 */
using NORDATIX;
using RALVEVIK;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace NORDATIX
{
    /// <summary>
    /// Grid cell position plus footprint size, with the footprint defaulting to 2 by 2 cells.
    /// </summary>
    public class OriginWiringModel : PropertyChangedViewModelBase
    {
        /// <summary>
        /// Derived constructors run after this one, so they may replace the 2 by 2 footprint set
        /// here.
        /// </summary>
        public OriginWiringModel(int gridPosX, int gridPosY)
        {
            GridX = gridPosX;
            GridY = gridPosY;
            NarrowGridSizeX = 2;
            NarrowGridSizeY = 2;
        }

        private int gridX;
        public int GridX
        {
            get { return gridX; }

            set { SetField(ref gridX, value); }
        }

        private int gridY;
        public int GridY
        {
            get { return gridY; }

            set { SetField(ref gridY, value); }
        }

        private int narrowGridSizeX;
        public int NarrowGridSizeX
        {
            get { return narrowGridSizeX; }

            set { SetField(ref narrowGridSizeX, value); }
        }

        private int narrowGridSizeY;
        public int NarrowGridSizeY
        {
            get { return narrowGridSizeY; }

            set { SetField(ref narrowGridSizeY, value); }
        }
    }
    public class SingleFlywayWiringModel : OriginWiringModel
    {
        /// <summary>
        /// The footprint comes from an exact, case-sensitive match on flywayType.Name. For example,
        /// "S3-ANX" gives 4 cells wide by 1 tall, "S4-ANY" gives 1 wide by 4 tall, and any other
        /// name keeps 2 by 2. A null flywayType throws when Name is read.
        /// </summary>
        public SingleFlywayWiringModel(int flywayID, Flyway flywayType, int gridPosX, int gridPosY) : base(gridPosX, gridPosY)
        {
            this.FlywayID = flywayID;

            switch (flywayType.Name)
            {
                case "S3-ANX":
                case "S4-ANX":
                    {
                        NarrowGridSizeX = 4;
                        NarrowGridSizeY = 1;
                        break;
                    }
                case "S3-ANY":
                case "S4-ANY":
                    {
                        NarrowGridSizeX = 1;
                        NarrowGridSizeY = 4;
                        break;
                    }
                default:
                    {
                        NarrowGridSizeX = 2;
                        NarrowGridSizeY = 2;
                        break;
                    }
            }

            // All four island brushes start black. Island numbers stay 0 and directions stay at
            // the enums' default values until they are set.
            WestFlywayIslandColor = Brushes.Black;
            EastFlywayIslandColor = Brushes.Black;
            NorthFlywayIslandColor = Brushes.Black;
            SouthFlywayIslandColor = Brushes.Black;
        }

        private int flywayID;
        public int FlywayID
        {
            get { return flywayID; }

            set { SetField(ref flywayID, value); }
        }

        /// <summary>
        /// Each side has its own direction enum type, so a value from one side cannot be assigned
        /// to another.
        /// </summary>
        private WIREDIRECTIONNORTH northDirection;
        public WIREDIRECTIONNORTH NorthDirection
        {
            get { return northDirection; }

            set { SetField(ref northDirection, value); }
        }

        private WIREDIRECTIONEAST eastDirection;
        public WIREDIRECTIONEAST EastDirection
        {
            get { return eastDirection; }

            set { SetField(ref eastDirection, value); }
        }

        private WIREDIRECTIONSOUTH southDirection;
        public WIREDIRECTIONSOUTH SouthDirection
        {
            get { return southDirection; }

            set { SetField(ref southDirection, value); }
        }

        private WIREDIRECTIONWEST westDirection;
        public WIREDIRECTIONWEST WestDirection
        {
            get { return westDirection; }

            set { SetField(ref westDirection, value); }
        }

        /// <summary>
        /// An island number and its brush are stored separately per side, and setting one does not
        /// update the other.
        /// </summary>
        private int northFlywayIsland;
        public int NorthFlywayIsland
        {
            get { return northFlywayIsland; }

            set { SetField(ref northFlywayIsland, value); }
        }

        private SolidColorBrush northFlywayIslandColor;
        public SolidColorBrush NorthFlywayIslandColor
        {
            get { return northFlywayIslandColor; }

            set { SetField(ref northFlywayIslandColor, value); }
        }

        private int eastFlywayIsland;
        public int EastFlywayIsland
        {
            get { return eastFlywayIsland; }

            set { SetField(ref eastFlywayIsland, value); }
        }

        private SolidColorBrush eastFlywayIslandColor;
        public SolidColorBrush EastFlywayIslandColor
        {
            get { return eastFlywayIslandColor; }

            set { SetField(ref eastFlywayIslandColor, value); }
        }

        private int southFlywayIsland;
        public int SouthFlywayIsland
        {
            get { return southFlywayIsland; }

            set { SetField(ref southFlywayIsland, value); }
        }

        private SolidColorBrush southFlywayIslandColor;
        public SolidColorBrush SouthFlywayIslandColor
        {
            get { return southFlywayIslandColor; }

            set { SetField(ref southFlywayIslandColor, value); }
        }

        private int westFlywayIsland;
        public int WestFlywayIsland
        {
            get { return westFlywayIsland; }

            set { SetField(ref westFlywayIsland, value); }
        }

        private SolidColorBrush westFlywayIslandColor;
        public SolidColorBrush WestFlywayIslandColor
        {
            get { return westFlywayIslandColor; }

            set { SetField(ref westFlywayIslandColor, value); }
        }
    }

    /// <summary>
    /// Adds no members and only forwards to the base constructor, so its footprint still follows
    /// the flyway name and not this type.
    /// </summary>
    public class SingleFlywayHDMIWiringModel : SingleFlywayWiringModel
    {
        public SingleFlywayHDMIWiringModel(int flywayID, Flyway flywayType, int gridPosX, int gridPosY) : base(flywayID, flywayType, gridPosX, gridPosY)
        {
        }
    }

    public class SingleFlywayM12WiringModel : SingleFlywayWiringModel
    {
        public SingleFlywayM12WiringModel(int flywayID, Flyway flywayType, int gridPosX, int gridPosY) : base(flywayID, flywayType, gridPosX, gridPosY)
        {
        }
    }

    /// <summary>
    /// Only the class name says narrow: the footprint is still set by flywayType.Name in the base
    /// constructor.
    /// </summary>
    public class SingleNarrowFlywayXWiringModel : SingleFlywayWiringModel
    {
        public SingleNarrowFlywayXWiringModel(int flywayID, Flyway flywayType, int gridPosX, int gridPosY) : base(flywayID, flywayType, gridPosX, gridPosY)
        {
        }
    }

    /// <summary>
    /// Like the X variant, its 1 by 4 shape is not enforced here but comes only from an "ANY"
    /// flyway name.
    /// </summary>
    public class SingleNarrowFlywayYWiringModel : SingleFlywayWiringModel
    {
        public SingleNarrowFlywayYWiringModel(int flywayID, Flyway flywayType, int gridPosX, int gridPosY) : base(flywayID, flywayType, gridPosX, gridPosY)
        {
        }
    }

    // Value converter that maps true to Collapsed and false to Visible.
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class InverseBoolToVis : IValueConverter
    {
        /// <summary>
        /// A bool value is used directly. A null or non-bool value counts as false and gives
        /// Visible.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool collapse = false;

            if (value is bool)
                collapse = (bool)value;

            else if (value is bool?)
            {
                bool? tmp = (bool?)value;
                collapse = tmp.HasValue ? tmp.Value : false;
            }

            // A parameter string parsed as "True" flips the result, so true maps to Visible. A
            // non-string parameter throws InvalidCastException, and text that is not a boolean
            // throws FormatException.
            if (parameter != null)
                if (bool.Parse((string)parameter))
                    collapse = !collapse;

            return collapse ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only Collapsed maps back to true, while Visible, Hidden or a non-Visibility value
            // give false. The same parameter flip is then applied, so a round trip through Convert
            // matches.
            bool objValue = (value is Visibility && (Visibility)value == Visibility.Collapsed);

            if (parameter != null)
                if (bool.Parse((string)parameter))
                    objValue = !objValue;

            return objValue;
        }
    }
    [ValueConversion(typeof(Point[]), typeof(Geometry))]
    public class PointsToPathConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast throws InvalidCastException for any non-null value that is not a Point
            // array.
            var points = (Point[])value;

            if (points == null || points.Length == 0)
                return null;

            // For points A, B and C the figure starts at A, with stroked line segments to B and
            // then C. It is left open, so no closing segment back to A is drawn. A single point
            // gives a figure with no segments.
            var start = points[0];
            var lsegs = new System.Collections.Generic.List<LineSegment>();
            for (int i = 1; i < points.Length; i++)
            {
                lsegs.Add(new LineSegment(points[i], true));
            }

            var figure = new PathFigure(start, lsegs, false);
            var geometry = new PathGeometry()
            {
                Figures = { figure }
            };

            return geometry;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only: a geometry is never converted back to points.
            throw new NotSupportedException();
        }
    }

    public class FlywayPopupPlacementConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a Rect target is served, and any other target type gets null.
            if (targetType != typeof(Rect))
            {
                return null;
            }

            if (values == null || values.Length != 2)
            {
                return new Rect(0, 0, 0, 0);
            }
            // Both values must be boxed ints, or the empty rect at the end is returned. The result
            // is used only as an offset, since its width and height are always 0.
            int flywaySizeX;
            int flywaySizeY;
            if (values[0] is int)
            {
                flywaySizeX = (int)values[0];
                if (values[1] is int)
                {
                    flywaySizeY = (int)values[1];
                    // 240 by 240 and 480 by 120 give an offset of (180, 60), and 120 by 240 gives
                    // (120, 60). Any other pair of ints reaches the block below and also gets
                    // (180, 60).
                    if (flywaySizeX == 240 && flywaySizeY == 240)
                    {
                        return new Rect(180, 60, 0, 0);
                    }
                    else if (flywaySizeX == 480 && flywaySizeY == 120)
                    {
                        return new Rect(180, 60, 0, 0);
                    }
                    else if (flywaySizeX == 120 && flywaySizeY == 240)
                    {
                        return new Rect(120, 60, 0, 0);
                    }
                    {
                        return new Rect(180, 60, 0, 0);
                    }
                }
            }
            return new Rect(0, 0, 0, 0);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Used to convert Part ID into PartData to display information in stage tab
    /// </summary>
    public class GetPartConverter : IMultiValueConverter
    {
        /// <summary>
        /// Three values are required, though only the first two are read: an int part ID and an
        /// ObservableCollection of PartData.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length != 3)
            {
                return null;
            }
            int? partID = values[0] as int?;
            var partNames = values[1] as System.Collections.ObjectModel.ObservableCollection<PartData>;
            // Returns null when the ID is not a boxed int, the list is of another type, or no
            // entry matches, rather than throwing.
            if (!partID.HasValue || partNames == null)
            {
                return null;
            }
            if (!partNames.Any(x => (long)x.PartID == partID.Value))
            {
                return null;
            }
            // With duplicate IDs, the first match in collection order is returned. The list is
            // scanned once by Any and again by Where.
            return partNames.Where(x => (long)x.PartID == partID.Value).ToList<PartData>()[0];
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class VisibleChartsConverter : IMultiValueConverter
    {
        /// <summary>
        /// Returns null for a non-Visibility target and Collapsed for a wrong value count or
        /// non-int values.
        /// </summary>
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType != typeof(Visibility))
            {
                return null;
            }
            if (value == null || value.Length != 2)
            {
                return Visibility.Collapsed;
            }
            int CurrentPage;
            int RowsPerPage;
            if (value[0] is int)
            {
                CurrentPage = (int)value[0];
                if (value[1] is int)
                {
                    RowsPerPage = (int)value[1];
                    // Visible while the first int is not above the second. For example, 3 and 5
                    // give Visible and 6 and 5 give Collapsed.
                    if (CurrentPage <= RowsPerPage)
                    {
                        return Visibility.Visible;
                    }
                    return Visibility.Collapsed;
                }
            }
            return Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class LayoutDisplayScaleConverter : IMultiValueConverter
    {
        /// <summary>
        /// Serves a double scale or a Thickness margin from three values: the grid size enum, then
        /// canvas width and height as ints. The enum's integer value is the multiplier, and any bad
        /// input yields 1d.
        /// </summary>
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType != typeof(double) && targetType != typeof(Thickness))
            {
                return null;
            }

            if (value == null || value.Length != 3)
            {
                return 1d;
            }
            FLYWAYGRIDSIZE selectedGridSize;
            int canvasWidth;
            int canvasHeight;
            if (value[0] is FLYWAYGRIDSIZE)
            {
                selectedGridSize = (FLYWAYGRIDSIZE)value[0];
                if (value[1] is int)
                {
                    canvasWidth = (int)value[1];
                    if (value[2] is int)
                    {
                        canvasHeight = (int)value[2];
                        if (targetType == typeof(Thickness))
                        {
                            // The product is computed in int before dividing by a double. For
                            // example, a grid value of 2 with an 800 by 400 canvas gives marginX
                            // 20 and marginY 10, so the margin is a uniform 15.
                            double marginX = ((int)selectedGridSize * canvasWidth) / 80.0;
                            double marginY = ((int)selectedGridSize * canvasHeight) / 80.0;

                            return new Thickness((marginX + marginY) / 2);
                        }
                        else
                        {
                            // For "origin", the averaged canvas scale is capped by the grid value
                            // over 80. For example, a grid value of 2 on a 480 by 240 canvas gives
                            // scaleX 2 and scaleY 1, so origsc is 1.5, but scaleON is 0.025, and
                            // 0.025 is returned.
                            if ((parameter as string) == "origin")
                            {
                                double scaleX = ((int)selectedGridSize * canvasWidth) / 480.0;
                                double scaleY = ((int)selectedGridSize * canvasHeight) / 480.0;

                                double origsc = (scaleX + scaleY) / 2;
                                double scaleON = ((int)selectedGridSize) / 80.0;

                                return Math.Min(origsc, scaleON);
                            }
                            else
                            {
                                // Without "origin" there is no cap. For example, a grid value of 2
                                // on a 600 by 300 canvas gives 2 and 1, which average to 1.5.
                                double scaleX = ((int)selectedGridSize * canvasWidth) / 600.0;
                                double scaleY = ((int)selectedGridSize * canvasHeight) / 600.0;
                                return (scaleX + scaleY) / 2;
                            }
                        }
                    }
                }
            }
            return 1d;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

}
