/*
 * Copies the feedback axis IDs from the loaded XML settings into a new list, keeping their stored
 * order, for callers of the feedback settings interface.
 */
using System.Collections.Generic;
using RALVEVIK.Configuration;

namespace RALVEVIK
{
	public class FeedbackConfigLoaderXML : IFeedbackSettingsInfo
	{
		private XmlStm _stm;

		public FeedbackConfigLoaderXML(XmlStm stm)
		{
			_stm = stm;
		}

		public List<int> GetFeedbackSettingsData()
        {
            List<int> fbConfig = new List<int>();
            for (int i = 0; i < _stm.fb.axisID.Length; i++)
            {
                fbConfig.Add(_stm.fb.axisID[i]);
            }
            return fbConfig;
		}
	}
}
