namespace RALVEVIK
{
    /// <summary>
    /// Marker interface combining xbot ID/label, XY target and short-axes target info.
    /// </summary>
    internal interface ISixDofCmdInfo : IXbotIDLabelInfo, IXYTargetInfo, IShortAxesTargetInfo
    {
    }

    internal interface IStopMotionInfo : IXbotIDLabelInfo
    {
    }

    internal interface IGetFlywayPhysicalStatusInfo
    {
        int GetFlywayID();
    }

    /// <summary>
    /// a validator that also runs its command
    /// </summary>
    internal interface IValidatorAndExecutor : IValidatorV2, ICmdExecutor
    {
    }
}
