/*
 * Shows the controller's error or warning log in a list box and lets the user save it to a text
 * file, delete it on the controller, and switch the Fieldbus Snapshot on or off. The read buttons
 * fetch a string array through APIHelper.Tm4a.GetErrLogInfo and pass it to LoadErrorLog, which
 * turns each string into a TextBlock in the observable collection bound to the list box. curType
 * records which log was last read successfully, so the clear button deletes that same kind of log.
 * The snapshot toggle handlers call the API and put the toggle back if the call fails, using
 * isFBSnapshotReverting so that this reset does not re-enter the handlers. Each time the control
 * becomes visible, it refreshes IsFBSnapshotRunning from the controller.
 */
namespace NORDATIX
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Printing;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using PMCLIB;
    using RALVEVIK;

    public partial class DiagnosticsPopupCtrl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field for IsFBSnapshotRunning; it is refreshed from the controller's status each
        /// time the control becomes visible.
        /// </summary>
        private bool isFBSnapshotRunning;
        /// <summary>
        /// True only while a handler is resetting FieldbusSnapshotTB after a failed API call, so
        /// the Checked or Unchecked event caused by that reset returns early.
        /// </summary>
        private bool isFBSnapshotReverting;

        /// <summary>
        /// Shown in the list box through the constructor binding; LoadErrorLog edits its items in
        /// place, and the save handler reads their Text back.
        /// </summary>
        internal ObservableCollection<TextBlock> _observedErrorLog;

        /// <summary>
        /// Starts as error, so clearing before any successful read deletes the error log; only a
        /// successful read changes it.
        /// </summary>
        private LOG_TYPE curType = LOG_TYPE.error;

        public DiagnosticsPopupCtrl()
        {
            this.InitializeComponent();
            this._observedErrorLog = new ObservableCollection<TextBlock>();
            // Because the collection is bound once here, later Add, RemoveAt and Clear calls show
            // up in the list box without rebinding.
            this.ErrorLogListBox.ItemsSource = this._observedErrorLog;
        }

        public bool IsFBSnapshotRunning
        {
            get
            {
                return this.isFBSnapshotRunning;
            }

            set
            {
                // PropertyChanged is raised only on a real change, so writing the same status
                // again does not notify bindings.
                if (value != this.isFBSnapshotRunning)
                {
                    this.isFBSnapshotRunning = value;
                    this.NotifyPropertyChanged();
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string TextBlockContent
        {
            get { return (string)this.GetValue(InputTextProperty); }
            set { this.SetValue(InputTextProperty, value); }
        }

        // Using a DependencyProperty as the backing store for InputText.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty InputTextProperty =
            DependencyProperty.Register(
                nameof(TextBlockContent),
                typeof(string),
                typeof(DiagnosticsPopupCtrl)
            );

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // CallerMemberName fills in the calling property's name, so the setter above raises
            // the event for "IsFBSnapshotRunning".
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// totalMessages is the index of the next slot to fill: entry i overwrites the TextBlock
        /// already at i, or a new one is appended, and leftover items are removed at the end. Any
        /// exception inside the outer try ends the update silently, which can leave the list partly
        /// updated.
        /// </summary>
        internal void LoadErrorLog(string[] errorStrings)
        {
            try
            {
                var totalMessages = 0;
                foreach (string eS in errorStrings)
                {
                    // Empty strings are skipped and do not use up a slot in the list.
                    if (eS?.Length <= 0)
                    {
                        continue;
                    }

                    // Split eS into PMC time and text when applicable
                    string time;
                    string msg;
                    // Example: "X:10:20:30:overheat: stage 2" gives time "10:20:30" and msg
                    // "overheat: stage 2", and the leading "X" is dropped.
                    SplitPMCTime(eS, out time, out msg);
                    // A string with no colon gives an empty time and an empty msg, so the raw
                    // string is shown as the message instead.
                    if (time.Length <= 0)
                    {
                        msg = eS;
                    }

                    // if a PMC clock offset is available, then process PMC time into a Date Time and apply
                    // the offset.
                    DateTime translatedTime;
                    // Conversion happens only when a nonzero offset is set; if parsing fails, the
                    // raw time text is shown unchanged.
                    if (PMCConstants.PMCTimeOffset != TimeSpan.Zero && time.Length > 0)
                    {
                        bool dateParseSuccess = DateTime.TryParse(time, out translatedTime);
                        if (dateParseSuccess)
                        {
                            translatedTime += PMCConstants.PMCTimeOffset;
                            time = translatedTime.ToString("Local: yyyy/MM/dd HH:mm:ss.s");
                        }
                    }

                    // The existing TextBlock is reused, so a reload replaces its text instead of
                    // rebuilding the list.
                    if (this._observedErrorLog.Count > totalMessages)
                    {
                        if (time == string.Empty)
                        {
                            this._observedErrorLog[totalMessages].Text = msg.Trim();
                        }
                        else
                        {
                            this._observedErrorLog[totalMessages].Text = time + ": " + msg.Trim();
                        }
                    }
                    else
                    {
                        // New entries wrap long text and get a 5-unit bottom margin to separate
                        // them.
                        var temp = new TextBlock
                        {
                            TextWrapping = TextWrapping.Wrap
                        };
                        if (time == string.Empty)
                        {
                            temp.Text = msg.Trim();
                        }
                        else
                        {
                            temp.Text = time + ": " + msg.Trim();
                        }

                        temp.Margin = new Thickness(0, 0, 0, 5.0);
                        this._observedErrorLog.Add(temp);
                    }

                    totalMessages++;
                }

                // Items left over from a longer earlier load are removed from the end backwards so
                // the remaining indices stay valid; for example, with 5 shown and 3 new, index 4
                // is removed first, then index 3.
                if (this._observedErrorLog.Count > totalMessages)
                {
                    for (var eS = this._observedErrorLog.Count - 1; eS >= totalMessages; eS--)
                    {
                        try
                        {
                            this._observedErrorLog.RemoveAt(eS);
                        }
                        catch (Exception)
                        {
                            // Do nothing
                        }
                    }
                }

                // Makes sure the most recent (last) entry is visible in the UI
                this.ErrorLogListBox.ScrollIntoView(this.ErrorLogListBox.Items[this.ErrorLogListBox.Items.Count - 1]);
            }
            catch (Exception)
            {
                // Do nothing.
            }
        }

        /// <summary>
        /// Saves whatever text is currently shown, including a "failed to read" message if that is
        /// what the list holds.
        /// </summary>
        private void SaveDiagnosticsButton_Click(object sender, RoutedEventArgs e)
        {
            // Marking the click handled keeps it from bubbling to parent handlers.
            e.Handled = true;
            try
            {
                var saveFileDialog = new Microsoft.Win32.SaveFileDialog
                {
                    FileName = "LantaVia_ErrorLog",
                    DefaultExt = ".txt",
                    Filter = "Text Files (.txt)|*.txt"
                };
                var result = saveFileDialog.ShowDialog();
                // ShowDialog returns a nullable bool, so cancelling or closing the dialog writes
                // nothing.
                if (result == true)
                {
                    string[] logStrings;
                    var totalMessages = this._observedErrorLog.Count;

                    if (totalMessages > 0)
                    {
                        logStrings = new string[totalMessages];
                        for (var i = 0; i < totalMessages; i++)
                        {
                            logStrings[i] = this._observedErrorLog[i].Text;
                        }
                    }
                    else
                    {
                        // An empty list still produces a file containing this single line.
                        logStrings = new string[1] { "No errors detected" };
                    }

                    FileWriter.SaveStringsToFile(saveFileDialog.FileName, logStrings, false);
                }
            }
            catch (Exception exception)
            {
                // Any failure, from the dialog or the write, is reported to the console and in a
                // message box.
                Console.WriteLine(exception);
                Console.WriteLine("Couldn't save error log");
                MessageBox.Show("Failed to save error log", "Error");
            }
        }

        /// <summary>
        /// Called for handling the read error button click to retrieve the error log.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ReadErrorButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The second argument is false here and true in ReadWarningButton_Click; a result
                // of 0 is treated as success.
                var result = APIHelper.Tm4a.GetErrLogInfo(out var errLogTM4, false);
                if (result == 0)
                {
                    // curType changes only on success, so the clear button deletes the log that
                    // was last shown.
                    this.curType = LOG_TYPE.error;
                    this.LoadErrorLog(errLogTM4);
                }
                else
                {
                    // Clearing first makes the failure text the only entry in the list.
                    this._observedErrorLog.Clear();
                    this.LoadErrorLog(new string[] { "Failed to read error log information, please try again." });
                }
            }
            catch (Exception)
            {
                // Do not log. Expected multiple times while in demo mode.
            }
        }

        private void ReadWarningButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same flow as ReadErrorButton_Click, but the true argument requests the warning
                // log.
                var result = APIHelper.Tm4a.GetErrLogInfo(out var errLogTM4, true);
                if (result == 0)
                {
                    this.curType = LOG_TYPE.warning;
                    this.LoadErrorLog(errLogTM4);
                }
                else
                {
                    this._observedErrorLog.Clear();
                    this.LoadErrorLog(new string[] { "Failed to read warning log information, it may not be supported by the current PMC version." });
                }
            }
            catch (Exception)
            {
                // Do not log. Expected multiple times while in demo mode.
            }
        }

        private void ClearDiagnosticsButton_Click(object sender, RoutedEventArgs e)
        {
            // Enum.GetName puts "error" or "warning" into the prompt, matching the log that will
            // be deleted.
            var result = MessageBox.Show(
                "Are you sure you want to delete all " + Enum.GetName(typeof(LOG_TYPE), this.curType) +
                " log information? This action cannot be undone." + Environment.NewLine + "Please press OK to continue.",
                "Are you sure?",
                MessageBoxButton.OKCancel);

            if (result == MessageBoxResult.OK)
            {
                try
                {
                    // The cast sends 1 for warning or 2 for error.
                    var apiResult = APIHelper.Tm4a.DeleteErrLogInfo((int)this.curType);
                    if (apiResult == 0)
                    {
                        // The list is cleared only when the controller reports success; otherwise
                        // the display is left as it is.
                        this._observedErrorLog.Clear();
                    }
                }
                catch (Exception)
                {
                    // Do nothing for issues at this point.
                }
            }
        }

        private void FieldbusSnapshot_Checked(object sender, RoutedEventArgs e)
        {
            // This returns early when the event comes from the failure reset in the Unchecked
            // handler.
            if (isFBSnapshotReverting) return;
            const bool stopOnEStop = false;

            var apiResult = APIHelper.Tm4a.FBSnapshotControl(true, stopOnEStop);
            if (apiResult != 0)
            {
                // The flag is set around the reset so that setting IsChecked does not call the API
                // again.
                isFBSnapshotReverting = true;
                this.FieldbusSnapshotTB.IsChecked = false;
                isFBSnapshotReverting = false;
                MessageBox.Show("Unable to turn on the Fieldbus Snapshot");
            }
            // This runs whether or not the start call succeeded.
            XbotsMonitor.CopyXBotPositionForFBSnapshotStart();
        }

        private void FieldbusSnapshot_Unchecked(object sender, RoutedEventArgs e)
        {
            if (isFBSnapshotReverting) return;
            // Both arguments false turn the snapshot off.
            var result = APIHelper.Tm4a.FBSnapshotControl(false, false);
            if (result != 0)
            {
                isFBSnapshotReverting = true;
                this.FieldbusSnapshotTB.IsChecked = true;
                isFBSnapshotReverting = false;
                MessageBox.Show("Unable to turn off the Fieldbus Snapshot");
            }
        }

        /// <summary>
        /// Splits on every colon: field 0 is discarded, fields 1 to 3 are joined back into the
        /// time, and fields 4 onward are joined back into the message, so colons inside the message
        /// survive.
        /// </summary>
        private static void SplitPMCTime(string input, out string time, out string msg)
        {
            var split = input.Split(':');
            time = string.Join(":", split.Skip(1).Take(3));
            msg = string.Join(":", split.Skip(4));
        }

        // Rechecks if Fieldbus Snapshot is running when control is show
        private void root_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // NewValue is a boxed bool; any other value counts as hidden.
            if (e.NewValue as bool? ?? false)
            {
                // If it's going to be visible again, check if the FB Snapshot is supported
                if (SystemInfoBindingClass.Instance.IsFBSnapshotSupported)
                {
                    // Only the running flag is used; assigning the property notifies any bindings
                    // on IsFBSnapshotRunning.
                    APIHelper.Tm4a.GetFBSnapshotStatus(out bool isSnapshotRunning, out _);
                    this.IsFBSnapshotRunning = isSnapshotRunning;
                }
            }
        }

        /// <summary>
        /// Tracks which type of log we should clear with the correct API
        /// </summary>
        private enum LOG_TYPE
        {
            /// <summary>
            /// The numeric values matter because curType is cast to int and passed to
            /// DeleteErrLogInfo.
            /// </summary>
            warning = 1,
            error = 2
        }

        internal class ErrorEntryData
        {
            internal ErrorEntryData(
                string inputErrorEntry = ""
            )
            {
                this.ErrorEntry = inputErrorEntry;
            }

            public string ErrorEntry { get; set; }
        }
    }
}
