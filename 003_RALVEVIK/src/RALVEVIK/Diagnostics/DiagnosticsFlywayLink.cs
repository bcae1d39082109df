/*
 * Builds a list of link-test layouts that check every link between flyways in a grid. It validates
 * the supplied layout and grows a chain one flyway at a time, producing a layout for each prefix.
 * It then walks the full chain from its end and, for each flyway, emits extra layouts that reach
 * it through a different adjacent neighbour. The static original settings are shared with each
 * produced LinkTesterConfiguration. GenerateFlywayLinkChecklist must run first, because the
 * per-prefix builder reads the settings it stores.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace RALVEVIK.Diagnostics
{
    /// <summary>
    /// Class with methods generating link information to check if all flyway's link are working.
    /// </summary>
    internal class DiagnosticsFlywayLink
    {
        private class NodeTree : IComparable
        {
            public NodeTree parent;
            private List<NodeTree> child;
            public int self;
            public int level;
            public NodeTree(NodeTree parent, List<NodeTree> child, int self, int level)
            {
                this.parent = parent;
                this.child = child;
                this.self = self;
                this.level = level;
            }
            public int CompareTo(object obj)
            {
                NodeTree comparingObj = obj as NodeTree;
                return self.CompareTo(comparingObj.self);
            }
        }

        private class NodeTreeComparer : IEqualityComparer<NodeTree>
        {
            public bool Equals(NodeTree x, NodeTree y)
            {
                return x.self.Equals(y.self);
            }

            public int GetHashCode(NodeTree obj)
            {
                return obj.self.GetHashCode();
            }
        }

        /// <summary>
        /// Set by GenerateFlywayLinkChecklist and read by GenerateFullLayoutInfo, so the builder
        /// only sees the settings from the most recent checklist call.
        /// </summary>
        private static IFlywayFullSettings originalFlywaySettings;

        /// <summary>
        /// Method for testing all the located flyway links by 
        /// linking all the flyway into a chain and one of them 
        /// left to link with the other flyway. Performing all 
        /// unique indexed configuration to ensure each of flyway
        /// are electrically well connected.
        /// </summary>
        /// <param name="flywaySettings">Original @IFlywayFullSettings used to build the flyway region.</param>
        /// <returns>List of @LinkTesterConfiguration to use where each element have unique config.</returns>
        public static List<LinkTesterConfiguration> GenerateFlywayLinkChecklist(IFlywayFullSettings flywaySettings)
        {
            originalFlywaySettings = flywaySettings;
            List<FlywayGridPosition> flywayPositions = originalFlywaySettings.GetFlywaysGridPositions();
            FlywayLayoutValidator gridValidator = new FlywayLayoutValidator();
            string nothing;
            // Any status other than VALID makes the method return null, and the validator's
            // message is discarded.
            if (gridValidator.InputFlywayLayout(flywayPositions, out nothing)
                == VALIDSTATUS.VALID)
            {
                List<FlywayLinkParams> validEdgeClsutersInfo = gridValidator.GetStatorClusterInfo();
                List<int> idFlyway = new List<int>();
                List<LinkTesterConfiguration> settings = new List<LinkTesterConfiguration>();
                List<FlywayGridPosition> addedFlywayToChain = new List<FlywayGridPosition>();

                foreach (FlywayLinkParams linkInfo in validEdgeClsutersInfo)
                {
                    idFlyway.Add(linkInfo.flwID);
                }

                for (int i = 0; i < idFlyway.Count; i++)
                {
                    // flwID is treated as a 1-based index into the original position list, so
                    // flwID 3 selects flywayPositions[2].
                    int flywayIDToAdd = idFlyway[i] - 1;
                    addedFlywayToChain.Add(flywayPositions[flywayIDToAdd]);
                    // Each pass adds one more flyway, so settings[k] covers the first k+1 flyways
                    // in link order and the last entry covers the whole chain.
                    settings.Add(GenerateFullLayoutInfo(addedFlywayToChain));
                }
                // The full-chain layout is cloned so that the rerouting edits leave the entry
                // already in settings unchanged.
                List<LinkTesterConfiguration> uncheckedLinks = GenerateUncheckedLinkLayouts(settings.Last().Clone());
                if (uncheckedLinks.Count > 0)
                {
                    settings.AddRange(uncheckedLinks);
                }

                foreach (LinkTesterConfiguration settingsInfo in settings)
                {
                    // Prefix layouts keep chain order and rerouted layouts keep link order, so
                    // every result is re-sorted by Logic_ID before it is returned.
                    settingsInfo.gridPositions = settingsInfo.gridPositions.OrderBy(x => x.Logic_ID).ToList();
                }

                return settings;
            }
            return null;
        }

        private static LinkTesterConfiguration GenerateFullLayoutInfo(IList<FlywayGridPosition> flywayPositions)
        {
            // The copies stop the Logic_ID renumbering below from changing the caller's position
            // objects.
            List<FlywayGridPosition> clonedFlywayPositions = flywayPositions.Select(x => new FlywayGridPosition
            {
                FlywayType = x.FlywayType,
                FlywayXGridPosition = x.FlywayXGridPosition,
                FlywayYGridPosition = x.FlywayYGridPosition,
                IsMasterNode = x.IsMasterNode,
                Logic_ID = x.Logic_ID,
                ZoneXID = x.ZoneXID,
                ProvinceID = x.ProvinceID,
                FlywayXPositionM = x.FlywayXPositionM,
                FlywayYPositionM = x.FlywayYPositionM,
                FlywayXRangeWithGapM = x.FlywayXRangeWithGapM,
                FlywayYRangeWithGapM = x.FlywayYRangeWithGapM,
            }).ToList();

            FlywayLayoutValidator gridValidator = new FlywayLayoutValidator();
            string nothing;

            // FixFlywayLogicID renumbers the same copied objects, so clonedFlywayPositions keeps
            // chain order but carries the new IDs. The validator sees the X/Y-sorted order.
            gridValidator.InputFlywayLayout(FixFlywayLogicID(clonedFlywayPositions), out nothing);
            List<FlywayLinkParams> validEdgeClsutersInfo = gridValidator.GetStatorClusterInfo();

            return new LinkTesterConfiguration(originalFlywaySettings)
            {
                clusterInfo = validEdgeClsutersInfo,
                gridPositions = clonedFlywayPositions,
                xDirectionCount = gridValidator.GetXDirectionFlywayCount(),
                yDirectionCount = gridValidator.GetYDirectionFlywayCount()
            };
        }

        private static void BuildNodeIdDataBase(List<int>[] arrayOfAjacentListInNodeId,
            ref List<NodeTree> nodeIdDatabase, NodeTree parent, int level)
        {
            int countNode = arrayOfAjacentListInNodeId.Count();
            if (countNode == 0)
            {
                return;
            }
            List<NodeTree> child = new List<NodeTree>();

            NodeTree thisTree = new NodeTree(parent, child, countNode, level);
            var possibleTreeChildID = arrayOfAjacentListInNodeId[countNode - 1];
            foreach (int nodeIdEntry in possibleTreeChildID)
            {
                if (nodeIdEntry < countNode)
                {
                    child.Add(new NodeTree(thisTree, null, nodeIdEntry, level + 1));
                    List<int>[] arrayOfConnectedIds = new List<int>[nodeIdEntry];
                    Array.Copy(arrayOfAjacentListInNodeId, arrayOfConnectedIds, nodeIdEntry);
                    BuildNodeIdDataBase(arrayOfConnectedIds,
                        ref nodeIdDatabase, thisTree, level + 1);
                }
            }
            nodeIdDatabase.Add(thisTree);
        }

        private static List<FlywayGridPosition> FixFlywayLogicID(List<FlywayGridPosition> flywayPositions)
        {
            // The sort is by X and then by Y. For example, (1,0), (0,1), (0,0) become (0,0),
            // (0,1), (1,0).
            List<FlywayGridPosition> fixedIndexFlywayPositions = flywayPositions
            .OrderBy(x=>x.FlywayXGridPosition)
            .ThenBy(x => x.FlywayYGridPosition).ToList();

            for (int i = 0; i < fixedIndexFlywayPositions.Count; i++)
            {
                // IDs are reassigned 1..n in that sorted order, overwriting the existing Logic_ID
                // on each object.
                fixedIndexFlywayPositions[i].Logic_ID = i + 1;
            }
            return fixedIndexFlywayPositions;
        }

        internal static List<LinkTesterConfiguration> GenerateUncheckedLinkLayouts(LinkTesterConfiguration flywayPositions)
        {
            List<FlywayLinkParams> flwLinks = flywayPositions.GetStatorClusterInfo();
            List<FlywayGridPosition> flywayGridPositions = flywayPositions.GetFlywaysGridPositions();

            // The links are ordered by nodeID and then by flwID. The map below sends each flwID to
            // its position in that order.
            List<FlywayLinkParams> sortedLink = flwLinks
                .OrderBy(x => x.nodeID)
                .ThenBy(x => x.flwID)
                .ToList();
            // The map needs one link per grid position and unique flwIDs. ToDictionary throws on a
            // duplicate, and the lookup below throws for a Logic_ID with no link. For example,
            // sorted flwIDs [3,1,2] give {3:0, 1:1, 2:2}.
            Dictionary<int, int> orderedIndexMap = Enumerable.Range(0, flywayGridPositions.Count)
                .ToDictionary(idx => sortedLink[idx].flwID, idx => idx);
            // Sorting the grid by the mapped position aligns gridPositions[i] with clusterInfo[i],
            // which the index-based removal and neighbour search depend on.
            List<FlywayGridPosition> sortedGrid = flywayGridPositions
                .OrderBy(x => orderedIndexMap[x.Logic_ID]).ToList();

            LinkTesterConfiguration sortedFlwLayout = flywayPositions.Clone();
            sortedFlwLayout.gridPositions = sortedGrid;
            sortedFlwLayout.clusterInfo = sortedLink;

            List<LinkTesterConfiguration> uncheckedList = new List<LinkTesterConfiguration>();
            // Index 0 is never rerouted. Because flyway i is removed at the end of each pass, it
            // is always the last entry, and neighbours are only searched among lower indices.
            for (var i = sortedLink.Count - 1; i >= 1; i--)
            {
                List<NeighbourParams> uncheckedNonParentNeighbourList =
                    FindNonParentNeighboursPath(sortedFlwLayout, i);
                // A flyway with no neighbour other than the one it is entered from yields no
                // layout and is dropped.
                if (uncheckedNonParentNeighbourList.Count < 1)
                {
                    RemoveFlywayAtIndex(ref sortedFlwLayout, i);
                    continue;
                }
                foreach (NeighbourParams neighbourCand in uncheckedNonParentNeighbourList)
                {
                    int levelToReplace = neighbourCand.link.stepNum;
                    // Flyway i's path is rebuilt as the neighbour's first stepNum steps followed
                    // by one step in dir. For a neighbour with stepNum 2, entries 0 and 1 are
                    // copied, entry 2 is set to dir, and the rest stay zero.
                    Array.Clear(sortedFlwLayout.clusterInfo[i].data, 0, sortedFlwLayout.clusterInfo[i].data.Length);
                    Array.Copy(neighbourCand.link.data, sortedFlwLayout.clusterInfo[i].data, neighbourCand.link.stepNum);
                    sortedFlwLayout.clusterInfo[i].data[levelToReplace] = (int)neighbourCand.dir;
                    // Each candidate is snapshotted separately, because the next candidate
                    // overwrites the same data array.
                    if (sortedFlwLayout.clusterInfo.Count > 1)
                    {
                        uncheckedList.Add(sortedFlwLayout.Clone());
                    }
                }
                RemoveFlywayAtIndex(ref sortedFlwLayout, i);
            }
            return uncheckedList;
        }

        private static void RemoveFlywayAtIndex(ref LinkTesterConfiguration layout, int idx)
        {
            int flywayLogID = layout.clusterInfo[idx].flwID;
            // Links numbered above the removed ID shift down by one so the IDs stay contiguous.
            // For example, removing ID 2 from 1..4 turns 3 into 2 and 4 into 3.
            if (flywayLogID < layout.clusterInfo.Max(x => x.flwID))
            {
                layout.clusterInfo.ForEach(x=> 
                {
                    if (x.flwID > flywayLogID) x.flwID--;
                });
                layout.gridPositions.ForEach(x =>
                {
                    if (x.Logic_ID > flywayLogID) x.Logic_ID--;
                });
            }
            // Both lists are removed at the same index, which relies on them being aligned.
            layout.clusterInfo.RemoveAt(idx);
            layout.gridPositions.RemoveAt(idx);
            // The grid sizes are recomputed from the largest remaining coordinate plus one, not
            // from the validator.
            layout.xDirectionCount = 
                layout.gridPositions.Max(x => x.FlywayXGridPosition) + 1;
            layout.yDirectionCount = 
                layout.gridPositions.Max(x => x.FlywayYGridPosition) + 1;
        }

        // Finds the neighbours of the flyway at idx other than the one its last link comes from
        private static List<NeighbourParams> FindNonParentNeighboursPath(LinkTesterConfiguration sortedLayout, int idx)
        {
            List<NeighbourParams> candList = new List<NeighbourParams>();

            int xPos = sortedLayout.gridPositions[idx].FlywayXGridPosition;
            int yPos = sortedLayout.gridPositions[idx].FlywayYGridPosition;
            int levelStepNum = sortedLayout.clusterInfo[idx].stepNum;
            // The last step of the path is the direction it arrives in. For example, EAST means it
            // came from the x-1 neighbour, so that neighbour is skipped below.
            LinkDirection mostInputDir = (LinkDirection)sortedLayout.clusterInfo[idx].data[levelStepNum - 1];
            // Each check looks for an orthogonally adjacent grid cell. dir is the step taken from
            // that neighbour into this flyway, so a neighbour at x-1 gets EAST.
            if (sortedLayout.gridPositions.Exists(x => x.FlywayXGridPosition == xPos - 1 && x.FlywayYGridPosition == yPos)
                && mostInputDir != LinkDirection.EAST)
            {
                int counterIdx = sortedLayout.gridPositions.
                    FindIndex(x => x.FlywayXGridPosition == xPos - 1 && x.FlywayYGridPosition == yPos);
                // FindIndex on gridPositions is used as an index into clusterInfo, which needs the
                // aligned ordering set up by the caller.
                candList.Add(new NeighbourParams(sortedLayout.clusterInfo[counterIdx],
                    LinkDirection.EAST));
            }
            if (sortedLayout.gridPositions.Exists(x => x.FlywayXGridPosition == xPos + 1 && x.FlywayYGridPosition == yPos)
                && mostInputDir != LinkDirection.WEST)
            {
                int counterIdx = sortedLayout.gridPositions.
                    FindIndex(x => x.FlywayXGridPosition == xPos + 1 && x.FlywayYGridPosition == yPos);
                candList.Add(new NeighbourParams(sortedLayout.clusterInfo[counterIdx],
                    LinkDirection.WEST));
            }
            if (sortedLayout.gridPositions.Exists(x => x.FlywayYGridPosition == yPos - 1 && x.FlywayXGridPosition == xPos)
                && mostInputDir != LinkDirection.NORTH)
            {
                int counterIdx = sortedLayout.gridPositions.
                    FindIndex(x => x.FlywayYGridPosition == yPos - 1 && x.FlywayXGridPosition == xPos);
                candList.Add(new NeighbourParams(sortedLayout.clusterInfo[counterIdx],
                    LinkDirection.NORTH));
            }
            if (sortedLayout.gridPositions.Exists(x => x.FlywayYGridPosition == yPos + 1 && x.FlywayXGridPosition == xPos)
                && mostInputDir != LinkDirection.SOUTH)
            {
                int counterIdx = sortedLayout.gridPositions.
                    FindIndex(x => x.FlywayYGridPosition == yPos + 1 && x.FlywayXGridPosition == xPos);
                candList.Add(new NeighbourParams(sortedLayout.clusterInfo[counterIdx],
                    LinkDirection.SOUTH));
            }
            return candList;
        }

        private struct NeighbourParams
        {
            /// <summary>
            /// link is the neighbour's link entry, and its data and stepNum supply the path prefix
            /// that is copied into the rerouted flyway.
            /// </summary>
            public FlywayLinkParams link;
            public LinkDirection dir;
            public NeighbourParams(FlywayLinkParams inputLink, LinkDirection inputDir)
            {
                link = inputLink;
                dir = inputDir;
            }
        }
        
    }
}
