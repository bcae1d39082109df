using System.Collections.Generic;

namespace RALVEVIK
{
    /// <summary>
    /// the full flyway configuration: layout, links, borders, origin and provinces
    /// </summary>
    internal interface IFlywayFullSettings : IFlywaysLayoutSettingsInfo, IBorderLayoutInfo, IFlywayOriginInfo, IFlywayProvinceInfo
    {
    }

    /// <summary>
    /// the feedback stream configuration
    /// </summary>
    internal interface IFeedbackSettingsInfo : IUserFeedbackSettingsInfo
    {
    }
}
