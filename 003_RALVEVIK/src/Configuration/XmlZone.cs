/*
 * Zone table for XmlSerializer. flwID and xid start as null arrays and are left out when
 * serializing until assigned, and num is not tied to their lengths.
 */
using System;
using System.Xml.Serialization;

namespace RALVEVIK.Configuration
{
    [Serializable()]
    public class XmlZone
    {
        public XmlZoneXidZ xidZ = new XmlZoneXidZ();
    }
    public class XmlZoneXidZ
    {
        public Int32 num;
        [XmlArrayItem("value", IsNullable = false)]
        public Int32[] flwID;
        [XmlArrayItem("value", IsNullable = false)]
        public Int32[] xid;
    }
}
