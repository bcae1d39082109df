/*
 * Holds the state of one xbot, and of a lighter virtual counterpart, on top of PositionData, so
 * each record carries a six-axis pose plus the extra axis. SingleXbotData adds IDs, state, a
 * two-byte command label, force feedback, and stereotype and payload objects. Its setters reject
 * labels longer than two bytes and real-time IDs that are not positive. Both classes work out
 * their footprint in millimetres from the stored type through PMCConstants and fall back to 0 when
 * the type is outside the range ConfigurationLimits allows.
 */
using PMCLIB;
using System;


namespace RALVEVIK
{
    [Serializable]
    class SingleXbotData : PositionData, ISingleXBotStatus
    {
        public double[] ForceFeedback6DSI;
        byte[] _currCmdLabel;
        int _xbotID;
        int _rtXbotID;
        int _xbotType;
        XBOTSTATE _xbotState;
        public SingleXbotData()
        {
            _currCmdLabel = new byte[2];
            this._xbotType = 0;
            this.XIDScanningDone = false;
            this.XbotOrientation = 0;
            this.AssignedStereotypeData = new AM4AMoverStereotype();
            this.CurrentPayloadSettings = new AM4AMoverProperty();
            this.AssignedStereotypeID = 0;
            ForceFeedback6DSI = new double[6];
        }
        /// <summary>
        /// Copies at most the first six values: extra entries are ignored, and shorter input
        /// updates only the leading slots. An exception, such as one from a null array, is caught
        /// and leaves the stored values as they were.
        /// </summary>
        public void LoadForceFeedback(double[] inputForceArray)
        {
            try
            {
                for (int i = 0; i < inputForceArray.Length; i++)
                {
                    if (i < 6)
                    {
                        ForceFeedback6DSI[i] = inputForceArray[i];
                    }
                }
            }
            catch { }
        }

        public int AssignedStereotypeID { get; internal set; }
        public AM4AMoverStereotype AssignedStereotypeData { get; internal set; }
        public AM4AMoverProperty CurrentPayloadSettings { get; internal set; }
        public byte[] CurrentCommandLabel
        {
            get { return _currCmdLabel; }
            // Input longer than two bytes throws. Shorter input is copied into a fresh zero-filled
            // two-byte array, so {0x05} is stored as {0x05, 0x00} and the caller's array is not
            // kept.
            set
            {
                if (value.Length > 2)
                {
                    throw new ArgumentOutOfRangeException("Command Label has a maximum of 2 bytes");
                }
                _currCmdLabel = new byte[2];
                for (int i = 0; i < value.Length; i++)
                {
                    _currCmdLabel[i] = value[i];
                }
                return;
            }
        }
        public int XbotID
        {
            get { return _xbotID; }
            set { _xbotID = value; }
        }
        public int RealTimeXbotID
        {
            get { return _rtXbotID; }
            // Only positive IDs are accepted; 0 or a negative value throws and the previous ID
            // stays. Before any set the field holds 0.
            set
            {
                if (value > 0)
                {
                    _rtXbotID = value;
                    return;
                }
                else
                {
                    throw new ArgumentOutOfRangeException("Realtime Xbot ID must be greater than 0");
                }
            }
        }
        public int XBotLAbel
        {
            get; set;
        }
        public XBOTSTATE XbotState { get { return _xbotState; } set { _xbotState = value; } }
        public int XbotType
        {
            get { return _xbotType; }
            internal set { this._xbotType = value; }
        }

        /// <summary>
        /// Looks up the X size for the stored type, scales it by 1000 and rounds with
        /// Convert.ToInt32. A type below 0 or at or above PMCXIMaxMoverShape yields 0 without
        /// calling the lookup.
        /// </summary>
        public int XbotSizeXmm
        {
            get 
            {
                if (_xbotType >= 0 && _xbotType < ConfigurationLimits.PMCXIMaxMoverShape)
                {
                    return Convert.ToInt32(PMCConstants.GetXbotSizeX(_xbotType) * 1000.0);
                }
                else
                {
                    return 0;
                }
            }
        }
        /// <summary>
        /// Same range guard and scaling as XbotSizeXmm, using the Y size.
        /// </summary>
        public int XbotSizeYmm
        {
            get 
            {
                if (_xbotType >= 0 && _xbotType < ConfigurationLimits.PMCXIMaxMoverShape)
                {
                    return Convert.ToInt32(PMCConstants.GetXbotSizeY(_xbotType) * 1000.0);
                }
                else
                {
                    return 0;
                }
            }
        }

        public int SlotID
        {
            get; set;
        }

        public bool XIDScanningDone { get; set; }
        public bool IsScanned { get; set; }
        public int XbotOrientation { get; set; }
        public int PartType
        { get; set; }
    }

    /// <summary>
    /// Keeps only ID, state, type and orientation on top of the pose. Its XbotType setter is public
    /// and accepts any value; out-of-range types are handled by the size getters returning 0.
    /// </summary>
    [Serializable]
    class SingleVirtualXBotData : PositionData
    {
        int xbotID;

        public int XbotID
        {
            get { return xbotID; }
            set { xbotID = value; }
        }
        XBOTSTATE xbotState;

        public XBOTSTATE XbotState
        {
            get { return xbotState; }
            set { xbotState = value; }
        }

        int xbotType;
        public int XbotType
        {
            get { return xbotType; }
            set { xbotType = value; }
        }

        public SingleVirtualXBotData()
        {
            this.XbotType = 0;
            this.XbotOrientation = 0;
        }

        public int XbotSizeXmm
        {
            get
            {
                if (xbotType >= 0 && xbotType < ConfigurationLimits.PMCXIMaxMoverShape)
                {
                    return Convert.ToInt32(PMCConstants.GetXbotSizeX(XbotType) * 1000.0);
                }
                else
                {
                    return 0;
                }
            }
        }

        public int XbotSizeYmm
        {
            get 
            {
                if (xbotType >= 0 && xbotType < ConfigurationLimits.PMCXIMaxMoverShape)
                {
                    return Convert.ToInt32(PMCConstants.GetXbotSizeY(XbotType) * 1000.0);
                }
                else
                {
                    return 0;
                }
            }
        }

        public int XbotOrientation { get; set; }
    }
}
