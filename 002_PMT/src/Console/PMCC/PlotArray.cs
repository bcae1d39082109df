/*
 * Ties one trace number and an XbotID value to a DataFile and to DataNAMETMRT and DataNAMEAM
 * selections, with flags for whether data is present and whether the trace is on the single chart;
 * each setter goes through SetField.
 */
namespace NORDATIX
{
    class PlotArray : PropertyChangedViewModelBase
    {
        private int xbotID;
        private bool isAddedToSingleChart;
        private DataFile datafile;
        private int traceNumber;
        private DataNAMETMRT datanameTMRT;
        private DataNAMEAM datanameAM;

        /// <summary>
        /// HasData is stored apart from Datafile, and setting Datafile leaves it unchanged, so
        /// callers keep the two in step.
        /// </summary>
        private bool hasData;

        public bool HasData { get => hasData; set => SetField(ref hasData, value); }

        public int XbotID { get => xbotID; set => SetField(ref xbotID, value); }

        public bool IsAddedToSingleChart { get => isAddedToSingleChart; set => SetField(ref isAddedToSingleChart, value); }

        public DataFile Datafile { get => datafile; set => SetField(ref datafile, value); }

        public int TraceNumber { get => traceNumber; set => SetField(ref traceNumber, value); }

        public DataNAMETMRT DataNameTMRT { get => datanameTMRT; set => SetField(ref datanameTMRT, value); }

        public DataNAMEAM DataNameAM { get => datanameAM; set => SetField(ref datanameAM, value); }
    }
}
