/*
 * Serializable row classes for the command grids. Each holds an xbot ID plus that row's values.
 * Several add alias properties that read and write the same backing property under a second name.
 * Three of them offer ShallowCopy. SingleReferenceStreamData builds a new AM4AStreamParams from
 * its millimetre offsets on every read.
 */
using PMCLIB;
using System;

namespace RALVEVIK
{
    // Rows of the command data grids, read by the validators and XbotController

    [Serializable]
    class SingleAsyncData
    {
        public int XbotID { get; set; }
        public double TargetXmm { get; set; }
        public double TargetYmm { get; set; }

        /// <summary>
        /// MemberwiseClone copies all three properties, and all of them are value types, so editing
        /// the copy leaves this row unchanged.
        /// </summary>
        public SingleAsyncData ShallowCopy()
        {
            return (SingleAsyncData)this.MemberwiseClone();
        }
    }

    [Serializable]
    class SingleSyncMotionData
    {
        public int XbotID { get; set; }
        public double TargetXmm { get; set; }
        public double TargetYmm { get; set; }
        public double MaxSpeed { get; set; }
        public double EndSpeed { get; set; }
        public double MaxAccel { get; set; }

        /// <summary>
        /// All six properties are int or double, so this shallow copy is fully independent of the
        /// row.
        /// </summary>
        public SingleSyncMotionData ShallowCopy()
        {
            return (SingleSyncMotionData)this.MemberwiseClone();
        }
    }

    [Serializable]
    class SingleTrajCmdData
    {
        public int XbotID { get; set; }
        public int TrajectoryID { get; set; }

        public SingleTrajCmdData ShallowCopy()
        {
            return (SingleTrajCmdData)this.MemberwiseClone();
        }
    }

    [Serializable]
    class SingleFeedbackStreamData
    {
        public int XbotID { get; set; }
        public int FeedbackChannelID { get; set; }
        public FEEDBACKFAMILY FeedbackFamily { get; set; }

        // names the data grid binds to
        public int MoverID { get => XbotID; set => XbotID = value; }
        /// <summary>
        /// This alias and FeedbackFamily read and write the same value, as MoverID does with
        /// XbotID.
        /// </summary>
        public FEEDBACKFAMILY FeedbackType { get => FeedbackFamily; set => FeedbackFamily = value; }
    }

    [Serializable]
    class SingleReferenceStreamData
    {
        public int XbotID { get; set; }
        public int ReferenceChannelID { get; set; }
        public double StreamOffsetXmm { get; set; }
        public double StreamOffsetYmm { get; set; }

        /// <summary>
        /// The object is built fresh on each get, so changes to it never reach the row. The offsets
        /// are divided by 1000; for example, StreamOffsetXmm 25 gives offsetX 0.025.
        /// </summary>
        public AM4AStreamParams FullStreamParams
        {
            get
            {
                AM4AStreamParams stmParams = new AM4AStreamParams();
                stmParams.stmID = ReferenceChannelID;
                stmParams.offsetX = StreamOffsetXmm / 1000.0;
                stmParams.offsetY = StreamOffsetYmm / 1000.0;
                return stmParams;
            }
        }
    }

    [Serializable]
    class SinglePlanetXBOTData
    {
        /// <summary>
        /// XbotID below is only another name for this property.
        /// </summary>
        public int PlanetXbotID { get; set; }

        // name the data grid binds to
        public int XbotID { get => PlanetXbotID; set => PlanetXbotID = value; }
    }

    [Serializable]
    class SingleData
    {
        /// <summary>
        /// Data and InputData are one value. It is typed as object, so a row can hold any input.
        /// </summary>
        public object InputData { get; set; }

        // name the data grid binds to
        public object Data { get => InputData; set => InputData = value; }
    }

    [Serializable]
    class MoverPropertyClass
    {
        public int MoverID { get; set; }
        public MOVERPROPERTY PropertyID { get; set; }
    }
}
