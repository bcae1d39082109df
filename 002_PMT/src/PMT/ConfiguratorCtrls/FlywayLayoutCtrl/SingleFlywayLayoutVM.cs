using RALVEVIK;

namespace NORDATIX
{
    /// <summary>
    /// One flyway of the layout being configured: its grid cell and type.
    /// </summary>
    class SingleFlywayLayoutVM : PropertyChangedViewModelBase
    {
        private int gridPosX;
        private int gridPosY;
        private Flyway flywayType = Flyway.S3A;

        public int GridPosX { get => gridPosX; set => SetField(ref gridPosX, value); }
        public int GridPosY { get => gridPosY; set => SetField(ref gridPosY, value); }

        private bool isMasterNode;
        /// <summary>The flyway the PMC is connected to (exactly one per layout).</summary>
        public bool IsMasterNode { get => isMasterNode; set => SetField(ref isMasterNode, value); }

        // kept from the configuration read, written back unchanged
        public int ZoneXID { get; set; }
        public int ProvinceID { get; set; }
        public SECTORTYPE ProvinceType { get; set; }

        public Flyway FlywayType
        {
            get => flywayType;
            set
            {
                if (SetField(ref flywayType, value))
                {
                    OnPropertyChanged(nameof(FlywayXRangeM));
                    OnPropertyChanged(nameof(FlywayYRangeM));
                }
            }
        }

        public double FlywayXRangeM => FlywayType.SizeX / 1000.0;
        public double FlywayYRangeM => FlywayType.SizeY / 1000.0;
    }
}
