/*
 * Backs the load part grid with an observable list of XBot and part ID pairs. Each row raises
 * change notifications through SetField.
 */
using System.Collections.ObjectModel;

namespace NORDATIX
{
    public class LoadPartGuiCtrlViewModel:PropertyChangedViewModelBase
    {
        public ObservableCollection<PartOnXBot> PartOnXbotList { get; set; }

        public LoadPartGuiCtrlViewModel()
        {
            PartOnXbotList = new ObservableCollection<PartOnXBot>();
        }
    }

    public class PartOnXBot : PropertyChangedViewModelBase
    {
        private int xbotID;
        private int partID;

        public int XbotID
        {
            get => xbotID;
            set => SetField(ref xbotID, value);
        }

        public int PartID
        {
            get => partID;
            set => SetField(ref partID, value);
        }

        /// <summary>
        /// A new row starts as XBot 1 with part 0 until the user edits it.
        /// </summary>
        public PartOnXBot()
        {
            XbotID = 1;
            PartID = 0;
        }
    }
}
