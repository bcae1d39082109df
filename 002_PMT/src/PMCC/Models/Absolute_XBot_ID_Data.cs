/*
 * Holds one row of an absolute XBot ID table: a new numeric ID and a global ID split into high and
 * low 32-bit words. Validation runs through IDataErrorInfo. The indexer checks one grid column at
 * a time, while Error rechecks every field and gathers all messages. Both paths also classify the
 * global ID as magnet or RFID in IDType, so reading validation updates that property. Each row
 * keeps a reference to its owning collection and grid, which are used for the duplicate check and
 * for removal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json.Serialization;
using System.Windows.Controls;
using RALVEVIK;

namespace NORDATIX
{
    public class AbsoluteXBotIDData : PropertyChangedViewModelBase, System.ComponentModel.IDataErrorInfo
    {
        private int newID;
        private UInt32 idHigh;
        private UInt32 idLow;
        private int moverType;
        private GlobalIDType idType;
        private int currentID;
        private bool isInactive = true;

        /// <summary>
        /// A fresh row starts with IDHigh 0x07110000. Its two most significant bytes, 0x07 and
        /// 0x11, match the RFID prefix that validation checks, so a new row classifies as RFID.
        /// </summary>
        public AbsoluteXBotIDData()
        {
            RemoveIDClick = new DelegateCommand(RemoveID);
            MoverType = 0x00;
            IDHigh = Convert.ToUInt32("07110000", 16);
        }

        public int NewID
        {
            get => newID;
            set => SetField(ref newID, value);
        }

        [JsonConverter(typeof(HexStringJsonConverter))]
        public UInt32 IDHigh
        {
            get => idHigh;
            set => SetField(ref idHigh, value);
        }

        [JsonConverter(typeof(HexStringJsonConverter))]
        public UInt32 IDLow
        {
            get => idLow;
            set => SetField(ref idLow, value);
        }

        public int MoverType
        {
            get => moverType;
            set => SetField(ref moverType, value);
        }

        public GlobalIDType IDType
        {
            get => idType;
            set => SetField(ref idType, value);
        }

        /// <summary>
        /// Parent and DataGrid are not serialized. Both must be assigned before RemoveIDClick runs,
        /// because RemoveID uses them directly.
        /// </summary>
        [JsonIgnore]
        public TrulyObservableCollection<AbsoluteXBotIDData> Parent { get; set; }

        [JsonIgnore]
        public CustomDataGrid DataGrid { get; set; }

        [JsonIgnore]
        public int CurrentID
        {
            get => currentID;
            set => SetField(ref currentID, value);
        }

        [JsonIgnore]
        public bool IsInactive
        {
            get => isInactive;
            set => SetField(ref isInactive, value);
        }

        [JsonIgnore]
        public System.Windows.Input.ICommand RemoveIDClick { get; set; }

        private void RemoveID(object parameter)
        {
            // A row the grid is still adding is committed first, and only then is this item
            // removed from the owning collection.
            if (DataGrid.IsAddingNewItem)
            {
                DataGrid.CommitEdit(DataGridEditingUnit.Row, true);
            }

            Parent.Remove(this);
        }

        public string this[string columnName]
        {
            get
            {
                if (columnName == nameof(NewID))
                {
                    try
                    {
                        // A failed range check surfaces as the exception's What() text, which
                        // becomes the column's error message.
                        ParameterLimitsNew.CheckValidity(VALIDATIONCMDS.XBOT_ID, NewID.ToString());
                    }
                    catch (InvalidInputDataException e)
                    {
                        return e.What();
                    }

                    // The count includes this row itself, so a result above 1 means at least one
                    // other row shares the same NewID.
                    if ((Parent is not null) && (Parent.Count(x => x.NewID == NewID) > 1))
                    {
                        return "There is another XBot with the same ID!";
                    }
                }
                else if (columnName == nameof(IDHigh) || columnName == nameof(IDLow))
                {
                    // IDType is reset first, so every early return below leaves it as Invalid.
                    IDType = GlobalIDType.Invalid;

                    // GetBytes follows host byte order. On a little-endian host, reversing puts
                    // the most significant byte first, so 0x07110000 becomes 07 11 00 00.
                    var bytes = BitConverter.GetBytes(IDHigh);
                    Array.Reverse(bytes);
                    try
                    {
                        // A leading 0xFFFF marks a magnet ID. It is valid only if the UXID built
                        // from both words passes Valid().
                        if (bytes[0] == 0xFF && bytes[1] == 0xFF)
                        {
                            UXID uxid = new UXID(IDHigh, IDLow);
                            if (!uxid.Valid())
                            {
                                return "Invalid Magnet ID!";
                            }

                            IDType = GlobalIDType.MagnetID;
                        }
                        else if (bytes[0] == 0x07 && bytes[1] == 0x11)
                        {
                            IDType = GlobalIDType.RFID;
                        }
                        else
                        {
                            return "Invalid Global ID!";
                        }

                    }
                    catch
                    {
                        return "Invalid Global ID!";
                    }
                }

                // An empty string means no error for the column. This includes column names not
                // handled above.
                return string.Empty;
            }
        }

        [JsonIgnore]
        public string Error
        {
            get
            {
                // Messages are appended rather than returned, so one read reports every failing
                // check, each ending with a newline.
                string err = string.Empty;

                try
                {
                    ParameterLimitsNew.CheckValidity(VALIDATIONCMDS.XBOT_ID, NewID.ToString());
                }
                catch (InvalidInputDataException e)
                {
                    err += e.What() + System.Environment.NewLine;
                }

                if ((Parent is not null) && (Parent.Count(x => x.NewID == NewID) > 1))
                {
                    err += "Duplicated Absolute IDs!" + System.Environment.NewLine;
                }

                IDType = GlobalIDType.Invalid;

                var bytes = BitConverter.GetBytes(IDHigh);
                Array.Reverse(bytes);
                try
                {
                    if (bytes[0] == 0xFF && bytes[1] == 0xFF)
                    {
                        UXID uxid = new UXID(IDHigh, IDLow);
                        if (!uxid.Valid())
                        {
                            err += "Invalid Global ID!" + System.Environment.NewLine;
                        }

                        // Unlike the indexer, a failed magnet check here still goes on to set
                        // IDType to MagnetID.
                        IDType = GlobalIDType.MagnetID;
                    }
                    else if (bytes[0] == 0x07 && bytes[1] == 0x11)
                    {
                        IDType = GlobalIDType.RFID;
                    }
                    else
                    {
                        err += "Invalid Global ID!" + System.Environment.NewLine;
                    }
                }
                catch
                {
                    err += "Invalid Global ID!" + System.Environment.NewLine;
                }

                // The result is empty only when every check passes.
                return err;
            }
        }
    }



}
