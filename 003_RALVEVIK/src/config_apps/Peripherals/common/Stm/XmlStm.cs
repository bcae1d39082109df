/*
 * Feedback settings for XmlSerializer. By default axisNum is 6 and axisID lists axes 1 to 6, each
 * written as <value>.
 */
using System;
using System.Xml.Serialization;

namespace RALVEVIK.Configuration
{
    [Serializable()] 
    public class XmlStm
    {
        public XmlStmFb fb = new XmlStmFb();
    }

    public class XmlStmFb
    {
        public int axisNum = 6;
        public int Rmode;
        [XmlArrayItem("value")]
        public Int32[] axisID = new Int32[] { 1, 2, 3, 4, 5, 6 };
    }
}
