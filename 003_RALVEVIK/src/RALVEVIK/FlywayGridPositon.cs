/*
 * Grid cell and metric placement of one flyway; the constructor defaults the type to S3A.
 * Positions and with-gap ranges are stored in metres, and the MM getters multiply by 1000. The
 * bare range comes from the FlywayType sizes divided by 1000. The gap per axis is the with-gap
 * range minus the bare range, rounded to whole millimetres. A gap counts as configured when either
 * axis reaches ConfigurationLimits.minGapSizeMM.
 */
using PMCLIB;
using System;

namespace RALVEVIK
{
    [Serializable]
    class FlywayGridPosition
    {
        public FlywayGridPosition()
        {
            FlywayType = Flyway.S3A;
        }
        public Flyway FlywayType { get; set; }
        public int FlywayXGridPosition { get; set; }
        public int FlywayYGridPosition { get; set; }

        public bool IsMasterNode { get; set; }

        public int Logic_ID { get; set; }

        public int ZoneXID { get; set; }

        public int ProvinceID { get; set; }

        public SECTORTYPE ProvinceType { get; set; }

        public double FlywayXPositionM { get; set; }
        public double FlywayYPositionM { get; set; }
        public double FlywayXRangeWithGapM { get; set; }
        public double FlywayYRangeWithGapM { get; set; }
        public double FlywayXPositionMM { get { return FlywayXPositionM * 1000; } }
        public double FlywayYPositionMM { get { return FlywayYPositionM * 1000; } }
        public double FlywayXRangeWithGapMM { get { return FlywayXRangeWithGapM * 1000; } }
        public double FlywayYRangeWithGapMM { get { return FlywayYRangeWithGapM * 1000; } }

        /// <summary>
        /// Divides the type's SizeX by 1000, so SizeX is read as millimetres and this returns
        /// metres. Example: SizeX 240 gives 0.24.
        /// </summary>
        public double FlywayXRangeM { get { return FlywayType.SizeX / 1000.0; } }

        public double FlywayYRangeM { get { return FlywayType.SizeY / 1000.0; } }

        // Gap Positions
        public bool IsGapConfigured { get { return ((this.GapXMM >= ConfigurationLimits.minGapSizeMM) || (this.GapYMM >= ConfigurationLimits.minGapSizeMM)); } }

        /// <summary>
        /// Rounding to whole millimetres absorbs floating-point noise from the subtraction.
        /// Example: a with-gap range of 0.241 m and a bare range of 0.24 m give 1.0000000x, which
        /// rounds to 1 and meets the 1 mm minimum, so IsGapConfigured is true.
        /// </summary>
        private int GapXMM { get { return (int)Math.Round((this.FlywayXRangeWithGapM - this.FlywayXRangeM) * 1000, 0); } }
        private int GapYMM { get { return (int)Math.Round((this.FlywayYRangeWithGapM - this.FlywayYRangeM) * 1000, 0); } }
    }
}
