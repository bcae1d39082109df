/*
 * Turns the parsed system, flyway and zone XML sections into flyway grid positions, province lists
 * and per-edge neighbour information. GetFlywaysGridPositions sorts the layout by column, then by
 * row, and numbers the flyways from 1 in that order. The province loop and UpdateEdgeInfo then
 * refer to flyways by those logic IDs. Some readers apply only when PMCompatibility flags allow
 * it, and otherwise fall back to zero origin values or grid-derived positions. The edge list is
 * rebuilt from the grid positions on each GetFlywayEdgeInfos call, and the constructor and setters
 * write back into the XML objects they were given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PMCLIB;

using RALVEVIK.Configuration;


namespace RALVEVIK
{
	class FlywayConfigLoaderXML : IFlywayFullSettings
	{
		private XmlSys Sys { get; set; }
		private XmlFlw Flw { get; set; }
		private XmlZone Zone { get; set; }
		private List<FlywayEdgesInfo> edgesInfos { get; set; }

		public FlywayConfigLoaderXML(XmlSys sys, XmlFlw flw, XmlZone zone)
		{
			// For series 4, a grid size that rounds to 0.24 m is replaced with 0.32 m inside the
			// passed XML object itself, so every later read of gridSize sees 0.32.
			if ((sys.series == 4) && (Math.Round(flw.layout.gridSize, 2) == 0.24))
				flw.layout.gridSize = 0.32;

			Sys = sys;
			Flw = flw;
			Zone = zone;
		}

		public double FlywayGapXPositionmm
		{
			get
			{
				// Reads the x start of the first gcfg entry, which is held in metres, and reports
				// it in millimetres: 0.24 becomes 240.
				return Flw.gcfg[0].gap[0]*1000;
			}
			set
			{
				Flw.gcfg[0].gap[0] = (float)value / 1000;
			}
		}

		public bool SkipMasterCheck
		{
			get
			{
				return Flw.layout.skipMasterCheck != 0;
			}
			set
			{
				Flw.layout.skipMasterCheck = value ? 1 : 0;
			}
		}

		/// <summary>
		/// Edges are recomputed on every call, so the result follows the current layout and border
		/// settings.
		/// </summary>
		public List<FlywayEdgesInfo> GetFlywayEdgeInfos()
		{
			UpdateEdgeInfo();
			return edgesInfos;
		}

		public List<ProvinceConfig> GetFlywayProvinceInfo()
		{
			List<ProvinceConfig> provinceConfigs = new List<ProvinceConfig>();
			foreach (XmlFlwProvince area in Flw.PowerSector)
			{
				List<StatorNodeInfo> linkList = new List<StatorNodeInfo>();

				foreach (int flyID in area.flwIDs)
				{
					linkList.Add(new StatorNodeInfo {LogicID = flyID});
				}

				var provinceConfig = new ProvinceConfig()
				{
					provinceID = area.sectorID,
					provinceType = (SECTORTYPE)area.sectorType,
					provinceMasterInfo = null,
					linkInfo = linkList
				};
				provinceConfigs.Add(provinceConfig);
			}
			return provinceConfigs;
		}

		public List<FlywayGridPosition> GetFlywaysGridPositions()
		{
			XmlFlwLayout layout = Flw.layout;
			// If the type array's length differs from the flyway count, it is replaced with zeros,
			// and every flyway then gets type value 0.
			if(Flw.layout.flwType.Length != layout.flwCount)
			{
				Flw.layout.flwType = new int[layout.flwCount];
			}
			// Each row keeps column, row and type together, so the three stay matched while
			// sorting.
			int[][] mapping = new int[layout.mapping.col.Length][];
			for (int i = 0; i < layout.mapping.col.Length; i++)
			{
				mapping[i] = new int[] { layout.mapping.col[i], layout.mapping.row[i], layout.flwType[i]};
			}
			// Sorting by column, then by row, fixes the numbering. Cols {1,0} and rows {0,0}
			// become (0,0) then (1,0), so the flyway at column 0 gets logic ID 1.
			var sortedMapping = mapping.OrderBy(x => x[0]).ThenBy(x => x[1]).ToArray();
			var confCols = sortedMapping.Select(x => x[0]).ToArray();
			var confRows = sortedMapping.Select(x => x[1]).ToArray();
			var flywayTypes = sortedMapping.Select(x => x[2]).ToArray();
			var layoutMappingdOrdered = new XmlLayoutMapping()
			{
				col = confCols,
				row = confRows
			};
			List<FlywayGridPosition> flyways = new List<FlywayGridPosition>();

			if (layout.flwCount != layout.mapping.col.Length ||
				layout.flwCount != layout.mapping.row.Length)
			{
				throw new Exception("Flyway layout configuration length mismatch! Load flyway configuration failed");
			}
			
			for (int i = 0; i < layout.flwCount; i++)
			{
				// masterFlwID is 1-based, so it is compared with the 0-based loop index plus one.
				bool isMasterNode = (i == layout.masterFlwID - 1);
				int zoneXID = 0;
				if (Zone.xidZ.flwID != null)
				{
					// Zone.xidZ.flwID and xid are parallel arrays keyed by logic ID; a flyway that
					// is not listed keeps zone XID 0.
					var idx = Array.IndexOf(Zone.xidZ.flwID, i + 1);
					if (idx != -1)
					{
						zoneXID = Zone.xidZ.xid[idx];
					}
				}
				// Positions in metres are grid index times grid size; for example, column 2 at
				// 0.24 m gives 0.48 m.
				var flyway = new FlywayGridPosition()
				{
					FlywayXGridPosition = layoutMappingdOrdered.col[i],
					FlywayYGridPosition = layoutMappingdOrdered.row[i],
					IsMasterNode = isMasterNode,
					ZoneXID = zoneXID,
					Logic_ID = i + 1,
					FlywayType = Flyway.FromValue(flywayTypes[i], (SYSTEM_SERIES)Sys.series),
					FlywayXPositionM = layoutMappingdOrdered.col[i] * Flw.layout.gridSize,
					FlywayYPositionM = layoutMappingdOrdered.row[i] * Flw.layout.gridSize
				};
				// The ranges with gap start out equal to the plain ranges and change only when
				// configured locations apply below.
				flyway.FlywayXRangeWithGapM = flyway.FlywayXRangeM;
				flyway.FlywayYRangeWithGapM = flyway.FlywayYRangeM;
				flyways.Add(flyway);
			}
			if (PMCompatibility.IsFlywayProvinceAvailable)
			{
				foreach (var entry in Flw.PowerSector)
				{
					foreach (var flyID in entry.flwIDs)
					{
						// flwIDs are 1-based logic IDs, so entry 1 updates flyways[0].
						flyways[flyID -1].ProvinceID = entry.sectorID;
						flyways[flyID-1].ProvinceType = (SECTORTYPE)entry.sectorType;
					}
				}
			}
			if (PMCompatibility.IsFlywayLocationConfigurable && Flw.gcfg.Length > 0)
			{
				for (int i = 0; i < flyways.Count; i++)
				{
					// Each gcfg entry names its flyway by logic ID, and gap holds start x, start
					// y, end x and end y in metres. So gap {0.24, 0, 0.48, 0.24} gives position
					// (0.24, 0) and ranges of 0.24 by 0.24, replacing the grid-derived values.
					var index = Flw.gcfg[i].flwID - 1;
					flyways[index].FlywayXPositionM = Flw.gcfg[i].gap[0];
					flyways[index].FlywayYPositionM = Flw.gcfg[i].gap[1];
					flyways[index].FlywayXRangeWithGapM = Flw.gcfg[i].gap[2] - Flw.gcfg[i].gap[0];
					flyways[index].FlywayYRangeWithGapM = Flw.gcfg[i].gap[3] - Flw.gcfg[i].gap[1];
				}
			}

			return flyways;
		}

		public int GetXDirectionFlywayCount()
		{
			return Flw.layout.mcol;
		}

		public int GetYDirectionFlywayCount()
		{
			return Flw.layout.mrow;
		}

        public double GetXOriginOffsetM()
		{
			if(PMCompatibility.IsFlywayOriginConfigurable)
				return Sys.uOrigin.x;
			return 0;
		}

		public double GetYOriginOffsetM()
		{
			if(PMCompatibility.IsFlywayOriginConfigurable)
				return Sys.uOrigin.y;
			return 0;
		}

		public int GetOriginRotationType()
		{
			if(PMCompatibility.IsFlywayOriginConfigurable)
				return Sys.uOrigin.rotation;
			return 0;
		}

        public int OverallFlywaysXmm
        {
            // Overall size is the cell count times the grid size in millimetres; for example, 4
            // columns of 240 mm give 960.
            get { return Flw.layout.mcol * GridSizemm; }
        }
        public int OverallFlywaysYmm
        {
            get { return Flw.layout.mrow * GridSizemm; }
        }

        public int GridSizemm
        {
            get { return (int)(Flw.layout.gridSize * 1000); }
            // The value is stored in metres rounded to two decimals, so 240 is kept as 0.24 and
            // any detail finer than 10 mm is lost; the getter truncates back to whole millimetres.
            set { Flw.layout.gridSize = Math.Round(value/1000.0, 2); }
        }

        public List<FlywayLinkParams> GetStatorClusterInfo()
        {
            return null;
        }

        private void UpdateEdgeInfo()
        {
            // At a 120 mm grid size each flyway covers 2 by 2 grid cells; at any other size it
            // covers one cell.
            int flwCellsX = 0, flwCellsY = 0;
            if ((int)(Flw.layout.gridSize * 1000) == 120)
            {
                flwCellsX = 2; flwCellsY = 2;
            }
            else
            {
                flwCellsX = 1; flwCellsY = 1;
            }
            var flyways = GetFlywaysGridPositions();
            edgesInfos = new List<FlywayEdgesInfo>();
            var maxXpos = flyways.Select(f => f.FlywayXGridPosition).Max();
            var maxYpos = flyways.Select(f => f.FlywayYGridPosition).Max();
            // Marks are shifted by one and the array has spare rows and columns, so looking one
            // cell beyond any side of a flyway stays inside the array, even at column or row 0.
            int[,] occupiedCells = new int[maxXpos + flwCellsX + 3, maxYpos + flwCellsY + 3];
            foreach (var flyway in flyways)
            {
                for (int i = flyway.FlywayXGridPosition + 1; i <= flyway.FlywayXGridPosition + flwCellsX; i++)
                {
                    for (int j = flyway.FlywayYGridPosition + 1; j <= flyway.FlywayYGridPosition + flwCellsY; j++)
                    {
                        occupiedCells[i, j] = 1;
                    }
                }
            }
            // An edge is INNER when any cell along it touches an occupied cell. With 1-cell
            // flyways at (0,0) and (1,0), the first marks [1,1] and the second marks [2,1]. The
            // first flyway's right check at [2,1] then finds a mark, so its right edge is INNER
            // while its other edges stay OUTER.
            foreach (var flyway in flyways)
            {
                FlywayEdgesInfo edgeConfigInfo = new FlywayEdgesInfo() { flwID = flyway.Logic_ID };
                var top = EDGETYPE.OUTER;
                var bottom = EDGETYPE.OUTER;
                var left = EDGETYPE.OUTER;
                var right = EDGETYPE.OUTER;
                for (int i = flyway.FlywayXGridPosition + 1; i <= flyway.FlywayXGridPosition + flwCellsX; i++)
                {
                    if (occupiedCells[i, flyway.FlywayYGridPosition + flwCellsY + 1] == 1)
                        top = EDGETYPE.INNER;
                    if (occupiedCells[i, flyway.FlywayYGridPosition] == 1)
                        bottom = EDGETYPE.INNER;
                }
                // Edge slots run top 0, right 1, bottom 2, left 3, and the border entries below
                // use the same numbering for edgeDir.
                edgeConfigInfo.edges[0].edgeType = top;
                edgeConfigInfo.edges[2].edgeType = bottom;

                for (int j = flyway.FlywayYGridPosition + 1; j <= flyway.FlywayYGridPosition + flwCellsY; j++)
                {
                    if (occupiedCells[flyway.FlywayXGridPosition + flwCellsX + 1, j] == 1)
                        right = EDGETYPE.INNER;
                    if (occupiedCells[flyway.FlywayXGridPosition, j] == 1)
                        left = EDGETYPE.INNER;
                }
                edgeConfigInfo.edges[1].edgeType = right;
                edgeConfigInfo.edges[3].edgeType = left;
                this.edgesInfos.Add(edgeConfigInfo);
            }
            foreach (var border in Flw.border)
            {
                foreach (var edgeInfo in border.borderEdge)
                {
                    // Each border edge is found by its flyway logic ID and direction slot, then
                    // given the border's sync type and ID.
                    var edge = edgesInfos.Find(s => s.flwID == edgeInfo.flwID).edges[edgeInfo.edgeDir];
                    edge.borderSyncType = (EDGESYNC)edgeInfo.borderType;
					edge.borderID = border.borderID;
                }
            }
        }
	}
}
