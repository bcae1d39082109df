/*
 * Gives each validator class here the IValidatorAndExecutor members. RunCommand passes inputData
 * to CmdExecutor.RunCommand together with the COMMANDTYPE for that command. Both stored-data
 * lookups answer null for every key. SyncMotionValidator and ConfigureFeedbackStreamValidator also
 * refuse text through InputData. CamControlValidator chooses between two command types from its
 * extended cam list.
 */
using System;

namespace RALVEVIK
{
    // The command validators run their command through CmdExecutor, so that a validated command
    // from the GUI (CommandProcessor) reaches XbotController / SysCmdManager. They keep no data by
    // VALIDATIONCMDS key: their data is read through their command interfaces.

    partial class LevitationValidator : IValidatorAndExecutor
    {
        /// <summary>
        /// inputData is passed on unchecked, so a null argument reaches CmdExecutor as null; this
        /// method adds only the command type.
        /// </summary>
        public FullPMCRtn RunCommand(IValidatorV2 inputData) { return CmdExecutor.RunCommand(inputData, COMMANDTYPE.LEVITATION); }
        /// <summary>
        /// The result is null whatever the key, so any caller reading stored data from these
        /// validators has to handle null.
        /// </summary>
        public object GetStoredData(VALIDATIONCMDS dataType) { return null; }
        /// <summary>
        /// Null for every key, matching GetStoredData.
        /// </summary>
        public Type GetStoredDateType(VALIDATIONCMDS dataType) { return null; }
    }

    partial class MobilityCtrlValidator : IValidatorAndExecutor
    {
        public FullPMCRtn RunCommand(IValidatorV2 inputData) { return CmdExecutor.RunCommand(inputData, COMMANDTYPE.MOBILITYCONTROL); }
        public object GetStoredData(VALIDATIONCMDS dataType) { return null; }
        public Type GetStoredDateType(VALIDATIONCMDS dataType) { return null; }
    }

    partial class ShortAxesMotionValidator : IValidatorAndExecutor
    {
        public FullPMCRtn RunCommand(IValidatorV2 inputData) { return CmdExecutor.RunCommand(inputData, COMMANDTYPE.SHORTAXESMOTION); }
        public object GetStoredData(VALIDATIONCMDS dataType) { return null; }
        public Type GetStoredDateType(VALIDATIONCMDS dataType) { return null; }
    }

    partial class SixDofMotionValidator : IValidatorAndExecutor
    {
        public FullPMCRtn RunCommand(IValidatorV2 inputData) { return CmdExecutor.RunCommand(inputData, COMMANDTYPE.SIXDOFMOTION); }
        public object GetStoredData(VALIDATIONCMDS dataType) { return null; }
        public Type GetStoredDateType(VALIDATIONCMDS dataType) { return null; }
    }

    partial class SingleTrajectoryMotionValidator : IValidatorAndExecutor
    {
        /// <summary>
        /// This shares TRAJECTORYMOTION with MultiTrajectoryMotionValidator, so CmdExecutor
        /// receives the same command type for single and multiple trajectories.
        /// </summary>
        public FullPMCRtn RunCommand(IValidatorV2 inputData) { return CmdExecutor.RunCommand(inputData, COMMANDTYPE.TRAJECTORYMOTION); }
        public object GetStoredData(VALIDATIONCMDS dataType) { return null; }
        public Type GetStoredDateType(VALIDATIONCMDS dataType) { return null; }
    }

    partial class MultiTrajectoryMotionValidator : IValidatorAndExecutor
    {
        /// <summary>
        /// The command type is the same as for the single-trajectory validator; only the inputData
        /// passed differs between the two.
        /// </summary>
        public FullPMCRtn RunCommand(IValidatorV2 inputData) { return CmdExecutor.RunCommand(inputData, COMMANDTYPE.TRAJECTORYMOTION); }
        public object GetStoredData(VALIDATIONCMDS dataType) { return null; }
        public Type GetStoredDateType(VALIDATIONCMDS dataType) { return null; }
    }

    partial class SyncMotionValidator : IValidatorAndExecutor
    {
        public FullPMCRtn RunCommand(IValidatorV2 inputData) { return CmdExecutor.RunCommand(inputData, COMMANDTYPE.SYNCMOTION); }
        public object GetStoredData(VALIDATIONCMDS dataType) { return null; }
        public Type GetStoredDateType(VALIDATIONCMDS dataType) { return null; }
        /// <summary>
        /// Refuses every string and every validation type by returning INVALID. Sync rows can
        /// therefore never be added through this interface method.
        /// </summary>
        public VALIDSTATUS InputData(string dataString, VALIDATIONCMDS validateType, out string errorMessage)
        {
            // errorMessage is always set, so the caller can show why the input was refused.
            errorMessage = "Rows are entered through InputSyncData";
            return VALIDSTATUS.INVALID;
        }
    }

    partial class StopMotionValidator : IValidatorAndExecutor
    {
        /// <summary>
        /// Stop commands take the same validate-then-CmdExecutor path as motions, with no xbot
        /// check here.
        /// </summary>
        public FullPMCRtn RunCommand(IValidatorV2 inputData) { return CmdExecutor.RunCommand(inputData, COMMANDTYPE.STOPMOTION); }
        public object GetStoredData(VALIDATIONCMDS dataType) { return null; }
        public Type GetStoredDateType(VALIDATIONCMDS dataType) { return null; }
    }

    partial class MotionBufferValidator : IValidatorAndExecutor
    {
        public FullPMCRtn RunCommand(IValidatorV2 inputData) { return CmdExecutor.RunCommand(inputData, COMMANDTYPE.MOTIONBUFFER); }
        public object GetStoredData(VALIDATIONCMDS dataType) { return null; }
        public Type GetStoredDateType(VALIDATIONCMDS dataType) { return null; }
    }

