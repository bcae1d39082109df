/*
 * Draws an arrow head whose rotation follows the end of a bound path geometry. Setting ParentPath
 * triggers OnParentPathChanged. That callback flattens the geometry, takes the tangent at the
 * path's end and stores the derived angle in RotationAngle, which only this control can set.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for ArrowHeadView.xaml
    /// </summary>
    public partial class ArrowHeadView : UserControl
    {
        public ArrowHeadView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Dependancy properties
        /// </summary>
        #region DP
        public Size Size
        {
            get { return (Size)GetValue(SizeProperty); }
            set { SetValue(SizeProperty, value); }
        }

        public static readonly DependencyProperty SizeProperty =
           DependencyProperty.Register("Size", typeof(Size), typeof(ArrowHeadView), new PropertyMetadata(new Size(1.0, 1.0)));

        public SolidColorBrush ArrowColor
        {
            get { return (SolidColorBrush)GetValue(ArrowColorProperty); }
            set { SetValue(ArrowColorProperty, value); }
        }

        public static readonly DependencyProperty ArrowColorProperty =
           DependencyProperty.Register("ArrowColor", typeof(SolidColorBrush), typeof(ArrowHeadView), new PropertyMetadata(new SolidColorBrush(Colors.Black)));

        public Geometry ParentPath
        {
            get { return (Geometry)GetValue(ParentPathProperty); }
            set { SetValue(ParentPathProperty, value); }
        }

        public static readonly DependencyProperty ParentPathProperty =
           DependencyProperty.Register("ParentPath", typeof(Geometry), typeof(ArrowHeadView), new PropertyMetadata(null, new PropertyChangedCallback(OnParentPathChanged)));

        public double RotationAngle
        {
            get { return (double)GetValue(RotationAngleProperty); }
            // The private setter means the angle is only ever derived from ParentPath.
            private set { SetValue(RotationAngleProperty, value); }
        }

        public static readonly DependencyProperty RotationAngleProperty =
           DependencyProperty.Register("RotationAngle", typeof(double), typeof(ArrowHeadView), new PropertyMetadata(0.0));
        #endregion

        #region DP Callback
        /// <summary>
        /// Runs on every change of ParentPath; a change to null leaves the previous angle in place.
        /// </summary>
        private static void OnParentPathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ArrowHeadView newView = (ArrowHeadView)d;
            newView.SetArrowAtParentPathMidPoint();
        }
        #endregion

        #region Functions
        private void SetArrowAtParentPathMidPoint()
        {
            if (ParentPath != null)
            {
                try
                {
                    Point firstPoint;
                    Point endPoint;

                    // Fraction 1 is the end of the path, and the second out value is the tangent
                    // direction there rather than a point.
                    this.ParentPath.GetFlattenedPathGeometry().GetPointAtFractionLength(1, out firstPoint, out endPoint);

                    // Converts the tangent direction to degrees and subtracts 90, so a tangent of
                    // (1, 0) gives -90, one of (0, 1) gives 0 and one of (-1, 0) gives 90.
                    RotationAngle = Math.Atan2(endPoint.Y, endPoint.X) * 180 / Math.PI - 90;


                }
                catch (System.Exception)
                {
                    // A geometry that cannot be flattened or measured leaves RotationAngle
                    // unchanged.
                    return;
                }
            }
            return;
        }
        #endregion
    }
}
