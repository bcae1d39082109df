/*
 * Motion settings for XmlSerializer. XmlMC groups a home pose, default values and limits, and the
 * limits are built from FourDof sets of z, rx, ry and rz.
 */
using System;

namespace RALVEVIK.Configuration
{
    [Serializable()]
    public class XmlMC
    {
        public Int32 initOrient;
        public FourDof home = new FourDof();
        public XmlMCDefault dft = new XmlMCDefault();
        public XmlMCLimit limit = new XmlMCLimit();
        public double emergAcc = 15;
        public double maxCfgOverhang = -1;
    }

    public class XmlMCDefault
    {
        public double ladef = 10;
        public double lvdef = 1;
    }

    public class XmlMCLimit
    {
        /// <summary>
        /// The initializer replaces FourDof's default z of 0.001, so every axis of amax starts at
        /// 10.
        /// </summary>
        public FourDof amax = new FourDof()
        {
            z = 10, rx = 10, ry = 10, rz = 10
        };

        public FourDof vmax = new FourDof()
        {
            z = 0.15,rx= 0.10,ry=0.10,rz=0.3
        };
    }

    public class FourDof
    {
        public double z = 0.001;
        public double rx;
        public double ry;
        public double rz;
    }
}
