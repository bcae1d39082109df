using System.Collections.Generic;

namespace RALVEVIK
{
    /// <summary>
    /// exposes move property related data
    /// </summary>
    internal interface IGetMoverPropertiesInfo : IXbotIDLabelInfo
    {
        /// <summary>
        /// Also inherits everything from IXbotIDLabelInfo.
        /// </summary>
        int GetStartingPropertyID();
    }

    /// <summary>
    /// defines methods for getting the user input macro information
    /// </summary>
    internal interface IMacroSettingsInfo
    {
        /// <summary>
        /// Nested lists of ICmdDataObject, where either level may be empty.
        /// </summary>
        List<List<ICmdDataObject>> GetMacroConfig();
    }

    internal interface IUserFeedbackSettingsInfo
    {
        List<int> GetFeedbackSettingsData();
    }

    internal interface IUserXbotHomeInfo
    {
        List<SingleXbotHomeData> GetXbotHomeInfos();
    }
    /// <summary>
    /// general command data object
    /// </summary>
    internal interface ICmdDataObject
    {
        COMMANDTYPE CmdType { get; }
        /// <summary>
        /// Typed as object, so match CmdType before casting.
        /// </summary>
        object CmdDataObject { get; }
    }

}
