/*
 * Row model for one XBot in the add-to-zone list, holding its mover type and X/Y position for
 * binding. Each property raises change notification so that edits in the bound grid propagate. The
 * default mover type is chosen from the system series when the row is created, and the
 * IDataErrorInfo members report no error for any column.
 */
using RALVEVIK;
using System.ComponentModel;

namespace NORDATIX
{
    public partial class AddXbotToZoneGuiCtrl
    {

        public class XbotZoneData : PropertyChangedViewModelBase, IDataErrorInfo
        {

            public XbotZoneData()
            {
                // The series is read only once, at construction. The control clears all rows on a
                // series change, so no row keeps a default from an earlier series.
                MoverType = PMCConstants.SystemSeries == SYSTEM_SERIES.LITE ? XBot.M306 : XBot.M409;
            }

            private XBot moverType;
            private double posX;
            private double posY;

            public XBot MoverType
            {
                get { return moverType; }
                set { SetField(ref moverType, value, nameof(MoverType)); }
            }

            public double PosX
            {
                get => posX; set
                {
                    // Notification is raised only when the value actually differs, which avoids
                    // redundant binding updates.
                    if (value != posX)
                    {
                        posX = value;
                        OnPropertyChanged(nameof(PosX));
                    }
                }
            }
            public double PosY
            {
                get => posY; set
                {
                    if (value != posY)
                    {
                        posY = value;
                        OnPropertyChanged(nameof(PosY));
                    }
                }
            }



            #region IDataErrorInfo
            public string Error => string.Empty;

            public string this[string columnName]
            {
                get
                {
                    // Every column is reported as valid, so range checking is left to the overlap
                    // test in the control.
                    return string.Empty;
                }
            }
            #endregion
        }



    }
}
