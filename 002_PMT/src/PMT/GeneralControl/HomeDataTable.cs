/*
 * An observable collection that, for each item of type SingleXbotHomeDataGUI, sets the item's
 * Parent to itself and listens to its PropertyChanged while the item is in the collection. Items
 * are unhooked when removed, replaced or cleared. When a tracked item reports an XbotType change,
 * the collection raises XBotTypeChanged with that item as sender. Two integer mode properties
 * raise PropertyChanged through the collection.
 */
using RALVEVIK;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;
using System.ComponentModel;
using System.Windows.Documents;
using System.Linq;
using System.Runtime.CompilerServices;

namespace NORDATIX
{
    public class XbotHomeDataTable<T> : ObservableCollection<T>
    {
        internal List<FlywayGridPosition> layoutPositions;
        internal FlywayOriginInfo originInfo;


        private int operationMode;
        private int moverIDMode;

        private void RaisePropertyChanged([CallerMemberName] string name = null)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(name));
        }

        public event EventHandler XBotTypeChanged;

        public int OperationMode
        {
            get { return this.operationMode; }
            set
            {
                // Raising only on a real change keeps bindings from refreshing when the same value
                // is assigned again.
                if (this.operationMode != value)
                {
                    this.operationMode = value;
                    RaisePropertyChanged("OperationMode");
                }
            }
        }

        public int MoverIDMode
        {
            get { return this.moverIDMode; }
            set
            {
                if (this.moverIDMode != value)
                {
                    this.moverIDMode = value;
                    RaisePropertyChanged("MoverIDMode");
                }
            }
        }

        protected override void InsertItem(int index, T item)
        {
            if (item is SingleXbotHomeDataGUI single)
            {
                single.Parent = this;
                single.PropertyChanged += HomeDataPropertyChanged;
            }
            base.InsertItem(index, item);
        }
        protected override void SetItem(int index, T item)
        {
            // The outgoing item is unhooked first; otherwise its later changes would still raise
            // XBotTypeChanged after it left the collection.
            if (this[index] is SingleXbotHomeDataGUI oldItem)
                oldItem.PropertyChanged -= HomeDataPropertyChanged;

            if (item is SingleXbotHomeDataGUI single)
            {
                single.Parent = this;
                single.PropertyChanged += HomeDataPropertyChanged;
            }
            base.SetItem(index, item);
        }
        protected override void RemoveItem(int index)
        {
            if (this[index] is SingleXbotHomeDataGUI single)
            {
                single.PropertyChanged -= HomeDataPropertyChanged;
                single.Parent = null;
            }
            base.RemoveItem(index);
        }
        protected override void ClearItems()
        {
            // Items are unhooked before base.ClearItems empties the list, since they cannot be
            // enumerated afterwards.
            foreach (var single in this.OfType<SingleXbotHomeDataGUI>())
            {
                single.PropertyChanged -= HomeDataPropertyChanged;
                single.Parent = null;
            }
            base.ClearItems();
        }

        private void HomeDataPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A null or empty property name means all properties changed, so XbotType may have
            // changed too.
            if (e.PropertyName == "XbotType" || string.IsNullOrEmpty(e.PropertyName))
                XBotTypeChanged?.Invoke(sender, EventArgs.Empty);
        }
    }
}