    partial class EditMotionMacroValidator : IValidatorAndExecutor
    {
        /// <summary>
        /// Editing and running a macro use separate command types, EDITMOTIONMACRO here and
        /// RUNMOTIONMACRO in RunMotionMacroValidator.
        /// </summary>
        public FullPMCRtn RunCommand(IValidatorV2 inputData) { return CmdExecutor.RunCommand(inputData, COMMANDTYPE.EDITMOTIONMACRO); }
        public object GetStoredData(VALIDATIONCMDS dataType) { return null; }
        public Type GetStoredDateType(VALIDATIONCMDS dataType) { return null; }
    }

    partial class RunMotionMacroValidator : IValidatorAndExecutor
    {
        public FullPMCRtn RunCommand(IValidatorV2 inputData) { return CmdExecutor.RunCommand(inputData, COMMANDTYPE.RUNMOTIONMACRO); }
        public object GetStoredData(VALIDATIONCMDS dataType) { return null; }
        public Type GetStoredDateType(VALIDATIONCMDS dataType) { return null; }
    }

    partial class GroupCtrlValidator : IValidatorAndExecutor
    {
        public FullPMCRtn RunCommand(IValidatorV2 inputData) { return CmdExecutor.RunCommand(inputData, COMMANDTYPE.GROUPCONTROL); }
        public object GetStoredData(VALIDATIONCMDS dataType) { return null; }
        public Type GetStoredDateType(VALIDATIONCMDS dataType) { return null; }
    }

    partial class MotionInterruptValidator : IValidatorAndExecutor
    {
        public FullPMCRtn RunCommand(IValidatorV2 inputData) { return CmdExecutor.RunCommand(inputData, COMMANDTYPE.MOTIONINTERRUPT); }
        public object GetStoredData(VALIDATIONCMDS dataType) { return null; }
        public Type GetStoredDateType(VALIDATIONCMDS dataType) { return null; }
    }

    partial class ConfigDigitalInputValidator : IValidatorAndExecutor
    {
        public FullPMCRtn RunCommand(IValidatorV2 inputData) { return CmdExecutor.RunCommand(inputData, COMMANDTYPE.CONFIGDIGITALINPUT); }
        public object GetStoredData(VALIDATIONCMDS dataType) { return null; }
        public Type GetStoredDateType(VALIDATIONCMDS dataType) { return null; }
    }

    partial class ConfigureFeedbackStreamValidator : IValidatorAndExecutor
    {
        public FullPMCRtn RunCommand(IValidatorV2 inputData) { return CmdExecutor.RunCommand(inputData, COMMANDTYPE.CONFIGFEEDBACKSTREAM); }
        public object GetStoredData(VALIDATIONCMDS dataType) { return null; }
        public Type GetStoredDateType(VALIDATIONCMDS dataType) { return null; }
        /// <summary>
        /// Like SyncMotionValidator.InputData, it refuses any text and points the caller to
        /// InputFeedbackStreamConfigData.
        /// </summary>
        public VALIDSTATUS InputData(string dataString, VALIDATIONCMDS validateType, out string errorMessage)
        {
            errorMessage = "Rows are entered through InputFeedbackStreamConfigData";
            return VALIDSTATUS.INVALID;
        }
    }

    partial class ConfigureReferenceStreamValidator : IValidatorAndExecutor
    {
        public FullPMCRtn RunCommand(IValidatorV2 inputData) { return CmdExecutor.RunCommand(inputData, COMMANDTYPE.CONFIGREFERENCESTREAM); }
        public object GetStoredData(VALIDATIONCMDS dataType) { return null; }
        public Type GetStoredDateType(VALIDATIONCMDS dataType) { return null; }
    }

    partial class EditPlanetXBOTsValidator : IValidatorAndExecutor
    {
        public FullPMCRtn RunCommand(IValidatorV2 inputData) { return CmdExecutor.RunCommand(inputData, COMMANDTYPE.EDITPLANETXBOTS); }
        public object GetStoredData(VALIDATIONCMDS dataType) { return null; }
        public Type GetStoredDateType(VALIDATIONCMDS dataType) { return null; }
    }

    partial class CamControlValidator : IValidatorAndExecutor
    {
        public FullPMCRtn RunCommand(IValidatorV2 inputData)
        {
            // The choice depends only on whether _camAxisDataExtendedList has entries. A single
            // extended row makes the whole run CAMCONTROLADVANCED; an empty list gives CAMCONTROL.
            return CmdExecutor.RunCommand(inputData, _camAxisDataExtendedList.Count > 0 ? COMMANDTYPE.CAMCONTROLADVANCED : COMMANDTYPE.CAMCONTROL);
        }
        public object GetStoredData(VALIDATIONCMDS dataType) { return null; }
        public Type GetStoredDateType(VALIDATIONCMDS dataType) { return null; }
    }

    partial class DiscoverZoneValidator : IValidatorAndExecutor
    {
        /// <summary>
        /// Zone discovery goes through CmdExecutor like the xbot commands, and stores nothing that
        /// could be read back through GetStoredData.
        /// </summary>
        public FullPMCRtn RunCommand(IValidatorV2 inputData) { return CmdExecutor.RunCommand(inputData, COMMANDTYPE.DISCOVERZONE); }
        public object GetStoredData(VALIDATIONCMDS dataType) { return null; }
        public Type GetStoredDateType(VALIDATIONCMDS dataType) { return null; }
    }
}
