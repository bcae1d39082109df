using NORDATIX;
using PMCLIB;
using RALVEVIK;
using System;

namespace NORDATIX
{
    /// <summary>
    /// View model for one flyway in the HDMI connection view. Position and type are read through
    /// flywayInfo; the other values are copied in the constructor or set later through SetField.
    /// </summary>
    public class FlywayDetailsForHDMIConnection : PropertyChangedViewModelBase
    {
        private readonly FlywayGridPosition flywayInfo;

        /// <summary>
        /// Read from flywayInfo on each access. DisplayGridX and DisplayGridY are computed once in
        /// the constructor, so the two can differ if flywayInfo later changes.
        /// </summary>
        public int FlywayGridPosX => flywayInfo.FlywayXGridPosition;

        public int FlywayGridPosY => flywayInfo.FlywayYGridPosition;

        public Flyway FlywayType => flywayInfo.FlywayType;

        #region Properties
        private int flywayID;

        /// <summary>
        /// Gets or sets the flyway ID.
        /// </summary>
        /// <value>
        /// The flyway ID.
        /// </value>
        public int FlywayID
        {
            get { return flywayID; }
            set { SetField(ref flywayID, value); }
        }

        private int flywayTypeValue;

        public int FlywayTypeValue
        {
            get { return flywayTypeValue; }
            set { SetField(ref flywayTypeValue, value); }
        }

        private bool isMaster;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is master.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is master; otherwise, <c>false</c>.
        /// </value>
        public bool IsMaster
        {
            get { return isMaster; }
            set { SetField(ref isMaster, value); }
        }

        private int displayGridX;

        /// <summary>
        /// Gets or sets the position x.
        /// </summary>
        /// <value>
        /// The position x.
        /// </value>
        public int DisplayGridX
        {
            get { return displayGridX; }
            set { SetField(ref displayGridX, value); }
        }

        private int displayGridY;

        /// <summary>
        /// Gets or sets the position y.
        /// </summary>
        /// <value>
        /// The position y.
        /// </value>
        public int DisplayGridY
        {
            get { return displayGridY; }
            set { SetField(ref displayGridY, value); }
        }

        private int gridSizeX;

        /// <summary>
        /// Gets or sets the size x.
        /// </summary>
        /// <value>
        /// The size x.
        /// </value>
        public int GridSizeX
        {
            get { return gridSizeX; }
            set { SetField(ref gridSizeX, value); }
        }

        private int gridSizeY;

        /// <summary>
        /// Gets or sets the size y.
        /// </summary>
        /// <value>
        /// The size y.
        /// </value>
        public int GridSizeY
        {
            get { return gridSizeY; }
            set { SetField(ref gridSizeY, value); }
        }

        private int error;

        /// <summary>
        /// Gets or sets the error.
        /// </summary>
        /// <value>
        /// The error.
        /// </value>
        public int Error
        {
            get { return error; }
            set { SetField(ref error, value); }
        }

        private int northPortError;
        /// <summary>
        /// Gets or sets the north port error.
        /// </summary>
        /// <value>
        /// The north port error.
        /// </value>
        public int NorthPortError
        {
            get { return northPortError; }
            set { SetField(ref northPortError, value); }
        }

        private int eastPortError;
        /// <summary>
        /// Gets or sets the east port error.
        /// </summary>
        /// <value>
        /// The east port error.
        /// </value>
        public int EastPortError
        {
            get { return eastPortError; }
            set { SetField(ref eastPortError, value); }
        }

        private int southPortError;
        /// <summary>
        /// Gets or sets the south port error.
        /// </summary>
        /// <value>
        /// The south port error.
        /// </value>
        public int SouthPortError
        {
            get { return southPortError; }
            set { SetField(ref southPortError, value); }
        }

        private int westPortError;
        /// <summary>
        /// Gets or sets the west port error.
        /// </summary>
        /// <value>
        /// The west port error.
        /// </value>
        public int WestPortError
        {
            get { return westPortError; }
            set { SetField(ref westPortError, value); }
        }

        private bool isFlywayLinkFaulty;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is flyway link faulty.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is flyway link faulty; otherwise, <c>false</c>.
        /// </value>
        public bool IsFlywayLinkFaulty
        {
            get { return isFlywayLinkFaulty; }
            set { SetField(ref isFlywayLinkFaulty, value); }
        }

        private LinkDirection? connectionDirectionIn;

        public LinkDirection? ConnectionDirectionIn
        {
            get { return connectionDirectionIn; }
            set { SetField(ref connectionDirectionIn, value); }
        }

        private ArrowAlignment arrowAlignment;
        /// <summary>
        /// Gets or sets the arrow alignment.
        /// </summary>
        /// <value>
        /// The arrow alignment.
        /// </value>
        public ArrowAlignment ArrowAlignment
        {
            get { return arrowAlignment; }
            set { SetField(ref arrowAlignment, value); }
        }

        private bool isErrorChanging;

        public bool IsErrorChanging
        {
            get { return isErrorChanging; }
            set { SetField(ref isErrorChanging, value); }
        }

        /// <summary>
        /// Plain auto-property: unlike the properties above it, it does not go through SetField.
        /// </summary>
        public int ErrorChangingCounter { get; set; }
        #endregion

        /// <summary>
        /// layoutSetting is used only here and is not kept.
        /// </summary>
        internal FlywayDetailsForHDMIConnection(FlywayGridPosition flywayGridPosition, IFlywaysLayoutSettingsInfo layoutSetting)
        {
            flywayInfo        = flywayGridPosition;
            FlywayID          = flywayGridPosition.Logic_ID;
            FlywayTypeValue   = flywayGridPosition.FlywayType.Value;
            // Converts the range from metres to millimetres, then to whole grid cells. Example:
            // 0.24 m with a 60 mm grid gives 240 / 60 = 4 cells; 0.25 m gives 4.17, which rounds
            // to 4.
            GridSizeX         = (int)Math.Round(flywayGridPosition.FlywayXRangeM * 1000 / layoutSetting.GridSizemm);
            GridSizeY         = (int)Math.Round(flywayGridPosition.FlywayYRangeM * 1000 / layoutSetting.GridSizemm);
            // Both operands are integers, so this truncates, and a zero GridSizemm throws
            // DivideByZeroException. Example: 1000 / 60 = 16, not 16.67.
            int maxDisplayGrid = layoutSetting.OverallFlywaysYmm / layoutSetting.GridSizemm;
            
            // Flips the Y axis against the top row a tile of this height can start on. Example:
            // maxDisplayGrid 16 and GridSizeY 4 give 12, so Y 0 maps to 12 and Y 12 maps to 0. Abs
            // makes Y 14 map to 2 rather than -2.
            this.DisplayGridY  = Math.Abs(flywayGridPosition.FlywayYGridPosition - (maxDisplayGrid - GridSizeY));
            this.DisplayGridX  = flywayGridPosition.FlywayXGridPosition;

            // Set on the field, bypassing SetField, so no change notification fires. Null stays
            // until a direction is assigned through the property.
            this.connectionDirectionIn = null;
        }
    }
}
