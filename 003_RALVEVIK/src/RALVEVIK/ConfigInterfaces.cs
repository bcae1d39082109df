/*
 * Getter-only contracts through which configuration objects hand over flyway edges, origin offset
 * and rotation, cluster links, provinces, cams and trajectories; each getter takes no arguments.
 */
using System.Collections.Generic;

namespace RALVEVIK
{

    /// <summary>
    /// defines the method for getting the full flyway set information
    /// </summary>
    internal interface IBorderLayoutInfo
    {
        List<FlywayEdgesInfo> GetFlywayEdgeInfos();
    }

    internal interface IFlywayOriginInfo
    {
        double GetXOriginOffsetM();
        double GetYOriginOffsetM();
        int GetOriginRotationType();
    }

    /// <summary>
    /// The user layout base arrives both directly and through IFlywaysLayoutInfo; C# merges the
    /// two, so implementers write its members once.
    /// </summary>
    internal interface IFlywaysLayoutSettingsInfo : IFlywaysLayoutInfo, IUserFlywayLayoutInfo
    {
        List<FlywayLinkParams> GetStatorClusterInfo();
    }

    internal interface IFlywayProvinceInfo
    {
        List<ProvinceConfig> GetFlywayProvinceInfo();
    }

    internal interface ICamSettingsInfo
    {
        List<SingleCamData> GetAllCams();
    }

    internal interface ITrajectorySettingsInfo
    {
        List<SingleTrajectoryData> GetAllTrajectories();
    }
}
