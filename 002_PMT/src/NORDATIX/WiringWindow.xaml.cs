/*
 * Builds a top-view wiring diagram from flyway grid positions. The constructor picks a free west
 * or south port on the master flyway for the PMC, shifting every position one cell when that port
 * would lie off the grid edge. DisplayTopView then fills FlywayWiringGrid with a FlywayWiringTop
 * per position, a PMCWiringTop and a WiringOrigin marker, and writes the cable count. Y positions
 * count upward while grid rows count downward, so a position at Y sits in row gridYSize - Y - 1.
 * The stored grid sizes drive resize scaling and the row reflection used by the bottom view.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Printing;
using System.Windows.Media;
using RALVEVIK;
using System;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for WiringWindow.xaml
    /// </summary>
    public partial class WiringWindow : Window
    {
        /// <summary>
        /// Column and row counts of the displayed grid, including any extra column or row added for
        /// the PMC; they stay zero when no diagram was built.
        /// </summary>
        protected int _gridXSize;
        protected int _gridYSize;

        /// <summary>
        /// Set by the constructor to record which master flyway port the PMC is drawn on; at most
        /// one is true, and DisplayTopView checks south first.
        /// </summary>
        private bool _pmcConnectedToSouthPort;
        private bool _pmcConnectedToWestPort;

        /// <summary>
        /// the origin grid position of the pattern
        /// </summary>
        private int _originGridX;

        /// <summary>
        /// the origin grid position of the pattern
        /// </summary>
        private int _originGridY;

        /// <summary>
        /// True while the mirrored bottom view is shown; the switch methods use it so rows are
        /// reflected only when the view actually changes.
        /// </summary>
        private bool _isBottomView;

        /// <summary>
        /// Ports are tried in this order: west with room to the west, south with room below, then
        /// west or south at the grid edge, which needs a shift. With no master node nothing is
        /// drawn.
        /// </summary>
        internal WiringWindow(List<FlywayGridPosition> flywayGridPositions, int gridXSize, int gridYSize)
        {
            InitializeComponent();
            _pmcConnectedToSouthPort = false;
            _pmcConnectedToWestPort = false;

            // FindIndex gives -1 when no position is marked as master.
            int masterIndex = flywayGridPositions.FindIndex(t => t.IsMasterNode);
            if (masterIndex >= 0)
            {
                bool westFree = true;
                bool southFree = true;
                // A position at X - 1 on the same Y occupies the master's west port.
                if(flywayGridPositions.FindIndex(t => t.FlywayXGridPosition == flywayGridPositions[masterIndex].FlywayXGridPosition - 1 && t.FlywayYGridPosition == flywayGridPositions[masterIndex].FlywayYGridPosition) >= 0)
                {
                    westFree = false;
                }
                // A position at the same X and Y - 1 occupies the master's south port.
                if (flywayGridPositions.FindIndex(t => t.FlywayXGridPosition == flywayGridPositions[masterIndex].FlywayXGridPosition && t.FlywayYGridPosition == flywayGridPositions[masterIndex].FlywayYGridPosition - 1) >= 0)
                {
                    southFree = false;
                }

                // With X > 0 the PMC fits in the existing column to the west, so no resize is
                // needed; the origin goes in column 0, last row, which is cell (0, 0).
                if (westFree && flywayGridPositions[masterIndex].FlywayXGridPosition > 0)
                {
                    _pmcConnectedToWestPort = true;
                    _originGridX = 0;
                    _originGridY = gridYSize - 1;
                    DisplayTopView(flywayGridPositions, gridXSize, gridYSize);
                }
                else if(southFree && flywayGridPositions[masterIndex].FlywayYGridPosition > 0)
                {
                    _pmcConnectedToSouthPort = true;
                    _originGridX = 0;
                    _originGridY = gridYSize - 1;
                    DisplayTopView(flywayGridPositions, gridXSize, gridYSize);
                }
                else if(westFree && flywayGridPositions[masterIndex].FlywayXGridPosition == 0)
                {
                    // The master is in column 0, so every position moves one column east, changing
                    // the caller's objects, and the grid gets one extra column. Example: a master
                    // at X 0 becomes X 1 and the PMC takes column 0.
                    _pmcConnectedToWestPort = true;
                    foreach(FlywayGridPosition pos in flywayGridPositions)
                    {
                        pos.FlywayXGridPosition += 1;
                    }
                    // Column 1 now holds the original X 0, so the origin marker still marks the
                    // unshifted (0, 0) cell.
                    _originGridX = 1;
                    _originGridY = gridYSize - 1;
                    DisplayTopView(flywayGridPositions, gridXSize+1, gridYSize);
                }
                else if (southFree && flywayGridPositions[masterIndex].FlywayYGridPosition == 0)
                {
                    // All positions move up one and the grid gains a row. Original Y 0 becomes Y 1
                    // in a grid of gridYSize + 1 rows, which is row gridYSize - 1, so the origin
                    // row stays the same.
                    _pmcConnectedToSouthPort = true;
                    foreach (FlywayGridPosition pos in flywayGridPositions)
                    {
                        pos.FlywayYGridPosition += 1;
                    }
                    _originGridX = 0;
                    _originGridY = gridYSize - 1;
                    DisplayTopView(flywayGridPositions, gridXSize, gridYSize + 1);
                }
                else
                {
                    // Both candidate ports are taken by neighbours, so no diagram is built and
                    // only this message is shown.
                    WiringPictureLegendLabel.Text = "Unable to display wiring diagram. The PMC cannot be connected to the Master Flyway. Please select a Flyway with either its West or South ports available for the Master Flyway.";
                }
            }
        }

        /// <summary>
        /// Builds the window with no diagram and no grid size set.
        /// </summary>
        internal WiringWindow()
        {
            InitializeComponent();
        }

        private void DisplayTopView(List<FlywayGridPosition> flywayGridPositions, int gridXSize, int gridYSize)
        {
            // Stored for resize and view switching; clamping to 1 keeps the resize division
            // finite, while the loops below use the unclamped arguments.
            _gridXSize = Math.Max(gridXSize, 1);
            _gridYSize = Math.Max(gridYSize, 1);

            // Each neighbour link is found from both of its ends and so adds 2, while the PMC link
            // adds 1.
            int countOfConnections = 0;
            try
            {
                // Clearing first makes each call rebuild the grid instead of adding to an earlier
                // one.
                FlywayWiringGrid.Children.Clear();
                FlywayWiringGrid.RowDefinitions.Clear();
                FlywayWiringGrid.ColumnDefinitions.Clear();
                //make the grid itself
                for (int i = 0; i < gridXSize; i++)
                {
                    ColumnDefinition col = new ColumnDefinition();
                    col.Width = new System.Windows.GridLength(1, GridUnitType.Star);
                    FlywayWiringGrid.ColumnDefinitions.Add(col);
                }
                for (int i2 = 0; i2 < gridYSize; i2++)
                {
                    RowDefinition row = new RowDefinition();
                    row.Height = new System.Windows.GridLength(1, GridUnitType.Star);
                    FlywayWiringGrid.RowDefinitions.Add(row);
                }

                //display the flyways with all their connections:
                foreach (FlywayGridPosition flywayPos in flywayGridPositions)
                {
                    FlywayWiringTop flywayWirToAdd = new FlywayWiringTop();

                    flywayWirToAdd.LogicID = flywayPos.Logic_ID;

                    // The four neighbours are found by coordinates, with one search of the list
                    // for each direction.
                    if (flywayGridPositions.FindIndex(t => t.FlywayXGridPosition == flywayPos.FlywayXGridPosition && t.FlywayYGridPosition == flywayPos.FlywayYGridPosition - 1) >= 0)
                    {
                        flywayWirToAdd.IsSouthConnected = true;
                        countOfConnections++;
                    }

                    if (flywayGridPositions.FindIndex(t => t.FlywayXGridPosition == flywayPos.FlywayXGridPosition && t.FlywayYGridPosition == flywayPos.FlywayYGridPosition + 1) >= 0)
                    {
                        flywayWirToAdd.IsNorthConnected = true;
                        countOfConnections++;
                    }

                    if (flywayGridPositions.FindIndex(t => t.FlywayXGridPosition == flywayPos.FlywayXGridPosition - 1 && t.FlywayYGridPosition == flywayPos.FlywayYGridPosition) >= 0)
                    {
                        flywayWirToAdd.IsWestConnected = true;
                        countOfConnections++;
                    }

                    if (flywayGridPositions.FindIndex(t => t.FlywayXGridPosition == flywayPos.FlywayXGridPosition + 1 && t.FlywayYGridPosition == flywayPos.FlywayYGridPosition) >= 0)
                    {
                        flywayWirToAdd.IsEastConnected = true;
                        countOfConnections++;
                    }
                    // The PMC is placed on the side chosen in the constructor, and that flyway
                    // port is then shown as connected.
                    if (flywayPos.IsMasterNode)
                    {
                        if (_pmcConnectedToSouthPort)
                        {
                            PMCWiringTop pmc = new PMCWiringTop();
                            pmc.IsConnectedToSouthFlywayPort = true;
                            FlywayWiringGrid.Children.Add(pmc);
                            // One row below the flyway, in the same column. Example: with
                            // gridYSize 3, a master at Y 1 sits in row 1 and the PMC in row 2.
                            Grid.SetRow(pmc, gridYSize - flywayPos.FlywayYGridPosition);
                            Grid.SetColumn(pmc, flywayPos.FlywayXGridPosition);
                            flywayWirToAdd.IsSouthConnected = true;
                            countOfConnections++;
                        }
                        else if (_pmcConnectedToWestPort)
                        {
                            PMCWiringTop pmc = new PMCWiringTop();
                            pmc.IsConnectedToWestFlywayPort = true;
                            FlywayWiringGrid.Children.Add(pmc);
                            // Same row as the flyway, one column to its west.
                            Grid.SetRow(pmc, gridYSize - flywayPos.FlywayYGridPosition - 1);
                            Grid.SetColumn(pmc, flywayPos.FlywayXGridPosition - 1);
                            flywayWirToAdd.IsWestConnected = true;
                            countOfConnections++;
                        }
                    }
                    FlywayWiringGrid.Children.Add(flywayWirToAdd);
                    // Y 0 lands in the last row because rows count downward.
                    Grid.SetRow(flywayWirToAdd, gridYSize - flywayPos.FlywayYGridPosition - 1);
                    Grid.SetColumn(flywayWirToAdd, flywayPos.FlywayXGridPosition);
                }

                // Marks the cell given by _originGridX and _originGridY, which is the original (0,
                // 0) cell whatever shift was applied.
                WiringOrigin origin = new WiringOrigin();
                FlywayWiringGrid.Children.Add(origin);
                Grid.SetRow(origin, _originGridY);
                Grid.SetColumn(origin, _originGridX);

                int flywayCount = flywayGridPositions.Count();
                string labelText = "";
                // Integer division drops the PMC's odd 1 and leaves the number of adjacent flyway
                // pairs, and then 1 is added for the PMC cable. Example: three flyways in a row
                // give 1 + 2 + 1 plus 1 for the PMC, which is 5; 5 / 2 + 1 = 3, and the label
                // shows 2 short cables.
                countOfConnections = countOfConnections / 2 + 1; //+1 to include the flyway to pmc
                if(flywayCount == 1)
                {
                    labelText = String.Format("{0} Flyway", flywayCount);
                }
                else
                {
                    labelText = String.Format("{0} Flyways", flywayCount);
                }
                if (countOfConnections - 1 > 0) //if there are any flyway to flyway connections
                {
                    labelText += String.Format("\n{0} Network Cables of 0.5m Length (Flyway to Flyway)", countOfConnections - 1);
                }
                labelText += "\n1 Network Cable of 2.5m Length (Flyway to PMC)";
                WiringComponentsLabel.Text = labelText;
                // A rebuilt grid always starts in the top view.
                _isBottomView = false;
            }
            catch { }
        }

        private void ParentGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Changes of 10 units or less in both width and height are ignored.
            if(Math.Abs(e.PreviousSize.Height - e.NewSize.Height) > 10 || Math.Abs(e.PreviousSize.Width - e.NewSize.Width) > 10)
            {
                // The smaller per-cell size is used for both axes, so cells stay square and the
                // grid fits. Example: 900 by 400 for a 4 by 2 grid gives 225 and 200, so the grid
                // becomes 800 by 400.
                double widthScaleFactor = e.NewSize.Width / _gridXSize;
                double heightScaleFactor = e.NewSize.Height / _gridYSize;
                double scale = Math.Min(widthScaleFactor, heightScaleFactor);
                FlywayWiringGrid.Width = scale * _gridXSize;
                FlywayWiringGrid.Height = scale * _gridYSize;
            }
        }

        private void WiringDiagramPrintButton_Click(object sender, RoutedEventArgs e)
        {
            // The button is hidden so it does not appear in the printed visual, and it is shown
            // again whether printing succeeds or throws.
            WiringDiagramPrintButton.Visibility = System.Windows.Visibility.Hidden;
            try
            {
                ZoomToFitPrint(PrintDockPanel, 50);
            }
            catch
            {
                MessageBox.Show("Failed to print. Please try taking a screenshot.", "Error");
            }
            WiringDiagramPrintButton.Visibility = System.Windows.Visibility.Visible;
        }

        private void ZoomToFitPrint(Visual v, double margin)
        {
            // Returns without printing when the visual is not a FrameworkElement or the dialog is
            // cancelled.
            if ((v as FrameworkElement) == null) return;
            PrintDialog pd = new PrintDialog();
            if (pd.ShowDialog() != true) return;
            FrameworkElement fe = v as FrameworkElement;
            // The current layout transform is kept so it can be put back after printing.
            Transform t = fe.LayoutTransform;
            PrintCapabilities pc = pd.PrintQueue.GetPrintCapabilities(pd.PrintTicket);
            // Scales uniformly to fit the printable area less the margin on each side. Example: an
            // imageable width of 800, a margin of 50 and an element 350 wide give a width scale of
            // 2.
            double widthScale = (pc.PageImageableArea.ExtentWidth - margin * 2) / fe.ActualWidth;
            double heightScale = (pc.PageImageableArea.ExtentHeight - margin * 2) / fe.ActualHeight;
            double scale = Math.Min(widthScale, heightScale);
            fe.LayoutTransform = new ScaleTransform(scale, scale);
            Size sz = new Size(pc.PageImageableArea.ExtentWidth - margin * 2, pc.PageImageableArea.ExtentHeight - margin * 2);
            // Lays the scaled element out at the printable origin plus the margin before
            // PrintVisual renders it.
            fe.Measure(sz);
            fe.Arrange(new Rect(new Point(pc.PageImageableArea.OriginWidth + margin,
            pc.PageImageableArea.OriginHeight + margin), sz));
            pd.PrintVisual(v, "My Print");
            // Puts back the on-screen transform.
            fe.LayoutTransform = t;
        }

        private void SwitchViewButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Toggles the view and relabels the button with the view it will show next.
                if (_isBottomView)
                {
                    SwitchToTopView();
                    SwitchViewButton.Content = "Show Bottom View";
                    WiringPictureLegendLabel.Text = "Top View";
                }
                else
                {
                    SwitchToBottomView();
                    SwitchViewButton.Content = "Show Top View";
                    WiringPictureLegendLabel.Text = "Bottom View";
                }
            }
            catch { }
        }


        /// <summary>
        /// Mirrors each grid child vertically about its centre and reflects its row, so the diagram
        /// reads as seen from below. Rows are reflected only when coming from the top view, so a
        /// repeated call does not move elements back. Example: with 3 rows, rows 0 and 2 swap and
        /// row 1 stays.
        /// </summary>
        private void SwitchToBottomView()
        {
            foreach (UIElement ele in FlywayWiringGrid.Children)
            {
                ele.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);
                ScaleTransform uiScale = new ScaleTransform(1, -1);
                ele.RenderTransform = uiScale;

                if (!_isBottomView)
                {
                    int rowNumber = Grid.GetRow(ele);
                    Grid.SetRow(ele, _gridYSize - rowNumber - 1);

                    // Flyway and PMC controls are also told which view is shown; other children,
                    // such as the origin marker, are only moved and mirrored.
                    if (ele is FlywayWiringTop)
                    {
                        ((FlywayWiringTop)ele).IsBottomView = true;
                    }
                    else if (ele is PMCWiringTop)
                    {
                        ((PMCWiringTop)ele).IsTopView = false;
                    }
                }


            }
            _isBottomView = true;
        }
        /// <summary>
        /// Undoes SwitchToBottomView by resetting the scale, and reflects rows back only if the
        /// bottom view was showing.
        /// </summary>
        private void SwitchToTopView()
        {
            foreach (UIElement ele in FlywayWiringGrid.Children)
            {
                ele.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);
                ScaleTransform uiScale = new ScaleTransform(1, 1);
                ele.RenderTransform = uiScale;
                if (_isBottomView)
                {
                    int rowNumber = Grid.GetRow(ele);
                    Grid.SetRow(ele, _gridYSize - rowNumber - 1);

                    if (ele is FlywayWiringTop)
                    {
                        ((FlywayWiringTop)ele).IsBottomView = false;
                    }
                    else if (ele is PMCWiringTop)
                    {
                        ((PMCWiringTop)ele).IsTopView = true;
                    }
                }
            }
            _isBottomView = false;
        }
    }
}
