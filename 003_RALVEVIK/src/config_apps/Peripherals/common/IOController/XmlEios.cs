/*
 * I/O settings for XmlSerializer, where dOUT defaults to the single value 2.
 */
using System;
using System.Xml.Serialization;


namespace RALVEVIK.Configuration
{
    [Serializable()]
    public class XmlEio
    {
        [XmlArrayItem("value")]
        public Int32[] dOUT = new int[] { 2 };
    }
}
