using PMCLIB;
using System.Collections.Generic;

namespace RALVEVIK
{
    internal interface IUserSystemSettingsInfo
    {
        int GetSystemSeries();
        int GetOperationMode();
        int GetFieldbusName();
        int GetNetworkNumber();
        int GetXIDMode();
        int GetFailFlywayMode();
        int GetSystemSyncMode();
        /// <summary>
        /// The address comes both as an int array and as a string, so both getters must describe
        /// the same address.
        /// </summary>
        int[] GetEthernetIPAddress();
        string GetEthernetIPAddressString();
        int GetFieldbusInterfaceType();
        int GetPMCNumCycles();
        int GetLostCommunicationConfig();
        /// <summary>
        /// The three PMC address getters each have a string counterpart below, and each pair must
        /// agree.
        /// </summary>
        int[] GetPMCIPAddress();
        int[] GetPMCSubnetAddress();
        int[] GetPMCGatewayAddress();
        string GetPMCIPAddressString();
        string GetPMCSubnetString();
        string GetPMCGatewayString();

    }

    /// <summary>
    /// Adds the fieldbus type, which the user-facing base interface does not expose; code holding
    /// only IUserSystemSettingsInfo cannot read it.
    /// </summary>
    internal interface ISystemSettingsInfo : IUserSystemSettingsInfo
    {
        int GetFieldbusType();
    }
    internal interface IUserXbotSettingsInfo
    {
        int GetXbotType();
        int GetDetectionType();
        int[] GetDetectionList();
        int GetXbotCount();
        int GetDefaultOrientationType();
        double GetDefaultZHeightmm();//only for MAGLEV
        double GetMaxCfgOverhangmm();//MAGLEV only
        double GetMaxZSpeed();//MAGLEV
        double GetMaxRxySpeed();//MAGLEV
        double GetMaxRzSpeed();//MAGLEV
        double GetMaxEStopAccel();//MAGLEV
    }

    internal interface IXbotSettingsInfo : IUserXbotSettingsInfo
    {
        double GetDefaultXYAccel();
        double GetDefaultRXmr();
        double GetDefaultRYmr();
        double GetDefaultRZmr();
        double GetDefaultXYSpeed();
    }

    internal interface IUserFlywayLayoutInfo
    {
        /// <summary>
        /// get how many flyways along X direction
        /// </summary>
        int GetXDirectionFlywayCount();
        /// <summary>
        /// get how many flyways along Y direction
        /// </summary>
        int GetYDirectionFlywayCount();
        /// <summary>
        /// get the flyway layout configuration info
        /// </summary>
        List<FlywayGridPosition> GetFlywaysGridPositions();
        /// <summary>
        /// This is the only settable member here; everything else is read-only.
        /// </summary>
        double FlywayGapXPositionmm { get; set; }
        /// <summary>
        /// for econ mode, we need a way to neglect rectangular region checking, and instead, simply checking number of flyway blocks
        /// </summary>
        bool SkipMasterCheck { get; set; }
    }
}
