using System;
using System.Collections.Generic;

namespace RALVEVIK
{
    /// <summary>
    /// One configured cam: slave positions (m) sampled every PosIntervalmm of the master axis
    /// </summary>
    [Serializable]
    internal class SingleCamData
    {
        private List<double> _camPointsm = new List<double>();

        public int CamID { get; set; } = -1;
        public float PosIntervalmm { get; set; }
        public string UserDescription { get; set; } = "";
        public float MaxVRatio { get; set; }
        public string ErrorInfo { get; set; } = "";

        public List<double> CamPointsm => _camPointsm;

        public void AddPointm(double pointm)
        {
            _camPointsm.Add(pointm);
        }
    }
}
