using System;
using System.Collections.Generic;
using System.Linq;

namespace RALVEVIK.Diagnostics
{
    /// <summary>
    /// Implementation of @IFlywayFullSettings for the purpose of
    /// testing the flyway link using unique level configuration
    /// </summary>
    internal class LinkTesterConfiguration : IFlywayFullSettings
    {
        public List<FlywayLinkParams> clusterInfo;
        public List<FlywayGridPosition> gridPositions;
        public int xDirectionCount;
        public int yDirectionCount;

        private readonly IFlywayFullSettings originalFlywaySettings;
        /// <summary>
        /// Constructor for @LinkTesterConfiguration storing @IFlywayFullSettings
        /// input to override interface methods. 
        /// </summary>
        /// <param name="flywaySettings"></param>
        public LinkTesterConfiguration(IFlywayFullSettings flywaySettings)
        {
            originalFlywaySettings = flywaySettings;
        }

        /// <summary>
        /// Retrieves the grid position of the last flyway and its output link direction.
        /// </summary>
        /// <param name="flwGridPosition">@FlywayGridPosition from last logic index</param>
        /// <param name="nodeID">node where the flyway are located</param>
        /// <param name="dir">direction (opposite of end of the link direction) of last link</param>
        public void GetLastFlywayEdge(out FlywayGridPosition flwGridPosition,
            out int nodeID, out LinkDirection dir)
        {
            // This picks the link with the highest clusterID. Because OrderBy is stable, the later
            // list entry wins among ties. An empty clusterInfo makes Last throw.
            FlywayLinkParams lastFlywayInChainLink =
                clusterInfo.Select(DataClassExtensionMethods.
                CloneObjectSerializable<FlywayLinkParams>).
                ToList().OrderBy(x => x.clusterID).ToList().
                    Last();

            int lastFlywayID = lastFlywayInChainLink.flwID;
            int lastLinkStepNum = lastFlywayInChainLink.stepNum;
            // With stepNum 0, the line below would read data[-1].
            if (lastLinkStepNum <= 0)
                throw new Exception("Invalid step numbers!");

            dir = (LinkDirection)lastFlywayInChainLink.data[lastLinkStepNum - 1];
            // data holds the step taken into the flyway, and Opposite turns it toward the side the
            // link arrived from.
            dir = dir.Opposite();

            // flwID and Logic_ID must share numbering, or First throws. The clone keeps callers
            // from changing the layout.
            flwGridPosition = gridPositions.Where(x => 
                x.Logic_ID == lastFlywayID)
                .First().CloneObjectSerializable();
            nodeID = lastFlywayInChainLink.nodeID;
        }

        /// <summary>
        /// Clone the link settings with serialization to ensure the data is not being copied from
        /// the reference but the actual values.
        /// </summary>
        /// <returns>Cloned settings</returns>
        public LinkTesterConfiguration Clone()
        {
            // Deep copies of the lists let each configuration be reduced and rewritten on its own.
            // originalFlywaySettings stays shared.
            return new LinkTesterConfiguration(originalFlywaySettings)
            {
                clusterInfo = clusterInfo.Select(DataClassExtensionMethods.
                CloneObjectSerializable<FlywayLinkParams>).ToList(),
                gridPositions = gridPositions.Select(DataClassExtensionMethods.
                CloneObjectSerializable<FlywayGridPosition>).ToList(),
                xDirectionCount = xDirectionCount,
                yDirectionCount = yDirectionCount
            };

        }

        /// <summary>
        /// Overridden method of @IFlywayFullSettings Retrieving all grid (index) positions of flywaypack.
        /// </summary>
        /// <returns>Retrieve grid positions with its info</returns>
        public List<FlywayGridPosition> GetFlywaysGridPositions()
        {
            // This returns the live list, so caller changes alter this configuration.
            return gridPositions;
        }

