/*
 * Serves xbot count, type, home positions and motion limits from the parsed mover, motion and
 * system XML sections. The constructor clamps the mover count so that GetXbotHomeInfos can index
 * the home y array for each xbot. When no per-xbot type list exists, the single mtype value
 * applies to all xbots. Lengths held in metres are converted to millimetres on the way out.
 */
using System.Collections.Generic;

using RALVEVIK.Configuration;

namespace RALVEVIK
{
	class XbotConfigLoaderXML : IXbotSettingsInfo, IUserXbotHomeInfo
	{
        private readonly XmlMM MM;
        private readonly XmlMC MC;
        private readonly XmlSys SYS;

        public XbotConfigLoaderXML(XmlMM mm, XmlMC mc, XmlSys sys)
        {
            // Limits max_mover to the number of home y entries in the passed object, so 5 movers
            // with 3 homes become 3.
            if (mm.max_mover > mm.home.y.Length)
            {
                mm.max_mover = mm.home.y.Length;
            }
            MM = mm;
            MC = mc;
            SYS = sys;
        }

		public double GetDefaultZHeightmm()
        {
            // Values above 0.01 are taken as millimetres already, and smaller ones as metres:
            // 0.005 becomes 5 mm, while 2 stays 2.
            if (MC.home.z > 0.01)
            {
                return MC.home.z;
            }
            else
            {
                return MC.home.z*1000;
            }
        }

		public double GetMaxCfgOverhangmm()
		{
			// A negative configured overhang selects the factory maximum for the system series;
			// otherwise the value is converted from metres to millimetres.
			if (MC.maxCfgOverhang < 0) return ConfigurationLimits.GetFactoryMaxOverhangmm((SYSTEM_SERIES)SYS.series);
			return MC.maxCfgOverhang * 1000;
		}

		public double GetMaxEStopAccel()
		{
			return MC.emergAcc;
		}

		public double GetMaxRxySpeed()
		{
			return MC.limit.vmax.rx;
		}

		public double GetMaxRzSpeed()
		{
			return MC.limit.vmax.rz;
		}

		public double GetMaxZSpeed()
		{
			return MC.limit.vmax.z;
		}

		public int GetXbotCount()
		{
			return MM.max_mover;
		}

		public int GetXbotType()
		{
			// When a type list is present, only its first entry is reported.
			return MM.mover_type == null ? MM.mtype : MM.mover_type[0];
		}

        public int GetDetectionType()
        {
            return MM.detection_type;
        }

        public int[] GetDetectionList()
        {
            return MM.detection_list;
        }
        public int GetDefaultOrientationType()
		{
            return MC.initOrient;
		}

		public double GetDefaultXYSpeed()
		{
			return MC.dft.lvdef;
		}

		public double GetDefaultXYAccel()
		{
			return MC.dft.ladef;
		}

		public double GetDefaultRXmr()
		{
			return 0;
		}

		public double GetDefaultRYmr()
		{
			return 0;
		}

		public double GetDefaultRZmr()
		{
			return 0;
		}

        public List<SingleXbotHomeData> GetXbotHomeInfos()
        {
            List<SingleXbotHomeData> homes = new List<SingleXbotHomeData>();
            for (int i = 0; i < MM.max_mover; i++)
            {
                int moverType = MM.mover_type == null ? MM.mtype : MM.mover_type[i];
                // Xbot IDs are 1-based, and home coordinates are converted from metres to
                // millimetres.
                homes.Add(new SingleXbotHomeData(xbotid: i + 1, xhome: MM.home.x[i] * 1000, yhome: MM.home.y[i] * 1000, xboottype: XBot.FromValue(moverType, (SYSTEM_SERIES)SYS.series)));
            }
            return homes;
        }

    }
}
