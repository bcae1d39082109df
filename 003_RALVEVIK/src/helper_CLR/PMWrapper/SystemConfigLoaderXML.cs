/*
 * Exposes the parsed XML system section as fieldbus, network and mode values, mostly by returning
 * each field directly. Address arrays are joined in reverse element order for their string forms.
 * GetFieldbusType does not read the section; it queries the controller through the Tm4a API
 * instead.
 */
using System;
using System.Linq;
using PMCLIB;

using RALVEVIK.Configuration;

namespace RALVEVIK
{
	class SystemConfigLoaderXML : ISystemSettingsInfo, IUserSystemSettingsInfo
	{
		private XmlSys _sys { get; set; }
		public SystemConfigLoaderXML(XmlSys sys)
		{
			_sys = sys;
		}

        public int GetSystemSeries()
        {
            return _sys.series;
        }

        public int GetOperationMode()
		{
			// Operation mode values 2 and 1 are both reported as 1; any other value passes through
			// unchanged.
			return (_sys.sim == 2 ? 1 : _sys.sim);
		}

		public int GetFieldbusName()
		{
			return _sys.fbus.dName;
		}

		public int GetNetworkNumber()
		{
			return _sys.fbus.NetNum;
		}

		public int GetXIDMode()
        {
            return _sys.XIDMode;
        }

        public int GetFailFlywayMode()
        {
            return _sys.failFlwMode;
        }

		public int GetSystemSyncMode()
		{
			return _sys.fbus.isSync;
		}

		public int[] GetEthernetIPAddress() 
		{
			return _sys.fbus.IPAddr;
		}
		public string GetEthernetIPAddressString()
		{
			// Joins the elements in reverse order, so an array {a, b, c, d} becomes "d.c.b.a".
			return string.Join(".", _sys.fbus.IPAddr.Reverse());
		}

		public int GetFieldbusInterfaceType()
		{
			return _sys.fbus.iface;
		}

		public int GetPMCNumCycles()
		{
			return _sys.fbus.nCycles;
		}
		
		public int GetLostCommunicationConfig()
		{
			return _sys.fbus.LostCommConfig;
		}

		public int[] GetPMCIPAddress()
		{
			// ToArray returns a new array, so callers can edit it without touching the loaded
			// configuration; GetEthernetIPAddress, by contrast, returns the stored array itself.
			return _sys.PMCIPConfig.IPAddr.ToArray();
		}

		public int[] GetPMCSubnetAddress()
		{
			return _sys.PMCIPConfig.Subnet.ToArray();
		}

		public int[] GetPMCGatewayAddress()
		{
			return _sys.PMCIPConfig.Gateway.ToArray();
		}

		public string GetPMCIPAddressString()
		{
			return string.Join(".", _sys.PMCIPConfig.IPAddr.Reverse());
		}

		public string GetPMCSubnetString()
		{
			return string.Join(".", _sys.PMCIPConfig.Subnet.Reverse());
		}

		public string GetPMCGatewayString()
		{
			return string.Join(".", _sys.PMCIPConfig.Gateway.Reverse());
		}

		public int GetFieldbusType()
		{
			TM4AFBUSConfig fieldBusConfig;
			// Returns 0 when the API call reports a nonzero result.
			return (APIHelper.Tm4a.GetFieldBusSetting(out fieldBusConfig) == 0 ? fieldBusConfig.type : 0);
		}
	}
}
