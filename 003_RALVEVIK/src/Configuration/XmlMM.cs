/*
 * Mover settings mapped by XmlSerializer. Unlike the other sections here, each element has an
 * Order value that fixes its position in the output.
 */
using System;
using System.Xml.Serialization;

namespace RALVEVIK.Configuration
{
    [Serializable()]
    public class XmlMM
    {
        /// <summary>
        /// Once Order is set on one member, XmlSerializer requires it on every serialized member of
        /// the class, so any new field also needs an Order.
        /// </summary>
        [XmlElement(Order = 1)]
        public int max_mover = 1;
        [XmlElement(Order = 2)]
        public int mtype;
        [XmlElement(Order = 3)]
        public int detection_type = -1;
        [XmlArray(Order = 4)]
        [XmlArrayItem("value")]
        public int[] detection_list = new int[0];
        [XmlArray(Order = 5)]
        [XmlArrayItem("value")]
        public Int32[] mover_type = new int[1];
        [XmlElement(Order =6)]
        public XmlHome home = new XmlHome();
    }

    public class XmlHome
    {
        [XmlArrayItem("value")]
        public double[] x = new double[] { 0.06 };
        [XmlArrayItem("value")]
        public double[] y = new double[] { 0.06 };
    }
}
