/*
 * Backs the XBot absolute-ID window. It reads each mover's two 32-bit ID halves, its stored ID and
 * its mover type from the PMC into an observable collection. The user can edit new IDs in a data
 * grid, or merge them in from a JSON file or an older binary .dat file, and then write the list
 * back to the controller. Every PMC call chooses between a 250-slot e-doc API for PMC version 117
 * and later and a 150-slot API for older versions. Writes, and the fallback reset, reboot the PMC,
 * poll until it answers, then re-read the list. IsBusy and BusyContent drive the busy indicator
 * around each long step.
 */
using PMCLIB;
using RALVEVIK;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NORDATIX
{
    /// <summary>
    /// Record read back from .dat files by BinaryFormatter, which needs [Serializable]; on load
    /// only XIDHighBytes, XIDLowBytes, XbotID and MoverType are used.
    /// </summary>
    [Serializable]
    class XBOTeDocData
    {
        public uint XIDHighBytes { get; set; }
        public uint XIDLowBytes { get; set; }
        public int XbotID { get; set; }
        public MOVERTYPES MoverType { get; set; }
        public double XSizemm { get; set; }
        public double YSizemm { get; set; }
        public double Weightkg { get; set; }
        public double MaxAccel { get; set; }
        public double HCGmm { get; set; }
        public bool RemoveXBOT { get; set; }

        /// <summary>
        /// Builds the 8-byte ID with the high half first. BitConverter returns bytes in machine
        /// order, so each half is reversed to put its most significant byte first on a
        /// little-endian machine. Example: high 0x01020304 and low 0x05060708 give 01 02 03 04 05
        /// 06 07 08.
        /// </summary>
        public byte[] FullXID
        {
            get
            {
                var localarray = new byte[8];
                var highBytes = BitConverter.GetBytes(XIDHighBytes);
                Array.Reverse(highBytes);
                var lowBytes = BitConverter.GetBytes(XIDLowBytes);
                Array.Reverse(lowBytes);
                Buffer.BlockCopy(highBytes, 0, localarray, 0, 4);
                Buffer.BlockCopy(lowBytes, 0, localarray, 4, 4);
                return localarray;
            }
        }
        /// <summary>
        /// Hex bytes joined by hyphens, so the example above gives "01-02-03-04-05-06-07-08".
        /// </summary>
        public string GlobalID => BitConverter.ToString(FullXID);
    }

    /// <summary>
    /// Set as BinaryFormatter.Binder when loading .dat files: it accepts only XBOTeDocData, a List
    /// of it and MOVERTYPES, and throws SerializationException for any other type name found in the
    /// stream.
    /// </summary>
    sealed class XBOTeDocDataBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            var dataTypeName = typeof(XBOTeDocData).FullName;
            if (typeName.StartsWith(dataTypeName) ||
                typeName.StartsWith("System.Collections.Generic.List`1[[" + dataTypeName + ",") ||
                typeName == typeof(MOVERTYPES).FullName)
            {
                // Returning null leaves the formatter to resolve the accepted type by its default
                // rules.
                return null;
            }
            throw new SerializationException("Unexpected type in XBot ID file: " + typeName);
        }
    }

    public class XBotIDWindowViewModel : PropertyChangedViewModelBase
    {
        private bool isBusy;
        private string busyContent;

        /// <summary>
        /// Set only by DataGridAddingItem from a routed event whose source is the grid; it stays
        /// null until then, and LoadDataFromFile reads IsAddingNewItem on it.
        /// </summary>
        private CustomDataGrid DataGrid { get; set; }
        /// <summary>
        /// Static, so a subscriber hears it from every instance; it is raised only after the PMC
        /// returns 0 from ResetXbotIDs.
        /// </summary>
        public static event EventHandler ResetXIDs;
        public TrulyObservableCollection<AbsoluteXBotIDData> XBotIDDataList { get; set; }
        public ICommand ReadMoverIDDataFromPMCClick { get; set; }
        public ICommand WriteMoverIDDataToPMCClick { get; set; }
        public ICommand ResetMoverIDDataClick { get; set; }
        public ICommand LoadDataFromFileClick { get; set; }
        public ICommand SaveDataToFileClick { get; set; }
        public ICommand ResetNewIDsClick { get; set; }
        public ICommand DataGridAddingItemEvent { get; set; }
        public ICommand DataGridPreviewKeyDownEvent { get; set; }

        public bool IsBusy
        {
            get => isBusy;
            set => SetField(ref isBusy, value);
        }
        public string BusyContent
        {
            get => busyContent;
            set => SetField(ref busyContent, value);
        }

        public XBotIDWindowViewModel()
        {
            XBotIDDataList = new TrulyObservableCollection<AbsoluteXBotIDData>();
            ReadMoverIDDataFromPMCClick = new DelegateCommand(ReadMoverIDDataFromPMC);
            WriteMoverIDDataToPMCClick = new DelegateCommand(WriteMoverIDDataToPMC);
            ResetMoverIDDataClick = new DelegateCommand(ResetMoverIDData);
            LoadDataFromFileClick = new DelegateCommand(LoadDataFromFile);
            SaveDataToFileClick = new DelegateCommand(SaveDataToFile);
            ResetNewIDsClick = new DelegateCommand(ResetNewIDs);
            DataGridAddingItemEvent = new DelegateCommand(DataGridAddingItem);
            DataGridPreviewKeyDownEvent = new DelegateCommand(DataGridPreviewKeyDown);
            // The first read starts here without being awaited, so the constructor returns while
            // the read runs on the thread pool.
            ReadMoverIDDataFromPMC();
        }

        /// <summary>
        /// The default parameter lets the constructor call this directly as well as through the
        /// command; BusyContent is set inside ReadMoverEDocs.
        /// </summary>
        async void ReadMoverIDDataFromPMC(object parameter = null)
        {
            IsBusy = true;
            await ReadMoverEDocs();
            IsBusy = false;
        }
        async void WriteMoverIDDataToPMC(object parameter)
        {
            BusyContent = "Writing XIDs to PMC";
            IsBusy = true;
            try
            {
                // Each row reports validation problems through Error; any non-empty text blocks
                // the write, and the first such message is shown.
                if (XBotIDDataList.Any(x => x.Error != string.Empty))
                {
                    IsBusy = false;
                    MessageBox.Show("Invalid Absolute ID Data. " + XBotIDDataList.First(x => x.Error != string.Empty).Error, "Invalid Inputs", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
                // Asked only after validation passes; choosing No leaves the PMC untouched.
                var confirmResult = MessageBox.Show("Writing XBOT Property Settings will reboot the PMC. Would you like to proceed?", "PMC Reboot Required", MessageBoxButton.YesNo);
                if (confirmResult == MessageBoxResult.Yes)
                {
                    // Only a return code of 0 counts as success; any other code is shown and the
                    // PMC is not rebooted.
                    var writeResult = await WriteMoverEDocs();
                    if (writeResult != 0)
                    {
                        MessageBox.Show(string.Format("Failed Writing the Absolute ID Data.{0}Error: {1}", Environment.NewLine, writeResult), "Failed Configuring XIDs", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    else
                    {
                        // A successful write is followed by the reboot, which also re-reads the
                        // list.
                        await RebootPMCAndReadEDocs();
                    }
                }
            }
            catch
            {
                MessageBox.Show("Couldn't write the Absolute ID information");
            }
            IsBusy = false;
        }

        /// <summary>
        /// Two paths. Controllers that support ResetXbotIDs clear the IDs without a reboot; the
        /// others have their e-doc overwritten with an empty 150-slot document through the pre-117
        /// API and are then rebooted.
        /// </summary>
        async void ResetMoverIDData(object parameter)
        {
            BusyContent = "Resetting the XIDs";
            IsBusy = true;
            try
            {
                if (PMCompatibility.IsResetXbotIDsAvailable)
                {
                    var confirmResult = MessageBox.Show("Are you sure that you want to reset the XBot IDs?", "Resetting XBot IDs", MessageBoxButton.YesNo);
                    if (confirmResult == MessageBoxResult.Yes)
                    {
                        if (APIHelper.Tm4a.ResetXbotIDs() != 0)
                        {
                            MessageBox.Show("Failed to reset the XBot IDs", "Resetting XBot IDs Failed", MessageBoxButton.OK);
                        }
                        else
                        {
                            ResetXIDs?.Invoke(this, new EventArgs());
                        }
                        // The list is re-read whether or not the reset succeeded, so the grid
                        // shows what the PMC now holds.
                        ReadMoverIDDataFromPMC();
                    }
                }
                else
                {
                    var confirmResult = MessageBox.Show("Resetting Absolute ID Registrations will reboot the PMC. Would you like to proceed?", "PMC Reboot Required", MessageBoxButton.YesNo);
                    if (confirmResult == MessageBoxResult.Yes)
                    {
                        // Freshly allocated arrays are zero-filled, so every one of the 150 slots
                        // is written empty.
                        var am4ax = new RALVEVIK.APICompatibility.AM4AXBOTEDoc_116
                        {
                            AID = new int[150],
                            xIDH = new uint[150],
                            xIDL = new uint[150],
                            Hcg = new float[150],
                            xWeight = new float[150],
                            mAcc = new float[150],
                            mType = new int[150],
                            xSize = new float[150],
                            ySize = new float[150]
                        };

                        // A nonzero code is shown with a hint about Absolute ID mode, and no
                        // reboot happens.
                        var writeResult = (PMCRTN)APIHelper.Am4a_116.UpdateXbotEDoc(am4ax);
                        if (writeResult != 0)
                        {
                            MessageBox.Show("Please ensure the system is set to Absolute ID mode before attempting to reset Absolute ID Registration." + Environment.NewLine + "Error: " + writeResult.ToString());
                        }
                        else
                        {
                            await RebootPMCAndReadEDocs();
                        }
                    }
                }
            }
            catch
            {
                MessageBox.Show("Couldn't reset the Absolute ID information");
            }
            IsBusy = false;
        }
        async void SaveDataToFile(object parameter)
        {
            // Same validation rule as writing: a file is saved only when no row has an error.
            if (XBotIDDataList.Any(x => x.Error != string.Empty))
            {
                MessageBox.Show("Please resolve xbot ID conflicts before saving to file.", "Invalid Inputs");
                return;
            }
            // Offers only JSON; the binary .dat format can be loaded but is never written.
            var saveFileDialog = new System.Windows.Forms.SaveFileDialog
            {
                Filter = "Json files (*.json) |*.json",
                FileName = "PMXbotID",
                DefaultExt = ".json",
                RestoreDirectory = true
            };
            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                BusyContent = "Saving the Absolute ID Data";
                IsBusy = true;
                try
                {
                    using FileStream createStream = File.Create(saveFileDialog.FileName);
                    {
                        // Saved as version 1.0 with the full row list; LoadDataFromFile reads back
                        // only Entries.
                        var document = new GlobalIDManifest
                        {
                            Entries = XBotIDDataList.ToList(),
                            GlobalIDManifestVersion = new GlobalIDDocumentVersion(1, 0)
                        };
                        var jsonoptions = new System.Text.Json.JsonSerializerOptions
                        {
                            WriteIndented = true
                        };
                        await JsonSerializer.SerializeAsync(createStream, document, jsonoptions);
                        createStream.Dispose();
                    }
                }
                catch (Exception)
                {
                    MessageBox.Show("Unknown error occurred while trying to save to file, please try again", "Error Saving File");
                }
                IsBusy = false;
            }
        }
        async void LoadDataFromFile(object parameter)
        {
            BusyContent = "Reading data from the File";
            IsBusy = true;
            var openFileDialog = new System.Windows.Forms.OpenFileDialog
            {
                Filter = "Json files (*.json) |*.json|Binary Files |*.dat",
                FileName = "PMXbotID",
                DefaultExt = ".json",
                RestoreDirectory = true
            };
            // Commits a row still being typed in the grid, so it is in XBotIDDataList before the
            // file's rows are merged against it.
            if (DataGrid.IsAddingNewItem)
            {
                DataGrid.CommitEdit(DataGridEditingUnit.Row, true);
            }
            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Only an exact lower-case ".dat" extension selects the binary reader; every other
                // file is parsed as JSON.
                if (Path.GetExtension(openFileDialog.FileName) == ".dat")
                {
                    try
                    {
                        using Stream openfileStream = openFileDialog.OpenFile();
                        // The binder throws on any unexpected type, and the cast yields null for a
                        // stream holding anything but this list; both cases end in the catch
                        // below.
                        var BF = new BinaryFormatter { Binder = new XBOTeDocDataBinder() };
                        var openData = BF.Deserialize(openfileStream) as List<XBOTeDocData>;
                        foreach (var xbotData in openData)
                        {
                            // Rows are matched on both ID halves. A match gets its new ID and
                            // mover type updated; anything else is appended as a new row wired to
                            // this list and grid.
                            if (XBotIDDataList.Any(x => x.IDHigh == xbotData.XIDHighBytes && x.IDLow == xbotData.XIDLowBytes))
                            {
                                var temp = XBotIDDataList.First(x => x.IDHigh == xbotData.XIDHighBytes && x.IDLow == xbotData.XIDLowBytes);
                                // An XbotID of 0 or less gets the lowest positive ID not yet used
                                // as any row's NewID.
                                temp.NewID = xbotData.XbotID > 0 ? xbotData.XbotID : FindNextAvailableID();
                                // Clears the lowest bit of the mover type, so 5 becomes 4 and 4
                                // stays 4; the same masking is applied in the JSON branch and when
                                // reading from the PMC.
                                temp.MoverType = (int)xbotData.MoverType - ((int)xbotData.MoverType & 0x00000001);
                            }
                            else
                            {
                                var added = new AbsoluteXBotIDData
                                {
                                    Parent = XBotIDDataList,
                                    DataGrid = DataGrid,
                                    NewID = xbotData.XbotID > 0 ? xbotData.XbotID : FindNextAvailableID(),
                                    IDHigh = xbotData.XIDHighBytes,
                                    IDLow = xbotData.XIDLowBytes,
                                    MoverType = (int)xbotData.MoverType - ((int)xbotData.MoverType & 0x00000001)
                                };
                                XBotIDDataList.Add(added);
                            }
                        }
                    }
                    catch (System.Exception)
                    {
                        MessageBox.Show("Unknown error occurred while trying to load the file, please try again", "Error Loading File");
                    }
                }
                else
                {
                    try
                    {
                        using Stream openfileStream = openFileDialog.OpenFile();
                        // A file whose content is JSON null deserializes to null, so reading
                        // Entries throws and lands in the catch; members missing from the file
                        // keep the manifest constructor's defaults.
                        var openData = (await JsonSerializer.DeserializeAsync<GlobalIDManifest>(openfileStream)).Entries;
                        foreach (var xbotData in openData)
                        {
                            if (XBotIDDataList.Any(x => x.IDHigh == xbotData.IDHigh && x.IDLow == xbotData.IDLow))
                            {
                                var temp = XBotIDDataList.First(x => x.IDHigh == xbotData.IDHigh && x.IDLow == xbotData.IDLow);
                                temp.NewID = xbotData.NewID > 0 ? xbotData.NewID : FindNextAvailableID();
                                temp.MoverType = xbotData.MoverType - (xbotData.MoverType & 0x00000001);
                            }
                            else
                            {
                                var added = new AbsoluteXBotIDData
                                {
                                    Parent = XBotIDDataList,
                                    DataGrid = DataGrid,
                                    NewID = xbotData.NewID > 0 ? xbotData.NewID : FindNextAvailableID(),
                                    IDHigh = xbotData.IDHigh,
                                    IDLow = xbotData.IDLow,
                                    MoverType = xbotData.MoverType - (xbotData.MoverType & 0x00000001)
                                };
                                XBotIDDataList.Add(added);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        MessageBox.Show("Unable to load the XBot ID data. Wrong JSON format.", "Failed loading XBot ID data", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
            // Also reached when the dialog is cancelled, so the busy indicator is cleared on that
            // path too.
            IsBusy = false;
        }

        /// <summary>
        /// Undoes edits: each row with a nonzero CurrentID gets its NewID set back to it, and rows
        /// whose CurrentID is 0 keep the NewID they have.
        /// </summary>
        void ResetNewIDs(object parameter)
        {
            foreach (var data in XBotIDDataList)
            {
                if (data.CurrentID is not 0)
                {
                    data.NewID = data.CurrentID;
                }
            }
        }

        /// <summary>
        /// Packs the list into the version-appropriate e-doc on a worker thread. Row order becomes
        /// slot order, and configXNum is the row count. Each row is written by index, so the list
        /// must fit in 250 slots (version 117 and later) or 150 (older). Only AID, xIDH, xIDL and
        /// mType are filled; the other arrays stay zero. Returns the PMC's code, which callers
        /// treat as success only when 0.
        /// </summary>
        async Task<PMCRTN> WriteMoverEDocs()
        {
            return await Task.Run(() =>
            {
                // Version 117 and later use the 250-slot AM4AXBOTEDoc through Am4a; older
                // controllers use the 150-slot AM4AXBOTEDoc_116 through Am4a_116.
                if (PMCConstants.PMCVersion >= new Version(117, 0))
                {
                    var am4ax = new AM4AXBOTEDoc
                    {
                        AID = Enumerable.Repeat(0, 250).ToArray(),
                        xIDH = Enumerable.Repeat((uint)0, 250).ToArray(),
                        xIDL = Enumerable.Repeat((uint)0, 250).ToArray(),
                        Hcg = Enumerable.Repeat((float)0, 250).ToArray(),
                        xWeight = Enumerable.Repeat((float)0, 250).ToArray(),
                        mAcc = Enumerable.Repeat((float)0, 250).ToArray(),
                        mType = Enumerable.Repeat(0, 250).ToArray(),
                        xSize = Enumerable.Repeat((float)0, 250).ToArray(),
                        ySize = Enumerable.Repeat((float)0, 250).ToArray()
                    };
                    var count = 0;
                    foreach (var mvr in XBotIDDataList)
                    {
                        am4ax.AID[count] = mvr.NewID;
                        am4ax.xIDH[count] = mvr.IDHigh;
                        am4ax.xIDL[count] = mvr.IDLow;
                        am4ax.mType[count] = mvr.MoverType;
                        count++;
                    }
                    am4ax.configXNum = count;
                    return (PMCRTN)APIHelper.Am4a.UpdateXbotEDoc(am4ax);
                }
                else
                {
                    var am4ax = new RALVEVIK.APICompatibility.AM4AXBOTEDoc_116
                    {
                        AID = Enumerable.Repeat(0, 150).ToArray(),
                        xIDH = Enumerable.Repeat((uint)0, 150).ToArray(),
                        xIDL = Enumerable.Repeat((uint)0, 150).ToArray(),
                        Hcg = Enumerable.Repeat((float)0, 150).ToArray(),
                        xWeight = Enumerable.Repeat((float)0, 150).ToArray(),
                        mAcc = Enumerable.Repeat((float)0, 150).ToArray(),
                        mType = Enumerable.Repeat(0, 150).ToArray(),
                        xSize = Enumerable.Repeat((float)0, 150).ToArray(),
                        ySize = Enumerable.Repeat((float)0, 150).ToArray()
                    };
                    var count = 0;
                    foreach (var mvr in XBotIDDataList)
                    {
                        am4ax.AID[count] = mvr.NewID;
                        am4ax.xIDH[count] = mvr.IDHigh;
                        am4ax.xIDL[count] = mvr.IDLow;
                        am4ax.mType[count] = mvr.MoverType;
                        count++;
                    }
                    am4ax.configXNum = count;
                    return (PMCRTN)APIHelper.Am4a_116.UpdateXbotEDoc(am4ax);
                }
            });
        }
        /// <summary>
        /// Runs on a worker thread, so every change to XBotIDDataList and every message box goes
        /// through the UI dispatcher.
        /// </summary>
        async Task ReadMoverEDocs()
        {
            await Task.Run(() =>
            {
                try
                {
                    BusyContent = "Reading XIDs from PMC";
                    if (PMCConstants.PMCVersion >= new Version(117, 0))
                    {
                        // On success the list is cleared and rebuilt from the first configXNum
                        // slots, with CurrentID and NewID both set to the stored ID. An isActive
                        // value of 1 marks a row active, and any other value marks it inactive.
                        if (APIHelper.Am4a.ReadXbotEDoc(out var am4ax) == 0)
                        {
                            Application.Current.Dispatcher.Invoke(() => { XBotIDDataList.Clear(); });
                            var xnum = am4ax.edoc.configXNum;
                            for (var i = 0; i < xnum; i++)
                            {
                                var newMover = new AbsoluteXBotIDData
                                {
                                    Parent = XBotIDDataList,
                                    DataGrid = DataGrid,
                                    IDHigh = am4ax.edoc.xIDH[i],
                                    IDLow = am4ax.edoc.xIDL[i],
                                    CurrentID = am4ax.edoc.AID[i],
                                    NewID = am4ax.edoc.AID[i],
                                    MoverType = am4ax.edoc.mType[i] - (am4ax.edoc.mType[i] & 0x00000001),
                                    IsInactive = !(am4ax.isActive[i] == 1)
                                };
                                Application.Current.Dispatcher.Invoke(() => { XBotIDDataList.Add(newMover); });
                            }
                        }
                        else
                        {
                            // A nonzero read code is turned into an exception so both version
                            // branches share the single message in the catch.
                            throw new Exception();
                        }
                    }
                    else
                    {
                        if (APIHelper.Am4a_116.ReadXbotEDoc(out var am4ax) == 0)
                        {
                            Application.Current.Dispatcher.Invoke(() => { XBotIDDataList.Clear(); });
                            var xnum = am4ax.edoc.configXNum;
                            for (var i = 0; i < xnum; i++)
                            {
                                var newMover = new AbsoluteXBotIDData
                                {
                                    Parent = XBotIDDataList,
                                    DataGrid = DataGrid,
                                    IDHigh = am4ax.edoc.xIDH[i],
                                    IDLow = am4ax.edoc.xIDL[i],
                                    CurrentID = am4ax.edoc.AID[i],
                                    NewID = am4ax.edoc.AID[i],
                                    MoverType = am4ax.edoc.mType[i] - (am4ax.edoc.mType[i] & 0x00000001),
                                    IsInactive = !(am4ax.isActive[i] == 1)
                                };
                                Application.Current.Dispatcher.Invoke(() => { XBotIDDataList.Add(newMover); });
                            }
                        }
                        else
                        {
                            throw new Exception();
                        }
                    }
                }
                catch
                {
                    Application.Current.Dispatcher.Invoke(() => { MessageBox.Show("Couldn't read the Absolute ID information"); });
                }
            });
        }
        /// <summary>
        /// Terminates TMS and reboots on a worker thread, waits 3 s, then polls GetSystemStatus
        /// every 100 ms while ccSta is zero or less.
        /// </summary>
        async Task RebootPMCAndReadEDocs()
        {
            BusyContent = "Rebooting PMC";
            await Task.Run(() =>
            {
                _ = APIHelper.Tm4a.TerminateTMS();
                _ = APIHelper.Tm4a.RebootPMC(0);
            });
            await Task.Delay(3000);
            var timeout = 0;
            _ = APIHelper.Tm4a.GetSystemStatus(out var systemStatus);
            while (systemStatus.ccSta <= 0)
            {
                await Task.Delay(100);
                _ = APIHelper.Tm4a.GetSystemStatus(out systemStatus);
                timeout++;
                // Gives up after 501 polls, roughly 50 s on top of the initial 3 s, showing a
                // message and not re-reading the list.
                if (timeout > 500)
                {
                    _ = Application.Current.Dispatcher.Invoke(() => { return MessageBox.Show("Reboot timed out, please check connections and try again!", "Error"); });
                    return;
                }
            }
            _ = Application.Current.Dispatcher.Invoke(() => { return MessageBox.Show("Writing Settings and Reboot successful!"); });
            // Re-reading replaces the grid content with what the rebooted PMC reports.
            await ReadMoverEDocs();
        }
        /// <summary>
        /// Returns the lowest positive integer not used as a NewID by any row: NewIDs {1, 2, 4}
        /// give 3, and an empty list gives 1. Range(1, int.MaxValue) ends exactly at int.MaxValue,
        /// and First stops the lazy Except as soon as a free number appears.
        /// </summary>
        int FindNextAvailableID()
        {
            var addresses = XBotIDDataList.Select(x => x.NewID).ToList();
            return Enumerable.Range(1, int.MaxValue).Except(addresses).First();
        }

        /// <summary>
        /// Bound to two grid events. A routed event whose source is the CustomDataGrid stores the
        /// grid; an InitializingNewItem event wires a user-added row to this list and the grid and
        /// gives it the next free ID.
        /// </summary>
        void DataGridAddingItem(object parameter)
        {
            if ((parameter as RoutedEventArgs)?.Source is CustomDataGrid dataGrid)
            {
                DataGrid = dataGrid;
            }
            else if ((parameter as InitializingNewItemEventArgs)?.NewItem is AbsoluteXBotIDData xbotItem)
            {
                xbotItem.Parent = XBotIDDataList;
                xbotItem.NewID = FindNextAvailableID();
                xbotItem.DataGrid = DataGrid;
            }
        }
        /// <summary>
        /// Delete is swallowed when any selected row is active, so rows can be removed by keyboard
        /// only when every selected one is inactive.
        /// </summary>
        void DataGridPreviewKeyDown(object parameter)
        {
            if (parameter is KeyEventArgs eventArgs)
            {
                if (eventArgs.Source is System.Windows.Controls.DataGrid dataGrid)
                {
                    if (eventArgs.Key == Key.Delete)
                    {
                        var notNull = new List<AbsoluteXBotIDData>();
                        // OfType skips selected items that are not AbsoluteXBotIDData, such as a
                        // placeholder row.
                        notNull.AddRange(dataGrid.SelectedItems.OfType<AbsoluteXBotIDData>());
                        if (notNull.Any(item => !item.IsInactive))
                        {
                            eventArgs.Handled = true;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Stores uint values as hex strings with a "0x" prefix. Write uses upper case and no padding,
    /// so 255 becomes "0xFF". Read needs a string starting with lower-case "0x" and otherwise
    /// throws JsonException. Convert.ToUInt32 with base 16 accepts that prefix and throws on values
    /// wider than 32 bits.
    /// </summary>
    public sealed class HexStringJsonConverter : System.Text.Json.Serialization.JsonConverter<uint>
    {
        public override uint Read(ref Utf8JsonReader reader, Type typeToConvert, System.Text.Json.JsonSerializerOptions options)
        {
            var value = reader.GetString();
            return value == null || !value.StartsWith("0x") ? throw new System.Text.Json.JsonException("Could not parse hexadecimal UInt32.") : Convert.ToUInt32(value, 16);
        }

        public override void Write(Utf8JsonWriter writer, uint value, System.Text.Json.JsonSerializerOptions options) => writer.WriteStringValue(string.Format("0x{0:X}", value));
    }

    /// <summary>
    /// Has no parameterless constructor, so System.Text.Json builds it through this constructor,
    /// matching major and minor to Major and Minor by name.
    /// </summary>
    public class GlobalIDDocumentVersion
    {
        public uint Major { get; set; }
        public uint Minor { get; set; }
        public GlobalIDDocumentVersion(uint major, uint minor)
        {
            Major = major;
            Minor = minor;
        }
    }
    public class GlobalIDManifest
    {
        /// <summary>
        /// The negative order writes the version before the entries in saved files.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyOrder(-1)]
        public GlobalIDDocumentVersion GlobalIDManifestVersion { get; set; }
        [System.Text.Json.Serialization.JsonPropertyOrder(1)]
        public List<AbsoluteXBotIDData> Entries { get; set; }
        /// <summary>
        /// These defaults mean a file without these members reads as version 0.0 with no entries.
        /// </summary>
        public GlobalIDManifest()
        {
            Entries = new List<AbsoluteXBotIDData>();
            GlobalIDManifestVersion = new GlobalIDDocumentVersion(0, 0);
        }
    }
}