        /// <summary>
        /// Overridden method of @IFlywayFullSettings Retrieving valid stator clusters information
        /// </summary>
        /// <returns>List of stator cluster information of valid cluster</returns>
        public List<FlywayLinkParams> GetStatorClusterInfo()
        {
            // This returns the live list, which GenerateUncheckedLinkLayouts rewrites in place.
            return clusterInfo;
        }

        public int GetXDirectionFlywayCount()
        {
            // The value is stored, not derived from gridPositions. Whoever changes gridPositions
            // must update it, as RemoveFlywayAtIndex does.
            return xDirectionCount;
        }

        public int GetYDirectionFlywayCount()
        {
            return yDirectionCount;
        }

        /// <summary>
        /// Overridden method of @IFlywayFullSettings Retrieving X East-West gap 
        /// </summary>
        public double FlywayGapXPositionmm {
            get {
                return originalFlywaySettings.FlywayGapXPositionmm;
            }
            set {
                // Values delegated to the original settings cannot be set through this
                // configuration.
                throw new NotImplementedException();
            } 
        }

        /// <summary>
        /// Overridden method of @IFlywayFullSettings Retrieving skip master flag
        /// </summary>
        public bool SkipMasterCheck
        {
            get
            {
                return originalFlywaySettings.SkipMasterCheck;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Overridden method of @IFlywayFullSettings Retrieving overall region X size in mm
        /// </summary>
        public int OverallFlywaysXmm {
            get
            {
                return originalFlywaySettings.OverallFlywaysXmm;
            }
        }

        /// <summary>
        /// Overridden method of @IFlywayFullSettings Retrieving overall region Y size in mm
        /// </summary>
        public int OverallFlywaysYmm
        {
            get
            {
                return originalFlywaySettings.OverallFlywaysYmm;
            }
        }

        /// <summary>
        /// Overridden method of @IFlywayFullSettings Retrieving grid size
        /// </summary>
        public int GridSizemm
        {
            get
            {
                return originalFlywaySettings.GridSizemm;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Overridden method of @IFlywayFullSettings Retrieving list of flyway's edge information
        /// </summary>
        /// <returns></returns>
        public List<FlywayEdgesInfo> GetFlywayEdgeInfos()
        {
            // Edge info is recomputed from the current, possibly reduced, gridPositions rather
            // than delegated. The validation status is ignored.
            FlywayLayoutValidator validator = new FlywayLayoutValidator();
            validator.InputFlywayLayout(gridPositions, out _);
            return validator.GetFlywayEdgeInfos();
        }

        /// <summary>
        /// Overridden method of @IFlywayFullSettings Retrieving SMF machine X coordinate
        /// </summary>
        /// <returns></returns>
        public double GetXOriginOffsetM()
        {
            // Origin data comes from the original settings unchanged, regardless of which flyways
            // remain.
            return originalFlywaySettings.GetXOriginOffsetM();
        }

        /// <summary>
        /// Overridden method of @IFlywayFullSettings Retrieving SMF machine Y coordinate
        /// </summary>
        /// <returns></returns>
        public double GetYOriginOffsetM()
        {
            return originalFlywaySettings.GetYOriginOffsetM();
        }

        /// <summary>
        /// Overridden method of @IFlywayFullSettings Retrieving rotation code of SMF machine
        /// </summary>
        /// <returns>Rotation code</returns>
        public int GetOriginRotationType()
        {
            return originalFlywaySettings.GetOriginRotationType();
        }

        /// <summary>
        /// Overridden method of @IFlywayFullSettings Retrieving list of flyway number 
        /// and its respective array of province ID. 
        /// </summary>
        /// <returns>A list of flyway ID and its repective province number</returns>
        public List<ProvinceConfig> GetFlywayProvinceInfo()
        {
            // Province info is the original layout's and is not reduced with removed flyways.
            return originalFlywaySettings.GetFlywayProvinceInfo();
        }
    }
}
