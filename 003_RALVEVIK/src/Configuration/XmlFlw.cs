/*
 * Plain data classes that XmlSerializer maps to and from a flow layout section. XmlFlw holds one
 * layout plus arrays of borders, gap settings and power sectors. Every member is a public field
 * with a default, so any element missing from the XML keeps that default after deserialization.
 */
using System;
using System.Xml.Serialization;

namespace RALVEVIK.Configuration
{
    [Serializable()] 
    public class XmlFlw
    {
        public XmlFlwLayout layout = new XmlFlwLayout();
        /// <summary>
        /// XmlArrayItem makes each entry an element named "struct" instead of the type name, so a
        /// border is read and written as &lt;struct&gt; under &lt;border&gt;; gcfg and PowerSector
        /// work the same way.
        /// </summary>
        [XmlArrayItem(ElementName = "struct")]
        public XmlFlwBorder[] border = new XmlFlwBorder[0];
        [XmlArrayItem(ElementName = "struct")]
        public XmlGapInfo[] gcfg = new XmlGapInfo[0];
        [XmlArrayItem(ElementName = "struct")]
        public XmlFlwProvince[] PowerSector = new XmlFlwProvince[0];
    }

    public class XmlFlwProvince
    {
        public int sectorType;
        public Int32 sectorID = 1;
        /// <summary>
        /// Count fields such as nFlw, numEdges and flwCount are separate from their arrays, and
        /// nothing in these classes keeps them equal to the array lengths.
        /// </summary>
        public Int32 nFlw = 1;
        [XmlArrayItem("value")]
        public int[] flwIDs = new int[1];
    }

    public class XmlFlwBorder
    {
        public Int32 borderID;
        public Int32 numEdges;
        [XmlArrayItem(ElementName = "struct")]
        public XmlEdgeInfo[] borderEdge;

        public XmlFlwBorder()
        {
            borderID = 1;
            borderEdge = new XmlEdgeInfo[0];
        }
    }

    public class XmlEdgeInfo
    {
        public Int32 flwID;
        public Int32 borderType;
        public Int32 edgeDir;

        public XmlEdgeInfo()
        {
            flwID = 1;
            borderType = 0;
            edgeDir = 0;
        }
    }

    public class XmlFlwLayout
    {
        public Int32 mcol = 1;
        public Int32 mrow = 1;
        public double gridSize = 0.24;
        public Int32 masterFlwID = 1;
        public Int32 flwCount = 1;
        [XmlArrayItem("value")]
        public Int32[] flwType = new int[1];
        public Int32? hasGap;
        public Int32 skipMasterCheck;
        public XmlLayoutMapping mapping = new XmlLayoutMapping();
    }

    public class XmlGapInfo
    {
        public int gMode;
        public Int32 flwID = 1;
        [XmlArrayItem("value")]
        public float[] gap = new float[4];
    }

    public class XmlLayoutMapping
    {
        [XmlArrayItem("value")]
        public Int32[] col = new Int32[1];
        [XmlArrayItem("value")]
        public Int32[] row = new Int32[1];
    }
}
