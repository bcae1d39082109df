/*
 * Defines a tree of plain public fields that an XmlSerializer can write and read: a root with six
 * sections, where the system section nests field bus, controller IP and origin settings. Every
 * nested object and array is created by its field initializer, so a freshly built root serializes
 * with all of its elements present.
 */
using System;
using System.Xml.Serialization;

namespace RALVEVIK.Configuration
{
    [Serializable()]
    public class LantaViaXMLConfig
    {
        public XmlSys sys = new XmlSys();
        public XmlMM mm = new XmlMM();
        public XmlMC mc = new XmlMC();
        public XmlFlw flw = new XmlFlw();
        public XmlZone zone = new XmlZone();
        public XmlStm stm = new XmlStm();
    }

    public class XmlSys
    {
        public int series = 3;
        public int sim;
        public int XIDMode;
        public int failFlwMode;
        public XmlSysFBus fbus = new XmlSysFBus();
        public XmlPMCIpConfig PMCIPConfig = new XmlPMCIpConfig();
        public XmlSysUOrigin uOrigin = new XmlSysUOrigin();
    }

    public class XmlSysFBus
    {
        public int isSync;
        public int iface;
        public int dName;
        public int NetNum;
        /// <summary>
        /// Each of the four entries is written as its own value element inside the array element,
        /// not under the element name the serializer would otherwise derive from the item type.
        /// </summary>
        [XmlArrayItem("value")]
        public Int32[] IPAddr = new int[4];
        public int nCycles = 1;
        public int LostCommConfig;
    }

    public class XmlPMCIpConfig
    {
        [XmlArrayItem("value")]
        public Int32[] IPAddr = new int[4];
        [XmlArrayItem("value")]
        public Int32[] Subnet = new int[4];
        [XmlArrayItem("value")]
        public Int32[] Gateway = new int[4];
    }

    public class XmlSysUOrigin
    {
        public double x;
        public double y;
        public int rotation;
    }
}
