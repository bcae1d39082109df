// Stand-in for the maker's PMLib (not in this repository): the few enums of the PMC's configuration library.
namespace PMLib
{
    /// <summary>PMC operation mode (the configuration's sys-sim): a real PMC, or emulation.</summary>
    public enum OPERATION_MODE
    {
        OFFLINE = 0,
        ONLINE_SIMULATION = 1,
        ONLINE_SIMULATION_MULTI = 2,
    }

    /// <summary>Fieldbus of the PMC (the configuration's sys-fbus-type).</summary>
    public enum FIELDBUS_TYPE
    {
        GENERIC_ETHERNET = 0,
    }

    /// <summary>Mover type of the configuration; XPLRR is the default type, four movers to a flyway.</summary>
    public enum XBOT_TYPE
    {
        TYPE_XPLRR = 0,
    }

    /// <summary>Return code of the configuration library's calls.</summary>
    public enum PLAPI_ERR
    {
        SUCCESS = 0,
    }
}
