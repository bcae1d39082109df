/*
 * Grid panel that lays out a flyway gap preview from a FlywayGapConfigVM DataContext. It creates
 * one row per NumberOfGridY and one column per NumberOfGridX. A row or column that has a gap entry
 * at its index gets a size chosen by GapSize; every other one gets the view model's
 * NarrowGridSizeMM. The layout is rebuilt on initialization and whenever GapSize changes, but
 * changing the DataContext or its lists alone does not rebuild it.
 */
using RALVEVIK;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace NORDATIX
{
    public class CustomGridForGapConfig : Grid
    {
        /// <summary>
        /// Defaults to TEN, and its change callback rebuilds the rows and columns.
        /// </summary>
        public static readonly DependencyProperty GapSizeProperty = DependencyProperty.Register(nameof(GapSize), typeof(GAPSIZE), typeof(CustomGridForGapConfig), new PropertyMetadata(GAPSIZE.TEN, GridSizeChanged));
        public GAPSIZE GapSize { get { return (GAPSIZE)GetValue(GapSizeProperty); } set { SetValue(GapSizeProperty, value); } }

        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);
            CreateDynamicGrid();
        }
        private static void GridSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((CustomGridForGapConfig)d).CreateDynamicGrid();
        }
        /// <summary>
        /// Existing definitions are always cleared first, so a DataContext that is not a
        /// FlywayGapConfigVM leaves the grid with none. Example: NumberOfGridY 3 with a row gap at
        /// GridPosY 1 gives heights narrow, gap, narrow.
        /// </summary>
        private void CreateDynamicGrid()
        {
            RowDefinitions.Clear();
            ColumnDefinitions.Clear();

            if (DataContext is FlywayGapConfigVM vm)
            {
                for (var i = 0; i < vm.NumberOfGridY; i++)
                {
                    // A null gap list counts as no gaps.
                    if (vm.RowGapList?.Any(x => x.GridPosY == i) ?? false)
                    {
                        var rowdef = new RowDefinition() { Height = new GridLength(ScaleGapSize()) };
                        RowDefinitions.Add(rowdef);
                    }
                    else
                    {
                        var rowdef = new RowDefinition() { Height = new GridLength(vm.NarrowGridSizeMM) };
                        RowDefinitions.Add(rowdef);
                    }
                }

                for (var i = 0; i < vm.NumberOfGridX; i++)
                {
                    if (vm.ColumnGapList?.Any(x => x.GridPosX == i) ?? false)
                    {
                        var coldef = new ColumnDefinition() { Width = new GridLength(ScaleGapSize()) };
                        ColumnDefinitions.Add(coldef);
                    }
                    else
                    {
                        var coldef = new ColumnDefinition() { Width = new GridLength(vm.NarrowGridSizeMM) };
                        ColumnDefinitions.Add(coldef);
                    }
                }
            }
        }
        /// <summary>
        /// Maps each GapSize to a size in device-independent pixels, for example TWENTY to 23; any
        /// unlisted value gets 20, the same as TEN.
        /// </summary>
        private int ScaleGapSize()
        {
            switch (GapSize)
            {
                case GAPSIZE.TWO:
                    return 8;
                case GAPSIZE.THREE:
                    return 10;
                case GAPSIZE.FIVE:
                    return 12;
                case GAPSIZE.TEN:
                    return 20;
                case GAPSIZE.TWENTY:
                    return 23;
                case GAPSIZE.TWENTYTWO:
                    return 25;
                case GAPSIZE.THIRTY:
                    return 35;
                case GAPSIZE.SIXTY:
                    return 60;
                default:
                    return 20;
            }
        }
    }
}
