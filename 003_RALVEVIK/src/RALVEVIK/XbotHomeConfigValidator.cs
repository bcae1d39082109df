/*
 * Checks and generates xbot home positions over a flyway layout, using only static methods and no
 * shared state. CheckXbotHomeBounds samples an xbot footprint against the flyway rectangles
 * widened by the factory overhang, and CheckXbotHomeCollision compares that footprint with the
 * footprints of every other xbot. IsSymmetricPlacementFeasible and GenerateSymmetricHomePositions
 * apply the same capacity tiers, per flyway type, in the same order, so a feasible count picks the
 * matching placement pattern. Both hand mover types whose value is above M313 to
 * CountAvailablePositionsForLargeMover, which pairs S3A flyways into 2×2 blocks.
 * GenerateCompactXBotHomePositions instead rasterises the flyways into a boolean cell grid and
 * fills it first-fit. The generators work in flyway (PMC) coordinates and then convert each result
 * to user coordinates, while the bounds check converts the opposite way.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System;
using System.Linq;
using PMCLIB;

namespace RALVEVIK
{
    #region Xbot Home Config Validator Class
    /// <summary>
    /// Class for the general validator to check whether the xbot home config is valid
    /// </summary>
    internal static class XbotHomeConfigValidator
    {
        /// <summary>
        /// Funciton to check whether the final xbot home position would be out of bounds.
        /// For Xbot position, meaning x/y coords in user frame.
        /// </summary>
        /// <param name="homeData">xbot home data</param>
        /// <param name="gridPositions">mover list</param>
        /// <param name="originInfo">flyway origin info</param>
        /// <param name="series">system series</param>
        /// <returns></returns>
        public static VALIDSTATUS CheckXbotHomeBounds(SingleXbotHomeData homeData, List<FlywayGridPosition> gridPositions, FlywayOriginInfo originInfo, SYSTEM_SERIES series)
        {
            // Converts the overhang and the home position from millimetres to metres, because the
            // flyway positions and ranges below are in metres.
            var maxFlywayExtensionM = ConfigurationLimits.GetFactoryMaxOverhangmm(series) / 1000.0;
            var homeXM = homeData.HomeXmm / 1000.0;
            var homeYM = homeData.HomeYmm / 1000.0;
            double rot = 0;
            // Moves the home centre from the user frame into the PMC frame, in place, so it shares
            // a frame with the flyway positions. rot is only a by-ref slot, and its result is not
            // used.
            CoordHelper.UserToPMCCoord(ref homeXM, ref homeYM, ref rot, originInfo.xOffsetM, originInfo.yOffsetM, CoordHelper.EnumToRotAngle((FLYWAYROTATION)originInfo.rotationType));
            
            // The footprint uses SizeX and SizeY as given, with no swap for the flyway rotation.
            var xbotXM = homeData.XbotType.SizeX / 1000.0;
            var xbotYM = homeData.XbotType.SizeY / 1000.0;
            // Footprint edges are rounded to integer micrometres so the sampling loop can step in
            // whole units. For example, a home X of 0.5 m and a SizeX of 120 mm give minX 440000
            // and maxX 560000.
            var minX = (int)Math.Round((homeXM - xbotXM / 2) * 1E6);    //in um
            var maxX = (int)Math.Round((homeXM + xbotXM / 2) * 1E6);    //in um
            var minY = (int)Math.Round((homeYM - xbotYM / 2) * 1E6);    //in um
            var maxY = (int)Math.Round((homeYM + xbotYM / 2) * 1E6);    //in um

            // Sampling step of 60000 µm, which is 60 mm.
            var increment = 60000;

            // The step expression clamps the last step onto maxX, so the far edge is always
            // sampled even when the span is not a multiple of the step. For example, 0 to 155000
            // samples 0, 60000, 120000 and 155000. Once x equals maxX the next value is maxX +
            // 60000, which ends the loop.
            for (int x = minX; x <= maxX; x = (x < maxX && x + increment > maxX) ? maxX : x + increment)
            {
                for (int y = minY; y <= maxY; y = (y < maxY && y + increment > maxY) ? maxY : y + increment)
                {
                    // Each sample point must lie, with inclusive bounds, inside at least one
                    // flyway rectangle extended by the overhang on all four sides. Different
                    // points may be covered by different flyways. An empty gridPositions list
                    // makes Any false, so the result is INVALID.
                    var isInRange = gridPositions.Any(p => ((x >= (int)Math.Round((p.FlywayXPositionM - maxFlywayExtensionM) * 1E6)) && (x <= (int)Math.Round((p.FlywayXPositionM + p.FlywayXRangeM + maxFlywayExtensionM) * 1E6)))
                    && ((y >= (int)Math.Round((p.FlywayYPositionM - maxFlywayExtensionM) * 1E6)) && (y <= (int)Math.Round((p.FlywayYPositionM + p.FlywayYRangeM + maxFlywayExtensionM) * 1E6))));
                    if(!isInRange)
                    {
                        // Returns at the first sample point that no flyway covers.
                        return VALIDSTATUS.INVALID;
                    }
                }
            }
            return VALIDSTATUS.VALID;
        }

        /// <summary>
        /// Function to check away whether the xbot home is already overlapping with those from the other Xbot
        /// </summary>
        /// <param name="homeData">xbot home data</param>
        /// <param name="newXBotHomeData">current xbot</param>
        /// <param name="originInfo">flyway origin info</param>
        /// <returns></returns>
        public static VALIDSTATUS CheckXbotHomeCollision(List<SingleXbotHomeData> homeData, SingleXbotHomeData newXBotHomeData, FlywayOriginInfo originInfo)
        {
            // Drops every entry with the same XbotID as the candidate, so re-checking an already
            // listed xbot does not report a collision with itself.
            var filteredMoverList = homeData.Where(x=>x.XbotID != newXBotHomeData.XbotID).ToList();   //remove the current xbot object
            // The value is in metres (0.2 mm). It is added to each centre distance below, and that
            // decides how near two footprints may come.
            const double HALFEPSILON = 0.0002;
            double sizeX;
            double sizeY;
            double newSizeX;
            double newSizeY;
            
            // For an odd rotationType the X and Y half sizes are exchanged, so the footprint is
            // compared with its axes swapped. sizeX and sizeY keep the candidate's half sizes for
            // the whole loop.
            if(originInfo.rotationType % 2 != 0)
            {
                newSizeY = (newXBotHomeData.XbotType.SizeY / 1000.0) / 2.0;
                newSizeX = (newXBotHomeData.XbotType.SizeX / 1000.0) / 2.0;
                sizeY = newSizeX;
                sizeX = newSizeY;
            }
            else
            {
                newSizeX = (newXBotHomeData.XbotType.SizeX / 1000.0) / 2.0;
                newSizeY = (newXBotHomeData.XbotType.SizeY / 1000.0) / 2.0;
                sizeY = newSizeY;
                sizeX = newSizeX;
            }

            foreach (var xbot in filteredMoverList)
            {
                
                double xbotSizeX;
                double xbotSizeY;
                // newSizeX and newSizeY are reused here as temporaries for the other xbot. From
                // this point on, only sizeX and sizeY hold the candidate's half sizes.
                if(originInfo.rotationType % 2 != 0)
                {
                    newSizeY = (xbot.XbotType.SizeY / 1000.0) / 2.0;
                    newSizeX = (xbot.XbotType.SizeX / 1000.0) / 2.0;
                    xbotSizeY = newSizeX;
                    xbotSizeX = newSizeY;
                }
                else
                {
                    newSizeX = (xbot.XbotType.SizeX / 1000.0) / 2.0;
                    newSizeY = (xbot.XbotType.SizeY / 1000.0) / 2.0;
                    xbotSizeY = newSizeY;
                    xbotSizeX = newSizeX;
                }
                // The centre distances are in metres, each padded by HALFEPSILON. Overlap
                // therefore needs |Δx| < halfX1 + halfX2 − 0.0002. For example, with half widths
                // 0.12 and 0.06, |Δx| = 0.1797 gives dX = 0.1799 < 0.18, which overlaps. |Δx| =
                // 0.1799 gives 0.1801, which does not.
                var dX = Math.Abs((xbot.HomeXmm - newXBotHomeData.HomeXmm) / 1000.0) + HALFEPSILON;
                var dY = Math.Abs((xbot.HomeYmm - newXBotHomeData.HomeYmm) / 1000.0) + HALFEPSILON;
                
                // Axis-aligned rectangles collide only when they overlap on both axes. Because the
                // test is strict, footprints that share an edge exactly are accepted.
                if ((dX < sizeX + xbotSizeX) && (dY < sizeY + xbotSizeY))
                {
                    return VALIDSTATUS.INVALID;
                }
            }
            // Also reached when no other xbot is in the list.
            return VALIDSTATUS.VALID;
        }

        /// <summary>
        /// Function to count the max possible number of large movers
        /// </summary>
        /// <param name="gridPositions"></param>
        /// <param name="gridSize"></param>
        /// <param name="positionX"></param>
        /// <param name="positionY"></param>
        /// <returns></returns>
        public static int CountAvailablePositionsForLargeMover(List<FlywayGridPosition> gridPositions, FLYWAYGRIDSIZE gridSize, out double[] positionX, out double[] positionY)
        {
            // Both arrays stay null when no 2×2 block is found, and 0 is returned.
            positionX = null;
            positionY = null;
            // Works on a copy so that the filtering and removals below leave the caller's list
            // unchanged. Only S3A flyways take part.
            List<FlywayGridPosition> flywayGrids = new List<FlywayGridPosition>(gridPositions);
            flywayGrids.RemoveAll(x => x.FlywayType.Value != Flyway.S3A.Value);
            List<FlywayGridPosition> resultPositions = new List<FlywayGridPosition>();
            // Iterates over a snapshot, because matched flyways are removed from flywayGrids
            // inside the loop. Any flyway already taken by an earlier block is skipped.
            foreach (var gridPos in flywayGrids.ToList())
            {
                if (!flywayGrids.Contains(gridPos))
                {
                    continue;
                }
                // One flyway's width and height in grid-index units. For example, a flyway whose
                // SizeX is eight times the gridSize value is eight units wide, so its right-hand
                // neighbour's X index is 8 higher.
                var gridSizeX = gridPos.FlywayType.SizeX / (int)gridSize;
                var gridSizeY = gridPos.FlywayType.SizeY / (int)gridSize;
                // hoz is the neighbour one flyway up in Y, ver is the neighbour one flyway over in
                // X, and diag is the neighbour at both offsets.
                var hoz = flywayGrids.Find(x => x.FlywayXGridPosition == gridPos.FlywayXGridPosition && x.FlywayYGridPosition == gridPos.FlywayYGridPosition + gridSizeY);
                var ver = flywayGrids.Find(x => x.FlywayXGridPosition == gridPos.FlywayXGridPosition + gridSizeX && x.FlywayYGridPosition == gridPos.FlywayYGridPosition);
                var diag = flywayGrids.Find(x => x.FlywayXGridPosition == gridPos.FlywayXGridPosition + gridSizeX && x.FlywayYGridPosition == gridPos.FlywayYGridPosition + gridSizeY);
                
                // A block forms only when all three neighbours are still free. Its four flyways
                // are then consumed, so the result is greedy and depends on the order of the list.
                if(hoz != null && ver != null && diag != null)
                {
                    resultPositions.Add(gridPos);
                    flywayGrids.Remove(gridPos);
                    flywayGrids.Remove(hoz);
                    flywayGrids.Remove(ver);
                    flywayGrids.Remove(diag);
                }
            }
            if(resultPositions.Count == 0)
            {
                return 0;
            }
            positionX = new double[resultPositions.Count];
            positionY = new double[resultPositions.Count];
            for (int i = 0; i<resultPositions.Count; i++)
            {
                // Each output is the block's base corner plus one flyway size, which is the corner
                // shared by all four flyways and so the centre of the block, in millimetres.
                positionX[i] = resultPositions[i].FlywayXPositionMM + resultPositions[i].FlywayType.SizeX;
                positionY[i] = resultPositions[i].FlywayYPositionMM + resultPositions[i].FlywayType.SizeY;
            }

            return resultPositions.Count;
        }

        /// <summary>
        /// Function to check whether a symmetric placement of the xbots is feasible
        /// </summary>
        /// <param name="gridPositions"></param>
        /// <param name="xbotType"></param>
        /// <param name="xbotCount"></param>
        /// <param name="gridSize"></param>
        /// <returns></returns>
        public static bool IsSymmetricPlacementFeasible(List<FlywayGridPosition> gridPositions, XBot xbotType, int xbotCount, FLYWAYGRIDSIZE gridSize)
        {
            // The three counts are seeded with zero so that the lookups below never miss a key.
            // Groups of other flyway types are still added by the indexer and are included in the
            // Sum totals.
            var occupiedGridsCount = new Dictionary<int, int>() { { Flyway.S3A.Value, 0 },{ Flyway.S3AN_X.Value, 0 }, { Flyway.S3AN_Y.Value, 0 } };
            var gridPositionGroups = gridPositions.GroupBy(x => x.FlywayType.Value);
            foreach (var group in gridPositionGroups)
            {
                occupiedGridsCount[group.Key] = group.Count();
            }
            // More than 250 xbots is never feasible.
            if (xbotCount > 250)
            {
                return false;
            }
            // Mover types with a value above M313 need one whole 2×2 S3A block each. The output
            // arrays are discarded here.
            if (xbotType.Value > XBot.M313.Value)
            {
                return xbotCount <= CountAvailablePositionsForLargeMover(gridPositions, gridSize, out double[] positionX, out double[] positionY);
            }
            // From here on the tiers run in the same order as in GenerateSymmetricHomePositions.
            // The first tier is one mover on each S3A flyway.
            if (xbotCount <= occupiedGridsCount[Flyway.S3A.Value])
            {
                return true;
            }
            // M306 may use one flyway of any type.
            if(xbotType.Value == XBot.M306.Value)
            {
                if (xbotCount <= occupiedGridsCount.Sum(x => x.Value))
                {
                    return true;
                }
            }
            // X-variant movers may use S3A and S3AN_X flyways, one on each. The Y variants below
            // use S3A and S3AN_Y in the same way.
            if (xbotType.Value == XBot.M308_X.Value || xbotType.Value == XBot.M309_X.Value)
            {
                if (xbotCount <= occupiedGridsCount[Flyway.S3A.Value] + occupiedGridsCount[Flyway.S3AN_X.Value])
                {
                    return true;
                }
            }
            if (xbotType.Value == XBot.M308_Y.Value || xbotType.Value == XBot.M309_Y.Value)
            {
                if (xbotCount <= occupiedGridsCount[Flyway.S3A.Value] + occupiedGridsCount[Flyway.S3AN_Y.Value])
                {
                    return true;
                }
            }
            // Denser tier: four M306 on each flyway of any type.
            if (xbotType.Value == XBot.M306.Value)
            {
                if (xbotCount <= occupiedGridsCount.Sum(x => x.Value) * 4)
                {
                    return true;
                }
            }
            // Two per flyway. For example, with 3 S3A and 2 S3AN_X flyways, 9 M308_X fail the
            // one-per tier (5) but pass here (10).
            if (xbotType.Value == XBot.M308_X.Value || xbotType.Value == XBot.M309_X.Value)
            {
                if (xbotCount <= occupiedGridsCount[Flyway.S3A.Value] * 2 + occupiedGridsCount[Flyway.S3AN_X.Value] * 2)
                {
                    return true;
                }
            }
            if (xbotType.Value == XBot.M308_Y.Value || xbotType.Value == XBot.M309_Y.Value)
            {
                if (xbotCount <= occupiedGridsCount[Flyway.S3A.Value] * 2 + occupiedGridsCount[Flyway.S3AN_Y.Value] * 2)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Function to generate symmetric xbot home positions, multiplicative of 30mm
        /// #     -     - 306 trend: 4 per S3-A grid
        /// #     - Small movers: 1 per S3-A grid
        /// # Medium - Large movers:1 per S3-A2 grid, placed on source and target of string
        /// </summary>
        /// <param name="gridPositions"></param>
        /// <param name="xbotType"></param>
        /// <param name="xbotCount"></param>
        /// <param name="originInfo"></param>
        /// <param name="gridSize"></param>
        /// <returns></returns>
        public static async Task<List<SingleXbotHomeData>> GenerateSymmetricHomePositions(List<FlywayGridPosition> gridPositions, XBot xbotType, int xbotCount, FlywayOriginInfo originInfo, FLYWAYGRIDSIZE gridSize)
        {
            // The layout is computed on a thread-pool task, and the caller awaits the finished
            // list.
            return await Task.Run(()=>
            {
                var occupiedGridsCount = new Dictionary<int, int>() { { Flyway.S3A.Value, 0 }, { Flyway.S3AN_X.Value, 0 }, { Flyway.S3AN_Y.Value, 0 } };
                var gridPositionGroups = gridPositions.GroupBy(x => x.FlywayType.Value).ToDictionary(x=>x.Key, x=>x.Count());
                foreach (var group in gridPositionGroups)
                {
                    occupiedGridsCount[group.Key] = group.Value;
                }
                List<SingleXbotHomeData> homePositions = new List<SingleXbotHomeData>();
                homePositions.Clear();
                // Large movers are placed at the 2×2 block centres in the order they were found.
                // positionX has one entry per block, so xbotCount must not exceed the count that
                // CountAvailablePositionsForLargeMover returns.
                if (xbotType.Value > XBot.M313.Value)
                {
                    CountAvailablePositionsForLargeMover(gridPositions, gridSize, out double[] positionX, out double[] positionY);
                    for(int i = 0; i<xbotCount;i++)
                    {
                        homePositions.Add(new SingleXbotHomeData(i+1, positionX[i], positionY[i], xbotType));
                        var xOffsetMM = 0.0;
                        var rotAngle = CoordHelper.EnumToRotAngle((FLYWAYROTATION)originInfo.rotationType);
                        var currentX = homePositions[i].HomeXmm;
                        var currentY = homePositions[i].HomeYmm;
                        // Converts the block centre from flyway millimetres to user millimetres,
                        // with the origin offsets scaled from metres and a zero third by-ref
                        // argument.
                        CoordHelper.PMCToUserCoord(ref currentX, ref currentY, ref xOffsetMM, originInfo.xOffsetM * 1000, originInfo.yOffsetM * 1000, rotAngle); //offset to show correct flyway represenation
                        homePositions[i].HomeXmm = currentX; 
                        homePositions[i].HomeYmm = currentY;
                    }
                    return homePositions;
                }

                // The copy lets the RemoveAll calls below narrow the candidate flyways without
                // changing the caller's list.
                var gridPositionsClone = ObjectExtensions.Copy(gridPositions);
                
                for (int i = 0; i < xbotCount; i++)
                {
                    // This condition does not depend on i, so every iteration takes the same tier.
                    // This tier has no continue, so its position is converted by the block at the
                    // end of the loop body.
                    if (xbotCount <= occupiedGridsCount[Flyway.S3A.Value])
                    {
                        // The filter only removes anything on the first pass. The i-th remaining
                        // S3A flyway gets one mover at its centre, which is its position plus half
                        // its range in millimetres.
                        gridPositionsClone.RemoveAll(x => x.FlywayType.Value != Flyway.S3A.Value);
                        var elementToPlace = gridPositionsClone[i];
                        homePositions.Add(new SingleXbotHomeData(i + 1, elementToPlace.FlywayXPositionMM + elementToPlace.FlywayXRangeM * 1000/2, elementToPlace.FlywayYPositionMM + elementToPlace.FlywayYRangeM * 1000 / 2, xbotType));
                    }
                    else
                    {
                        // The one-per-flyway M306 tier uses the unfiltered copy, so flyways of any
                        // type are filled in list order.
                        if (xbotType.Value == XBot.M306.Value)
                        {
                            if (xbotCount <= occupiedGridsCount.Sum(x => x.Value))
                            {
                                var elementToPlace = gridPositionsClone[i];
                                homePositions.Add(new SingleXbotHomeData(i + 1, elementToPlace.FlywayXPositionMM + elementToPlace.FlywayXRangeM * 1000 / 2, elementToPlace.FlywayYPositionMM + elementToPlace.FlywayYRangeM * 1000/2, xbotType));
                                ConvertToUserCoord(homePositions[i], originInfo);
                                continue;
                            }
                        }

                        // The X variants fill the S3A and S3AN_X flyways in list order, one
                        // centred mover each. The Y variants below do the same with S3AN_Y.
                        if (xbotType.Value == XBot.M308_X.Value || xbotType.Value == XBot.M309_X.Value)
                        {
                            if (xbotCount <= occupiedGridsCount[Flyway.S3A.Value] + occupiedGridsCount[Flyway.S3AN_X.Value])
                            {
                                gridPositionsClone.RemoveAll(x => x.FlywayType.Value != Flyway.S3A.Value && x.FlywayType.Value != Flyway.S3AN_X.Value);
                                var elementToPlace = gridPositionsClone[i];
                                if (elementToPlace.FlywayType.Value != Flyway.S3A.Value && elementToPlace.FlywayType.Value != Flyway.S3AN_X.Value)
                                {
                                    continue;
                                }
                                homePositions.Add(new SingleXbotHomeData(i+1, elementToPlace.FlywayXPositionMM +elementToPlace.FlywayXRangeM * 1000 / 2, elementToPlace.FlywayYPositionMM+ elementToPlace.FlywayYRangeM * 1000/2, xbotType));
                                ConvertToUserCoord(homePositions[i], originInfo);
                                continue;
                            }
                        }

                        if (xbotType.Value == XBot.M308_Y.Value || xbotType.Value == XBot.M309_Y.Value)
                        {
                            if (xbotCount <= occupiedGridsCount[Flyway.S3A.Value] + occupiedGridsCount[Flyway.S3AN_Y.Value])
                            {
                                gridPositionsClone.RemoveAll(x => x.FlywayType.Value != Flyway.S3A.Value && x.FlywayType.Value != Flyway.S3AN_Y.Value);
                                var elementToPlace = gridPositionsClone[i];
                                if (elementToPlace.FlywayType.Value != Flyway.S3A.Value && elementToPlace.FlywayType.Value != Flyway.S3AN_Y.Value)
                                {
                                    continue;
                                }
                                homePositions.Add(new SingleXbotHomeData(i + 1, elementToPlace.FlywayXPositionMM + elementToPlace.FlywayXRangeM * 1000/2, elementToPlace.FlywayYPositionMM + elementToPlace.FlywayYRangeM * 1000/2, xbotType));
                                ConvertToUserCoord(homePositions[i], originInfo);
                                continue;
                            }
                        }

                        // Four M306 per flyway. i / 4 picks the flyway and i % 4 picks the slot
                        // within it. The base point is the flyway corner plus half the mover size,
                        // using integer halving.
                        if (xbotType.Value == XBot.M306.Value)
                        {
                            if (xbotCount <= occupiedGridsCount.Sum(x => x.Value) * 4)
                            {
                                var current = gridPositionsClone[i / 4];
                                double xPos = current.FlywayXPositionMM + xbotType.SizeX / 2;
                                double yPos = current.FlywayYPositionMM + xbotType.SizeY / 2;
                                switch (current.FlywayType.Name)
                                {
                                    case Flyway.NAMEKEY.S3A:
                                    case Flyway.NAMEKEY.S4A:
                                        // For a square flyway the slots trace as follows: i % 4 =
                                        // 0 stays at the base, 1 adds SizeX and SizeY, 2 adds
                                        // SizeX only, and 3 adds SizeY only. Together they fill a
                                        // 2×2 arrangement.
                                        if (i % 4 <= 1)
                                        {
                                            xPos += (i % 2) * xbotType.SizeX;
                                            yPos += (i % 2) * xbotType.SizeY;
                                            break;
                                        }
                                        xPos += xbotType.SizeX - (i % 2 * xbotType.SizeX);
                                        yPos += i % 2 * xbotType.SizeY;
                                        break;
                                    case Flyway.NAMEKEY.S3AN_X:
                                    case Flyway.NAMEKEY.S4AN_X:
                                        // Narrow flyways take the four movers in a single row
                                        // along X, or in the Y case below, in a single column
                                        // along Y.
                                        xPos += (i % 4) * xbotType.SizeX;
                                        break;
                                    case Flyway.NAMEKEY.S3AN_Y:
                                    case Flyway.NAMEKEY.S4AN_Y:
                                        yPos += (i % 4) * xbotType.SizeY;
                                        break;
                                }

                                homePositions.Add(new SingleXbotHomeData(i + 1, xPos, yPos, xbotType));
                                ConvertToUserCoord(homePositions[i], originInfo);
                                continue;
                            }
                        }

                        // Two X-variant movers per S3A or S3AN_X flyway, with i / 2 picking the
                        // flyway.
                        if (xbotType.Value == XBot.M308_X.Value || xbotType.Value == XBot.M309_X.Value)
                        {
                            if (xbotCount <= occupiedGridsCount[Flyway.S3A.Value] *2 + occupiedGridsCount[Flyway.S3AN_X.Value]*2)
                            {
                                gridPositionsClone.RemoveAll(x => x.FlywayType.Value != Flyway.S3A.Value && x.FlywayType.Value != Flyway.S3AN_X.Value);
                                var current = gridPositionsClone[i/2];
                                // On S3A the two movers sit at mid X, at one quarter and three
                                // quarters of Y. On S3AN_X they sit at mid Y, at one quarter and
                                // three quarters of X. For example, if SizeX and SizeY were 240,
                                // an odd i on S3A would land at corner + (120, 180).
                                int xSize = current.FlywayType.Value == Flyway.S3A.Value ? current.FlywayType.SizeX / 2 : current.FlywayType.SizeX / 4;
                                int ySize = current.FlywayType.Value == Flyway.S3A.Value ? current.FlywayType.SizeY / 4 : current.FlywayType.SizeY / 2;
                                var yPos = current.FlywayYPositionMM + ySize;
                                var xPos = current.FlywayXPositionMM + xSize;
                                if (current.FlywayType.Value == Flyway.S3AN_X.Value)
                                {
                                    xPos += i % 2 * xSize*2;
                                }
                                else if (current.FlywayType.Value == Flyway.S3A.Value)
                                {
                                    yPos += i % 2 * ySize*2;
                                }
                                homePositions.Add(new SingleXbotHomeData(i + 1, xPos, yPos, xbotType));
                                ConvertToUserCoord(homePositions[i], originInfo);
                                continue;
                            }
                        }

                        // The Y variants mirror the X case. On S3A the two movers sit side by side
                        // in X, and on S3AN_Y they are stacked in Y.
                        if (xbotType.Value == XBot.M308_Y.Value || xbotType.Value == XBot.M309_Y.Value)
                        {
                            if (xbotCount <= occupiedGridsCount[Flyway.S3A.Value] * 2 + occupiedGridsCount[Flyway.S3AN_Y.Value] * 2)
                            {
                                gridPositionsClone.RemoveAll(x => x.FlywayType.Value != Flyway.S3A.Value && x.FlywayType.Value != Flyway.S3AN_Y.Value);
                                var current = gridPositionsClone[i/2];
                                int xSize = current.FlywayType.Value == Flyway.S3A.Value ? current.FlywayType.SizeX / 4 : current.FlywayType.SizeX / 2;
                                int ySize = current.FlywayType.Value == Flyway.S3A.Value ? current.FlywayType.SizeY / 2 : current.FlywayType.SizeY / 4;
                                var xPos = current.FlywayXPositionMM + xSize;
                                var yPos = current.FlywayYPositionMM + ySize;
                                if (current.FlywayType.Value == Flyway.S3A.Value)
                                {
                                    xPos += i % 2 * xSize*2;
                                }
                                else if (current.FlywayType.Value == Flyway.S3AN_Y.Value)
                                {
                                    yPos += i % 2 * ySize*2;
                                }
                                // No continue follows this branch, so the conversion at the end of
                                // the loop body is applied once to this position.
                                homePositions.Add(new SingleXbotHomeData(i + 1, xPos , yPos, xbotType));
                            }
                        }
                    }

                    // Reached only by branches that did not continue. It converts the i-th
                    // position from flyway coordinates to user coordinates.
                    var xOffsetMM = 0.0;
                    var rotAngle = CoordHelper.EnumToRotAngle((FLYWAYROTATION)originInfo.rotationType);
                    var currentX = homePositions[i].HomeXmm;
                    var currentY = homePositions[i].HomeYmm;
                    CoordHelper.PMCToUserCoord(ref currentX, ref currentY, ref xOffsetMM, originInfo.xOffsetM * 1000, originInfo.yOffsetM * 1000, rotAngle); //offset to show correct flyway represenation
                    homePositions[i].HomeXmm = currentX; 
                    homePositions[i].HomeYmm = currentY;
                }
                return homePositions;
            });
        }

        /// <summary>
        /// Function to convert an xbot home position from PMC coordinates to user coordinates
        /// </summary>
        /// <param name="homeData">xbot home data</param>
        /// <param name="originInfo">flyway origin info</param>
        private static void ConvertToUserCoord(SingleXbotHomeData homeData, FlywayOriginInfo originInfo)
        {
            // Rewrites homeData's HomeXmm and HomeYmm in place with the user-frame equivalents. It
            // uses the same conversion as the inline blocks above.
            var xOffsetMM = 0.0;
            var rotAngle = CoordHelper.EnumToRotAngle((FLYWAYROTATION)originInfo.rotationType);
            var currentX = homeData.HomeXmm;
            var currentY = homeData.HomeYmm;
            CoordHelper.PMCToUserCoord(ref currentX, ref currentY, ref xOffsetMM, originInfo.xOffsetM * 1000, originInfo.yOffsetM * 1000, rotAngle); //offset to show correct flyway represenation
            homeData.HomeXmm = currentX;
            homeData.HomeYmm = currentY;
        }

        /// <summary>
        /// Places movers first-fit on a cell grid covering the flyways, row by row, and can return
        /// fewer than xbotCount positions.
        /// </summary>
        public static async Task<List<SingleXbotHomeData>> GenerateCompactXBotHomePositions(List<FlywayGridPosition> gridPositions, XBot xbotType, int xbotCount, FlywayOriginInfo originInfo, SYSTEM_SERIES series)
        {
            return await Task.Run(() =>
            {
                //Series 3 is 30mm, Series4 is 40mm.
                double gridSizeMM = 30;
                // The grid cell is 30 mm by default and 40 mm for SERIES4.
                if (series == SYSTEM_SERIES.SERIES4)
                {
                    gridSizeMM = 40;
                }
                // The extents in cells are the farthest flyway edge, gap included, divided by the
                // cell size. gridPositions must not be empty, because Enumerable.Max throws on an
                // empty sequence.
                double maxWidthUnits = (gridPositions.Max(p => p.FlywayXPositionMM + p.FlywayXRangeWithGapMM)) / gridSizeMM;
                double maxHeightUnits = (gridPositions.Max(p => p.FlywayYPositionMM + p.FlywayYRangeWithGapMM)) / gridSizeMM;

                // Create a grid representation with the flyway extension logical grid
                bool[,] grid = new bool[(int)Math.Ceiling(maxWidthUnits), (int)Math.Ceiling(maxHeightUnits)];

                // Fill the grid with available flyway positions
                foreach (var pos in gridPositions)
                {
                    // The start edges are truncated and the end edges rounded up, so a cell that a
                    // flyway only partly covers still counts as available.
                    int startX = (int)(pos.FlywayXPositionMM / gridSizeMM);
                    int startY = (int)(pos.FlywayYPositionMM / gridSizeMM);
                    int endX = (int)Math.Ceiling((pos.FlywayXPositionMM + pos.FlywayXRangeWithGapMM) / gridSizeMM);
                    int endY = (int)Math.Ceiling((pos.FlywayYPositionMM + pos.FlywayYRangeWithGapMM) / gridSizeMM);

                    for (int y = startY; y < endY; y++)
                    {
                        for (int x = startX; x < endX; x++)
                        {
                            // true means the cell is on a flyway and not yet taken by a placed
                            // mover.
                            grid[x, y] = true;
                        }
                    }
                }

                // Try to place X-Bots as tightly as possible
                List<SingleXbotHomeData> result = new List<SingleXbotHomeData>();

                // The footprint in cells uses integer division. For example, a size of 120 on a 30
                // mm grid gives 4 cells, and any remainder below one cell is dropped.
                int xbotWidthUnits = xbotType.SizeX / (int)gridSizeMM;
                int xbotHeightUnits = xbotType.SizeY / (int)gridSizeMM;

                // The scan runs row-major from the origin and stops once xbotCount movers are
                // placed. Because the bounds use the unrounded extents, every index CanPlaceXBot
                // reads lies inside the array.
                for (int y = 0; y + xbotHeightUnits <= maxHeightUnits && result.Count < xbotCount; y++)
                {
                    for (int x = 0; x + xbotWidthUnits <= maxWidthUnits && result.Count < xbotCount; x++)
                    {
                        if (CanPlaceXBot(grid, x, y, xbotWidthUnits, xbotHeightUnits))
                        {
                            // Calculate center position
                            double currentX = (x + xbotWidthUnits / 2.0) * gridSizeMM;
                            // The centre in flyway millimetres is the cell corner plus half the
                            // footprint. For example, x = 2 with 4 cells on a 30 mm grid gives 120
                            // mm.
                            double currentY = (y + xbotHeightUnits / 2.0) * gridSizeMM;
                            var xOffsetMM = 0.0;
                            var rotAngle = CoordHelper.EnumToRotAngle((FLYWAYROTATION)originInfo.rotationType);
                            // Converts the centre to user coordinates before it is stored.
                            CoordHelper.PMCToUserCoord(ref currentX, ref currentY, ref xOffsetMM, originInfo.xOffsetM * 1000, originInfo.yOffsetM * 1000, rotAngle);

                            // IDs run from 1 in the order of placement.
                            result.Add(new SingleXbotHomeData(result.Count + 1,
                                                             currentX,
                                                             currentY,
                                                             xbotType));

                            // Mark grid positions as occupied
                            for (int i = x; i < x + xbotWidthUnits; i++)
                            {
                                for (int j = y; j < y + xbotHeightUnits; j++)
                                {
                                    // Clears the footprint's cells so that later candidates cannot
                                    // overlap this mover.
                                    grid[i, j] = false;
                                }
                            }
                        }
                    }
                }

                // Can hold fewer than xbotCount entries when the grid fills up first.
                return result;
            });
        }

        /// <summary>
        /// Returns true only when every cell of the width × height rectangle starting at (startX,
        /// startY) is still available. Callers must keep the rectangle inside the array.
        /// </summary>
        private static bool CanPlaceXBot(bool[,] grid, int startX, int startY, int width, int height)
        {
            for (int x = startX; x < startX + width; x++)
            {
                for (int y = startY; y < startY + height; y++)
                {
                    // Stops at the first unavailable cell.
                    if (!grid[x, y])
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
    #endregion
}
