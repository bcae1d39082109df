/*
 * Edits the controller's mover-to-mover compensation table. On construction and on refresh it
 * reads the mover configuration and the stored compensation, keeps one entry view-model per
 * high/low ID pair, and adds blank rows for configured movers that have no data. The table can be
 * saved as a JSON list or merged from one. Writing pushes every row back as a fixed-length array
 * and then reboots the controller. The configuration cached by FetchEdoc is shared state read by
 * FindXbotID and AddMissingRegisteredMovers. Each public operation catches exceptions and shows
 * them in a message box.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Windows.Forms;
using System.Windows.Input;
using PMCLIB;
using RALVEVIK;
using static RALVEVIK.APIHelper;

namespace NORDATIX.Windows.ViewModels
{
    class MoverCompensationWindowVM
    {
        const string JsonFilter = "JSON File (*.json)|*.json";
        /// <summary>
        /// Length of the data array sent to the controller; Array.Resize pads or cuts the row array
        /// to this size.
        /// </summary>
        const int MaxCompensationMovers = 250;
        /// <summary>
        /// A single static options instance is reused for every save, and it produces indented
        /// JSON.
        /// </summary>
        static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
        {
            WriteIndented = true,
        };

        AM4AXBOTEDoc _am4AXBOTEDoc;

        public ObservableCollection<MoverCompensationEntryVM> CompTable { get; set; }

        public ICommand WriteToPMCCommand { get; }
        public ICommand RefreshFromPMCCommand { get; }
        public ICommand LoadFromComputerCommand { get; }
        public ICommand SaveToComputerCommand { get; }

        public MoverCompensationWindowVM()
        {
            CompTable = new ObservableCollection<MoverCompensationEntryVM>();
            WriteToPMCCommand = new DelegateCommand(_ => WriteToPMC());
            RefreshFromPMCCommand = new DelegateCommand(_ => RefreshFromPMC());
            LoadFromComputerCommand = new DelegateCommand(_ => LoadFromComputer());
            SaveToComputerCommand = new DelegateCommand(_ => SaveToComputer());

            // Loading here means the window opens already filled with controller data.
            RefreshFromPMC();
        }

        void FetchEdoc()
        {
            Am4a.ReadXbotEDoc(out var edocRead);
            _am4AXBOTEDoc = edocRead.edoc;
        }

        void AddData(TM4AXbotCompTable table)
        {
            // Replacing by ID pair keeps at most one row per mover. A later table with the same
            // IDs wins, and its row moves to the end of the collection.
            var existing = CompTable.FirstOrDefault(x => x.IDMatch(table.xIDH, table.xIDL));
            if (existing != null)
            {
                CompTable.Remove(existing);
            }
            CompTable.Add(new MoverCompensationEntryVM(FindXbotID(table.xIDH, table.xIDL), table));
        }

        /// <summary>
        /// Scans the first configXNum configured movers and returns the AID of the first one whose
        /// low and high halves both match. It returns null for a mover that is not in the
        /// configuration.
        /// </summary>
        int? FindXbotID(uint high, uint low)
        {
            for (int xbotIdx = 0; xbotIdx < _am4AXBOTEDoc.configXNum; xbotIdx++)
            {
                if (_am4AXBOTEDoc.xIDL[xbotIdx] == low && _am4AXBOTEDoc.xIDH[xbotIdx] == high)
                {
                    return _am4AXBOTEDoc.AID[xbotIdx];
                }
            }
            return null;
        }

        public void WriteToPMC()
        {
            try
            {
                // A single row with a non-empty Error blocks the whole write, and only the first
                // such error is shown.
                var invalidEntry = CompTable.FirstOrDefault(x => !string.IsNullOrEmpty(x.Error));
                if (invalidEntry != null)
                {
                    MessageBox.Show($"Cannot write to PMC. {invalidEntry.Error}", "Invalid Value", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // The user confirms before any row is changed, because a successful write is
                // followed by a reboot.
                var wouldLikeContinue = MessageBox.Show("This will reboot the Planar Motor Controller, are you sure you want to continue?", "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (wouldLikeContinue != DialogResult.Yes)
                {
                    return;
                }

                foreach (var entry in CompTable)
                {
                    // Each row must push its edits into its data before the Select below reads
                    // them.
                    entry.ApplyToData();
                }

                var compData = new TM4AAllXbotCompData()
                {
                    data = CompTable.Select(x => x.data).ToArray(),
                    numMovers = CompTable.Count,
                };
                // Pads with default entries, so 3 rows become a 250-element array with 247
                // defaults; numMovers tells how many are real.
                Array.Resize(ref compData.data, MaxCompensationMovers);

                var rtn = (PMCRTN)Tm4a.SetMoverToMoverCompensation(compData);
                if (rtn != PMCRTN.OK)
                {
                    MessageBox.Show($"Failed to write to PMC with error {rtn}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // The reboot is only attempted after the set call succeeds, and a failed reboot
                // only produces a warning.
                rtn = SysCommands.RebootPMC(0);
                if (rtn != PMCRTN.OK)
                {
                    MessageBox.Show($"Failed to reboot the PMC with error {rtn}. Please manually reboot PMC before continuing", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        public void RefreshFromPMC()
        {
            try
            {
                // The table is cleared first, so a failed read leaves it empty rather than showing
                // stale rows.
                CompTable.Clear();
                FetchEdoc();

                var rtn = (PMCRTN)Tm4a.GetMoverToMoverCompensation(out var outData);
                if (rtn != PMCRTN.OK)
                {
                    MessageBox.Show($"Failed to fetch from PMC with error {rtn}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                // Only the first numMovers entries of the returned array are turned into rows.
                for (int c = 0; c < outData.numMovers; c++)
                {
                    AddData(outData.data[c]);
                }
                // Runs after the stored rows are added, so blank rows are created only for
                // configured movers still missing.
                AddMissingRegisteredMovers();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        void AddMissingRegisteredMovers()
        {
            for (int xbotIdx = 0; xbotIdx < _am4AXBOTEDoc.configXNum; xbotIdx++)
            {
                var high = _am4AXBOTEDoc.xIDH[xbotIdx];
                var low = _am4AXBOTEDoc.xIDL[xbotIdx];

                // The Any check keeps existing rows, which AddData would otherwise replace with
                // blank ones.
                var exists = CompTable.Any(x => x.IDMatch(high, low));
                if (!exists)
                {
                    AddData(MoverCompensationEntryVM.CreateEmptyCompTable(high, low));
                }
            }
        }

        public void LoadFromComputer()
        {
            try
            {
                var dlg = new OpenFileDialog
                {
                    Filter = JsonFilter,
                    Multiselect = false,
                };

                if (dlg.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                // Deserialize returns null for a JSON null literal. Malformed JSON or an
                // unreadable file throws, which ends in the catch.
                var deserialized = JsonSerializer.Deserialize<List<MoverOffsetEntry>>(File.ReadAllText(dlg.FileName));
                if (deserialized == null)
                {
                    return;
                }

                foreach (var item in deserialized)
                {
                    // Merges rather than replaces: matching rows get the offsets, unknown ID pairs
                    // get a new blank row whose xbot ID may be null, and rows absent from the file
                    // stay unchanged.
                    var entryVM = CompTable.FirstOrDefault(x => x.IDMatch(item.IDHigh, item.IDLow));
                    if (entryVM == null)
                    {
                        entryVM = new MoverCompensationEntryVM(FindXbotID(item.IDHigh, item.IDLow), MoverCompensationEntryVM.CreateEmptyCompTable(item.IDHigh, item.IDLow));
                        CompTable.Add(entryVM);
                    }
                    entryVM.ApplyOffsets(item);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        public void SaveToComputer()
        {
            try
            {
                var dlg = new SaveFileDialog();
                dlg.Filter = JsonFilter;
                dlg.DefaultExt = ".json";

                if (dlg.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                // Each row is converted with ToOffsetEntry and written as a JSON list, the same
                // list shape LoadFromComputer reads back as MoverOffsetEntry items.
                var jsonObject = JsonSerializer.Serialize(CompTable.Select(x => x.ToOffsetEntry()).ToList(), JsonOptions);
                File.WriteAllText(dlg.FileName, jsonObject);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
