/*
 * Builds a top-view grid of flyway tiles that highlights one link between two neighbouring tiles.
 * The constructor passes the tile list, the grid size and the link record to DisplayTopView, and
 * then sets the legend text. DisplayTopView rebuilds FlywayWiringGrid with equal star-sized rows
 * and columns. It works out the link's second tile from the first tile and the link direction. It
 * then places one FlywayWiringTop per listed position and flags only the two sides joined by the
 * link. Grid Y grows upward while WPF rows grow downward, so rows are flipped on placement.
 */
using RALVEVIK;
using RALVEVIK.Diagnostics;
using LinkDirection = RALVEVIK.Diagnostics.LinkDirection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace NORDATIX
{
    public class SpecificWiringWindow : WiringWindow
    {
        internal SpecificWiringWindow(List<FlywayGridPosition> flywayGridPositions, int gridXSize, int gridYSize, LinkDiagnosisInfo disconnectedEdge) 
        {

            DisplayTopView(flywayGridPositions, gridXSize, gridYSize, disconnectedEdge);
            WiringPictureLegendLabel.Text = "Disconnected Flyway Link (Top View)";
        }

        private void DisplayTopView(List<FlywayGridPosition> flywayGridPositions, int gridXSize, int gridYSize, LinkDiagnosisInfo disconnectedEdge)
        {
            // The stored sizes are clamped to at least 1, but the loops below use the raw
            // arguments, so a zero or negative size adds no rows or columns.
            _gridXSize = Math.Max(gridXSize, 1);
            _gridYSize = Math.Max(gridYSize, 1);
            try
            {
                
                // Clearing the children and both definition lists first lets the same grid be
                // redrawn without leftover tiles or extra tracks.
                FlywayWiringGrid.Children.Clear();
                FlywayWiringGrid.RowDefinitions.Clear();
                FlywayWiringGrid.ColumnDefinitions.Clear();

                for(int i=0; i<gridXSize; ++i)
                {
                    var colDef = new ColumnDefinition();
                    colDef.Width = new GridLength(1, GridUnitType.Star);
                    FlywayWiringGrid.ColumnDefinitions.Add(colDef);
                }
                for(int i=0; i<gridYSize; ++i)
                {
                    var rowDef = new RowDefinition();
                    rowDef.Height = new GridLength(1, GridUnitType.Star);
                    FlywayWiringGrid.RowDefinitions.Add(rowDef);
                }

                // A separate copy of the link's own position, used as the first endpoint of the
                // link.
                var flywayLogicalPosition1 = new FlywayGridPosition {FlywayXGridPosition = disconnectedEdge.position.FlywayXGridPosition,
                    FlywayYGridPosition = disconnectedEdge.position.FlywayYGridPosition };
                FlywayGridPosition flywayLogicalPosition2; 
                // North is +1 in Y and East is +1 in X; for example, a West link at (2,1) ends at
                // (1,1). An unrecognised direction throws before any tile is added, and the catch
                // below leaves the grid without tiles.
                switch(disconnectedEdge.direction)
                {
                case LinkDirection.North: 
                        flywayLogicalPosition2 = new FlywayGridPosition { FlywayXGridPosition = flywayLogicalPosition1.FlywayXGridPosition,
                            FlywayYGridPosition = flywayLogicalPosition1.FlywayYGridPosition + 1 }; 
                break;
                case LinkDirection.South: 
                        flywayLogicalPosition2 = new FlywayGridPosition { FlywayXGridPosition = flywayLogicalPosition1.FlywayXGridPosition,
                            FlywayYGridPosition = flywayLogicalPosition1.FlywayYGridPosition - 1 }; 
                        break;
                case LinkDirection.East: 
                        flywayLogicalPosition2 = new FlywayGridPosition { FlywayXGridPosition = flywayLogicalPosition1.FlywayXGridPosition+1,
                            FlywayYGridPosition = flywayLogicalPosition1.FlywayYGridPosition }; 
                        break;
                case LinkDirection.West: 
                        flywayLogicalPosition2 = new FlywayGridPosition { FlywayXGridPosition = flywayLogicalPosition1.FlywayXGridPosition - 1,
                            FlywayYGridPosition = flywayLogicalPosition1.FlywayYGridPosition }; 
                        break;
                default:
                    throw new Exception("Invalid edge direction!");
                }

                foreach (var flywayGridPosition in flywayGridPositions)
                {
                    // Each listed position gets its own tile, which shows its Logic_ID whether or
                    // not it touches the link.
                    var flywayWiringForm = new FlywayWiringTop();
                    flywayWiringForm.LogicID = flywayGridPosition.Logic_ID;
                    // Only the tile at the first endpoint gets the flag for the link's own
                    // direction, and other tiles keep their defaults.
                    if (flywayGridPosition.FlywayXGridPosition == flywayLogicalPosition1.FlywayXGridPosition 
                        && flywayGridPosition.FlywayYGridPosition == flywayLogicalPosition1.FlywayYGridPosition)
                    {
                        switch (disconnectedEdge.direction)
                        {
                            case LinkDirection.North: flywayWiringForm.IsNorthConnected = true; break;
                            case LinkDirection.South: flywayWiringForm.IsSouthConnected = true; break;
                            case LinkDirection.East: flywayWiringForm.IsEastConnected = true; break;
                            case LinkDirection.West: flywayWiringForm.IsWestConnected = true; break;
                        }
                        
                    }

                    // This is a separate check rather than an else branch. The tile at the second
                    // endpoint is flagged on the side chosen by direction.Opposite(), so both ends
                    // of the link are marked.
                    if (flywayGridPosition.FlywayXGridPosition == flywayLogicalPosition2.FlywayXGridPosition 
                        && flywayGridPosition.FlywayYGridPosition == flywayLogicalPosition2.FlywayYGridPosition)
                    {
                        switch (disconnectedEdge.direction.Opposite())
                        {
                            case LinkDirection.North: flywayWiringForm.IsNorthConnected = true; break;
                            case LinkDirection.South: flywayWiringForm.IsSouthConnected = true; break;
                            case LinkDirection.East: flywayWiringForm.IsEastConnected = true; break;
                            case LinkDirection.West: flywayWiringForm.IsWestConnected = true; break;
                        }
                    }

                    FlywayWiringGrid.Children.Add(flywayWiringForm);
                    // The row is flipped so that a larger Y sits higher: with gridYSize 3, Y=0
                    // goes to row 2 and Y=2 to row 0. X maps straight to the column.
                    Grid.SetRow(flywayWiringForm, gridYSize - flywayGridPosition.FlywayYGridPosition - 1);
                    Grid.SetColumn(flywayWiringForm, flywayGridPosition.FlywayXGridPosition);
                }
            }
            catch
            {

            }
        }
    }
}
