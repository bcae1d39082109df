using PMCLIB;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace RALVEVIK
{
    /// <summary>
    /// Keeps the state of one layout between calls. Callers feed it through the Input methods and
    /// read the results through the getters and the interface members it implements.
    /// </summary>
    [Serializable]
    class FlywayLayoutValidator : ParamValidator, IFlywayFullSettings, IBorderLayoutInfo, IFlywaysLayoutSettingsInfo
    {
        /// <summary>
        /// Holds the scalar settings, such as the X and Y flyway counts and the origin values. The
        /// constructor registers it in the base class's _validityCheckers list.
        /// </summary>
        private ValidatorV2 _validatorV2;

        /// <summary>
        /// Last accepted layout, with zero-based grid coordinates. It is the same list object the
        /// caller passed to InputFlywayLayout. It is assigned only after every check has passed,
        /// and GetFlywaysGridPositions returns it without copying.
        /// </summary>
        private List<FlywayGridPosition> _flywayGridPositions;
        /// <summary>
        /// One node per flyway from the cluster search. The master comes first with node 0 and
        /// depth 0, then each reached flyway with its depth and its direction path from the master.
        /// InputFlywayLayout writes this field before its later checks, and ValidateProvinceInfo
        /// may replace it with a list that also folds in province flyways.
        /// </summary>
        private List<StatorNodeInfo> _statorClusterNodeInfo;
        /// <summary>
        /// Per-flyway edge data, matched by flwID to Logic_ID. UpdateFlywayEdgeControl fills
        /// edges[0] for north (y+1), edges[1] for east (x+1), edges[2] for south (y-1) and edges[3]
        /// for west (x-1). Border and sync settings are kept on these same edges.
        /// </summary>
        private List<FlywayEdgesInfo> _statorEdgeInfo;
        /// <summary>
        /// Province groupings from the last ValidateProvinceInfo run. The list is empty when the
        /// layout has no province IDs, and this class does not assign it when province support is
        /// off.
        /// </summary>
        private List<ProvinceConfig> _provinceInfo;
        
        private ushort[] _flywayTopology;
        /// <summary>
        /// Set by GenerateTopologyWordsFromGraph to every graph index rotated so that the chosen
        /// master becomes ID 0.
        /// </summary>
        private List<int> _flywayNewIDs;

        /// <summary>
        /// Gate for the getters and CheckAllValidity. Every InputFlywayLayout call sets it to
        /// INVALID at the start and to VALID only at its end, so a failed call also hides a layout
        /// that was accepted earlier.
        /// </summary>
        private VALIDSTATUS _layoutValid;

        /// <summary>
        /// Value passed to InputSyncMode. Only the value 2 makes _isSyncMaster false.
        /// </summary>
        private int _syncMode;

        /// <summary>
        /// Defaults to 240 in the constructor and is read or written only through GridSizemm. The
        /// gap and position math in this class uses PMCConstants.FlywaySizem instead.
        /// </summary>
        private int layoutGridSizemm;

        /// <summary>
        /// Column gaps applied by UpdateFlywayPositions. Each entry's index is the first grid
        /// column pushed right, and gapSize is the shift in metres. _rowGaps works the same way on
        /// rows.
        /// </summary>
        private List<FlywayGapInfo> _columnGaps = new List<FlywayGapInfo>();
        private List<FlywayGapInfo> _rowGaps = new List<FlywayGapInfo>();

        public FlywayLayoutValidator()
        {
            _validatorV2 = new ValidatorV2();
            _validityCheckers.Add(_validatorV2);

            // A new instance starts invalid, so nothing can be read through the getters until a
            // layout is accepted.
            _layoutValid = VALIDSTATUS.INVALID;

            // 32 words, the same size that GenerateTopologyWordsFromGraph produces.
            _flywayTopology = new ushort[32];

            layoutGridSizemm = 240;
        }

        /// <summary>
        /// Accepts the border and sync settings the user made on an edge list. Edge types are first
        /// recomputed from the stored layout, so a border is accepted only on an edge with no
        /// flyway next to it. On success the caller's list itself becomes the stored edge list.
        /// </summary>
        public VALIDSTATUS InputEdgeInfo(List<FlywayEdgesInfo> edgesInfos, out string errMessage)
        {
            errMessage = "";
            try
            {
                // The copy is a new list around the same entries, so the recomputed edge types
                // below land on the caller's edges as well.
                var originalFlyways = edgesInfos.ToList();
                // Throws when no layout has been accepted yet, or when the list length differs
                // from the stored flyway count. Both cases end in the fixed message of the second
                // catch.
                UpdateFlywayEdgeControl(_flywayGridPositions, ref originalFlyways);

                // A border on an edge that touches another flyway is rejected. The
                // InvalidDataException text is passed back to the caller unchanged.
                if (edgesInfos.SelectMany(p => p.edges).Where(x => x.isBorder == true && x.edgeType == EDGETYPE.INNER).Count() > 0)
                {
                    throw new InvalidDataException("Invalid border configuration, all borders must also be outer edges");
                }

                // Stored only after both steps pass. When either step fails, the field keeps the
                // list it held before.
                _statorEdgeInfo = edgesInfos;
                return VALIDSTATUS.VALID;
            }
            catch (InvalidDataException ex)
            {
                errMessage = ex.Message;
                return VALIDSTATUS.INVALID;
            }
            catch (Exception)
            {
                // Any other exception, such as a missing layout or a size mismatch, is reported
                // with this fixed text.
                errMessage = "Could not validate border configuration";
                return VALIDSTATUS.INVALID;
            }
        }

        /// <summary>
        /// Turns every edge of the given border back to NONSYNC. The edges keep their isBorder flag
        /// and borderID, so the border still appears in GetConfiguredBorders. Edge info must
        /// already exist for this call to work.
        /// </summary>
        public void ClearBorderInfo(int borderID)
        {
            ClearSpecificBorderFromList(borderID, ref _statorEdgeInfo);
        }

        private static void ClearSpecificBorderFromList(int borderID, ref List<FlywayEdgesInfo> flywayEdgesList)
        {
            // Flattens the four edges of every flyway and changes only those whose borderID
            // matches. The order of the flyways makes no difference.
            flywayEdgesList.SelectMany(p => p.edges).ToList().Where(x => x.borderID == borderID).ToList().ForEach(s => s.borderSyncType = EDGESYNC.NONSYNC);
        }

        /// <summary>
        /// Returns, in ascending order, each border ID from 0 to 11 that at least one edge marks as
        /// a border. Returns an empty list when no edge info exists yet.
        /// </summary>
        public List<int> GetConfiguredBorders()
        {
            var configuredBorders = new List<int>();

            if (_statorEdgeInfo != null)
            {
                var flattenedEdgeInfo = _statorEdgeInfo.SelectMany(x => x.edges);
                // Only IDs 0 to 11 are probed, so an edge whose border ID lies outside that range
                // is never reported.
                for (int borderID = 0; borderID < 12; borderID++)
                {
                    if (flattenedEdgeInfo.Where(x => x.isBorder == true && x.borderID == borderID).Count() > 0)
                    {
                        configuredBorders.Add(borderID);
                    }
                }
            }

            return configuredBorders;
        }

        private VALIDSTATUS InputXDirectionCount(string xDirectionCount, out string errorMessage)
        {
            // The count goes to the validator as text. The validator decides the allowed range and
            // supplies the error text.
            return _validatorV2.InputData(xDirectionCount, VALIDATIONCMDS.CHECKLAYOUTXEDGELENGTH, out errorMessage);
        }

        private VALIDSTATUS InputYDirectionCount(string yDirectionCount, out string errorMessage)
        {
            return _validatorV2.InputData(yDirectionCount, VALIDATIONCMDS.CHECKLAYOUTYEDGELENGTH, out errorMessage);
        }

        /// <summary>
        /// Runs the full layout check and, on success, stores the layout and its derived data. The
        /// caller's position objects are changed in place: their coordinates are shifted to start
        /// at zero and, when location configuration is on, their metre positions are rewritten. The
        /// gap lists and the search order are optional, and the method returns INVALID with a
        /// message at the first rule that fails.
        /// </summary>
        public VALIDSTATUS InputFlywayLayout(List<FlywayGridPosition> flywayGridPositions, out string errorMessage, bool doNotCheckESID = true, List<FlywayGapInfo> inputColGaps = null, List<FlywayGapInfo> inputRowGaps = null, CLUSTERSEARCHALGORITHM clusterSearchMethod = CLUSTERSEARCHALGORITHM.BREADTHFIRST)
        {
            errorMessage = "";
            // Reset first, so that any early return below leaves the validator invalid even if an
            // earlier layout had been accepted.
            _layoutValid = VALIDSTATUS.INVALID;

            int maxX;
            int maxY;

            //Shift flyway positions, so that the minimum grid position starts at 0
            int minXPos = int.MaxValue;
            // Finds the bounding box of the grid coordinates in one pass. With an empty list the
            // extremes keep their start values, and the call ends either at the size check or in
            // the no-flyway branch below.
            int maxXPos = int.MinValue;
            int minYPos = int.MaxValue;
            int maxYPos = int.MinValue;

            for(int i = 0; i < flywayGridPositions.Count; i++)
            {
                if(flywayGridPositions[i].FlywayXGridPosition < minXPos)
                {
                    minXPos = flywayGridPositions[i].FlywayXGridPosition;
                }

                if (flywayGridPositions[i].FlywayXGridPosition > maxXPos)
                {
                    maxXPos = flywayGridPositions[i].FlywayXGridPosition;
                }

                if (flywayGridPositions[i].FlywayYGridPosition < minYPos)
                {
                    minYPos = flywayGridPositions[i].FlywayYGridPosition;
                }

                if (flywayGridPositions[i].FlywayYGridPosition > maxYPos)
                {
                    maxYPos = flywayGridPositions[i].FlywayYGridPosition;
                }
            }

            // These counts are box widths, not flyway counts. X positions 3, 4 and 5 give minXPos
            // 3, maxXPos 5 and maxX 3, even when some cells in between are empty.
            maxX = (maxXPos - minXPos + 1);
            maxY = (maxYPos - minYPos + 1);

            VALIDSTATUS retStatus;
            // Y is checked only when X has passed. The validator's own message is not passed on,
            // and a failure ends at the generic size message further down.
            retStatus = InputXDirectionCount(maxX.ToString(), out string sizeErrorMessage);
            if(retStatus == VALIDSTATUS.VALID)
            {
                retStatus = InputYDirectionCount(maxY.ToString(), out sizeErrorMessage);
            }

            // The shift happens before the size result is used, so the caller's objects hold
            // zero-based coordinates after this call even if the call later fails. Example: a
            // flyway at (3, 2) with minima (3, 1) becomes (0, 1).
            if (minXPos != 0 || minYPos != 0)
            {
                for (int i = 0; i < flywayGridPositions.Count; i++)
                {
                    flywayGridPositions[i].FlywayXGridPosition -= minXPos;
                    flywayGridPositions[i].FlywayYGridPosition -= minYPos;
                }
            }

            // Occupancy map indexed [x, y]. After the shift every coordinate falls inside it.
            bool[,] flywayLayoutArray = new bool[maxX, maxY];

            if (maxX > 0 && maxY > 0 && retStatus == VALIDSTATUS.VALID)
            {
                try
                {
                    for (int i = 0; i < flywayGridPositions.Count; i++)
                    {
                        // Duplicate positions simply mark the same cell again and are not reported
                        // here.
                        flywayLayoutArray[flywayGridPositions[i].FlywayXGridPosition, flywayGridPositions[i].FlywayYGridPosition] = true;
                    }
                }
                catch
                {
                    // An index outside the map throws, and that is reported as a flyway lying
                    // outside the region.
                    errorMessage = "Some Flyways are located outside the boundaries of the Flyway Layout region";
                    return VALIDSTATUS.INVALID;
                } 

                //Copy the flyway layout array for later usage
                bool[,] flywayLayoutArrayCopy = (bool[,])flywayLayoutArray.Clone();

                // The larger of the two licence limits applies, so a layout passes here if it fits
                // either licence mode. Zero flyways, or more than that limit, go to the error
                // branch at the bottom.
                if (flywayGridPositions.Count > 0 && flywayGridPositions.Count <= System.Math.Max(ConfigurationLimits.LicensedFlywayCountForRealMode, ConfigurationLimits.LicensedFlywayCountForEmulationMode))
                {
                    //Recursively sweep through the layout array to identify a connected stator cluster
                    RecursiveFindFlywayNeighbours(ref flywayLayoutArray, flywayGridPositions[0].FlywayXGridPosition, flywayGridPositions[0].FlywayYGridPosition);

                    //Check for isolated stators
                    for (int x = 0; x < maxX; x++)
                    {
                        // The flood fill from the first flyway has cleared every cell it could
                        // reach through north, south, east and west steps. Any cell still true
                        // therefore belongs to a group not connected to it, and diagonal contact
                        // does not count as a connection.
                        for (int y = 0; y < maxY; y++)
                        {
                            if (flywayLayoutArray[x, y])
                            {
                                errorMessage = "Some Flyways are isolated and not connected to other Flyways";
                                return VALIDSTATUS.INVALID;
                            }
                        }
                    }

                    //Check that only one master node exists
                    if (flywayGridPositions.FindAll(t => t.IsMasterNode == true).Count != 1)
                    {
                        errorMessage = "Please select 1 master stator node";
                        return VALIDSTATUS.INVALID;
                    }

                    // Exactly one master is guaranteed from here on, so FindIndex returns its
                    // position.
                    int masterIndex = flywayGridPositions.FindIndex(t => t.IsMasterNode == true);
                    int masterLogicID = flywayGridPositions[masterIndex].Logic_ID;

                    //Check that the PMC is located next to the master node
                    bool masterStatorLocatedProperly = false;

                    // The master passes if its west cell (x-1, y) is empty, or else if its south
                    // cell (x, y-1) is empty; it fails only when both are occupied. Any master in
                    // column 0 or row 0 passes, because those neighbour cells lie outside the
                    // grid.
                    if (flywayGridPositions.FindIndex(t => t.FlywayXGridPosition == (flywayGridPositions[masterIndex].FlywayXGridPosition - 1) && t.FlywayYGridPosition == flywayGridPositions[masterIndex].FlywayYGridPosition) < 0)
                    {
                        masterStatorLocatedProperly = true;
                    }
                    else if (flywayGridPositions.FindIndex(t => t.FlywayXGridPosition == flywayGridPositions[masterIndex].FlywayXGridPosition && t.FlywayYGridPosition == (flywayGridPositions[masterIndex].FlywayYGridPosition - 1)) < 0)
                    {
                        masterStatorLocatedProperly = true;
                    }

                    if (!masterStatorLocatedProperly)
                    {
                        errorMessage = "The PMC cannot be connected to the Master Flyway. Please select a Flyway with either its West or South ports available for the Master Flyway.";
                        return VALIDSTATUS.INVALID;
                    }

                    // The node tree is built from the untouched copy, because the flood fill above
                    // has cleared flywayLayoutArray. The depth output is not used further here.
                    _statorClusterNodeInfo = CalculateFlywaysClusterDefinition(flywayLayoutArrayCopy, flywayGridPositions, masterLogicID, out int maxDepthZeroBased, clusterSearchMethod);

                    // Null covers four cases: more flyways than the licence limit, flyways the
                    // search could not reach, a depth above MaxFlywayDepthFromMaster, or an
                    // exception during the search.
                    if(_statorClusterNodeInfo == null)
                    {
                        errorMessage = "This Flyway configuration is not currently supported. Please contact Northwind Motion Ltd.";
                        return VALIDSTATUS.INVALID;
                    }

                    // A zone XID of 0 counts as unset and may repeat. Any other value must not
                    // appear on a flyway with a different Logic_ID. Example: XIDs 5, 0, 0, 5 on
                    // Logic IDs 1 to 4 fail at the first flyway.
                    if (PMCompatibility.IsZoneBasedXIDSupported)
                    {
                        foreach (var pos in flywayGridPositions)
                        {
                            if(pos.ZoneXID != 0)
                            {
                                var indexDupZoneXID = flywayGridPositions.FindIndex(t => t.ZoneXID == pos.ZoneXID && t.Logic_ID != pos.Logic_ID);

                                if (indexDupZoneXID >= 0)
                                {
                                    errorMessage = "Duplicate Zone XID detected, please use unique IDs instead";
                                    return VALIDSTATUS.INVALID;
                                }
                            }
                        }
                    }

                    // Three ways of setting metre positions follow: take the gap lists from the
                    // caller, reset to plain grid spacing, or work the gaps out from the metre
                    // positions already on the flyways.
                    if (PMCompatibility.IsFlywayLocationConfigurable)
                    {
                        // Both lists must be given for this path. With only one of them, the code
                        // falls through to the other two cases.
                        if (inputRowGaps != null && inputColGaps != null)
                        {
                            //for integrating with legacy code, just ingest row and column gaps. 
                            //Note, no verification done here, so we can move on

                            _columnGaps = inputColGaps.ToList();
                            _rowGaps = inputRowGaps.ToList();

                            //update positional info
                            UpdateFlywayPositions(ref flywayGridPositions);
                        }
                        else if(flywayGridPositions[0].FlywayXRangeWithGapM < flywayGridPositions[0].FlywayXRangeM / 2.0)
                        {
                            _columnGaps = new List<FlywayGapInfo>();
                            _rowGaps = new List<FlywayGapInfo>();

                            //update positional info
                            UpdateFlywayPositions(ref flywayGridPositions);
                        }
                        else
                        {
                            //Must be decipher the gaps in the row and column
                            //Cannot do it baesed on logic ID since that doesn't indicate any positional info

                            List<FlywayGapInfo> colGaps = new List<FlywayGapInfo>();
                            List<FlywayGapInfo> rowGaps = new List<FlywayGapInfo>();

                            // One entry per distinct X start in metres, in ascending order. When
                            // several flyways share a start, the one with the largest X range is
                            // kept, because GroupBy keeps the first entry of each group in the
                            // sorted order.
                            List<(double FlywayXPositionM, double FlywayXRangeM)> sortedToTheRightX = 
                                flywayGridPositions.Select(x => (x.FlywayXPositionM, x.FlywayXRangeM)).OrderBy(x => x.FlywayXPositionM).
                                ThenByDescending(x => x.FlywayXRangeM).GroupBy(x => x.FlywayXPositionM).
                                Select(x => x.First()).ToList();

                            // Distinct Y starts in ascending order. Unlike X, no range is kept, so
                            // the row spacing below assumes flyways of the plain size.
                            List<double> sortedToTheBottomY =
                                flywayGridPositions.Select(x => x.FlywayYPositionM).Distinct().OrderBy(x => x).ToList();

                            for (int i = 1; i < sortedToTheRightX.Count; i++)
                            { 
                                // The gap between two neighbouring columns is the next start minus
                                // the point where the previous column ends. Example: a previous
                                // start of 0.0 with range 0.24 and a next start of 0.25 give 0.01,
                                // recorded as a gap before entry i. Abs makes an overlap count as
                                // a gap too.
                                double deltaX = System.Math.Abs(sortedToTheRightX[i].FlywayXPositionM - sortedToTheRightX[i - 1].FlywayXPositionM - sortedToTheRightX[i - 1].FlywayXRangeM);

                                // Differences of up to 0.1 mm are treated as rounding, not as a
                                // gap.
                                if (deltaX > 0.0001)
                                {
                                    colGaps.Add(new FlywayGapInfo { index = i, gapSize = deltaX });
                                }
                            }

                            // A layout that does not start at X 0 gets a gap at index 0 equal to
                            // its lowest start. That gap shifts every column right by the same
                            // amount.
                            if(sortedToTheRightX.Select(x => x.FlywayXPositionM).Min() > 0.0)
                            {
                                colGaps.Add(new FlywayGapInfo { index = 0, gapSize = sortedToTheRightX.Select(x => x.FlywayXPositionM).Min() });
                            }

                            // Same leading offset for rows, taken from the lowest Y start.
                            if (sortedToTheBottomY.Min() > 0.0)
                            {
                                rowGaps.Add(new FlywayGapInfo { index = 0, gapSize = sortedToTheBottomY.Min() });
                            }

                            // The trailing space after the last column comes from the X
                            // range-with-gap of the first flyway found in that column, and it is
                            // kept only if it is at least minGapSize. Its index is one past the
                            // last column, so AddColumnGap moves nothing and only widens that last
                            // column.
                            int maxXIndex = flywayGridPositions.Select(x => x.FlywayXGridPosition).Max();
                            var maxXFlyway = flywayGridPositions.Where(x => x.FlywayXGridPosition == maxXIndex).First();

                            if (maxXFlyway.FlywayXRangeWithGapM - PMCConstants.FlywaySizem >= ConfigurationLimits.minGapSize)
                            {
                                colGaps.Add(new FlywayGapInfo { index = maxXIndex + 1, gapSize = maxXFlyway.FlywayXRangeWithGapM - PMCConstants.FlywaySizem });
                            }

                            int maxYIndex = flywayGridPositions.Select(x => x.FlywayYGridPosition).Max();

                            var maxYFlyway = flywayGridPositions.Where(x => x.FlywayYGridPosition == maxYIndex).First();

                            // Same trailing rule for the top row, using the Y range-with-gap of
                            // the first flyway in that row.
                            if (maxYFlyway.FlywayYRangeWithGapM - PMCConstants.FlywaySizem >= ConfigurationLimits.minGapSize)
                            {
                                rowGaps.Add(new FlywayGapInfo { index = maxYIndex + 1, gapSize = maxYFlyway.FlywayYRangeWithGapM - PMCConstants.FlywaySizem });
                            }

                            for (int i = 1; i < sortedToTheBottomY.Count; i++)
                            {
                                // Rows use PMCConstants.FlywaySizem as the height of the previous
                                // row, so each gap is the difference between starts minus one
                                // flyway size.
                                double deltaY = System.Math.Abs(sortedToTheBottomY[i] - sortedToTheBottomY[i - 1] - PMCConstants.FlywaySizem);

                                if(deltaY > 0.0001)
                                {
                                    rowGaps.Add(new FlywayGapInfo { index = i, gapSize = deltaY});
                                }
                            }

                            // The inferred gaps replace the stored ones. Positions are then
                            // rebuilt from the grid and these gaps, so small offsets in the input
                            // metre positions do not survive.
                            _columnGaps = colGaps;
                            _rowGaps = rowGaps;

                            //update positional info
                            UpdateFlywayPositions(ref flywayGridPositions);
                        }
                    }
                }
                else
                {
                    //Return an error due to lack of flyways and bail
                    if (flywayGridPositions.Count <= 0)
                    {
                        // Reached when the count is zero or above the larger licence limit.
                        errorMessage = "No Flyways are selected";
                    }
                    else
                    {
                        errorMessage = "This PMC is currently licensed to support up to " + System.Math.Max(ConfigurationLimits.LicensedFlywayCountForRealMode, ConfigurationLimits.LicensedFlywayCountForEmulationMode).ToString() + " Flyways. For using additional Flyways, please contact support@northwind-motion.example";
                    }

                    return VALIDSTATUS.INVALID;
                }
            }
            else
            {
                //Return an error due to size
                errorMessage = "Flyway Layout has the wrong size in the X or Y direction";
                return VALIDSTATUS.INVALID;
            }

            //Check to see if there are changes in the flyway layout
            bool flywayLayoutChanged = false;

            // Change detection compares grid positions only, paired by Logic_ID order. A changed
            // count also counts as a change, while a new master, province or zone ID on its own
            // does not. Anonymous types compare by value, so SequenceEqual matches equal
            // coordinates.
            if (_flywayGridPositions == null)
            {
                flywayLayoutChanged = true;
            }
            else
            {
                var oldPos = _flywayGridPositions.OrderBy(x => x.Logic_ID).Select(x => new
                        {
                            x = x.FlywayXGridPosition,
                            y = x.FlywayYGridPosition
                        }
                    );

                var newPos = flywayGridPositions.OrderBy(x => x.Logic_ID).Select(x => new
                {
                    x = x.FlywayXGridPosition,
                    y = x.FlywayYGridPosition
                }
                    );

                flywayLayoutChanged = !oldPos.SequenceEqual(newPos);
            }

            // Province checks run only when the platform supports them; otherwise _provinceInfo
            // keeps whatever it held. On failure the message comes from ValidateProvinceInfo, and
            // the positions and edges are not stored, although _statorClusterNodeInfo was already
            // written above.
            if (PMCompatibility.IsFlywayProvinceAvailable)
            {
                if (ValidateProvinceInfo(flywayGridPositions, _statorClusterNodeInfo, (bool[,])flywayLayoutArray.Clone(), out errorMessage, clusterSearchMethod) != VALIDSTATUS.VALID)
                {
                    return VALIDSTATUS.INVALID;
                }
            }

            // Only here, after every check has passed, do the positions become the stored layout
            // and the layout become readable.
            _flywayGridPositions = flywayGridPositions;
            _layoutValid = VALIDSTATUS.VALID;

            // Edge info is rebuilt when the grid has moved or when none exists. Otherwise the
            // existing border and sync settings are kept, because the edges still match the grid.
            // A serialized clone is what gets stored.
            if (flywayLayoutChanged || _statorEdgeInfo == null)
            {
                _statorEdgeInfo = DataClassExtensionMethods.CloneObjectSerializable<List<FlywayEdgesInfo>>(GenerateNewFlywayEdges(flywayGridPositions));
            }

            return VALIDSTATUS.VALID;
        }

        /// <summary>
        /// Shifts the given positions in place so that the smallest X and Y become 0, and returns
        /// the same list. Example: X values 2 and 4 become 0 and 2. An empty list throws from Min.
        /// </summary>
        private IList<FlywayGridPosition> GetMinGrid(IList<FlywayGridPosition> layoutGrid)
        {
            var minXIndex = layoutGrid.Select(x => x.FlywayXGridPosition).Min();
            var minYIndex = layoutGrid.Select(x => x.FlywayYGridPosition).Min();

            foreach (var fp in layoutGrid)
            {
                fp.FlywayXGridPosition -= minXIndex;
                fp.FlywayYGridPosition -= minYIndex;
            }

            return layoutGrid;
        }

        private bool[,] GetProvinceMap(IList<FlywayGridPosition> layoutGrid, int provID)
        {
            // Works on a serialized clone, so the caller's coordinates are not shifted. The
            // resulting map is true where a flyway carries provID.
            var minGrid = DataClassExtensionMethods.CloneObjectSerializable<IList<FlywayGridPosition>>(layoutGrid);
            minGrid = GetMinGrid(minGrid);
            return GenerateBooleanFlwMap(minGrid, provID);
        }

        /// <summary>
        /// Checks the provinces and rebuilds the node tree with them. The main part, province 0,
        /// must be connected to the master through its own flyways. Each other province must be
        /// connected and small enough, and it is attached to the main tree through one capital
        /// flyway next to the main part. statorGrid must be the full-layout tree. On success
        /// _provinceInfo and _statorClusterNodeInfo are replaced.
        /// </summary>
        public VALIDSTATUS ValidateProvinceInfo(List<FlywayGridPosition> layoutGrid, List<StatorNodeInfo> statorGrid, bool[,] flwMap, out string errMsg, CLUSTERSEARCHALGORITHM clusterSearchMethod)
        {
            errMsg = "";

            try
            {
                //Check master flyway has no province ID
                var masterFlw = layoutGrid.Where(x => x.IsMasterNode).First();

                if (masterFlw.ProvinceID != 0)
                {
                    throw new InvalidInputDataException("Master flyway cannot be configured as a province!");
                }

                // Map over the whole layout, true only for province 0 flyways. After flooding from
                // the master, any cell still true is a main flyway that can reach the master only
                // by crossing province flyways.
                var masterFlwMap = GenerateBooleanFlwMap(layoutGrid, 0);
                RecursiveFindFlywayNeighbours(ref masterFlwMap, masterFlw.FlywayXGridPosition, masterFlw.FlywayYGridPosition);

                if (masterFlwMap.Cast<bool>().ToList().Contains(true))
                {
                    throw new InvalidInputDataException("The main flyway configuration cannot have flyways that are seperated by province flyways.");
                }

                // Each non-zero province ID once, in order of first appearance.
                var provinceIDs = layoutGrid.Select(x => x.ProvinceID).Distinct().Except(new List<int> { 0 }).ToList();

                List<ProvinceConfig> provPropList = new List<ProvinceConfig>();
                // Clones of the main flyways, shifted so that their own bounding box starts at 0.
                // The layout's objects are left untouched.
                var mainConfigFlws = layoutGrid.Where(x => x.ProvinceID == 0).Select(x => DataClassExtensionMethods.CloneObjectSerializable<FlywayGridPosition>(x)).ToList();
                mainConfigFlws = GetMinGrid(mainConfigFlws).ToList();

                // GetProvinceMap clones and shifts again. Since mainConfigFlws already start at 0,
                // the map uses the same frame as mainConfigFlws.
                var mainFlwMap = GetProvinceMap(mainConfigFlws, 0);

                // Node tree of the main part alone, rooted at the master. Capitals are hung off
                // nodes of this tree, and province nodes are appended to it.
                var mainFlwStatorConfig = CalculateFlywaysClusterDefinition(mainFlwMap, mainConfigFlws, masterFlw.Logic_ID, out _, clusterSearchMethod);

                // Without provinces, the tree from InputFlywayLayout stays as it is and the
                // province list becomes empty.
                if (!provinceIDs.Any())
                {
                    _provinceInfo = new List<ProvinceConfig>();
                    return VALIDSTATUS.VALID;
                }

                foreach (var provinceID in provinceIDs)
                {
                    // Clones of this province's flyways, still in layout coordinates at this
                    // point.
                    var provFlws = layoutGrid.Where(x => x.ProvinceID == provinceID).Select(x => DataClassExtensionMethods.CloneObjectSerializable<FlywayGridPosition>(x)).ToList();

                    var provFlowMap = GetProvinceMap(provFlws, provinceID);
                    // The map is cloned because the flood fill below clears the copy, while
                    // provFlowMap must stay intact for the province's own tree.
                    var provFlwMap = DataClassExtensionMethods.CloneObjectSerializable<bool[,]>(provFlowMap);

                    // A province with more than 21 flyways is rejected before any search.
                    if(provFlws.Count > 21)
                    {
                        throw new InvalidInputDataException("The defined province is too large, please reduce the number of province flyways selected.");
                    }

                    // The first province flyway is the flood start. Its coordinates are translated
                    // into the map's shifted frame by subtracting the province minima.
                    RecursiveFindFlywayNeighbours(ref provFlwMap, provFlws[0].FlywayXGridPosition - provFlws.Min(x => x.FlywayXGridPosition), provFlws[0].FlywayYGridPosition - provFlws.Min(x => x.FlywayYGridPosition));

                    if (provFlwMap.Cast<bool>().Contains(true))
                    {
                        throw new InvalidInputDataException("All flyways of a province must be connected to each other.");
                    }

                    // Nodes from the full-layout tree for this province's flyways, matched by
                    // Logic ID. The depths and paths of these nodes are overwritten further down.
                    var provFlwStators = provFlws.Join(statorGrid,
                        flwPt => flwPt.Logic_ID,
                        flwStator => flwStator.LogicID,
                        (flwPt, flwStator) => flwStator);
                    // Deepest first, so FindProvinceMaster starts from the flyway with the longest
                    // path from the master.
                    var provFlwStatorsByDepth = provFlwStators.OrderByDescending(x => x.DepthFromMaster);

                    // The capital is the province flyway next to the main part, found by walking
                    // back along the deepest node's path. parentDir is the step from its main
                    // neighbour into it.
                    var provinceCapital = FindProvinceMaster(provFlwStatorsByDepth, layoutGrid, out var parentDir);

                    var capitalStator = provFlwStators.Where(x => x.LogicID == provinceCapital.Logic_ID).First();

                    // The main neighbour is found from the capital by reversing parentDir.
                    var provCapitalParent = GetParentFromDirection(parentDir, provinceCapital, layoutGrid);
                    // The neighbour is looked up in the main-only tree, so the capital's depth and
                    // path continue a route that passes through main flyways only.
                    var capitalParentStator = mainFlwStatorConfig.Where(x => x.LogicID == provCapitalParent.Logic_ID).First();

                    // The capital hangs one step below its main neighbour: it takes the
                    // neighbour's depth plus 1 and the neighbour's path with parentDir appended.
                    // Example: a neighbour at depth 2 with path [EAST, NORTH] and parentDir EAST
                    // gives depth 3 with path [EAST, NORTH, EAST].
                    capitalStator.DepthFromMaster = capitalParentStator.DepthFromMaster + 1;
                    capitalStator.PathDescription = DataClassExtensionMethods.CloneObjectSerializable<byte[]>(capitalParentStator.PathDescription);
                    capitalStator.PathDescription[capitalStator.DepthFromMaster - 1] = (byte)parentDir;
                    // Node IDs in this list are Logic ID minus 1. The master is swapped to 0 at
                    // the end.
                    capitalStator.NodeIDZeroBased = capitalStator.LogicID - 1;

                    // Only now are the province clones shifted, so the province tree below uses
                    // the same frame as provFlowMap.
                    provFlws = GetMinGrid(provFlws).ToList();
                    
                    // The province's own tree is rooted at the capital. Its node IDs follow Logic
                    // ID minus 1, except that Logic ID 1 takes the master's Logic ID minus 1,
                    // matching the swap at the end. Example: with master Logic ID 5, the flyway
                    // with Logic ID 1 gets node 4.
                    var provStatorConfig = CalculateFlywaysClusterDefinition(provFlowMap, provFlws.ToList(), provinceCapital.Logic_ID, out var maxStep, clusterSearchMethod);
                    provStatorConfig.ForEach(x => x.NodeIDZeroBased = ((x.LogicID - 1) != 0) ? x.LogicID - 1 : masterFlw.Logic_ID - 1);

                    // A province whose deepest step from the capital exceeds MaxProvinceSteps is
                    // rejected with the same message as the size limit.
                    if (maxStep > ConfigurationLimits.MaxProvinceSteps)
                    {
                        throw new InvalidInputDataException("The defined province is too large, please reduce the number of province flyways selected.");
                    }

                    //create provinfo
                    provPropList.Add(new ProvinceConfig 
                    { 
                        provinceID = provinceID, 
                        provinceType = provFlws.FirstOrDefault()?.ProvinceType ?? SECTORTYPE.POWER,
                        provinceMasterInfo = capitalStator,
                        linkInfo = provStatorConfig.ToList()
                    });

                    // In the main tree, every flyway of the province takes the capital's depth and
                    // a copy of its path, so all of them sit at the capital's place. The route
                    // inside the province is kept only in linkInfo.
                    foreach (var stator in provFlwStators)
                    {
                        stator.DepthFromMaster = capitalStator.DepthFromMaster;
                        stator.PathDescription = capitalStator.PathDescription.ToArray();
                    }

                    // Appended after the main nodes, so the main tree now covers every flyway.
                    mainFlwStatorConfig.AddRange(provFlwStators);
                }

                // Stored as a copy of the list.
                _provinceInfo = provPropList.ToList();
                // Every node ID restarts from Logic ID minus 1, replacing the discovery order the
                // searches gave.
                mainFlwStatorConfig.ForEach(x => x.NodeIDZeroBased = x.LogicID - 1);

                //normalize the logic IDs again (master is 0 index)
                var masterStat = mainFlwStatorConfig.Where(x => x.DepthFromMaster == 0).First();
                // This is the node with Logic ID 1, whose slot 0 the master takes over. The pair
                // swap gives the master node 0 and gives this node the master's old ID. Example:
                // master Logic ID 3 holds 2, so it becomes 0 and Logic ID 1 becomes 2. When the
                // master is Logic ID 1, both names refer to the same node and it ends at 0.
                var owner0Stat = mainFlwStatorConfig.Where(x => x.LogicID == 1).First();

                (masterStat.NodeIDZeroBased, owner0Stat.NodeIDZeroBased) = (0, masterStat.NodeIDZeroBased);

                _statorClusterNodeInfo = mainFlwStatorConfig.ToList();
            }
            catch (InvalidInputDataException ex)
            {
                // Only InvalidInputDataException becomes an error message; other exceptions go to
                // the caller.
                errMsg = ex.What();
                return VALIDSTATUS.INVALID;
            }

            return VALIDSTATUS.VALID;
        }

        private void CheckProvinceNeighbors(List<FlywayGridPosition> layoutInfo)
        {
            // Throws when a province flyway touches a flyway of a different non-zero province.
            // Province 0 may border any province.
            foreach (var flyway in layoutInfo)
            {
                var neighbors = GetNeighbours(layoutInfo, flyway);

                if(flyway.ProvinceID != 0 && neighbors.Any(x => x.ProvinceID != 0 && x.ProvinceID != flyway.ProvinceID))
                {
                    throw new InvalidInputDataException("Flyways with different province ID cannot be next to each other in the layout.");
                }
            }
        }

        private List<FlywayGridPosition> GetNeighbours(List<FlywayGridPosition> layoutInfo, FlywayGridPosition pos)
        {
            // Returns the occupied cells among west, south, east and north, in that order, with
            // empty ones dropped, so the result has zero to four entries.
            int xPos = pos.FlywayXGridPosition;
            int yPos = pos.FlywayYGridPosition;

            var neighFlws = new List<FlywayGridPosition>
            {
                layoutInfo.FirstOrDefault(x => x.FlywayXGridPosition == (xPos - 1) && x.FlywayYGridPosition == yPos),
                layoutInfo.FirstOrDefault(x => x.FlywayXGridPosition == xPos && x.FlywayYGridPosition == (yPos - 1)),
                layoutInfo.FirstOrDefault(x => x.FlywayXGridPosition == (xPos + 1) && x.FlywayYGridPosition == yPos),
                layoutInfo.FirstOrDefault(x => x.FlywayXGridPosition == xPos && x.FlywayYGridPosition == (yPos + 1)),
            };

            return neighFlws.Where(x => x != null).ToList();
        }

        private bool[,] GenerateBooleanFlwMap(IList<FlywayGridPosition> layoutInfo, int provinceID)
        {
            // The map is sized to the largest coordinates plus one, so the input must already be
            // zero-based with no negative coordinates. An empty list throws from Max.
            var maxXCount = layoutInfo.Select(x => x.FlywayXGridPosition).Max();
            var maxYCount = layoutInfo.Select(x => x.FlywayYGridPosition).Max();
            bool[,] flwMap = new bool[(maxXCount + 1), (maxYCount + 1)];

            for (int i = 0; i < layoutInfo.Count; i++)
            {
                int xPos = layoutInfo[i].FlywayXGridPosition;
                int yPos = layoutInfo[i].FlywayYGridPosition;

                // A cell is true only if a flyway with the given province ID sits there. Empty
                // cells and cells of other provinces stay false.
                flwMap[xPos, yPos] = layoutInfo[i].ProvinceID == provinceID;
            }

            return flwMap;
        }

        private FlywayGridPosition GetParentFromDirection(FLWPATHDIRECTION direction, FlywayGridPosition child, IEnumerable<FlywayGridPosition> layoutGrid)
        {
            // direction is the step from parent to child as stored in a node path, so the parent
            // is found on the opposite side: EAST means the parent is at x-1, and NORTH means it
            // is at y-1. First throws when no flyway is there.
            int xPos = child.FlywayXGridPosition;
            int yPos = child.FlywayYGridPosition;

            switch (direction)
            {
                case FLWPATHDIRECTION.EAST:
                    return layoutGrid.Where(x => x.FlywayXGridPosition == xPos - 1 && x.FlywayYGridPosition == yPos).First();
                case FLWPATHDIRECTION.NORTH:
                    return layoutGrid.Where(x => x.FlywayXGridPosition == xPos && x.FlywayYGridPosition == yPos - 1).First();
                case FLWPATHDIRECTION.WEST:
                    return layoutGrid.Where(x => x.FlywayXGridPosition == xPos + 1 && x.FlywayYGridPosition == yPos).First();
                case FLWPATHDIRECTION.SOUTH:
                    return layoutGrid.Where(x => x.FlywayXGridPosition == xPos && x.FlywayYGridPosition == yPos + 1).First();
                default:
                    throw new Exception("Unkown flyway path direction");
            }
        }

        private bool TryGetParentFromDirection(FLWPATHDIRECTION direction, FlywayGridPosition child, IEnumerable<FlywayGridPosition> layoutGrid, out FlywayGridPosition parent)
        {
            // Same lookup, but a missing parent is reported by returning false instead of
            // throwing; parent is then the default value.
            int xPos = child.FlywayXGridPosition;
            int yPos = child.FlywayYGridPosition;
            IEnumerable<FlywayGridPosition> parentList;

            switch (direction)
            {
                case FLWPATHDIRECTION.EAST:
                    parentList = layoutGrid.Where(x => x.FlywayXGridPosition == xPos - 1 && x.FlywayYGridPosition == yPos);
                    break;
                case FLWPATHDIRECTION.NORTH:
                    parentList = layoutGrid.Where(x => x.FlywayXGridPosition == xPos && x.FlywayYGridPosition == yPos - 1);
                    break;
                case FLWPATHDIRECTION.WEST:
                    parentList = layoutGrid.Where(x => x.FlywayXGridPosition == xPos + 1 && x.FlywayYGridPosition == yPos);
                    break;
                case FLWPATHDIRECTION.SOUTH:
                    parentList = layoutGrid.Where(x => x.FlywayXGridPosition == xPos && x.FlywayYGridPosition == yPos + 1);
                    break;
                default:
                    throw new Exception("Unkown flyway path direction");
            }

            parent = parentList.FirstOrDefault();

            return parentList.Any();
        }

        public FlywayGridPosition FindProvinceMaster(IEnumerable<StatorNodeInfo> provFlwLinks, List<FlywayGridPosition> layoutGrid, out FLWPATHDIRECTION masterParentDir)
        {
            //assume the flyway with the largest stator step count is at the boundary of this province
            var nextFurthestFlw = provFlwLinks.First();
            // Walks back along the path of the first, deepest node toward the master. While the
            // parent is in the same province, the walk moves to it. At the first main flyway it
            // returns the current province flyway and the step direction. If the parent belongs to
            // another province, it checks all four sides of the current flyway for a main flyway
            // instead. Throws if the path runs out without finding one.
            var provPath = nextFurthestFlw.PathDescription;
            var provID = layoutGrid.Where(x => x.Logic_ID == nextFurthestFlw.LogicID).First().ProvinceID;

            // step indexes the last direction in the path, the one that led into this flyway.
            var step = nextFurthestFlw.DepthFromMaster - 1;
            var parentCandidate = layoutGrid.Where(x => x.Logic_ID == nextFurthestFlw.LogicID).First();

            while (step >= 0)
            {
                // Example: a path [EAST, EAST, NORTH] at depth 3 starts with NORTH and looks for
                // the parent at y-1, then takes EAST and looks at x-1.
                var currDir = provPath[step];
                var parentLocation = GetParentFromDirection((FLWPATHDIRECTION)currDir, parentCandidate, layoutGrid);

                if (parentLocation.ProvinceID == provID)
                {
                    parentCandidate = parentLocation;
                }
                else if (parentLocation.ProvinceID == 0)
                {
                    masterParentDir = (FLWPATHDIRECTION)currDir;
                    return parentCandidate;
                }
                else
                {
                    // Enum.GetValues gives the directions in ascending numeric order, and the
                    // first side with a main flyway is used.
                    foreach (FLWPATHDIRECTION dir in Enum.GetValues(typeof(FLWPATHDIRECTION))) 
                    {
                        if(TryGetParentFromDirection(dir, parentCandidate, layoutGrid, out var parentFlw) && parentFlw.ProvinceID == 0)
                        {
                            masterParentDir = dir;
                            return parentCandidate;
                        }
                    }
                }

                // If no side matched, the walk continues with the next earlier step from the same
                // flyway.
                step--;
            }

            throw new Exception("Could not find province master flyway correctly, something went wrong!");
        }

        public void InputSyncMode(int syncMode)
        {
            // Stored for the border checks, so it should be set before ValidateAllStoredBorders is
            // called.
            _syncMode = syncMode;
        }

        private bool _isSyncMaster
        {
            get
            {
                // Mode 2 is a sync slave. Every other value, including the default 0, counts as
                // master.
                return _syncMode != 2;
            }
        }

        /// <summary>
        /// Responsible for determining if a valid configuration exists for the sync borders
        /// </summary>
        public VALIDSTATUS ValidateAllStoredBorders(out string errMsg)
        {
            errMsg = "";
            try
            {

                // A master may have no SYNCSOURCE edge, and a slave must have exactly one. Edges
                // are counted, not border IDs, so two SYNCSOURCE edges with the same border ID
                // fail the slave rule.
                var syncBorderIDs = (_statorEdgeInfo.SelectMany(x => x.edges).Where(x => x.borderSyncType == EDGESYNC.SYNCSOURCE)).Select(x => x.borderID);

                if (_isSyncMaster)
                {
                    if (syncBorderIDs.Count() > 0)
                    {
                        throw new InvalidDataException("Invalid border configuration, since this PMC is set as sync master, please ensure all border configurations have no sync sources");
                    }
                }
                else
                {
                    if (syncBorderIDs.Count() != 1)
                    {
                        throw new InvalidDataException("Invalid border configuration, since this PMC is set as sync slave, please ensure one of the borders has an synchronization edge");
                    }
                }

                return VALIDSTATUS.VALID;
            }
            catch (InvalidDataException ex)
            {
                errMsg = ex.Message;
                return VALIDSTATUS.INVALID;
            }
            catch (Exception)
            {
                // Any other failure, such as having no edge info yet, returns INVALID with an
                // empty message.
                return VALIDSTATUS.INVALID;
            }
        }

        public void RegenerateFlywayEdges()
        {
            // Rebuilds edge info from the stored layout and drops all border and sync settings.
            // Does nothing before a layout has been accepted.
            if (_flywayGridPositions != null)
            {
                _statorEdgeInfo = GenerateNewFlywayEdges(_flywayGridPositions);
            }
        }

        private List<FlywayEdgesInfo> GenerateNewFlywayEdges(List<FlywayGridPosition> flywayGridPositions)
        {
            // One entry per flyway in list order, tagged with its Logic_ID, then filled with inner
            // and outer edge types.
            List<FlywayEdgesInfo> edgesInfos = new List<FlywayEdgesInfo>();

            for (int i = 0; i < flywayGridPositions.Count(); i++)
            {
                edgesInfos.Add(new FlywayEdgesInfo());
                edgesInfos[i].flwID = flywayGridPositions[i].Logic_ID;
            }

            UpdateFlywayEdgeControl(flywayGridPositions, ref edgesInfos);

            return edgesInfos;
        }

        private void UpdateFlywayEdgeControl(List<FlywayGridPosition> flywayGridPositions, ref List<FlywayEdgesInfo> edgesInfos)
        {
            // Sets each flyway's four edge types from the given grid: OUTER where no flyway sits
            // next to that side, INNER otherwise. Entries are matched by flwID to Logic_ID, and
            // First throws when a flyway has no entry.
            if (edgesInfos.Count() != flywayGridPositions.Count())
            {
                throw new Exception("Flyway grid positions and flway edges info size mismatch!");
            }

            // The padded map lets the code read the neighbour on every side without bounds checks.
            var flywayMap = ConvertGridListToMatrixWithPadding(flywayGridPositions);

            foreach (FlywayGridPosition flyway in flywayGridPositions)
            {
                var edgesInfo = edgesInfos.Where(x => x.flwID == flyway.Logic_ID).First();

                // Grid coordinates move by 1 into the padded map.
                int mapCenterX = flyway.FlywayXGridPosition + 1;
                int mapCenterY = flyway.FlywayYGridPosition + 1;

                if(flywayMap[mapCenterX, mapCenterY + 1] == 0)
                {
                    edgesInfo.edges[0].edgeType = EDGETYPE.OUTER;
                }
                else
                {
                    edgesInfo.edges[0].edgeType = EDGETYPE.INNER;
                }

                if (flywayMap[mapCenterX, mapCenterY - 1] == 0)
                {
                    edgesInfo.edges[2].edgeType = EDGETYPE.OUTER;
                }
                else
                {
                    edgesInfo.edges[2].edgeType = EDGETYPE.INNER;
                }

                if (flywayMap[mapCenterX - 1, mapCenterY] == 0)
                {
                    edgesInfo.edges[3].edgeType = EDGETYPE.OUTER;
                }
                else
                {
                    edgesInfo.edges[3].edgeType = EDGETYPE.INNER;
                }

                if (flywayMap[mapCenterX + 1, mapCenterY] == 0)
                {
                    edgesInfo.edges[1].edgeType = EDGETYPE.OUTER;
                }
                else
                {
                    edgesInfo.edges[1].edgeType = EDGETYPE.INNER;
                }
            }
        }

        private int[,] ConvertGridListToMatrixWithPadding(List<FlywayGridPosition> flywayGridPositions)
        {
            // Builds a 0/1 map with a one-cell empty border on every side. Example: a largest X of
            // 2 gives width 5, with flyways in columns 1 to 3 and empty columns 0 and 4.
            // Coordinates must be zero-based.
            var maxXCount = flywayGridPositions.Select(x => x.FlywayXGridPosition).Max();
            var maxYCount = flywayGridPositions.Select(x => x.FlywayYGridPosition).Max();

            int[,] map = new int[maxXCount + 3, maxYCount + 3];

            foreach (FlywayGridPosition flyway in flywayGridPositions)
            {
                map[flyway.FlywayXGridPosition + 1, flyway.FlywayYGridPosition + 1] = 1;
            }

            return map;
        }

        private void RecursiveFindFlywayNeighbours(ref bool[,] flywayArray, int startingX, int startingY)
        {
            // Flood fill: clears the start cell and recurses into each of the four neighbours that
            // is still true. On return, every cell connected to the start is false and all other
            // cells are untouched. Recursion depth can reach the number of connected cells. Any
            // exception, such as a start outside the array, ends the fill quietly.
            try
            {
                // The cell is cleared before its neighbours are visited, which stops the recursion
                // from coming back to it.
                flywayArray[startingX, startingY] = false;

                int flywayArrayUBoundX = flywayArray.GetUpperBound(0);
                int flywayArrayUBoundY = flywayArray.GetUpperBound(1);

                if (startingX > 0 && flywayArray[startingX - 1, startingY])
                {
                    RecursiveFindFlywayNeighbours(ref flywayArray, startingX - 1, startingY);
                }

                if (startingX < flywayArrayUBoundX && flywayArray[startingX + 1, startingY])
                {
                    RecursiveFindFlywayNeighbours(ref flywayArray, startingX + 1, startingY);
                }

                if (startingY > 0 && flywayArray[startingX, startingY - 1])
                {
                    RecursiveFindFlywayNeighbours(ref flywayArray, startingX, startingY - 1);
                }

                if (startingY < flywayArrayUBoundY && flywayArray[startingX, startingY + 1])
                {
                    RecursiveFindFlywayNeighbours(ref flywayArray, startingX, startingY + 1);
                }
            }
            catch (Exception)
            {
                return;
            }
        }

        /// <summary>
        /// Graph node for the topology-word search. FlywayID equals the node's index in the graph
        /// list, and the code relies on that whenever it indexes the list by ID.
        /// </summary>
        [Serializable]
        private class NodeInfo
        {
            /// <summary>
            /// Neighbour IDs by side: 0 north, 1 east, 2 south, 3 west, with -1 where there is no
            /// link.
            /// </summary>
            public int[] connectionsArray;

            /// <summary>
            /// Candidate (branch head, depth) pairs. A single entry means the node's branch is
            /// settled.
            /// </summary>
            public List<ParentBranchInfo> PossibleParentBranchID;
            /// <summary>
            /// IDs of nodes linked to this one as their parent, in link order.
            /// GenerateTopologyWordsFromGraph reads them by position.
            /// </summary>
            public List<int> ChildrenFlyways;

            public NodeInfo()
            {
                connectionsArray = new int[4];
                NorthConnection = -1;
                SouthConnection = -1;
                EastConnection = -1;
                WestConnection = -1;
                FlywayID = -1;
                ParentID = -1;
                ParentBranchID = -1;
                SearchDepth = -1;
                IsMaster = false;
                IsBranchHead = false;
                RelativeToParentLocation = -1;
                PossibleParentBranchID = new List<ParentBranchInfo>();
                ChildrenFlyways = new List<int>();
            }

            public bool IsConnectedTo(int flywayID)
            {
                for (int i = 0; i < 4; i++)
                {
                    if (connectionsArray[i] == flywayID)
                    {
                        return true;
                    }
                }
                return false;
            }

            public int ConnectionDirection(int flywayID)
            {
                // Returns the side opposite the slot that holds flywayID, which is this node's
                // side as seen from that neighbour. Example: a neighbour in the north slot gives
                // 2, meaning this node lies south of it. Returns -1 when the node is not linked to
                // flywayID.
                for (int i = 0; i < 4; i++)
                {
                    if (connectionsArray[i] == flywayID)
                    {
                        switch (i)
                        {
                            case 0:
                                return 2;
                            case 1:
                                return 3;
                            case 2:
                                return 0;
                            case 3:
                                return 1;
                            default:
                                return -1;
                        }
                    }
                }
                return -1;
            }

            public int FlywayID { get; set; }
            public int NorthConnection { get { return connectionsArray[0]; } set { connectionsArray[0] = value; } }
            public int SouthConnection { get { return connectionsArray[2]; } set { connectionsArray[2] = value; } }
            public int EastConnection { get { return connectionsArray[1]; } set { connectionsArray[1] = value; } }
            public int WestConnection { get { return connectionsArray[3]; } set { connectionsArray[3] = value; } }

            /// <summary>
            /// Number of sides with a link, from 0 to 4.
            /// </summary>
            public int ConnectionsCount { get { int connectionCount = 0; for (int i = 0; i < 4; i++) { if (connectionsArray[i] >= 0) { connectionCount++; } } return connectionCount; } }

            public void RemoveFlywayLink(int flywayID)
            {
                // Clears every side that links to the given ID.
                for (int i = 0; i < 4; i++)
                {
                    if (connectionsArray[i] == flywayID)
                    {
                        connectionsArray[i] = -1;
                    }
                }
            }

            /// <summary>
            /// Per-pass state for MarkChildrenWithBranchHeadIndex. AlreadyTraversed and SearchDepth
            /// are reset before each branch head is marked, and a SearchDepth of -1 means not
            /// reached.
            /// </summary>
            public bool AlreadyTraversed { get; set; }
            public int SearchDepth { get; set; }
            /// <summary>
            /// Side of the parent on which this node lies, as given by ConnectionDirection. It
            /// becomes the top two bits of the node's topology word.
            /// </summary>
            public int RelativeToParentLocation { get; set; }
            public bool IsMaster { get; set; }
            public bool IsBranchHead { get; set; }
            public int ParentID { get; set; }
            /// <summary>
            /// Branch head the node was settled into, or -1 while it is undecided.
            /// </summary>
            public int ParentBranchID { get; set; }

            public NodeInfo SerializedCopy()
            {
                // The copy does not share the array or the lists with the original, so work on a
                // trial master cannot change the source graph. The list items are ints or structs,
                // so copying the lists is enough.
                var copy = (NodeInfo)MemberwiseClone();
                copy.connectionsArray = connectionsArray.ToArray();
                copy.PossibleParentBranchID = PossibleParentBranchID.ToList();
                copy.ChildrenFlyways = ChildrenFlyways.ToList();
                return copy;
            }
        }

        /// <summary>
        /// Candidate branch assignment. As a struct it compares by field values, which
        /// List.Contains in LinkToParent relies on to find nodes with a given head and depth.
        /// </summary>
        [Serializable]
        struct ParentBranchInfo
        {
            public int BranchHeadID { get; set; } 
            public int DepthFromBranchHead { get; set; }
        }

        /// <summary>
        /// Member lists of one branch. A branch holds at most four nodes, head included, as
        /// CurrentExtraSpace shows.
        /// </summary>
        [Serializable]
        private class BranchHeadInfo
        {
            public BranchHeadInfo()
            {
                DefiniteMembers = new List<NodeInfo>();
                PossibleMembers = new List<NodeInfo>();
                BranchHeadID = -1;
            }
            /// <summary>
            /// Nodes settled in this branch, including the head itself, which UpdateBranchHeadInfo
            /// adds.
            /// </summary>
            public List<NodeInfo> DefiniteMembers;
            /// <summary>
            /// Nodes that could still go to this branch or to another.
            /// </summary>
            public List<NodeInfo> PossibleMembers;
            public int BranchHeadID { get; set; }
            public int DefiniteMemberCount { get { return DefiniteMembers.Count; } }
            public int PossibleMemberCount { get { return PossibleMembers.Count; } }
            /// <summary>
            /// 4 minus the settled members; a negative value means the branch is overfull.
            /// </summary>
            public int CurrentExtraSpace { get { return 4 - DefiniteMemberCount; } }

            public BranchHeadInfo SerializedCopy()
            {
                // Deep copy whose member lists hold copied nodes. Code that works after a copy
                // refers back to graph nodes by FlywayID, not by these objects.
                var copy = (BranchHeadInfo)MemberwiseClone();
                copy.DefiniteMembers = DefiniteMembers.Select(x => x.SerializedCopy()).ToList();
                copy.PossibleMembers = PossibleMembers.Select(x => x.SerializedCopy()).ToList();
                return copy;
            }
        }

        [Serializable]
        struct FlywayDepth
        {
            /// <summary>
            /// Result of a depth test for one possible master: its index in the position list and
            /// the last depth reached.
            /// </summary>
            public int StartingID { get; set; } 
            public int Depth { get; set; }
        }

        private List<NodeInfo> CreateFlywayGraph(List<FlywayGridPosition> flywayGridPositions)
        {
            // Builds one node per position, with FlywayID set to the list index and each side
            // linked to the index of the flyway next to it, north being y+1. Returns null if
            // anything throws.
            try
            {
                List<NodeInfo> flywayGraph = new List<NodeInfo>();

                for (int i = 0; i < flywayGridPositions.Count; i++)
                {
                    /* Create new node at each available position, clear temporary variables and assign connecting flywayIDs */
                    /* Also, reset current connections to null */
                    NodeInfo newNode = new NodeInfo();
                    newNode.FlywayID = i;
                    newNode.NorthConnection = flywayGridPositions.FindIndex(x => x.FlywayXGridPosition == flywayGridPositions[i].FlywayXGridPosition && x.FlywayYGridPosition == flywayGridPositions[i].FlywayYGridPosition + 1);
                    newNode.SouthConnection = flywayGridPositions.FindIndex(x => x.FlywayXGridPosition == flywayGridPositions[i].FlywayXGridPosition && x.FlywayYGridPosition == flywayGridPositions[i].FlywayYGridPosition - 1);
                    newNode.WestConnection = flywayGridPositions.FindIndex(x => x.FlywayXGridPosition == flywayGridPositions[i].FlywayXGridPosition - 1 && x.FlywayYGridPosition == flywayGridPositions[i].FlywayYGridPosition);
                    newNode.EastConnection = flywayGridPositions.FindIndex(x => x.FlywayXGridPosition == flywayGridPositions[i].FlywayXGridPosition + 1 && x.FlywayYGridPosition == flywayGridPositions[i].FlywayYGridPosition);

                    /* Add new node to the graph list */
                    flywayGraph.Add(newNode);
                }

                return flywayGraph;
            }
            catch (Exception)
            {
                return null;
            }

        }

        private void MarkChildrenWithBranchHeadIndex(ref List<NodeInfo> inputFlywayGraph, int currentFlywayID, int branchHeadID, int currentDepth)
        {
            // Spreads candidate entries out from one branch head. Each neighbour that is not yet
            // reached in this pass, is not a head, and is not settled in another branch gets the
            // entry (head, depth+1), the reached flag and its depth. The method then repeats from
            // every node at the next depth while currentDepth is below 2, so entries reach at most
            // three steps from the head.
            int currentFlywayIndex = inputFlywayGraph.FindIndex(x => x.FlywayID == currentFlywayID);

            /* If the current flyway has connecting flyways */
            if (inputFlywayGraph[currentFlywayIndex].ConnectionsCount > 0)
            {
                /* Check all four available connections of the current flyway */
                for (int i = 0; i < 4; i++)
                {
                    int targetFlywayID = inputFlywayGraph[currentFlywayIndex].connectionsArray[i];
                    int targetFlywayIndex = inputFlywayGraph.FindIndex(x => x.FlywayID == targetFlywayID);

                    // A -1 slot is rejected first, so the lookup result is never used for it.
                    if (targetFlywayID >= 0 && !inputFlywayGraph[targetFlywayIndex].AlreadyTraversed && !inputFlywayGraph[targetFlywayIndex].IsBranchHead)
                    {
                        /* If the target flyway is not connected to a parent at all or is connected to the same parent currently, then it can be a possible member of this branch */
                        if ((inputFlywayGraph[targetFlywayIndex].ParentBranchID == branchHeadID) || (inputFlywayGraph[targetFlywayIndex].ParentBranchID < 0))
                        {
                            ParentBranchInfo pbID = default(ParentBranchInfo);

                            pbID.BranchHeadID = branchHeadID;
                            pbID.DepthFromBranchHead = currentDepth + 1;

                            /* Add this to the list of possible parent branches */
                            if (inputFlywayGraph[targetFlywayIndex].ParentID < 0)
                            {
                                // Only nodes without a parent gain a new candidate; nodes that are
                                // already linked keep their single entry but are still marked as
                                // reached.
                                inputFlywayGraph[targetFlywayIndex].PossibleParentBranchID.Add(pbID);
                            }
                            inputFlywayGraph[targetFlywayIndex].AlreadyTraversed = true;
                            // SearchDepth marks the node for the next round of the recursion
                            // below.
                            inputFlywayGraph[targetFlywayIndex].SearchDepth = currentDepth + 1;
                        }
                    }
                }
            }

            /* Continue this process of walking through the flyway graph, both breadth and depth wise, to find all possible connections of each flyway */
            /* Also limit the grpah list to tails of just length of 2 */
            if (currentDepth < 2)
            {
                // All nodes at the next depth are taken, including ones another call has already
                // expanded. Their neighbours are then already marked as reached and are skipped.
                List<NodeInfo> childrenList = inputFlywayGraph.FindAll(x => x.SearchDepth == (currentDepth + 1));

                if (childrenList.Count > 0)
                {
                    foreach (NodeInfo flywayToCheck in childrenList)
                    {
                        MarkChildrenWithBranchHeadIndex(ref inputFlywayGraph, flywayToCheck.FlywayID, branchHeadID, currentDepth + 1);
                    }
                }
            }
        }

        /* Link the flyway to its parent, and continue walking the graph */
        private void LinkToParent(ref List<NodeInfo> inputFlywayGraph, int flywayToLink, int targetBranchHeadID)
        {
            /* Ignore the flyway if it's already linked to a parent */
            if (inputFlywayGraph[flywayToLink].ParentID < 0 && (!inputFlywayGraph[flywayToLink].IsBranchHead) && (!inputFlywayGraph[flywayToLink].IsMaster))
            {
                /* Search params to match the location info to the corresponding flyway */
                ParentBranchInfo searchParam = default(ParentBranchInfo);

                // Links a node to a parent in the given branch, then links that parent to its own
                // parent, up to the head. From the node's entry (head, d), it looks for a parent
                // at depth d-1: the head itself when d-1 is 0, otherwise a linked node with entry
                // (head, d-1) that has only that one entry or is the only such node. Nodes already
                // linked, heads and the master are left alone.
                ParentBranchInfo currParam = default(ParentBranchInfo);

                /* Prepare the perspective of the location relative to the possible parent */
                int parentBranchIndex = inputFlywayGraph[flywayToLink].PossibleParentBranchID.FindIndex(x => x.BranchHeadID == targetBranchHeadID);
                // A node with no entry for this head cannot be linked into it.
                if (parentBranchIndex >= 0)
                {
                    currParam = inputFlywayGraph[flywayToLink].PossibleParentBranchID[parentBranchIndex];
                    searchParam.DepthFromBranchHead = inputFlywayGraph[flywayToLink].PossibleParentBranchID[parentBranchIndex].DepthFromBranchHead - 1;
                    searchParam.BranchHeadID = targetBranchHeadID;
                }
                else
                {
                    return;
                }

                int flywayParent;

                /* If the depth of this search is 0, then the parent is the branch head */
                /* Set the the appropriate parent ID accordingly */
                if (searchParam.DepthFromBranchHead == 0)
                {
                    // Head IDs are graph indexes, so the head is used as the parent directly.
                    flywayParent = searchParam.BranchHeadID;
                }
                else
                {
                    /* Otherwise, search for the appropriate flyway with the particular connection */
                    List<NodeInfo> possibleParentList = inputFlywayGraph.FindAll(x => x.PossibleParentBranchID.Contains(searchParam) && (x.IsConnectedTo(flywayToLink)));
                    // Candidates must carry the exact (head, d-1) entry and share a side with the
                    // node. If none of them has a single entry and more than one exists, no parent
                    // is picked in this call.
                    if (possibleParentList.Count > 0)
                    {
                        flywayParent = -1;
                        for (int i = 0; i < possibleParentList.Count; i++)
                        {
                            /* Select the first parent that has no other possible parents, or if there is only, in general, one possible parent (recurively reduced) */
                            if ((possibleParentList[i].PossibleParentBranchID.Count == 1) || (possibleParentList.Count == 1))
                            {
                                flywayParent = possibleParentList[i].FlywayID;
                                break;
                            }
                        }
                    }
                    else
                    {
                        flywayParent = -1;
                    }
                }

                /* If a parent has been found */
                if (flywayParent >= 0)
                {
                    /* Save parent info */
                    inputFlywayGraph[flywayToLink].ParentID = flywayParent;
                    // Records where the node sits relative to its parent, collapses its entries to
                    // the one used, and adds it to the parent's children.
                    inputFlywayGraph[flywayToLink].RelativeToParentLocation = inputFlywayGraph[flywayToLink].ConnectionDirection(flywayParent);
                    inputFlywayGraph[flywayParent].ChildrenFlyways.Add(flywayToLink);
                    inputFlywayGraph[flywayToLink].PossibleParentBranchID.Clear();
                    inputFlywayGraph[flywayToLink].PossibleParentBranchID.Add(currParam);

                    /* Continue through the graph recursively */
                    if (searchParam.DepthFromBranchHead > 0)
                    {
                        // The parent is settled into the same branch at d-1 and linked in turn,
                        // which completes the chain up to the head.
                        inputFlywayGraph[flywayParent].PossibleParentBranchID.Clear();
                        inputFlywayGraph[flywayParent].PossibleParentBranchID.Add(searchParam);
                        LinkToParent(ref inputFlywayGraph, inputFlywayGraph[flywayParent].FlywayID, targetBranchHeadID);
                    }
                }
            }
        }

        private int BreadthFirstFindFlywayNeighbours(ref int[,] flywayArray, int currentDepth)
        {
            // Layer-by-layer spread on an int map where negative cells are unreached flyways. Each
            // pass turns every unreached neighbour of a cell at currentDepth into currentDepth+1,
            // then recurses with the next depth. Returns the last depth that had cells, or -1 on
            // an exception. Example: three flyways in a row, starting at one end with depth 1,
            // return 3. The caller starts at 1 because 0 marks empty cells in its map.
            try
            {
                int flywayArrayUBoundX = flywayArray.GetUpperBound(0);
                int flywayArrayUBoundY = flywayArray.GetUpperBound(1);

                int newNeighbors = 0;

                for (int x = 0; x <= flywayArrayUBoundX; x++)
                {
                    for (int y = 0; y <= flywayArrayUBoundY; y++)
                    {
                        if (flywayArray[x, y] == currentDepth)
                        {
                            try
                            {
                                if (x - 1 >= 0 && flywayArray[x - 1, y] < 0)
                                {
                                    flywayArray[x - 1, y] = currentDepth + 1;
                                    newNeighbors++;
                                }
                                if (x + 1 <= flywayArrayUBoundX && flywayArray[x + 1, y] < 0)
                                {
                                    flywayArray[x + 1, y] = currentDepth + 1;
                                    newNeighbors++;
                                }

                                if (y - 1 >= 0 && flywayArray[x, y - 1] < 0)
                                {
                                    flywayArray[x, y - 1] = currentDepth + 1;
                                    newNeighbors++;
                                }
                                if (y + 1 <= flywayArrayUBoundY && flywayArray[x, y + 1] < 0)
                                {
                                    flywayArray[x, y + 1] = currentDepth + 1;
                                    newNeighbors++;
                                }
                            }
                            catch
                            {
                               
                            }
                        }
                    }
                }

                if (newNeighbors > 0)
                {
                    return BreadthFirstFindFlywayNeighbours(ref flywayArray, currentDepth + 1);
                }
                else
                {
                    return currentDepth;
                }
            }
            catch (Exception)
            {
                return -1;
            }
        }

        private void UpdateBranchHeadInfo(ref List<NodeInfo> flywayGraphCopy, ref List<BranchHeadInfo> branchHeads)
        {
            /* For each branch head, prepare definite and possible members */
            for (int j = 0; j < branchHeads.Count; j++)
            {
                branchHeads[j].DefiniteMembers.Clear();
                branchHeads[j].PossibleMembers.Clear();
            }

            for (int j = 0; j < flywayGraphCopy.Count; j++)
            {
                if (flywayGraphCopy[j].PossibleParentBranchID.Count > 0)
                {
                    /* If there is only one possibility for the branch, then add it to the definite members */
                    if (flywayGraphCopy[j].PossibleParentBranchID.Count == 1)
                    {
                        // ParentBranchID is set as soon as a node has one candidate, and
                        // MarkChildrenWithBranchHeadIndex then treats the node as settled when
                        // other heads are marked.
                        flywayGraphCopy[j].ParentBranchID = flywayGraphCopy[j].PossibleParentBranchID[0].BranchHeadID;
                        int branchID = flywayGraphCopy[j].PossibleParentBranchID[0].BranchHeadID;
                        int branchIndex = branchHeads.FindIndex(x => x.BranchHeadID == branchID);

                        if (branchIndex >= 0)
                        {
                            branchHeads[branchIndex].DefiniteMembers.Add(flywayGraphCopy[j]);
                        }
                    }
                    /* Otherwise, add this to the possible member list for each of the possible branches it could fit into */
                    else
                    {
                        for (int i = 0; i < flywayGraphCopy[j].PossibleParentBranchID.Count; i++)
                        {
                            int branchID = flywayGraphCopy[j].PossibleParentBranchID[i].BranchHeadID;
                            int branchIndex = branchHeads.FindIndex(x => x.BranchHeadID == branchID);

                            if (branchIndex >= 0)
                            {
                                branchHeads[branchIndex].PossibleMembers.Add(flywayGraphCopy[j]);
                            }
                        }
                    }
                }
                else if (flywayGraphCopy[j].IsBranchHead)
                {
                    int branchID = flywayGraphCopy[j].FlywayID;
                    int branchIndex;

                    branchIndex = branchHeads.FindIndex(x => x.BranchHeadID == branchID);
                    flywayGraphCopy[j].ParentBranchID = flywayGraphCopy[j].FlywayID;

                    // The head counts as a settled member of its own branch, which is why four
                    // members leave no space.
                    branchHeads[branchIndex].DefiniteMembers.Add(flywayGraphCopy[j]);
                }
            }
        }

        private ushort[] CalculateTopologyWords(bool[,] flywayLayoutArray, List<FlywayGridPosition> flywayPositions)
        {
            // Packs a layout of 1 to 8 flyways into 32 topology words by trying flyways as master.
            // Each candidate is first tested with a layer spread and kept if its last depth is 5
            // or less, and kept masters are tried shallowest first. For each one, the master's
            // neighbours become branch heads and the other flyways are split among branches of at
            // most four. The first master for which every flyway gets a parent yields the words.
            // Returns null when no master works, when the count is out of range, or when anything
            // throws.
            try
            {
                int flywayArrayUBoundX = flywayLayoutArray.GetUpperBound(0);
                int flywayArrayUBoundY = flywayLayoutArray.GetUpperBound(1);

                /* Prepare temporary integer flywayArray */
                int[,] flywayArray = new int[flywayArrayUBoundX + 1, flywayArrayUBoundY + 1];

                for (int x = 0; x <= flywayArrayUBoundX; x++)
                {
                    for (int y = 0; y <= flywayArrayUBoundY; y++)
                    {
                        if (flywayLayoutArray[x, y])
                        {
                            // Flyways are -1 and empty cells are 0 for
                            // BreadthFirstFindFlywayNeighbours.
                            flywayArray[x, y] = -1;
                        }
                        else
                        {
                            flywayArray[x, y] = 0;
                        }
                    }
                }

                /* Prepare a list of possible masters */
                List<FlywayDepth> flywayDepthList = new List<FlywayDepth>();

                /* Feasibility check is done using limited count, since the hardware is still limited to 8 flyways only */
                if (flywayPositions.Count > 0 && flywayPositions.Count <= 8)
                {
                    /* Check the depth and body shapewdness for all flyways as possible master nodes */
                    for (int i = 0; i < flywayPositions.Count; i++)
                    {
                        int[,] flywaysArrayCopy;
                        flywaysArrayCopy = (int[,])flywayArray.Clone();
                        // The trial master is the depth-1 start of the spread.
                        flywaysArrayCopy[flywayPositions[i].FlywayXGridPosition, flywayPositions[i].FlywayYGridPosition] = 1;

                        /* If the depth for this configuration is less than or equal to 5, then the number of stators is still feasible with 3 tails from the 0th level */
                        int testResult = BreadthFirstFindFlywayNeighbours(ref flywaysArrayCopy, 1);
                        if (testResult <= 5)
                        {
                            FlywayDepth depthResult = default(FlywayDepth);
                            depthResult.StartingID = i;
                            depthResult.Depth = testResult;
                            flywayDepthList.Add(depthResult);
                        }
                    }

                    /* If at least one feasible choice is available, we determine the best choice and generate the appropriate flyway topology words */
                    if (flywayDepthList.Count > 0)
                    {
                        // OrderBy is stable, so masters of equal depth keep their position order.
                        flywayDepthList = flywayDepthList.OrderBy(x => x.Depth).ToList();

                        List<NodeInfo> flywayGraph = CreateFlywayGraph(flywayPositions);

                        /* Search through all the sorted master nodes */
                        for (int i = 0; i < flywayDepthList.Count; i++)
                        {
                            /* Cache the new clone of the flyway graph, in anticipation of success/failure of the current configuration */
                            List<NodeInfo> flywayGraphCopy = flywayGraph.ToList();
                            // Each trial master starts from a fresh deep copy of the untouched
                            // graph.
                            for (int j = 0; j < flywayGraph.Count; j++)
                            {
                                flywayGraphCopy[j] = flywayGraph[j].SerializedCopy();
                            }

                            /* Prepare the master node */
                            int masterFlywayID = flywayDepthList[i].StartingID;
                            flywayGraphCopy[masterFlywayID].IsMaster = true;

                            /* Prepare a list for the branch heads for this particular graph configuration */
                            List<BranchHeadInfo> branchHeads = new List<BranchHeadInfo>();

                            /* Determine the potential branch heads for the master */
                            for (int j = 0; j < 4; j++)
                            {
                                // Each case finds the flyway that has the master on the given
                                // side. That flyway lies on the opposite side of the master, which
                                // is what connectionLocation holds. Example: a flyway whose north
                                // link is the master lies south of it, so the value is 2.
                                int headIndex = -1;
                                int connectionLocation = -1;

                                switch (j)
                                {
                                    case 0:
                                        /* Find the first flyway with this flyway as its north connection */
                                        headIndex = flywayGraphCopy.FindIndex(x => x.NorthConnection == masterFlywayID);
                                        /* connectionLocation is 2, since the direction that the branch head connects NORTH to the master is going SOUTH into the master*/
                                        connectionLocation = 2;
                                        break;
                                    case 1:
                                        headIndex = flywayGraphCopy.FindIndex(x => x.EastConnection == masterFlywayID);
                                        connectionLocation = 3;
                                        break;
                                    case 2:
                                        headIndex = flywayGraphCopy.FindIndex(x => x.SouthConnection == masterFlywayID);
                                        connectionLocation = 0;
                                        break;
                                    case 3:
                                        headIndex = flywayGraphCopy.FindIndex(x => x.WestConnection == masterFlywayID);
                                        connectionLocation = 1;

                                        break;
                                }

                                /* If a branch head has been found, then create the branch head info with this flyway as parent for all new branches (ID = index of search params in its own flyway index). Then create a new branch, and remove the master flyway as a link in the branch head */
                                if (headIndex >= 0)
                                {
                                    // Heads record the master as their parent and are excluded
                                    // from later marking.
                                    flywayGraphCopy[headIndex].IsBranchHead = true;
                                    flywayGraphCopy[headIndex].RelativeToParentLocation = connectionLocation;
                                    flywayGraphCopy[headIndex].ParentID = masterFlywayID;
                                    BranchHeadInfo newBranch = new BranchHeadInfo();
                                    newBranch.BranchHeadID = headIndex;
                                    branchHeads.Add(newBranch);
                                    // Removing the link back to the master stops the marking pass
                                    // from walking through the master into other branches.
                                    flywayGraphCopy[headIndex].RemoveFlywayLink(masterFlywayID);
                                }
                            }

                            /* For each branch head, mark each individual branch of the tree with the branch head ID, assuming the tree is a max depth of two from its root */
                            for (int j = 0; j < branchHeads.Count; j++)
                            {
                                /* Mark all the flyways as non-traversed, and assign the depth of the branch head flyway as 0 */
                                for (int k = 0; k < flywayGraphCopy.Count; k++)
                                {
                                    // Reset for each head, so every head can reach every node. A
                                    // node reachable from two heads collects an entry for each.
                                    flywayGraphCopy[k].AlreadyTraversed = false;
                                    flywayGraphCopy[k].SearchDepth = -1;
                                }
                                flywayGraphCopy[branchHeads[j].BranchHeadID].SearchDepth = 0;
                                MarkChildrenWithBranchHeadIndex(ref flywayGraphCopy, branchHeads[j].BranchHeadID, branchHeads[j].BranchHeadID, 0);
                            }

                            /* Prepare the appropriate definite and possible members of each branch head */
                            UpdateBranchHeadInfo(ref flywayGraphCopy, ref branchHeads);

                            bool branchHeadValid = true;
                            for (int j = 0; j < branchHeads.Count; j++)
                            {
                                // A head with more than four settled members makes this master
                                // fail before any linking.
                                if (branchHeads[j].CurrentExtraSpace < 0)
                                {
                                    branchHeadValid = false;
                                }
                            }
                            /* Check if the current configuration can be feasible, where if the amount of members currently assigned to
                             each branch head does not exceed the maximum allowable amount of members to be in the branch */
                            if (branchHeadValid)
                            {
                                /* Cache the new clone of the flyway graph, in anticipation of success or failure of the current configuration */
                                List<NodeInfo> flywayGraphCopyToProceed = flywayGraphCopy.ToList();
                                // Second deep copy of the graph and the branches, used for linking
                                // and for choosing a branch for undecided nodes.
                                for (int j = 0; j < flywayGraph.Count; j++)
                                {
                                    flywayGraphCopyToProceed[j] = flywayGraphCopy[j].SerializedCopy();
                                }
                                List<BranchHeadInfo> branchHeadsCopyToProceed = branchHeads.ToList();
                                for (int j = 0; j < branchHeads.Count; j++)
                                {
                                    branchHeadsCopyToProceed[j] = branchHeads[j].SerializedCopy();
                                }

                                for (int j = 0; j < branchHeadsCopyToProceed.Count; j++)
                                {
                                    // Linking the settled members first fixes the chains that are
                                    // not in doubt. The refresh after it recomputes which nodes
                                    // are still undecided.
                                    for (int k = 0; k < branchHeadsCopyToProceed[j].DefiniteMembers.Count; k++)
                                    {
                                        /* Link all possible members to the branch head */
                                        LinkToParent(ref flywayGraphCopyToProceed, branchHeadsCopyToProceed[j].DefiniteMembers[k].FlywayID, branchHeadsCopyToProceed[j].BranchHeadID);
                                    }
                                }

                                /* Once the possible members have been linked, refresh the possible members for the rest of the graph to determine possible members */
                                UpdateBranchHeadInfo(ref flywayGraphCopyToProceed, ref branchHeadsCopyToProceed);

                                /* Reduce possibilities further, by selecting the branch with the highest member count */
                                List<NodeInfo> fullPossibleMembers = new List<NodeInfo>();

                                /* Generate a list of full branch with each stator present */
                                for (int j = 0; j < branchHeadsCopyToProceed.Count; j++)
                                {
                                    // Each undecided node is listed once, even if it is possible
                                    // in several branches. Contains compares node references.
                                    foreach (NodeInfo node in branchHeadsCopyToProceed[j].PossibleMembers)
                                    {
                                        if (!fullPossibleMembers.Contains(node))
                                        {
                                            fullPossibleMembers.Add(node);
                                        }
                                    }
                                }

                                /* For this list, select based on the highest count */
                                for (int j = 0; j < fullPossibleMembers.Count; j++)
                                {
                                    /* Reorder by depth */
                                    fullPossibleMembers[j].PossibleParentBranchID = fullPossibleMembers[j].PossibleParentBranchID.OrderBy(x => x.DepthFromBranchHead).ToList();
                                    // After sorting by depth, the first two entries are the two
                                    // nearest branches.
                                    int branch1ID = fullPossibleMembers[j].PossibleParentBranchID[0].BranchHeadID;
                                    int branch2ID = fullPossibleMembers[j].PossibleParentBranchID[1].BranchHeadID;

                                    /* Remove if current branches are full */
                                    if (branchHeadsCopyToProceed.Find(x => x.BranchHeadID == branch1ID).CurrentExtraSpace <= 0)
                                    {
                                        fullPossibleMembers[j].PossibleParentBranchID.RemoveAll(x => x.BranchHeadID == branch1ID);
                                    }
                                    if (branchHeadsCopyToProceed.Find(x => x.BranchHeadID == branch2ID).CurrentExtraSpace <= 0)
                                    {
                                        fullPossibleMembers[j].PossibleParentBranchID.RemoveAll(x => x.BranchHeadID == branch2ID);
                                    }

                                    int branchToPickID;
                                    /* If the node can fit into multiple stators, then */
                                    if (fullPossibleMembers[j].PossibleParentBranchID.Count >= 2)
                                    {
                                        /* if the depths of the two branch heads are equal, then determine which one to choose */
                                        if (fullPossibleMembers[j].PossibleParentBranchID[0].DepthFromBranchHead == fullPossibleMembers[j].PossibleParentBranchID[1].DepthFromBranchHead)
                                        {
                                            // Slack is free space minus the nodes that still
                                            // compete for it. The node goes to branch1 if
                                            // branch1's slack is larger. Otherwise, with equal
                                            // free space, it goes to the branch with more possible
                                            // members, with branch1 winning a tie; in all
                                            // remaining cases it goes to branch2. Example: branch1
                                            // with 2 free and 1 possible has slack 1, and branch2
                                            // with 3 free and 3 possible has slack 0, so branch1
                                            // is picked.
                                            int branch1ExtraSpace = (branchHeadsCopyToProceed.Find(x => x.BranchHeadID == branch1ID).CurrentExtraSpace) - (branchHeadsCopyToProceed.Find(x => x.BranchHeadID == branch1ID).PossibleMemberCount);
                                            int branch2ExtraSpace = (branchHeadsCopyToProceed.Find(x => x.BranchHeadID == branch2ID).CurrentExtraSpace) - (branchHeadsCopyToProceed.Find(x => x.BranchHeadID == branch2ID).PossibleMemberCount);
                                            /* Use the stator with the least available space, to determine which branch to choose */
                                            if (branch1ExtraSpace > branch2ExtraSpace)
                                            {
                                                branchToPickID = branch1ID;
                                            }
                                            else
                                            {
                                                /* If the current extra spaces are equivalent, then use the stator with the larger possible count, to reduce possible multiple PF paths from the 5th generation, to the left most bottom generation */
                                                if (branchHeadsCopyToProceed.Find(x => x.BranchHeadID == branch1ID).CurrentExtraSpace == branchHeadsCopyToProceed.Find(x => x.BranchHeadID == branch2ID).CurrentExtraSpace)
                                                {
                                                    if (branchHeadsCopyToProceed.Find(x => x.BranchHeadID == branch1ID).PossibleMemberCount >= branchHeadsCopyToProceed.Find(x => x.BranchHeadID == branch2ID).PossibleMemberCount)
                                                    {
                                                        branchToPickID = branch1ID;
                                                    }
                                                    else
                                                    {
                                                        branchToPickID = branch2ID;
                                                    }
                                                }
                                                else
                                                {
                                                    /* If the extra spaces are not equal, pick the branch with the lowest extra space */
                                                    branchToPickID = branch2ID;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            /* If the depths are not equal, then simply pick the branch with the lowest depth */
                                            branchToPickID = fullPossibleMembers[j].PossibleParentBranchID[0].BranchHeadID;
                                        }
                                    }
                                    else
                                    {
                                        /* If the node can fit only one branch, then pick this branch */
                                        if (fullPossibleMembers[j].PossibleParentBranchID.Count == 1)
                                        {
                                            // With no entries left the loop stops, and the
                                            // remaining undecided nodes stay unassigned, which
                                            // fails the success check below.
                                            branchToPickID = fullPossibleMembers[j].PossibleParentBranchID[0].BranchHeadID;
                                        }
                                        else
                                        {
                                            /* Otherwise, stop assigning nodes */
                                            break;
                                        }
                                    }


                                    // The chosen entry becomes the node's only entry, and the
                                    // branch lists are rebuilt so the next node sees the reduced
                                    // space.
                                    ParentBranchInfo currParam = fullPossibleMembers[j].PossibleParentBranchID[fullPossibleMembers[j].PossibleParentBranchID.FindIndex(x => x.BranchHeadID == branchToPickID)];
                                    flywayGraphCopyToProceed[fullPossibleMembers[j].FlywayID].ParentBranchID = currParam.BranchHeadID;
                                    flywayGraphCopyToProceed[fullPossibleMembers[j].FlywayID].PossibleParentBranchID.Clear();
                                    flywayGraphCopyToProceed[fullPossibleMembers[j].FlywayID].PossibleParentBranchID.Add(currParam);
                                    UpdateBranchHeadInfo(ref flywayGraphCopyToProceed, ref branchHeadsCopyToProceed);
                                }

                                /* Once all assignments have been completed, link the final list of definite members to the appropriate branch */
                                for (int j = 0; j < branchHeadsCopyToProceed.Count; j++)
                                {
                                    for (int k = 0; k < branchHeadsCopyToProceed[j].DefiniteMembers.Count; k++)
                                    {
                                        /* Link all possible members to the branch head */
                                        LinkToParent(ref flywayGraphCopyToProceed, branchHeadsCopyToProceed[j].DefiniteMembers[k].FlywayID, branchHeadsCopyToProceed[j].BranchHeadID);
                                    }
                                }

                                /* Check for the success based on the conditions: Each branch head is full, each flyway has been assigned */
                                branchHeadValid = true;
                                // Success needs no undecided nodes left in any branch, no overfull
                                // branch, and a parent for every node other than the master and
                                // the heads.
                                for (int j = 0; j < branchHeadsCopyToProceed.Count; j++)
                                {
                                    if ((branchHeadsCopyToProceed[j].PossibleMemberCount > 0) || (branchHeadsCopyToProceed[j].CurrentExtraSpace < 0))
                                    {
                                        branchHeadValid = false;
                                        break;
                                    }
                                }
                                for (int j = 0; j < flywayGraphCopyToProceed.Count; j++)
                                {
                                    if (((!flywayGraphCopyToProceed[j].IsMaster) && (!flywayGraphCopyToProceed[j].IsBranchHead)) && (flywayGraphCopyToProceed[j].ParentID < 0))
                                    {
                                        branchHeadValid = false;
                                        break;
                                    }
                                }
                                

                                if (branchHeadValid)
                                {
                                    /* Once the graph has been solved completely, generate the flyway topology words */
                                    return GenerateTopologyWordsFromGraph(flywayGraphCopyToProceed, branchHeadsCopyToProceed);
                                }
                            }
                        }
                    }
                    else
                    {

                        return null;
                    }


                }
                else
                {

                    return null;
                }

                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private ushort[] GenerateTopologyWordsFromGraph(List<NodeInfo> flywayGraph, List<BranchHeadInfo> branchHeads)
        {
            // Writes 8 words per branch head, so four heads fill all 32. Each entry is the node's
            // new ID plus its side relative to its parent times 16384, which places the side in
            // the top two bits.
            ushort[] outputTopology = new ushort[32];

            /* Get master index */
            int masterLogicID = flywayGraph[flywayGraph.FindIndex(x => x.IsMaster == true)].FlywayID;
            List<int> newFlywayIDs = new List<int>();
            for (int i = 0; i < flywayGraph.Count; i++)
            {
                // Example: 5 nodes with the master at index 2 give new IDs 3, 4, 0, 1, 2 for graph
                // indexes 0 to 4.
                newFlywayIDs.Add((i - masterLogicID + flywayGraph.Count) % flywayGraph.Count);
            }

            _flywayNewIDs = newFlywayIDs.ToList();

            /* For each branch head, */
            for (int i = 0; i < branchHeads.Count; i++)
            {
                /* Place branch head information */
                outputTopology[i * 8] = (ushort)branchHeads[i].DefiniteMemberCount;
                // Word 0 of the block is the branch's settled member count, and word 1 is the
                // head. Example: new ID 3 on side 2 gives 3 + 32768 = 32771.
                ushort branchHeadEntry = (ushort)newFlywayIDs[branchHeads[i].BranchHeadID];
                branchHeadEntry = (ushort)(branchHeadEntry + (flywayGraph[branchHeads[i].BranchHeadID].RelativeToParentLocation * 16384));
                outputTopology[(i * 8) + 1] = branchHeadEntry;

                int flywayIndex;
                ushort flywayEntry;
                int nextIndex, nextNextIndex;
                switch (flywayGraph[branchHeads[i].BranchHeadID].ChildrenFlyways.Count)
                {
                    /* Only possible for one set for this condition */
                    case 0:
                        break;
                    // One child: it goes to word 4. Its two children go to words 5 and 6, or a
                    // single chain continues in words 6 and 7.
                    case 1:
                        /* Reconfigure the ID to the updated IDs, and save those for the remaining topology word nibbles */
                        flywayIndex = flywayGraph[branchHeads[i].BranchHeadID].ChildrenFlyways[0];
                        flywayEntry = (ushort)newFlywayIDs[flywayIndex];
                        flywayEntry = (ushort)(flywayEntry + (flywayGraph[flywayIndex].RelativeToParentLocation * 16384));
                        outputTopology[(i * 8) + 4] = flywayEntry;

                        switch (flywayGraph[flywayIndex].ChildrenFlyways.Count)
                        {
                            /* All of these forms are possible */
                            case 0:
                                break;
                            case 1:
                                nextIndex = flywayGraph[flywayIndex].ChildrenFlyways[0];
                                flywayEntry = (ushort)newFlywayIDs[nextIndex];
                                flywayEntry = (ushort)(flywayEntry + (flywayGraph[nextIndex].RelativeToParentLocation * 16384));
                                outputTopology[(i * 8) + 6] = flywayEntry;

                                if (flywayGraph[nextIndex].ChildrenFlyways.Count > 0)
                                {
                                    nextNextIndex = flywayGraph[nextIndex].ChildrenFlyways[0];
                                    flywayEntry = (ushort)newFlywayIDs[nextNextIndex];
                                    flywayEntry = (ushort)(flywayEntry + (flywayGraph[nextNextIndex].RelativeToParentLocation * 16384));
                                    outputTopology[(i * 8) + 7] = flywayEntry;
                                }

                                break;
                            case 2:
                                nextIndex = flywayGraph[flywayIndex].ChildrenFlyways[0];
                                flywayEntry = (ushort)newFlywayIDs[nextIndex];
                                flywayEntry = (ushort)(flywayEntry + (flywayGraph[nextIndex].RelativeToParentLocation * 16384));
                                outputTopology[(i * 8) + 5] = flywayEntry;

                                nextIndex = flywayGraph[flywayIndex].ChildrenFlyways[1];
                                flywayEntry = (ushort)newFlywayIDs[nextIndex];
                                flywayEntry = (ushort)(flywayEntry + (flywayGraph[nextIndex].RelativeToParentLocation * 16384));
                                outputTopology[(i * 8) + 6] = flywayEntry;
                                break;
                            default:
                                break;
                        }
                        break;
                    case 2:
                        /* For this condition, it is very important that the longer tails/tail is furthest away from the zeroth gen */
                        /* As FireFighterController.cs expects it that way  */
                        flywayIndex = flywayGraph[branchHeads[i].BranchHeadID].ChildrenFlyways[0];
                        nextIndex = flywayGraph[branchHeads[i].BranchHeadID].ChildrenFlyways[1];

                        /* If the second (nextIdx) flyway has a longer tail than the first one (flywayIndex) swap them */
                        if (flywayGraph[nextIndex].ChildrenFlyways.Count > flywayGraph[flywayIndex].ChildrenFlyways.Count)
                        {
                            int indexTemp = nextIndex;
                            nextIndex = flywayIndex;
                            flywayIndex = indexTemp;
                        }

                        /* Now nextIdx contains the shorter flyway, flywayIdx contains the longer one */

                        flywayEntry = (ushort)newFlywayIDs[flywayIndex];
                        flywayEntry = (ushort)(flywayEntry + (flywayGraph[flywayIndex].RelativeToParentLocation * 16384));
                        outputTopology[(i * 8) + 4] = flywayEntry;

                        if (flywayGraph[flywayIndex].ChildrenFlyways.Count > 0)
                        {
                            nextNextIndex = flywayGraph[flywayIndex].ChildrenFlyways[0];
                            flywayEntry = (ushort)newFlywayIDs[nextNextIndex];
                            flywayEntry = (ushort)(flywayEntry + (flywayGraph[nextNextIndex].RelativeToParentLocation * 16384));
                            outputTopology[(i * 8) + 5] = flywayEntry;
                        }

                        /* The longer flyway is now in the correct position on the far tail end, so now we fill in the shorter flyway*/
                        /* ...right in front of the longer one. */
                        flywayEntry = (ushort)newFlywayIDs[nextIndex];
                        flywayEntry = (ushort)(flywayEntry + (flywayGraph[nextIndex].RelativeToParentLocation * 16384));
                        outputTopology[(i * 8) + 3] = flywayEntry;

                        break;
                    // Three children fill words 2, 3 and 4 in link order.
                    case 3:
                        for (int child = 0; child < flywayGraph[branchHeads[i].BranchHeadID].ChildrenFlyways.Count; child++)
                        {
                            flywayIndex = flywayGraph[branchHeads[i].BranchHeadID].ChildrenFlyways[0];
                            flywayEntry = (ushort)newFlywayIDs[flywayIndex];
                            flywayEntry = (ushort)(flywayEntry + (flywayGraph[flywayIndex].RelativeToParentLocation * 16384));
                            outputTopology[(i * 8) + 2] = flywayEntry;

                            flywayIndex = flywayGraph[branchHeads[i].BranchHeadID].ChildrenFlyways[1];
                            flywayEntry = (ushort)newFlywayIDs[flywayIndex];
                            flywayEntry = (ushort)(flywayEntry + (flywayGraph[flywayIndex].RelativeToParentLocation * 16384));
                            outputTopology[(i * 8) + 3] = flywayEntry;

                            flywayIndex = flywayGraph[branchHeads[i].BranchHeadID].ChildrenFlyways[2];
                            flywayEntry = (ushort)newFlywayIDs[flywayIndex];
                            flywayEntry = (ushort)(flywayEntry + (flywayGraph[flywayIndex].RelativeToParentLocation * 16384));
                            outputTopology[(i * 8) + 4] = flywayEntry;
                        }
                        break;
                    default:

                        break;
                }

            }

            // Words that were not written stay 0.
            return outputTopology;
        }

        private int BreadthFirstGenerateClusterInfo(ref int[,] flywayArray, ref List<FlywayGridPosition> flywayPositions, ref List<StatorNodeInfo> clusterInfo, int currentDepth)
        {
            // Grows the node tree layer by layer on a map where -100 is empty, -1 is an unreached
            // flyway, and any other value is the depth at which a flyway was reached. Each pass
            // scans x then y for cells at currentDepth and claims unreached neighbours in the
            // order west, east, south, north. Each claimed flyway becomes a node whose path is its
            // parent's path plus the step direction and whose node ID is its place in discovery
            // order. Returns the last depth with cells, or -1 on an exception.
            try
            {
                int flywayArrayUBoundX = flywayArray.GetUpperBound(0);
                int flywayArrayUBoundY = flywayArray.GetUpperBound(1);

                int newNeighbors = 0;

                for (int x = 0; x <= flywayArrayUBoundX; x++)
                {
                    for (int y = 0; y <= flywayArrayUBoundY; y++)
                    {
                        // A flyway reachable from two parents at the same depth goes to whichever
                        // parent is scanned first, so the scan order and side order decide paths
                        // and node IDs. The other search variants change only these two orders.
                        if (flywayArray[x, y] == currentDepth)
                        {
                            try
                            {
                                int flwIndex, logicID, statorIndex, depthFromMaster;

                                // A lookup that fails for one cell is skipped, and the scan goes
                                // on with the next cell.
                                flwIndex = flywayPositions.FindIndex(t => t.FlywayXGridPosition == x && t.FlywayYGridPosition == y);
                                logicID = flywayPositions[flwIndex].Logic_ID;
                                statorIndex = clusterInfo.FindIndex(t => t.LogicID == logicID);
                                depthFromMaster = clusterInfo[statorIndex].DepthFromMaster;

                                if (statorIndex >= 0)
                                {
                                    /* West condition */
                                    if (x - 1 >= 0 && flywayArray[x - 1, y] == -1)
                                    {
                                        flywayArray[x - 1, y] = currentDepth + 1;

                                        StatorNodeInfo newStatorInfo = new StatorNodeInfo();
                                        // The path array is copied before the new step is written,
                                        // so parent and child never share it. The step goes at the
                                        // index equal to the parent's depth, making it the child's
                                        // last step.
                                        newStatorInfo.PathDescription = clusterInfo[statorIndex].PathDescription.ToArray();
                                        /* Since direction to location shift will be set to 11 here */
                                        newStatorInfo.PathDescription[depthFromMaster] = (byte)FLWPATHDIRECTION.WEST;
                                        newStatorInfo.DepthFromMaster = depthFromMaster + 1;
                                        flwIndex = flywayPositions.FindIndex(t => t.FlywayXGridPosition == x - 1 && t.FlywayYGridPosition == y);
                                        newStatorInfo.LogicID = flywayPositions[flwIndex].Logic_ID;
                                        newStatorInfo.NodeIDZeroBased = clusterInfo.Count;
                                        clusterInfo.Add(newStatorInfo);

                                        newNeighbors++;
                                    }

                                    /* East condition */
                                    if (x + 1 <= flywayArrayUBoundX && flywayArray[x + 1, y] == -1)
                                    {
                                        flywayArray[x + 1, y] = currentDepth + 1;

                                        StatorNodeInfo newStatorInfo = new StatorNodeInfo();
                                        newStatorInfo.PathDescription = clusterInfo[statorIndex].PathDescription.ToArray();
                                        /* Since direction to location shift will be set to 00 here */
                                        newStatorInfo.PathDescription[depthFromMaster] = (byte)FLWPATHDIRECTION.EAST;
                                        newStatorInfo.DepthFromMaster = depthFromMaster + 1;
                                        flwIndex = flywayPositions.FindIndex(t => t.FlywayXGridPosition == x + 1 && t.FlywayYGridPosition == y);
                                        newStatorInfo.LogicID = flywayPositions[flwIndex].Logic_ID;
                                        newStatorInfo.NodeIDZeroBased = clusterInfo.Count;
                                        clusterInfo.Add(newStatorInfo);

                                        newNeighbors++;
                                    }

                                    /* South condition */
                                    if (y - 1 >= 0 && flywayArray[x, y - 1] == -1)
                                    {
                                        flywayArray[x, y - 1] = currentDepth + 1;

                                        StatorNodeInfo newStatorInfo = new StatorNodeInfo();
                                        newStatorInfo.PathDescription = clusterInfo[statorIndex].PathDescription.ToArray();
                                        /* Since direction to location shift will be set to 01 here */
                                        newStatorInfo.PathDescription[depthFromMaster] = (byte)FLWPATHDIRECTION.SOUTH;
                                        newStatorInfo.DepthFromMaster = depthFromMaster + 1;
                                        flwIndex = flywayPositions.FindIndex(t => t.FlywayXGridPosition == x && t.FlywayYGridPosition == y - 1);
                                        newStatorInfo.LogicID = flywayPositions[flwIndex].Logic_ID;
                                        newStatorInfo.NodeIDZeroBased = clusterInfo.Count;
                                        clusterInfo.Add(newStatorInfo);

                                        newNeighbors++;
                                    }

                                    /* North condition  */
                                    if (y + 1 <= flywayArrayUBoundY && flywayArray[x, y + 1] == -1)
                                    {
                                        flywayArray[x, y + 1] = currentDepth + 1;

                                        StatorNodeInfo newStatorInfo = new StatorNodeInfo();
                                        newStatorInfo.PathDescription = clusterInfo[statorIndex].PathDescription.ToArray();
                                        /* Since direction to location shift will be set to 10 here */
                                        newStatorInfo.PathDescription[depthFromMaster] = (byte)FLWPATHDIRECTION.NORTH;
                                        newStatorInfo.DepthFromMaster = depthFromMaster + 1;
                                        flwIndex = flywayPositions.FindIndex(t => t.FlywayXGridPosition == x && t.FlywayYGridPosition == y + 1);
                                        newStatorInfo.LogicID = flywayPositions[flwIndex].Logic_ID;
                                        newStatorInfo.NodeIDZeroBased = clusterInfo.Count;
                                        clusterInfo.Add(newStatorInfo);

                                        newNeighbors++;
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }

                // Recurses while any flyway was claimed in this pass. The final call finds none
                // and returns its own depth, which is the deepest layer.
                if (newNeighbors > 0)
                {
                    return BreadthFirstGenerateClusterInfo(ref flywayArray, ref flywayPositions, ref clusterInfo, currentDepth + 1);
                }
                else
                {
                    return currentDepth;
                }
            }
            catch (Exception)
            {
                return -1;
            }
        }

        private int InverseBreadthFirstGenerateClusterInfo(ref int[,] flywayArray, ref List<FlywayGridPosition> flywayPositions, ref List<StatorNodeInfo> clusterInfo, int currentDepth)
        {
            // Same layer-by-layer growth with y as the outer scan and x as the inner scan, and
            // sides in the order south, north, west, east.
            try
            {
                int flywayArrayUBoundX = flywayArray.GetUpperBound(0);
                int flywayArrayUBoundY = flywayArray.GetUpperBound(1);

                int newNeighbors = 0;

                for (int y = 0; y <= flywayArrayUBoundY; y++)
                {
                    for (int x = 0; x <= flywayArrayUBoundX; x++)
                    {
                        if (flywayArray[x, y] == currentDepth)
                        {
                            try
                            {
                                int flwIndex, logicID, statorIndex, depthFromMaster;

                                flwIndex = flywayPositions.FindIndex(t => t.FlywayXGridPosition == x && t.FlywayYGridPosition == y);
                                logicID = flywayPositions[flwIndex].Logic_ID;
                                statorIndex = clusterInfo.FindIndex(t => t.LogicID == logicID);
                                depthFromMaster = clusterInfo[statorIndex].DepthFromMaster;

                                if (statorIndex >= 0)
                                {
                                    /* South condition */
                                    if (y - 1 >= 0 && flywayArray[x, y - 1] == -1)
                                    {
                                        flywayArray[x, y - 1] = currentDepth + 1;

                                        StatorNodeInfo newStatorInfo = new StatorNodeInfo();
                                        newStatorInfo.PathDescription = clusterInfo[statorIndex].PathDescription.ToArray();
                                        /* Since direction to location shift will be set to 01 here */
                                        newStatorInfo.PathDescription[depthFromMaster] = (byte)FLWPATHDIRECTION.SOUTH;
                                        newStatorInfo.DepthFromMaster = depthFromMaster + 1;
                                        flwIndex = flywayPositions.FindIndex(t => t.FlywayXGridPosition == x && t.FlywayYGridPosition == y - 1);
                                        newStatorInfo.LogicID = flywayPositions[flwIndex].Logic_ID;
                                        newStatorInfo.NodeIDZeroBased = clusterInfo.Count;
                                        clusterInfo.Add(newStatorInfo);

                                        newNeighbors++;
                                    }

                                    /* North condition  */
                                    if (y + 1 <= flywayArrayUBoundY && flywayArray[x, y + 1] == -1)
                                    {
                                        flywayArray[x, y + 1] = currentDepth + 1;

                                        StatorNodeInfo newStatorInfo = new StatorNodeInfo();
                                        newStatorInfo.PathDescription = clusterInfo[statorIndex].PathDescription.ToArray();
                                        /* Since direction to location shift will be set to 10 here */
                                        newStatorInfo.PathDescription[depthFromMaster] = (byte)FLWPATHDIRECTION.NORTH;
                                        newStatorInfo.DepthFromMaster = depthFromMaster + 1;
                                        flwIndex = flywayPositions.FindIndex(t => t.FlywayXGridPosition == x && t.FlywayYGridPosition == y + 1);
                                        newStatorInfo.LogicID = flywayPositions[flwIndex].Logic_ID;
                                        newStatorInfo.NodeIDZeroBased = clusterInfo.Count;
                                        clusterInfo.Add(newStatorInfo);

                                        newNeighbors++;
                                    }

                                    /* West condition */
                                    if (x - 1 >= 0 && flywayArray[x - 1, y] == -1)
                                    {
                                        flywayArray[x - 1, y] = currentDepth + 1;

                                        StatorNodeInfo newStatorInfo = new StatorNodeInfo();
                                        newStatorInfo.PathDescription = clusterInfo[statorIndex].PathDescription.ToArray();
                                        /* Since direction to location shift will be set to 11 here */
                                        newStatorInfo.PathDescription[depthFromMaster] = (byte)FLWPATHDIRECTION.WEST;
                                        newStatorInfo.DepthFromMaster = depthFromMaster + 1;
                                        flwIndex = flywayPositions.FindIndex(t => t.FlywayXGridPosition == x - 1 && t.FlywayYGridPosition == y);
                                        newStatorInfo.LogicID = flywayPositions[flwIndex].Logic_ID;
                                        newStatorInfo.NodeIDZeroBased = clusterInfo.Count;
                                        clusterInfo.Add(newStatorInfo);

                                        newNeighbors++;
                                    }

                                    /* East condition */
                                    if (x + 1 <= flywayArrayUBoundX && flywayArray[x + 1, y] == -1)
                                    {
                                        flywayArray[x + 1, y] = currentDepth + 1;

                                        StatorNodeInfo newStatorInfo = new StatorNodeInfo();
                                        newStatorInfo.PathDescription = clusterInfo[statorIndex].PathDescription.ToArray();
                                        /* Since direction to location shift will be set to 00 here */
                                        newStatorInfo.PathDescription[depthFromMaster] = (byte)FLWPATHDIRECTION.EAST;
                                        newStatorInfo.DepthFromMaster = depthFromMaster + 1;
                                        flwIndex = flywayPositions.FindIndex(t => t.FlywayXGridPosition == x + 1 && t.FlywayYGridPosition == y);
                                        newStatorInfo.LogicID = flywayPositions[flwIndex].Logic_ID;
                                        newStatorInfo.NodeIDZeroBased = clusterInfo.Count;
                                        clusterInfo.Add(newStatorInfo);

                                        newNeighbors++;
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }

                if (newNeighbors > 0)
                {
                    return InverseBreadthFirstGenerateClusterInfo(ref flywayArray, ref flywayPositions, ref clusterInfo, currentDepth + 1);
                }
                else
                {
                    return currentDepth;
                }
            }
            catch (Exception)
            {
                return -1;
            }
        }

        private int DepthFirstGenerateClusterInfo(ref int[,] flywayArray, ref List<FlywayGridPosition> flywayPositions, ref List<StatorNodeInfo> clusterInfo, int currentX, int currentY, int currentDepth)
        {
            // Grows the tree by going deep at once: each claimed neighbour is expanded before the
            // next side is tried, with sides in the order south, north, west, east. A flyway
            // therefore takes the depth of the first path that reaches it, which may be longer
            // than the shortest path. Returns 0 on success and -1 on an exception, not a depth.
            int flywayArrayUBoundX = flywayArray.GetUpperBound(0);
            int flywayArrayUBoundY = flywayArray.GetUpperBound(1);

            try
            {
                int flwIndex, logicID, statorIndex, depthFromMaster;

                flwIndex = flywayPositions.FindIndex(t => t.FlywayXGridPosition == currentX && t.FlywayYGridPosition == currentY);
                logicID = flywayPositions[flwIndex].Logic_ID;
                statorIndex = clusterInfo.FindIndex(t => t.LogicID == logicID);
                depthFromMaster = clusterInfo[statorIndex].DepthFromMaster;

                if (statorIndex >= 0)
                {
                    /* South condition */
                    if (currentY - 1 >= 0 && flywayArray[currentX, currentY - 1] == -1)
                    {
                        flywayArray[currentX, currentY - 1] = currentDepth + 1;

                        StatorNodeInfo newStatorInfo = new StatorNodeInfo();
                        newStatorInfo.PathDescription = clusterInfo[statorIndex].PathDescription.ToArray();
                        /* Since direction to location shift will be set to 01 here */
                        newStatorInfo.PathDescription[depthFromMaster] = (byte)FLWPATHDIRECTION.SOUTH;
                        newStatorInfo.DepthFromMaster = depthFromMaster + 1;
                        flwIndex = flywayPositions.FindIndex(t => t.FlywayXGridPosition == currentX && t.FlywayYGridPosition == (currentY - 1));
                        newStatorInfo.LogicID = flywayPositions[flwIndex].Logic_ID;
                        newStatorInfo.NodeIDZeroBased = clusterInfo.Count;
                        clusterInfo.Add(newStatorInfo);

                        // Past depth 31, a claimed flyway still gets its node but is not expanded.
                        // Flyways behind it are then not reached, and the count check in
                        // CalculateFlywaysClusterDefinition fails.
                        if (currentDepth < 31)
                        {
                            DepthFirstGenerateClusterInfo(ref flywayArray, ref flywayPositions, ref clusterInfo, currentX, currentY - 1, currentDepth + 1);
                        }
                    }

                    /* North condition  */
                    if (currentY + 1 <= flywayArrayUBoundY && flywayArray[currentX, currentY + 1] == -1)
                    {
                        flywayArray[currentX, currentY + 1] = currentDepth + 1;

                        StatorNodeInfo newStatorInfo = new StatorNodeInfo();
                        newStatorInfo.PathDescription = clusterInfo[statorIndex].PathDescription.ToArray();
                        /* Since direction to location shift will be set to 10 here */
                        newStatorInfo.PathDescription[depthFromMaster] = (byte)FLWPATHDIRECTION.NORTH;
                        newStatorInfo.DepthFromMaster = depthFromMaster + 1;
                        flwIndex = flywayPositions.FindIndex(t => t.FlywayXGridPosition == currentX && t.FlywayYGridPosition == (currentY + 1));
                        newStatorInfo.LogicID = flywayPositions[flwIndex].Logic_ID;
                        newStatorInfo.NodeIDZeroBased = clusterInfo.Count;
                        clusterInfo.Add(newStatorInfo);

                        if (currentDepth < 31)
                        {
                            DepthFirstGenerateClusterInfo(ref flywayArray, ref flywayPositions, ref clusterInfo, currentX, currentY + 1, currentDepth + 1);
                        }
                    }

                    /* West condition */
                    if (currentX - 1 >= 0 && flywayArray[currentX - 1, currentY] == -1)
                    {
                        flywayArray[currentX - 1, currentY] = currentDepth + 1;

                        StatorNodeInfo newStatorInfo = new StatorNodeInfo();
                        newStatorInfo.PathDescription = clusterInfo[statorIndex].PathDescription.ToArray();
                        /* Since direction to location shift will be set to 11 here */
                        newStatorInfo.PathDescription[depthFromMaster] = (byte)FLWPATHDIRECTION.WEST;
                        newStatorInfo.DepthFromMaster = depthFromMaster + 1;
                        flwIndex = flywayPositions.FindIndex(t => t.FlywayXGridPosition == currentX - 1 && t.FlywayYGridPosition == currentY);
                        newStatorInfo.LogicID = flywayPositions[flwIndex].Logic_ID;
                        newStatorInfo.NodeIDZeroBased = clusterInfo.Count;
                        clusterInfo.Add(newStatorInfo);

                        if (currentDepth < 31)
                        {
                            DepthFirstGenerateClusterInfo(ref flywayArray, ref flywayPositions, ref clusterInfo, currentX - 1, currentY, currentDepth + 1);
                        }
                    }

                    /* East condition */
                    if (currentX + 1 <= flywayArrayUBoundX && flywayArray[currentX + 1, currentY] == -1)
                    {
                        flywayArray[currentX + 1, currentY] = currentDepth + 1;

                        StatorNodeInfo newStatorInfo = new StatorNodeInfo();
                        newStatorInfo.PathDescription = clusterInfo[statorIndex].PathDescription.ToArray();
                        /* Since direction to location shift will be set to 00 here */
                        newStatorInfo.PathDescription[depthFromMaster] = (byte)FLWPATHDIRECTION.EAST;
                        newStatorInfo.DepthFromMaster = depthFromMaster + 1;
                        flwIndex = flywayPositions.FindIndex(t => t.FlywayXGridPosition == currentX + 1 && t.FlywayYGridPosition == currentY);
                        newStatorInfo.LogicID = flywayPositions[flwIndex].Logic_ID;
                        newStatorInfo.NodeIDZeroBased = clusterInfo.Count;
                        clusterInfo.Add(newStatorInfo);

                        if (currentDepth < 31)
                        {
                            DepthFirstGenerateClusterInfo(ref flywayArray, ref flywayPositions, ref clusterInfo, currentX + 1, currentY, currentDepth + 1);
                        }
                    }
                }
            }
            catch
            {
                return -1;
            }

            return 0;
        }

        private List<StatorNodeInfo> CalculateFlywaysClusterDefinition(bool[,] flywayLayoutArray, List<FlywayGridPosition> flywayPositions, int masterFlywayLID, out int maxDepthZeroBased, CLUSTERSEARCHALGORITHM searchMethod = CLUSTERSEARCHALGORITHM.BREADTHFIRST)
        {
            // Builds the node tree for the given map and positions, rooted at the flyway with the
            // given Logic ID and using the chosen search order. The map must be indexed by the
            // same zero-based coordinates as the positions. Returns null when there are more
            // flyways than the larger licence limit, when the search does not reach every
            // position, when the depth exceeds MaxFlywayDepthFromMaster, or when anything throws,
            // such as a Logic ID that is not in the list.
            maxDepthZeroBased = 0;

            try
            {
                if (flywayPositions.Count > System.Math.Max(ConfigurationLimits.LicensedFlywayCountForRealMode, ConfigurationLimits.LicensedFlywayCountForEmulationMode))
                {
                    return null;
                }
                else
                {
                    List<StatorNodeInfo> clusterInfo = new List<StatorNodeInfo>();

                    int flywayArrayUBoundX = flywayLayoutArray.GetUpperBound(0);
                    int flywayArrayUBoundY = flywayLayoutArray.GetUpperBound(1);

                    /* Prepare temporary integer flywayArray */
                    int[,] flywayArray = new int[flywayArrayUBoundX + 1, flywayArrayUBoundY + 1];

                    for (int x = 0; x <= flywayArrayUBoundX; x++)
                    {
                        for (int y = 0; y <= flywayArrayUBoundY; y++)
                        {
                            if (flywayLayoutArray[x, y])
                            {
                                flywayArray[x, y] = -1;
                            }
                            else
                            {
                                // -100 for empty cells keeps them apart from -1 and from every
                                // depth value.
                                flywayArray[x, y] = -100;
                            }
                        }
                    }

                    int flwIndex = flywayPositions.FindIndex(t => t.Logic_ID == masterFlywayLID);
                    // The master's cell becomes depth 0, the start of every search.
                    flywayArray[flywayPositions[flwIndex].FlywayXGridPosition, flywayPositions[flwIndex].FlywayYGridPosition] = 0;

                    // The master is node 0 at depth 0; each search adds the remaining flyways.
                    StatorNodeInfo nsInfo = new StatorNodeInfo() { LogicID = masterFlywayLID, NodeIDZeroBased = 0, DepthFromMaster = 0 };
                    clusterInfo.Add(nsInfo);

                    switch (searchMethod)
                    {
                        case CLUSTERSEARCHALGORITHM.DEPTHFIRST:
                            // Depth-first returns 0 on success, so the depth limit below does not
                            // restrict it.
                            maxDepthZeroBased = DepthFirstGenerateClusterInfo(ref flywayArray, ref flywayPositions, ref clusterInfo, flywayPositions[flwIndex].FlywayXGridPosition, flywayPositions[flwIndex].FlywayYGridPosition, 0);
                            break;
                        case CLUSTERSEARCHALGORITHM.INVERSEBREADTHFIRST:
                            maxDepthZeroBased = InverseBreadthFirstGenerateClusterInfo(ref flywayArray, ref flywayPositions, ref clusterInfo, 0);
                            break;
                        case CLUSTERSEARCHALGORITHM.LEFTTHENTOP:
                            maxDepthZeroBased = LeftThenTopGenerateClusterInfo(ref flywayArray, ref flywayPositions, ref clusterInfo, 0);
                            break;
                        case CLUSTERSEARCHALGORITHM.TOPTHENLEFT:
                            maxDepthZeroBased = TopThenLeftGenerateClusterInfo(ref flywayArray, ref flywayPositions, ref clusterInfo, 0);
                            break;
                        case CLUSTERSEARCHALGORITHM.RIGHTTHENDOWN:
                            maxDepthZeroBased = RightThenDownGenerateClusterInfo(ref flywayArray, ref flywayPositions, ref clusterInfo, 0);
                            break;
                        case CLUSTERSEARCHALGORITHM.DOWNTHENRIGHT:
                            maxDepthZeroBased = DownThenRightGenerateClusterInfo(ref flywayArray, ref flywayPositions, ref clusterInfo, 0);
                            break;
                        case CLUSTERSEARCHALGORITHM.BREADTHFIRST:
                        default:
                            maxDepthZeroBased = BreadthFirstGenerateClusterInfo(ref flywayArray, ref flywayPositions, ref clusterInfo, 0);
                            break;
                    }

                    // A count below the position count means some flyway could not be reached from
                    // the master.
                    if ((clusterInfo.Count != flywayPositions.Count) || (maxDepthZeroBased > ConfigurationLimits.MaxFlywayDepthFromMaster))
                    {
                        return null;
                    }
                    else
                    {
                        return clusterInfo;
                    }
                }
            }
            catch (Exception)
            {
                maxDepthZeroBased = 0;
                return null;
            }
        }

        private int LeftThenTopGenerateClusterInfo(ref int[,] flywayArray, ref List<FlywayGridPosition> flywayPositions, ref List<StatorNodeInfo> clusterInfo, int currentDepth)
        {
            // Same layer-by-layer growth with y ascending as the outer scan and x descending as
            // the inner scan, and sides in the order north, west, south, east.
            try
            {
                int flywayArrayUBoundX = flywayArray.GetUpperBound(0);
                int flywayArrayUBoundY = flywayArray.GetUpperBound(1);

                int newNeighbors = 0;

                for (int y = 0; y <= flywayArrayUBoundY; y++)
                {
                    for (int x = flywayArrayUBoundX; x >= 0; x--)
                    {
                        if (flywayArray[x, y] == currentDepth)
                        {
                            try
                            {
                                int flwIndex, logicID, statorIndex, depthFromMaster;

                                flwIndex = flywayPositions.FindIndex(t => t.FlywayXGridPosition == x && t.FlywayYGridPosition == y);
                                logicID = flywayPositions[flwIndex].Logic_ID;
                                statorIndex = clusterInfo.FindIndex(t => t.LogicID == logicID);
                                depthFromMaster = clusterInfo[statorIndex].DepthFromMaster;

                                if (statorIndex >= 0)
                                {
                                    /* North condition  */
                                    if (y + 1 <= flywayArrayUBoundY && flywayArray[x, y + 1] == -1)
                                    {
                                        flywayArray[x, y + 1] = currentDepth + 1;

                                        StatorNodeInfo newStatorInfo = new StatorNodeInfo();
                                        newStatorInfo.PathDescription = clusterInfo[statorIndex].PathDescription.ToArray();
                                        /* Since direction to location shift will be set to 10 here */
                                        newStatorInfo.PathDescription[depthFromMaster] = (byte)FLWPATHDIRECTION.NORTH;
                                        newStatorInfo.DepthFromMaster = depthFromMaster + 1;
                                        flwIndex = flywayPositions.FindIndex(t => t.FlywayXGridPosition == x && t.FlywayYGridPosition == y + 1);
                                        newStatorInfo.LogicID = flywayPositions[flwIndex].Logic_ID;
                                        newStatorInfo.NodeIDZeroBased = clusterInfo.Count;
                                        clusterInfo.Add(newStatorInfo);

                                        newNeighbors++;
                                    }

                                    /* West condition */
                                    if (x - 1 >= 0 && flywayArray[x - 1, y] == -1)
                                    {
                                        flywayArray[x - 1, y] = currentDepth + 1;

                                        StatorNodeInfo newStatorInfo = new StatorNodeInfo();
                                        newStatorInfo.PathDescription = clusterInfo[statorIndex].PathDescription.ToArray();
                                        /* Since direction to location shift will be set to 11 here */
                                        newStatorInfo.PathDescription[depthFromMaster] = (byte)FLWPATHDIRECTION.WEST;
                                        newStatorInfo.DepthFromMaster = depthFromMaster + 1;
                                        flwIndex = flywayPositions.FindIndex(t => t.FlywayXGridPosition == x - 1 && t.FlywayYGridPosition == y);
                                        newStatorInfo.LogicID = flywayPositions[flwIndex].Logic_ID;
                                        newStatorInfo.NodeIDZeroBased = clusterInfo.Count;
                                        clusterInfo.Add(newStatorInfo);

                                        newNeighbors++;
                                    }

                                    /* South condition */
                                    if (y - 1 >= 0 && flywayArray[x, y - 1] == -1)
                                    {
                                        flywayArray[x, y - 1] = currentDepth + 1;

                                        StatorNodeInfo newStatorInfo = new StatorNodeInfo();
                                        newStatorInfo.PathDescription = clusterInfo[statorIndex].PathDescription.ToArray();
                                        /* Since direction to location shift will be set to 01 here */
                                        newStatorInfo.PathDescription[depthFromMaster] = (byte)FLWPATHDIRECTION.SOUTH;
                                        newStatorInfo.DepthFromMaster = depthFromMaster + 1;
                                        flwIndex = flywayPositions.FindIndex(t => t.FlywayXGridPosition == x && t.FlywayYGridPosition == y - 1);
                                        newStatorInfo.LogicID = flywayPositions[flwIndex].Logic_ID;
                                        newStatorInfo.NodeIDZeroBased = clusterInfo.Count;
                                        clusterInfo.Add(newStatorInfo);

                                        newNeighbors++;
                                    }

                                    /* East condition */
                                    if (x + 1 <= flywayArrayUBoundX && flywayArray[x + 1, y] == -1)
                                    {
                                        flywayArray[x + 1, y] = currentDepth + 1;

                                        StatorNodeInfo newStatorInfo = new StatorNodeInfo();
                                        newStatorInfo.PathDescription = clusterInfo[statorIndex].PathDescription.ToArray();
                                        /* Since direction to location shift will be set to 00 here */
                                        newStatorInfo.PathDescription[depthFromMaster] = (byte)FLWPATHDIRECTION.EAST;
                                        newStatorInfo.DepthFromMaster = depthFromMaster + 1;
                                        flwIndex = flywayPositions.FindIndex(t => t.FlywayXGridPosition == x + 1 && t.FlywayYGridPosition == y);
                                        newStatorInfo.LogicID = flywayPositions[flwIndex].Logic_ID;
                                        newStatorInfo.NodeIDZeroBased = clusterInfo.Count;
                                        clusterInfo.Add(newStatorInfo);

                                        newNeighbors++;
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }

                if (newNeighbors > 0)
                {
                    return LeftThenTopGenerateClusterInfo(ref flywayArray, ref flywayPositions, ref clusterInfo, currentDepth + 1);
                }
                else
                {
                    return currentDepth;
                }
            }
            catch (Exception)
            {
                return -1;
            }
        }

        private int TopThenLeftGenerateClusterInfo(ref int[,] flywayArray, ref List<FlywayGridPosition> flywayPositions, ref List<StatorNodeInfo> clusterInfo, int currentDepth)
        {
            // Same layer-by-layer growth with x descending as the outer scan and y ascending as
            // the inner scan, and sides in the order west, north, east, south.
            try
            {
                int flywayArrayUBoundX = flywayArray.GetUpperBound(0);
                int flywayArrayUBoundY = flywayArray.GetUpperBound(1);

                int newNeighbors = 0;

                for (int x = flywayArrayUBoundX; x >= 0; x--)
                {
                    for (int y = 0; y <= flywayArrayUBoundY; y++)
                    {
                        if (flywayArray[x, y] == currentDepth)
                        {
                            try
                            {
                                int flwIndex, logicID, statorIndex, depthFromMaster;

                                flwIndex = flywayPositions.FindIndex(t => t.FlywayXGridPosition == x && t.FlywayYGridPosition == y);
                                logicID = flywayPositions[flwIndex].Logic_ID;
                                statorIndex = clusterInfo.FindIndex(t => t.LogicID == logicID);
                                depthFromMaster = clusterInfo[statorIndex].DepthFromMaster;

                                if (statorIndex >= 0)
                                {
                                    /* West condition */
                                    if (x - 1 >= 0 && flywayArray[x - 1, y] == -1)
                                    {
                                        flywayArray[x - 1, y] = currentDepth + 1;

                                        StatorNodeInfo newStatorInfo = new StatorNodeInfo();
                                        newStatorInfo.PathDescription = clusterInfo[statorIndex].PathDescription.ToArray();
                                        /* Since direction to location shift will be set to 11 here */
                                        newStatorInfo.PathDescription[depthFromMaster] = (byte)FLWPATHDIRECTION.WEST;
                                        newStatorInfo.DepthFromMaster = depthFromMaster + 1;
                                        flwIndex = flywayPositions.FindIndex(t => t.FlywayXGridPosition == x - 1 && t.FlywayYGridPosition == y);
                                        newStatorInfo.LogicID = flywayPositions[flwIndex].Logic_ID;
                                        newStatorInfo.NodeIDZeroBased = clusterInfo.Count;
                                        clusterInfo.Add(newStatorInfo);

                                        newNeighbors++;
                                    }

                                    /* North condition  */
                                    if (y + 1 <= flywayArrayUBoundY && flywayArray[x, y + 1] == -1)
                                    {
                                        flywayArray[x, y + 1] = currentDepth + 1;

                                        StatorNodeInfo newStatorInfo = new StatorNodeInfo();
                                        newStatorInfo.PathDescription = clusterInfo[statorIndex].PathDescription.ToArray();
                                        /* Since direction to location shift will be set to 10 here */
                                        newStatorInfo.PathDescription[depthFromMaster] = (byte)FLWPATHDIRECTION.NORTH;
                                        newStatorInfo.DepthFromMaster = depthFromMaster + 1;
                                        flwIndex = flywayPositions.FindIndex(t => t.FlywayXGridPosition == x && t.FlywayYGridPosition == y + 1);
                                        newStatorInfo.LogicID = flywayPositions[flwIndex].Logic_ID;
                                        newStatorInfo.NodeIDZeroBased = clusterInfo.Count;
                                        clusterInfo.Add(newStatorInfo);

                                        newNeighbors++;
                                    }

                                    /* East condition */
                                    if (x + 1 <= flywayArrayUBoundX && flywayArray[x + 1, y] == -1)
                                    {
                                        flywayArray[x + 1, y] = currentDepth + 1;

                                        StatorNodeInfo newStatorInfo = new StatorNodeInfo();
                                        newStatorInfo.PathDescription = clusterInfo[statorIndex].PathDescription.ToArray();
                                        /* Since direction to location shift will be set to 00 here */
                                        newStatorInfo.PathDescription[depthFromMaster] = (byte)FLWPATHDIRECTION.EAST;
                                        newStatorInfo.DepthFromMaster = depthFromMaster + 1;
                                        flwIndex = flywayPositions.FindIndex(t => t.FlywayXGridPosition == x + 1 && t.FlywayYGridPosition == y);
                                        newStatorInfo.LogicID = flywayPositions[flwIndex].Logic_ID;
                                        newStatorInfo.NodeIDZeroBased = clusterInfo.Count;
                                        clusterInfo.Add(newStatorInfo);

                                        newNeighbors++;
                                    }

                                    /* South condition */
                                    if (y - 1 >= 0 && flywayArray[x, y - 1] == -1)
                                    {
                                        flywayArray[x, y - 1] = currentDepth + 1;

                                        StatorNodeInfo newStatorInfo = new StatorNodeInfo();
                                        newStatorInfo.PathDescription = clusterInfo[statorIndex].PathDescription.ToArray();
                                        /* Since direction to location shift will be set to 01 here */
                                        newStatorInfo.PathDescription[depthFromMaster] = (byte)FLWPATHDIRECTION.SOUTH;
                                        newStatorInfo.DepthFromMaster = depthFromMaster + 1;
                                        flwIndex = flywayPositions.FindIndex(t => t.FlywayXGridPosition == x && t.FlywayYGridPosition == y - 1);
                                        newStatorInfo.LogicID = flywayPositions[flwIndex].Logic_ID;
                                        newStatorInfo.NodeIDZeroBased = clusterInfo.Count;
                                        clusterInfo.Add(newStatorInfo);

                                        newNeighbors++;
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }

                if (newNeighbors > 0)
                {
                    return TopThenLeftGenerateClusterInfo(ref flywayArray, ref flywayPositions, ref clusterInfo, currentDepth + 1);
                }
                else
                {
                    return currentDepth;
                }
            }
            catch (Exception)
            {
                return -1;
            }
        }

        private int RightThenDownGenerateClusterInfo(ref int[,] flywayArray, ref List<FlywayGridPosition> flywayPositions, ref List<StatorNodeInfo> clusterInfo, int currentDepth)
        {
            // Same layer-by-layer growth with y descending as the outer scan and x ascending as
            // the inner scan, and sides in the order south, east, north, west.
            try
            {
                int flywayArrayUBoundX = flywayArray.GetUpperBound(0);
                int flywayArrayUBoundY = flywayArray.GetUpperBound(1);

                int newNeighbors = 0;

                for (int y = flywayArrayUBoundY; y >= 0; y--)
                {
                    for (int x = 0; x <= flywayArrayUBoundX; x++)
                    {
                        if (flywayArray[x, y] == currentDepth)
                        {
                            try
                            {
                                int flwIndex, logicID, statorIndex, depthFromMaster;

                                flwIndex = flywayPositions.FindIndex(t => t.FlywayXGridPosition == x && t.FlywayYGridPosition == y);
                                logicID = flywayPositions[flwIndex].Logic_ID;
                                statorIndex = clusterInfo.FindIndex(t => t.LogicID == logicID);
                                depthFromMaster = clusterInfo[statorIndex].DepthFromMaster;

                                if (statorIndex >= 0)
                                {
                                    /* South condition */
                                    if (y - 1 >= 0 && flywayArray[x, y - 1] == -1)
                                    {
                                        flywayArray[x, y - 1] = currentDepth + 1;

                                        StatorNodeInfo newStatorInfo = new StatorNodeInfo();
                                        newStatorInfo.PathDescription = clusterInfo[statorIndex].PathDescription.ToArray();
                                        /* Since direction to location shift will be set to 01 here */
                                        newStatorInfo.PathDescription[depthFromMaster] = (byte)FLWPATHDIRECTION.SOUTH;
                                        newStatorInfo.DepthFromMaster = depthFromMaster + 1;
                                        flwIndex = flywayPositions.FindIndex(t => t.FlywayXGridPosition == x && t.FlywayYGridPosition == y - 1);
                                        newStatorInfo.LogicID = flywayPositions[flwIndex].Logic_ID;
                                        newStatorInfo.NodeIDZeroBased = clusterInfo.Count;
                                        clusterInfo.Add(newStatorInfo);

                                        newNeighbors++;
                                    }

                                    /* East condition */
                                    if (x + 1 <= flywayArrayUBoundX && flywayArray[x + 1, y] == -1)
                                    {
                                        flywayArray[x + 1, y] = currentDepth + 1;

                                        StatorNodeInfo newStatorInfo = new StatorNodeInfo();
                                        newStatorInfo.PathDescription = clusterInfo[statorIndex].PathDescription.ToArray();
                                        /* Since direction to location shift will be set to 00 here */
                                        newStatorInfo.PathDescription[depthFromMaster] = (byte)FLWPATHDIRECTION.EAST;
                                        newStatorInfo.DepthFromMaster = depthFromMaster + 1;
                                        flwIndex = flywayPositions.FindIndex(t => t.FlywayXGridPosition == x + 1 && t.FlywayYGridPosition == y);
                                        newStatorInfo.LogicID = flywayPositions[flwIndex].Logic_ID;
                                        newStatorInfo.NodeIDZeroBased = clusterInfo.Count;
                                        clusterInfo.Add(newStatorInfo);

                                        newNeighbors++;
                                    }

                                    /* North condition  */
                                    if (y + 1 <= flywayArrayUBoundY && flywayArray[x, y + 1] == -1)
                                    {
                                        flywayArray[x, y + 1] = currentDepth + 1;

                                        StatorNodeInfo newStatorInfo = new StatorNodeInfo();
                                        newStatorInfo.PathDescription = clusterInfo[statorIndex].PathDescription.ToArray();
                                        /* Since direction to location shift will be set to 10 here */
                                        newStatorInfo.PathDescription[depthFromMaster] = (byte)FLWPATHDIRECTION.NORTH;
                                        newStatorInfo.DepthFromMaster = depthFromMaster + 1;
                                        flwIndex = flywayPositions.FindIndex(t => t.FlywayXGridPosition == x && t.FlywayYGridPosition == y + 1);
                                        newStatorInfo.LogicID = flywayPositions[flwIndex].Logic_ID;
                                        newStatorInfo.NodeIDZeroBased = clusterInfo.Count;
                                        clusterInfo.Add(newStatorInfo);

                                        newNeighbors++;
                                    }

                                    /* West condition */
                                    if (x - 1 >= 0 && flywayArray[x - 1, y] == -1)
                                    {
                                        flywayArray[x - 1, y] = currentDepth + 1;

                                        StatorNodeInfo newStatorInfo = new StatorNodeInfo();
                                        newStatorInfo.PathDescription = clusterInfo[statorIndex].PathDescription.ToArray();
                                        /* Since direction to location shift will be set to 11 here */
                                        newStatorInfo.PathDescription[depthFromMaster] = (byte)FLWPATHDIRECTION.WEST;
                                        newStatorInfo.DepthFromMaster = depthFromMaster + 1;
                                        flwIndex = flywayPositions.FindIndex(t => t.FlywayXGridPosition == x - 1 && t.FlywayYGridPosition == y);
                                        newStatorInfo.LogicID = flywayPositions[flwIndex].Logic_ID;
                                        newStatorInfo.NodeIDZeroBased = clusterInfo.Count;
                                        clusterInfo.Add(newStatorInfo);

                                        newNeighbors++;
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }

                if (newNeighbors > 0)
                {
                    return RightThenDownGenerateClusterInfo(ref flywayArray, ref flywayPositions, ref clusterInfo, currentDepth + 1);
                }
                else
                {
                    return currentDepth;
                }
            }
            catch (Exception)
            {
                return -1;
            }
        }

        private int DownThenRightGenerateClusterInfo(ref int[,] flywayArray, ref List<FlywayGridPosition> flywayPositions, ref List<StatorNodeInfo> clusterInfo, int currentDepth)
        {
            // Same layer-by-layer growth with x ascending as the outer scan and y descending as
            // the inner scan, and sides in the order east, south, west, north.
            try
            {
                int flywayArrayUBoundX = flywayArray.GetUpperBound(0);
                int flywayArrayUBoundY = flywayArray.GetUpperBound(1);

                int newNeighbors = 0;

                for (int x = 0; x <= flywayArrayUBoundX; x++)
                {
                    for (int y = flywayArrayUBoundY; y >= 0; y--)
                    {
                        if (flywayArray[x, y] == currentDepth)
                        {
                            try
                            {
                                int flwIndex, logicID, statorIndex, depthFromMaster;

                                flwIndex = flywayPositions.FindIndex(t => t.FlywayXGridPosition == x && t.FlywayYGridPosition == y);
                                logicID = flywayPositions[flwIndex].Logic_ID;
                                statorIndex = clusterInfo.FindIndex(t => t.LogicID == logicID);
                                depthFromMaster = clusterInfo[statorIndex].DepthFromMaster;

                                if (statorIndex >= 0)
                                {
                                    /* East condition */
                                    if (x + 1 <= flywayArrayUBoundX && flywayArray[x + 1, y] == -1)
                                    {
                                        flywayArray[x + 1, y] = currentDepth + 1;

                                        StatorNodeInfo newStatorInfo = new StatorNodeInfo();
                                        newStatorInfo.PathDescription = clusterInfo[statorIndex].PathDescription.ToArray();
                                        /* Since direction to location shift will be set to 00 here */
                                        newStatorInfo.PathDescription[depthFromMaster] = (byte)FLWPATHDIRECTION.EAST;
                                        newStatorInfo.DepthFromMaster = depthFromMaster + 1;
                                        flwIndex = flywayPositions.FindIndex(t => t.FlywayXGridPosition == x + 1 && t.FlywayYGridPosition == y);
                                        newStatorInfo.LogicID = flywayPositions[flwIndex].Logic_ID;
                                        newStatorInfo.NodeIDZeroBased = clusterInfo.Count;
                                        clusterInfo.Add(newStatorInfo);

                                        newNeighbors++;
                                    }

                                    /* South condition */
                                    if (y - 1 >= 0 && flywayArray[x, y - 1] == -1)
                                    {
                                        flywayArray[x, y - 1] = currentDepth + 1;

                                        StatorNodeInfo newStatorInfo = new StatorNodeInfo();
                                        newStatorInfo.PathDescription = clusterInfo[statorIndex].PathDescription.ToArray();
                                        /* Since direction to location shift will be set to 01 here */
                                        newStatorInfo.PathDescription[depthFromMaster] = (byte)FLWPATHDIRECTION.SOUTH;
                                        newStatorInfo.DepthFromMaster = depthFromMaster + 1;
                                        flwIndex = flywayPositions.FindIndex(t => t.FlywayXGridPosition == x && t.FlywayYGridPosition == y - 1);
                                        newStatorInfo.LogicID = flywayPositions[flwIndex].Logic_ID;
                                        newStatorInfo.NodeIDZeroBased = clusterInfo.Count;
                                        clusterInfo.Add(newStatorInfo);

                                        newNeighbors++;
                                    }

                                    /* West condition */
                                    if (x - 1 >= 0 && flywayArray[x - 1, y] == -1)
                                    {
                                        flywayArray[x - 1, y] = currentDepth + 1;

                                        StatorNodeInfo newStatorInfo = new StatorNodeInfo();
                                        newStatorInfo.PathDescription = clusterInfo[statorIndex].PathDescription.ToArray();
                                        /* Since direction to location shift will be set to 11 here */
                                        newStatorInfo.PathDescription[depthFromMaster] = (byte)FLWPATHDIRECTION.WEST;
                                        newStatorInfo.DepthFromMaster = depthFromMaster + 1;
                                        flwIndex = flywayPositions.FindIndex(t => t.FlywayXGridPosition == x - 1 && t.FlywayYGridPosition == y);
                                        newStatorInfo.LogicID = flywayPositions[flwIndex].Logic_ID;
                                        newStatorInfo.NodeIDZeroBased = clusterInfo.Count;
                                        clusterInfo.Add(newStatorInfo);

                                        newNeighbors++;
                                    }

                                    /* North condition  */
                                    if (y + 1 <= flywayArrayUBoundY && flywayArray[x, y + 1] == -1)
                                    {
                                        flywayArray[x, y + 1] = currentDepth + 1;

                                        StatorNodeInfo newStatorInfo = new StatorNodeInfo();
                                        newStatorInfo.PathDescription = clusterInfo[statorIndex].PathDescription.ToArray();
                                        /* Since direction to location shift will be set to 10 here */
                                        newStatorInfo.PathDescription[depthFromMaster] = (byte)FLWPATHDIRECTION.NORTH;
                                        newStatorInfo.DepthFromMaster = depthFromMaster + 1;
                                        flwIndex = flywayPositions.FindIndex(t => t.FlywayXGridPosition == x && t.FlywayYGridPosition == y + 1);
                                        newStatorInfo.LogicID = flywayPositions[flwIndex].Logic_ID;
                                        newStatorInfo.NodeIDZeroBased = clusterInfo.Count;
                                        clusterInfo.Add(newStatorInfo);

                                        newNeighbors++;
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }

                if (newNeighbors > 0)
                {
                    return DownThenRightGenerateClusterInfo(ref flywayArray, ref flywayPositions, ref clusterInfo, currentDepth + 1);
                }
                else
                {
                    return currentDepth;
                }
            }
            catch (Exception)
            {
                return -1;
            }
        }

        public int GetXDirectionFlywayCount()
        {
            // The stored value is unboxed as an int, so a stored value of another type makes the
            // cast throw.
            return (int)_validatorV2.GetStoredData(VALIDATIONCMDS.CHECKLAYOUTXEDGELENGTH);
        }

        public int GetYDirectionFlywayCount()
        {
            return (int)_validatorV2.GetStoredData(VALIDATIONCMDS.CHECKLAYOUTYEDGELENGTH);
        }

        public int OverallFlywaysXmm
        {
            get
            {
                try
                {
                    // The overall size is the stored count times the edge length. Any failure,
                    // such as no count stored yet, gives 0.
                    return ((int)_validatorV2.GetStoredData(VALIDATIONCMDS.CHECKLAYOUTXEDGELENGTH) * FlywaysLayoutData.FlywayEdgeLengthmm);
                }
                catch
                {
                    return 0;
                }
            }
        }

        public int OverallFlywaysYmm
        {
            get
            {
                try
                {
                    return ((int)_validatorV2.GetStoredData(VALIDATIONCMDS.CHECKLAYOUTYEDGELENGTH) * FlywaysLayoutData.FlywayEdgeLengthmm);
                }
                catch
                {
                    return 0;
                }
            }
            set
            {
                // Integer division drops any remainder, so a size that is not a whole number of
                // edge lengths is stored rounded down. The validator's error message is discarded.
                _validatorV2.InputData((value / FlywaysLayoutData.FlywayEdgeLengthmm).ToString(), VALIDATIONCMDS.CHECKLAYOUTYEDGELENGTH, out string errorMessage);
            }
        }

        public int GridSizemm
        {
            get { return layoutGridSizemm; }
            set
            {
                layoutGridSizemm = value;
            }
        }

        public VALIDSTATUS InputData(string dataString, VALIDATIONCMDS validateType, out string errorMessage)
        {
            // Passes any setting straight to the wrapped validator.
            return _validatorV2.InputData(dataString, validateType, out errorMessage);
        }

        public List<FlywayLinkParams> GetStatorClusterInfo()
        {
            // Turns the stored node tree into link parameters: cluster 1, the Logic ID, the node
            // ID, the depth as the step count, and a 128-entry data array. Throws while the layout
            // is not valid.
            if (_layoutValid == VALIDSTATUS.VALID)
            {
                var retList = new List<FlywayLinkParams>();

                for (int i = 0; i < _statorClusterNodeInfo.Count; i++)
                {
                    FlywayLinkParams flwStep = new FlywayLinkParams();

                    flwStep.clusterID = 1;
                    flwStep.flwID = _statorClusterNodeInfo[i].LogicID;
                    flwStep.nodeID = _statorClusterNodeInfo[i].NodeIDZeroBased;
                    flwStep.stepNum = _statorClusterNodeInfo[i].DepthFromMaster;
                    flwStep.data = new int[128];

                    // Only the first stepNum path entries are copied; the rest of the 128 entries
                    // stay 0.
                    for (int j = 0; j < flwStep.stepNum; j++)
                    {
                        flwStep.data[j] = _statorClusterNodeInfo[i].PathDescription[j];
                    }

                    retList.Add(flwStep);
                }

                return retList;
            }
            else
            {
                throw new Exception("Invalid stator cluster info");
            }
        }

        public List<FlywayGridPosition> GetFlywaysGridPositions()
        {
            if (_layoutValid == VALIDSTATUS.VALID)
            {
                // Returns the stored list itself, so changes the caller makes to it change the
                // stored layout.
                return _flywayGridPositions;
            }
            else
            {
                throw new Exception("Invalid flyway layout");
            }
        }

        public override VALIDSTATUS CheckAllValidity()
        {
            // The result is VALID only when the base checks and the layout are both valid.
            VALIDSTATUS retVal = base.CheckAllValidity();

            if (retVal == VALIDSTATUS.VALID && _layoutValid == VALIDSTATUS.VALID)
            {
                return retVal;
            }
            else
            {
                return VALIDSTATUS.INVALID;
            }
        }

        public object GetStoredData(VALIDATIONCMDS dataType)
        {
            // The cast selects the interface's GetStoredData.
            return ((IValidatorV2)_validatorV2).GetStoredData(dataType);
        }

        public Type GetStoredDateType(VALIDATIONCMDS dataType)
        {
            return ((IValidatorV2)_validatorV2).GetStoredDateType(dataType);
        }

        public List<FlywayEdgesInfo> GetFlywayEdgeInfos()
        {
            if (_layoutValid == VALIDSTATUS.VALID)
            {
                // A new list over the same entries. Throws while the layout is not valid.
                return _statorEdgeInfo.ToList();
            }
            else
            {
                throw new Exception("Flyway layout invalid!");
            }
        }

        public double GetXOriginOffsetM()
        {
            // Stored as a double; unboxing fails if a value of another type is stored.
            return (double)_validatorV2.GetStoredData(VALIDATIONCMDS.CHECKXORIGIN);
        }

        public double GetYOriginOffsetM()
        {
            return (double)_validatorV2.GetStoredData(VALIDATIONCMDS.CHECKYORIGIN);
        }

        public int GetOriginRotationType()
        {
            return (int)_validatorV2.GetStoredData(VALIDATIONCMDS.CHECKORIGINROTATION);
        }

        public List<ProvinceConfig> GetFlywayProvinceInfo()
        {
            if (_layoutValid == VALIDSTATUS.VALID)
            {
                // Copy of the province list. Throws while the layout is not valid.
                return _provinceInfo.ToList();
            }
            else
            {
                throw new Exception("Flyway layout invalid!");
            }
        }

        public double FlywayGapXPositionmm
        {
            get { return (double)GetStoredData(VALIDATIONCMDS.CHECKLAYOUTFLYWAYGAPXPOSMM); }
            set
            {
                // The value is turned into text with the current culture, and the validator's
                // error message is dropped.
                InputData(value.ToString(), VALIDATIONCMDS.CHECKLAYOUTFLYWAYGAPXPOSMM, out string errMsh);
            }
        }

        public bool SkipMasterCheck { get; set; }

        private VALIDSTATUS AddColumnGap(ref List<FlywayGridPosition> gridInfo, int col, double gapSizeM = 0.010)
        {
            // Shifts every flyway in column col and beyond to the right by gapSizeM, and sets the
            // X range-with-gap of column col-1 to one flyway size plus the gap. Example: col 2 and
            // 0.01 push columns 2 and up right by 0.01 and make column 1 one size plus 0.01 wide.
            // The range is set, not added, so a second gap at the same index adds to the positions
            // but leaves only the last range.
            double gapm = gapSizeM;

            var flwsToShiftRight = gridInfo.Where(x => x.FlywayXGridPosition >= col);
            var flwsToIncreaseSize = gridInfo.Where(x => x.FlywayXGridPosition == col - 1);

            foreach (var f in flwsToShiftRight)
            {
                f.FlywayXPositionM += gapm;
            }

            foreach(var f in flwsToIncreaseSize)
            {
                f.FlywayXRangeWithGapM = PMCConstants.FlywaySizem + gapm;
            }

            return VALIDSTATUS.VALID;
        }

        private VALIDSTATUS AddRowGap(ref List<FlywayGridPosition> gridInfo, int row, double gapSizeM = 0.010)
        {
            // Row version of AddColumnGap: rows at and above row move up, and row-1 gets the extra
            // height.
            double gapm = gapSizeM;

            var flwsToShiftUp = gridInfo.Where(x => x.FlywayYGridPosition >= row);
            var flwsToIncreaseSize = gridInfo.Where(x => x.FlywayYGridPosition == row - 1);

            foreach (var f in flwsToShiftUp)
            {
                f.FlywayYPositionM += gapm;
            }

            foreach (var f in flwsToIncreaseSize)
            {
                f.FlywayYRangeWithGapM = PMCConstants.FlywaySizem + gapm;
            }

            return VALIDSTATUS.VALID;
        }

        public void UpdateFlywayPositions(ref List<FlywayGridPosition> gridInfo)
        {
            // Rebuilds metre positions from scratch. Each flyway starts at its grid coordinate
            // times the flyway size with plain ranges, and then every column gap and every row gap
            // is applied in list order. Shifts add up, so with column gaps (1, 0.01) and (3,
            // 0.02), column 3 starts at 3 sizes plus 0.03.
            foreach (var f in gridInfo)
            {
                f.FlywayXPositionM = PMCConstants.FlywaySizem * f.FlywayXGridPosition;
                f.FlywayYPositionM = PMCConstants.FlywaySizem * f.FlywayYGridPosition;
                f.FlywayXRangeWithGapM = PMCConstants.FlywaySizem;
                f.FlywayYRangeWithGapM = PMCConstants.FlywaySizem;
            }

            foreach(var col in _columnGaps)
            {
                AddColumnGap(ref gridInfo, col.index, col.gapSize);
            }

            foreach (var row in _rowGaps)
            {
                AddRowGap(ref gridInfo, row.index, row.gapSize);
            }
        }

        public List<FlywayGapInfo> GetColumnGaps()
        {
            // Returns the live list, not a copy; _rowGaps is handed out the same way below.
            return _columnGaps;
        }

        public List<FlywayGapInfo> GetRowGaps()
        {
            return _rowGaps;
        }
    }
}
