using System;

namespace RALVEVIK
{
#if PMTOOLBOX_ENUMS // repeats of PMCStructs.cs VALIDSTATUS/VALIDATIONCMDS
    internal enum VALIDSTATUS
    {
        UNDEFINED = -1,
        VALID_OK = 0,
        VALID_ERROR = 1
    }
    enum VALIDATIONCMDS
    {
        INVALID_CMD = -1,
        MOBILITY_CTRL_CMD = 0,
        LEVITATION_CMD,
        LINEAR_MOTION_CMD,
        ARC_MOTION_CMD,
        SYNC_MOTION_CMD,
        ASYNC_MOTION_CMD,
        TRAJECTORY_MOTION_CMD,
        SHORTAXES_MOTION_CMD,
        FORCE_MODE_CMD,
        SIXDOF_MOTION_CMD,
        MOTION_BUFFER_CMD
    }
#endif

    internal interface IGeneralValidator
    {
        VALIDSTATUS CheckAllValidity();
        object GetFullValidator();
        object SerializedCopy();
    }

    internal interface IValidatorMultiplexer : IGeneralValidator
    {
        VALIDSTATUS InputData(string dataString, VALIDATIONCMDS validateType, out string errorMessage);
    }

    internal interface IValidatorV2 : IValidatorMultiplexer, IGeneralValidator
    {
        object GetStoredData(VALIDATIONCMDS dataType);
        Type GetStoredDateType(VALIDATIONCMDS dataType);
    }

    internal interface IValidatorV3 : IValidatorV2, IValidatorMultiplexer, IGeneralValidator
    {
        new COMMANDTYPE CmdType { get; set; }
    }
}
