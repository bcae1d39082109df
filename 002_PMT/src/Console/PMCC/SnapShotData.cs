/*
 * Holds one loaded snapshot: a folder time stamp and date, a list of TMRT records and a list of AM
 * records, with an end value for each. SnapShotData is the bindable container, while
 * SnapDataTMRT_Single and SnapDataAM_Single are structs of parallel arrays. Each struct's
 * constructor allocates every array at the same length, so index i reads one sample across all
 * channels.
 */
using System;
using System.Collections.Generic;

namespace NORDATIX
{
    class SnapShotData : PropertyChangedViewModelBase
    {
        private string foldertimestamp;
        private DateTime specifiedDate;

        /// <summary>
        /// Both lists start empty rather than null, so callers can add records at once, though a
        /// setter can still replace either list with null.
        /// </summary>
        private List<SnapDataTMRT_Single> snapdataTMRTlist = new List<SnapDataTMRT_Single>();
        private List<SnapDataAM_Single> snapdataAMlist = new List<SnapDataAM_Single>();

        /// <summary>
        /// These are plain stored ints, not derived from the list counts; nothing here updates them
        /// when the lists change.
        /// </summary>
        private int endDataTMRT;
        private int endDataAM;


        public int EndDataTMRT { get => endDataTMRT; set => SetField(ref endDataTMRT, value); }
        public int EndDataAM { get => endDataAM; set => SetField(ref endDataAM, value); }

        public string FolderTimeStamp
        {
            get => foldertimestamp;
            set => SetField(ref foldertimestamp, value);
        }

        public DateTime SpecifiedDate
        {
            get => specifiedDate;
            set => SetField(ref specifiedDate, value);
        }

        public List<SnapDataTMRT_Single> SnapDataTMRT
        {
            get => snapdataTMRTlist;
            set => SetField(ref snapdataTMRTlist, value);
        }

        public List<SnapDataAM_Single> SnapDataAM
        {
            get => snapdataAMlist;
            set => SetField(ref snapdataAMlist, value);
        }
    }

    /// <summary>
    /// Being a struct, a copy duplicates only the array references, so two copies share and modify
    /// the same samples. A parameterless new or default leaves every array null; only the sized
    /// constructor allocates.
    /// </summary>
    public struct SnapDataTMRT_Single
    {
        public double[] RefX;
        public double[] PosX;
        public double[] ForceX;

        public double[] RefY;
        public double[] PosY;
        public double[] ForceY;

        public double[] RefZ;
        public double[] PosZ;
        public double[] ForceZ;

        public double[] RefRX;
        public double[] PosRX;
        public double[] TorqueRX;

        public double[] RefRY;
        public double[] PosRY;
        public double[] TorqueRY;

        public double[] RefRZ;
        public double[] PosRZ;
        public double[] TorqueRZ;

        /// <summary>
        /// The two tag channels are UInt16, while all other channels are double.
        /// </summary>
        public UInt16[] PC2flwtag;
        public UInt16[] Flw2PCtag;

        public double[] Framelost;
        public double[] Syserrline;

        /// <summary>
        /// Allocates all 22 arrays at arraysize. Zero gives empty arrays, and a negative size makes
        /// the first allocation throw OverflowException.
        /// </summary>
        public SnapDataTMRT_Single(int arraysize)
        {
            RefX = new double[arraysize]; PosX = new double[arraysize]; ForceX = new double[arraysize];
            RefY = new double[arraysize]; PosY = new double[arraysize]; ForceY = new double[arraysize];
            RefZ = new double[arraysize]; PosZ = new double[arraysize]; ForceZ = new double[arraysize];
            RefRX = new double[arraysize]; PosRX = new double[arraysize]; TorqueRX = new double[arraysize];
            RefRY = new double[arraysize]; PosRY = new double[arraysize]; TorqueRY = new double[arraysize];
            RefRZ = new double[arraysize]; PosRZ = new double[arraysize]; TorqueRZ = new double[arraysize];
            PC2flwtag = new UInt16[arraysize]; Flw2PCtag = new UInt16[arraysize];
            Framelost = new double[arraysize]; Syserrline = new double[arraysize];
        }
    }

    /// <summary>
    /// Same pattern as the TMRT record, with 15 double arrays, all of them null unless the sized
    /// constructor is used.
    /// </summary>
    public struct SnapDataAM_Single
    {
        public double[] XState;
        public double[] CmdLabel;

        public double[] RefX;
        public double[] RefY;
        public double[] RefZ;

        public double[] RefRX;
        public double[] RefRY;
        public double[] RefRZ;

        public double[] VelX;
        public double[] VelY;

        public double[] OBSID;
        public double[] OBSState;
        public double[] BufferNum;
        public double[] BufferIncome;
        public double[] BufferOutgo;

        /// <summary>
        /// Every array gets length arraysize. With 100, all 15 arrays hold 100 zeros, and a
        /// negative size throws OverflowException.
        /// </summary>
        public SnapDataAM_Single(int arraysize)
        {
            XState = new double[arraysize];
            CmdLabel = new double[arraysize];

            RefX = new double[arraysize];
            RefY = new double[arraysize];
            RefZ = new double[arraysize];

            RefRX = new double[arraysize];
            RefRY = new double[arraysize];
            RefRZ = new double[arraysize];

            VelX = new double[arraysize];
            VelY = new double[arraysize];

            OBSID = new double[arraysize];
            OBSState = new double[arraysize];
            BufferNum = new double[arraysize];
            BufferIncome = new double[arraysize];
            BufferOutgo = new double[arraysize];
        }
    }
}
