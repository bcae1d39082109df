/*
 * Wraps a SingleXbotHomeData record as a bindable WPF grid row. Property setters write through to
 * the wrapped record and raise PropertyChanged. The IDataErrorInfo members validate the row
 * against its siblings. Parent must be the owning collection, which validation casts both to
 * XbotHomeDataTable<SingleXbotHomeDataGUI> and to IList<SingleXbotHomeDataGUI>, so uniqueness,
 * collision and mover-size checks see every row. GridSize lives only on the wrapper. The implicit
 * conversion and GetHomeData hand out the same record instance, so later edits through the wrapper
 * are visible through it.
 */
using RALVEVIK;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;

namespace NORDATIX
{
    public class SingleXbotHomeDataGUI : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// When null, every check that needs sibling rows or the layout is skipped.
        /// </summary>
        public object Parent { get; set; } = null;
        /// <summary>
        /// Backing store that every home-data property reads and writes.
        /// </summary>
        private SingleXbotHomeData _homeData = new SingleXbotHomeData();

        public SingleXbotHomeDataGUI()
        {
        }

        public SingleXbotHomeDataGUI(int xbotID, double homeXmm, double homeYmm, XBot type, FLYWAYGRIDSIZE gridSize)
        {
            XbotID = xbotID;
            HomeXmm = homeXmm;
            HomeYmm = homeYmm;
            XbotType = type;
            GridSize = gridSize;
        }

        /// <summary>
        /// Copies the fields into the wrapper's own new record instead of wrapping homeData, so
        /// edits to this row do not change the record passed in.
        /// </summary>
        public SingleXbotHomeDataGUI(SingleXbotHomeData homeData, FLYWAYGRIDSIZE gridSize)
        {
            XbotID = homeData.XbotID;
            HomeXmm = homeData.HomeXmm;
            HomeYmm = homeData.HomeYmm;
            XbotType = homeData.XbotType;
            GridSize = gridSize;
        }

        public int XbotID
        {
            get
            {
                return _homeData.XbotID;
            }
            set
            {
                _homeData.XbotID = value;
                OnPropertyChanged();
            }
        }

        public double HomeXmm
        {
            get
            {
                return _homeData.HomeXmm;
            }
            set
            {
                _homeData.HomeXmm = value;
                OnPropertyChanged();
            }
        }

        public double HomeYmm
        {
            get
            {
                return _homeData.HomeYmm;
            }
            set
            {
                _homeData.HomeYmm = value;
                OnPropertyChanged();
            }
        }
        public XBot XbotType
        {
            get
            {
                return _homeData.XbotType;
            }
            set {
                _homeData.XbotType = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// A plain auto-property, so changing it raises no notification and nothing reaches the
        /// wrapped record.
        /// </summary>
        public FLYWAYGRIDSIZE GridSize { get; set; }

        /// <summary>
        /// Returns the live instance, not a copy.
        /// </summary>
        internal SingleXbotHomeData GetHomeData()
        {
            return _homeData;
        }



        public string Error
        {
            get
            {
                if (Parent != null)
                {
                    var parent = Parent as XbotHomeDataTable<SingleXbotHomeDataGUI>;
                    // SystemSeries is read through the UI dispatcher; when Error is called on the
                    // UI thread, Invoke runs the lambda directly.
                    var s = Application.Current.Dispatcher.Invoke(() => {
                        return ConfigurationConstants.Instance.SystemSeries;
                    });

                    // Row-level checks apply only when either mode equals 1; otherwise the row
                    // reports no error.
                    if (parent.OperationMode == 1 || parent.MoverIDMode == 1)
                    {
                        // The bounds check is skipped when there are no layout positions.
                        if (parent.layoutPositions != null && XbotHomeConfigValidator.CheckXbotHomeBounds(GetHomeData(),
                                                        parent.layoutPositions, parent.originInfo, s) != VALIDSTATUS.OK)
                        {
                            return "XBot home position must be within flyway boundaries.";
                        }
                        var parentList = (System.Collections.Generic.IList<SingleXbotHomeDataGUI>)Parent;
                        // The record list includes this row's own record, together with this row.
                        if (XbotHomeConfigValidator.CheckXbotHomeCollision(parentList.Select(x => x._homeData).ToList(),
                            this, parent.originInfo) != VALIDSTATUS.OK)
                        {
                            return "This XBot home position conflicts with another home position.";
                        }
                        // only S3A flyways currently supports mover sizes greater than 3 coils
                        if (parent.layoutPositions?.Any(x => x.FlywayType.Value != Flyway.S3A.Value) == true)
                        {
                            // Any oversized mover in the list flags every row, not only the
                            // oversized one.
                            if (parentList.Any(x => x.XbotType.Value > XBot.M313.Value))
                            {
                                return $"Mover sizes bigger than {XBot.FromValue(XBot.M313.Value, s)} are not currently supported with narrow (S{(int)s}-AN) flyways";

                            }
                        }
                    }
                }
                return String.Empty;
            }
        }
        /// <summary>
        /// Only the XbotID column is validated; every other column reports no error.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (columnName == "XbotID")
                {
                    try
                    {
                        // CheckValidity signals a bad value by throwing InvalidInputDataException,
                        // whose What() text becomes the cell's error.
                        ParameterLimitsNew.CheckValidity(VALIDATIONCMDS.XBH_XBOT_ID, XbotID.ToString());
                    }
                    catch (InvalidInputDataException e)
                    {
                        return e.What();
                    }

                    if (Parent != null)
                    {
                        var parent = (System.Collections.Generic.IList<SingleXbotHomeDataGUI>)Parent;

                        // The row counts itself, so more than one match means a duplicate.
                        if (parent.Count(x => x.XbotID == this.XbotID) > 1)
                        {
                            return "Xbot ID must be unique.";
                        }

                        // With four rows, ID 5 fails this check, while IDs up to 4 pass it.
                        if (XbotID > parent.Count()) {
                            return string.Format("Xbot ID must be less than or equals to the number of configured Xbots.");
                        }

                    }
                }

                return String.Empty;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so each setter reports itself.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public static implicit operator SingleXbotHomeData(SingleXbotHomeDataGUI d)
        {
            return d.GetHomeData();
        }
    }
}
