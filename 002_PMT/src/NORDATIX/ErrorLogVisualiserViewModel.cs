/*
 * Loads a zipped controller log, turns the ErrorLog.txt and WarningLog.txt lines into time-stamped
 * messages, and marks each error that lies within half a second of a snapshot folder's timestamp.
 * LoadErrorLogFile fills ErrorMessages, ErrorMessagesOnly and SnapShotDataCollection, sorts the
 * first and last of these, and then calls ShowHasSnapShot, which writes HasSnapShot and
 * SnapshotIndex onto the matched errors. Setting getSelectedItem reopens the archive at FilePath
 * through OpenFileReadData, which decodes the binary trace files of the matching folder and its
 * one-second neighbours into SnapShottoPlot. UpdatePlotArrays then copies the series each
 * PlotArray names into the ChartInfo at the same index, and UpdateCharts puts the filled ones on
 * SingleChart.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.IO.Compression;
using System.Globalization;
using System.Windows.Input;
using System.Windows;
using LiveCharts;
using LiveCharts.Wpf;

namespace NORDATIX
{
    /// <summary>
    /// View model for the log viewer, whose state must be filled in order. The constructor builds
    /// the plot slots, a load fills the message and snapshot lists, and only then can a selection
    /// decode a snapshot, because selection reads FilePath, SnapShotDataCollection and the
    /// SnapshotIndex values set during loading.
    /// </summary>
    class ErrorLogVisualiserViewModel : PropertyChangedViewModelBase
    {
        #region Public Properties

        /// <summary>
        /// Backing field for HasPlot; the selection setter sets it true only when the chosen
        /// message has a snapshot.
        /// </summary>
        private bool hasPlot;
        /// <summary>
        /// Starts false; the constructor later flips it through the property so the error-only list
        /// becomes the default view.
        /// </summary>
        private bool isHideWarning = false;
        /// <summary>
        /// Backing field for DisplayingMessages. The selection setter indexes this field directly,
        /// so a position in it is what the view's selected index refers to.
        /// </summary>
        private TrulyObservableCollection<ErrorLogMessage> displayMessages;
        /// <summary>
        /// Backing field for SnapShottoPlot; each selection replaces it as a whole.
        /// </summary>
        private SnapShotData snapShottoPlot;

        /// <summary>
        /// Chart whose ChartsToPlot list holds the ChartInfo objects being drawn; UpdatePlotArrays
        /// clears that list and UpdateCharts refills it.
        /// </summary>
        public SingleChart SingleChart { get; set; }

        /// <summary>
        /// One ChartInfo per plot slot, created in the constructor with a 1000-value TraceData
        /// buffer. ChartInfos[i] pairs with PlotArrays[i], and the plot methods index both lists
        /// with the same i.
        /// </summary>
        public TrulyObservableCollection<ChartInfo> ChartInfos { get; set; }
        /// <summary>
        /// Plot slots, each naming a data file, an XBot and a series to show. Any change to the
        /// collection itself reruns UpdatePlotArrays and UpdateCharts through the handler hooked in
        /// the constructor.
        /// </summary>
        public TrulyObservableCollection<PlotArray> PlotArrays { get; set; }
        
        /// <summary>
        /// True while the selected message has snapshot data loaded; change notification is raised
        /// through SetField.
        /// </summary>
        public bool HasPlot
        {
            get
            {
                return hasPlot;
            }
            set
            {
                SetField(ref hasPlot, value, nameof(HasPlot));
            }
        }

        /// <summary>
        /// Backing field for FilePath.
        /// </summary>
        public string filePath;
        /// <summary>
        /// Path of the zip last opened by LoadErrorLogFile. OpenFileReadData reopens this file on
        /// every selection, so the file must still exist at that path.
        /// </summary>
        public string FilePath
        {
            get
            {
                return filePath;
            }
            set
            {
                SetField(ref filePath, value, nameof(FilePath));
            }
        }

        /// <summary>
        /// Chooses the shown list: ErrorMessagesOnly when true, and ErrorMessages (errors and
        /// warnings together) when false.
        /// </summary>
        public bool IsHideWarning
        {
            get
            {
                return isHideWarning;
            }
            set
            {
                // The list is swapped only on a real change, so setting the current value again
                // does not reset DisplayingMessages.
                if (isHideWarning != value)
                {
                    isHideWarning = value;
                    // Assigns whichever list object the property holds at this moment; a later
                    // load builds new lists and then sets DisplayingMessages itself from the flag.
                    if (isHideWarning)
                    {
                        DisplayingMessages = ErrorMessagesOnly;
                    }
                    else
                    {
                        DisplayingMessages = ErrorMessages;
                    }
                }

            }
        }

        /// <summary>
        /// ErrorMessage is the complete collection of all massages
        /// It must is in chronological order
        /// Resort is needed if Warning is added
        /// </summary>
        public TrulyObservableCollection<ErrorLogMessage> ErrorMessages { get; set; }
        /// <summary>
        /// ErrorMessageOnly is the list of all Error messages
        /// </summary>
        public TrulyObservableCollection<ErrorLogMessage> ErrorMessagesOnly { get; set; }

        /// <summary>
        /// The file that we want to plot
        /// </summary>
        public SnapShotData SnapShottoPlot
        {
            get
            {
                return snapShottoPlot;
            }
            set
            {
                SetField(ref snapShottoPlot, value, nameof(SnapShottoPlot));
            }
        }

        /// <summary>
        /// Shown list. It refers to one of the two message lists rather than a copy, and both lists
        /// hold the same error objects, so flags written onto an error appear in either view.
        /// </summary>
        public TrulyObservableCollection<ErrorLogMessage> DisplayingMessages
        {
            get
            {
                return displayMessages;
            }
            set
            {
                SetField(ref displayMessages, value, nameof(DisplayingMessages));
            }
        }
        /// <summary>
        /// One entry per distinct snapshot folder timestamp found in the archive. The list is
        /// sorted by SpecifiedDate after loading, and a message's SnapshotIndex is a position in
        /// this sorted list.
        /// </summary>
        public TrulyObservableCollection<SnapShotFolderInfo> SnapShotDataCollection { get; set; }

        /// <summary>
        /// Bound to the open button. Its parameter may be a zip path; when it is not a string, a
        /// file dialog is shown instead.
        /// </summary>
        public ICommand OpenErrorLogClick { get; private set; }

 
        #endregion

        #region Constructors
        /// <summary>
        /// Builds two default plot slots with matching chart buffers. The collection handler is
        /// hooked last, so adding the defaults does not run the plot update before any snapshot
        /// exists.
        /// </summary>
        public ErrorLogVisualiserViewModel()
        {
            this.SingleChart = new SingleChart();
            PlotArrays = new TrulyObservableCollection<PlotArray>() { };

            OpenErrorLogClick = new DelegateCommand(LoadErrorLogFile);

            // Has no effect here: the field is already false, so the setter's change check skips
            // its body.
            IsHideWarning = false;

            ChartInfos = new TrulyObservableCollection<ChartInfo>() { };

            // Adds the two default PlotArrays. ChartInfos is filled after this so both lists end
            // up the same length.
            GetDefaultSetting();

            // Creates one ChartInfo per existing slot, in the same order, each with a 1000-value
            // buffer to receive the 1000 values that PlotTMRT and PlotAM copy. Slots added later
            // get no ChartInfo from here.
            foreach (PlotArray myplot in PlotArrays)
            {
                ChartInfos.Add(new ChartInfo()
                {
                    TraceNumber = myplot.TraceNumber,
                    TraceData = new double[1000],
                });
            }

            // Changing from false to true runs the setter body, which points DisplayingMessages at
            // ErrorMessagesOnly. No code here has assigned that list yet, so DisplayingMessages
            // holds its unassigned value until a log is loaded.
            IsHideWarning = true;
            // Subscribed only after the defaults exist; from here on, adding or removing a slot
            // rebuilds every chart series.
            PlotArrays.CollectionChanged += PlotArrays_CollectionChanged;//this event is extremely important
        }
        #endregion
        #region Public Methods

        /// <summary>
        /// Turns the 23-character time field of a log line into a DateTime. Removing index 4 and
        /// then index 6 (index 7 of the original string) drops the single separators after the year
        /// and the month. For example, a field shaped yyyy-MM-dd HH:mm:ss.fff becomes
        /// yyyyMMddTHH:mm:ss.fff, which is exactly the parsed format. A string shorter than 8
        /// characters throws from Remove.
        /// </summary>
        public bool GetDataTimeFromLine(string line, out DateTime msgDateTime)
        {
            line = line.Remove(4, 1);
            line = line.Remove(6, 1);
            // Every space is replaced, so the parse succeeds only when the single space between
            // date and time is the only one.
            line = line.Replace(' ', 'T');

            // InvariantCulture fixes ':' as the time separator whatever the user's locale is. On a
            // mismatch this returns false and sets msgDateTime to DateTime.MinValue.
            return DateTime.TryParseExact(line, "yyyyMMddTHH:mm:ss.fff", CultureInfo.InvariantCulture, DateTimeStyles.None, out msgDateTime);
        }

        /// <summary>
        /// Splits one log line into a time and a text at fixed positions: characters 4 to 26 hold
        /// the time field, and the text starts at index 28. The result is only the time-parse flag;
        /// linemessage is never null and keeps the whole line even when false is returned.
        /// </summary>
        public bool GetMessageFromLine(string linetext, out ErrorLogMessage linemessage)
        {
            linemessage = new ErrorLogMessage();
            linemessage.WholeMessage = linetext;

            // Lines under 28 characters are rejected before any Substring call. A line of exactly
            // 28 characters gives an empty ErrorMessage.
            if (linetext.Length < 28) //Here the '28' assumes the minimum length of the message including the time part
            {
                return false;
            }
            // Takes 23 characters starting at index 4; the first four characters and the one at
            // index 27 are never read.
            string temptime = (linetext.Substring(4, 23));

            bool success = GetDataTimeFromLine(temptime, out DateTime msgDateTime);
            // Assigned even when the parse fails, in which case it is DateTime.MinValue.
            // LoadErrorLogFile drops lines that return false, so such values never reach its
            // lists.
            linemessage.SpecifiedDate = msgDateTime;
            linemessage.TimeString = temptime;
            //Here the error message starts with '[XXXX YYYYMMDD HH:MM:SS.XXX]Error'. Thus we have to start at '28';

            linemessage.ErrorMessage = linetext.Remove(0, 28);
            return success;
        }
        
       

        /// <summary>
        /// This function determin if the Error has the corresponding snapshot
        /// It uses pattern, i.e. "[XXXX YYYYMMDD HH:MM:SS.XXX]Error", to determin the possible SnapShot Folder
        /// </summary>
        public void ShowHasSnapShot()
        {
            // Pairs snapshots with errors in one forward pass over both lists, which only works
            // when both are in time order, earliest first. snapindex is shared by all snapshots
            // and never moves back, so each snapshot looks only at messages not yet passed, and
            // each snapshot marks at most one error. The flag records that the leading run of
            // too-early snapshots has been skipped.
            bool is1stsnapshotEarlierThanfirstError = false;
            int snapindex = 0;
            // With no snapshots there is nothing to mark. ErrorMessages[0] below needs at least
            // one message; LoadErrorLogFile calls this method only when it has one.
            if (SnapShotDataCollection.Count == 0)
            {
                return;
            }
            for (int snappointer = 0; snappointer < SnapShotDataCollection.Count; snappointer++)
            {
                //Here we handle the case if the first snapshot is already later than the first Error
                if (!is1stsnapshotEarlierThanfirstError)
                {
                    // Skips snapshots more than 0.5 s before the first message, whether that
                    // message is an error or a warning. Example: first message at 10.0 s,
                    // snapshots at 8.0 s and 9.7 s. The test 10.0 > 8.5 skips the first snapshot;
                    // 10.0 > 10.2 is false, so matching starts at the 9.7 s snapshot, and this
                    // test is never made again.
                    if (ErrorMessages[0].SpecifiedDate > SnapShotDataCollection[snappointer].SpecifiedDate.AddSeconds(0.5))
                    {
                        continue;
                    }
                    else
                    {
                        is1stsnapshotEarlierThanfirstError = true;
                    }
                }


                // Walks the messages from where the previous snapshot stopped. Reaching the end
                // leaves the remaining snapshots unmatched.
                while (snapindex < ErrorMessages.Count)
                {
                    // Warnings never get a snapshot and are stepped over.
                    if (ErrorMessages[snapindex].IsError)
                    {
                        //In this case, the snapshot is behind the error message
                        if (ErrorMessages[snapindex].SpecifiedDate > SnapShotDataCollection[snappointer].SpecifiedDate.AddSeconds(0.5))
                        {
                            // The error is more than 0.5 s after this snapshot, so snapindex stays
                            // on it and the next, later snapshot can try it.
                            break;
                            //The error matches the snapshot if the time difference is within 0.5 second (+/-).
                        }
                        else if (ErrorMessages[snapindex].SpecifiedDate <= SnapShotDataCollection[snappointer].SpecifiedDate && 
                            ErrorMessages[snapindex].SpecifiedDate >= SnapShotDataCollection[snappointer].SpecifiedDate.AddSeconds(-0.5) ||
                            ErrorMessages[snapindex].SpecifiedDate >= SnapShotDataCollection[snappointer].SpecifiedDate &&
                            ErrorMessages[snapindex].SpecifiedDate <= SnapShotDataCollection[snappointer].SpecifiedDate.AddSeconds(0.5))
                        {

                            // The two halves of the condition above together mean the error and
                            // snapshot times differ by at most 0.5 s. Example: snapshot at 10.0 s,
                            // errors at 9.2, 9.7 and 10.3 s. The 9.2 s error is under 9.5 and is
                            // passed by; the 9.7 s error matches and the loop breaks, so the 10.3
                            // s error is left for the next snapshot although it is also in range.
                            ErrorMessages[snapindex].HasSnapShot = true;

                            ErrorMessages[snapindex].SnapshotIndex = snappointer;
                            // ErrorIndex is the error's position in ErrorMessagesOnly, assigned in
                            // load order. That list is never re-sorted, so this index still
                            // reaches the same error after ErrorMessages was sorted.
                            ErrorMessagesOnly[ErrorMessages[snapindex].ErrorIndex].HasSnapShot = true;
                            ErrorMessagesOnly[ErrorMessages[snapindex].ErrorIndex].SnapshotIndex = snappointer;

                            // Moving past the matched error stops the next snapshot from claiming
                            // it again.
                            snapindex++;
                            break;
                        }
                        else 
                        {
                            // The error is more than 0.5 s before this snapshot; no later snapshot
                            // can match it, because each one is later still.
                            snapindex++;
                        }
                    }
                    else
                    {
                        snapindex++;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Handler behind OpenErrorLogClick. It replaces all message and snapshot lists with the
        /// archive's contents, then sorts them, matches errors to snapshots and picks the shown
        /// list. Any exception, such as an unreadable zip or a malformed snapshot name, ends in an
        /// error message box, and lists already replaced stay replaced.
        /// </summary>
        private void LoadErrorLogFile(object commandParameter)
        {
            try
            {
                // the zip named by the caller, else the one the user picks
                string fileName = commandParameter as string ?? PickErrorLogFile();
                // A null name means the dialog was not confirmed, and the current data is left
                // untouched.
                if (fileName != null)
                {
                    using (ZipArchive archive = ZipFile.OpenRead(fileName))
                    {
                        // Stored before any entry is read, because later selections reopen the
                        // archive from FilePath.
                        FilePath = fileName;
                        // Fresh collections are made on every load. They are set before parsing
                        // starts, so a failed load leaves them empty or partly filled.
                        ErrorMessages = new TrulyObservableCollection<ErrorLogMessage>() { };
                        ErrorMessagesOnly = new TrulyObservableCollection<ErrorLogMessage>();
                        DisplayingMessages = new TrulyObservableCollection<ErrorLogMessage>() { };
                        SnapShotDataCollection = new TrulyObservableCollection<SnapShotFolderInfo>() { };

                        // Series from the old snapshot no longer apply, so each slot is marked
                        // empty and the chart is cleared.
                        foreach (PlotArray myplot in PlotArrays)
                        {
                            myplot.HasData = false;
                        }
                        

                        SingleChart.ChartsToPlot.Clear();

                        // Entries are handled in archive order. ErrorLog.txt and WarningLog.txt
                        // match only at the archive root, by exact name, and their order decides
                        // which message counts as the latest one for duplicate skipping.
                        foreach (ZipArchiveEntry entry in archive.Entries)
                        {
                            if (entry.FullName == "ErrorLog.txt")//The format of the Error log is "ErrorLog.txt"
                            {
                                //process what we actually catch:
                                using (StreamReader sr = new StreamReader(entry.Open()))
                                {
                                    string line;
                                    int ErrorIndex = 0;
                                    // ErrorIndex counts the accepted error lines, giving each
                                    // error its position in ErrorMessagesOnly.
                                    while ((line = sr.ReadLine()) != null)
                                    {
                                        //Sometimes the first message and last message are the same since the PMAC put the time. 
                                        //Here we have to remove repeated messages.
                                        if (ErrorMessages.Count > 0 && line.Equals(ErrorMessages.Last().WholeMessage))
                                        {
                                            // Drops a line equal to the latest stored message's
                                            // text. The raw line is compared with the stored,
                                            // trimmed text, so only consecutive repeats are
                                            // caught.
                                            continue;
                                        }
                                        else if (string.IsNullOrWhiteSpace(line))
                                        {
                                            continue;
                                        }
                                        else
                                        {
                                            // A line of only '\0' characters passes the whitespace
                                            // test above; trimming leaves it empty, and
                                            // GetMessageFromLine then rejects it on length.
                                            line = line.TrimStart('\0',' ');//remove the possible leading '\0' characters and space
                                            ErrorLogMessage linemessage = new ErrorLogMessage();
                                            // Lines whose time field does not parse are skipped
                                            // without notice.
                                            if (GetMessageFromLine(line, out linemessage))
                                            {
                                                // Errors get IsError and an ErrorIndex, and the same
                                                // object goes into both lists, so flags set on it
                                                // later show in either list.
                                                linemessage.ErrorIndex = ErrorIndex;
                                                linemessage.IsError = true;
                                                ErrorMessages.Add(linemessage);
                                                ErrorMessagesOnly.Add(linemessage);
                                                ErrorIndex++;
                                            }
                                            else
                                            {
                                                continue;
                                            }
                                        }
                                    }
                                }
                            }
                            else if (entry.FullName == "WarningLog.txt")//We also want warning message
                            {
                                //process what we actually catch:
                                using (StreamReader sr = new StreamReader(entry.Open()))
                                {
                                    string line;
                                    // Unlike the error loop, reading stops entirely at the first
                                    // line that begins with '\0', and nothing after it is read.
                                    while ((line = sr.ReadLine()) != null && !line.StartsWith("\0"))
                                    {
                                        //Sometimes the first message and last message are the same since the PMAC put the time. 
                                        //Here we have to remove repeated messages.
                                        if (ErrorMessages.Count > 0 && line.Equals(ErrorMessages.Last().WholeMessage))
                                        {
                                            continue;
                                        }
                                        else if (string.IsNullOrWhiteSpace(line))
                                        {
                                            continue;
                                        }
                                        else
                                        {
                                            line = line.TrimStart('\0', ' ');//remove the possible leading '\0' characters and space
                                            ErrorLogMessage linemessage = new ErrorLogMessage();
                                            if (GetMessageFromLine(line, out linemessage))
                                            {
                                                // Warnings go only into ErrorMessages and get no
                                                // ErrorIndex from this code; ShowHasSnapShot never
                                                // reads one for a warning.
                                                linemessage.IsError = false;
                                                ErrorMessages.Add(linemessage);
                                            }
                                            else
                                            {
                                                continue;
                                            }
                                        }
                                    }
                                }
                            }
                            else if (entry.FullName.StartsWith("snapshot"))//However, we also have to maintain the snapshot info 
                            {
                                // A snapshot folder is recognised by its AM or TMRT trace file.
                                // Other files in the folder, and other names that start with
                                // 'snapshot', are ignored.
                                if(entry.FullName.EndsWith("AM.txt") || entry.FullName.EndsWith("TMRT.txt"))
                                {
                                    // 'snapshots/' is 10 characters long, so characters 10 to 23
                                    // are the 14-digit folder stamp in yyyyMMddHHmmss form. A name
                                    // shorter than 24 characters throws and aborts the load.
                                    string snapshottimestamp = entry.FullName.Substring(10, 14);//"snapshots/" + YYYYMMDDHHMMSS + "/Potentially Other Stuff"
                                    // A folder usually holds both trace files; this check keeps
                                    // one entry per folder stamp.
                                    if (!SnapShotDataCollection.Any(p => p.FolderTimeStamp == snapshottimestamp))
                                    {
                                        SnapShotFolderInfo snapInfo = new SnapShotFolderInfo();
                                        snapInfo.FolderTimeStamp = snapshottimestamp;                                       
                                        // ParseExact throws on a stamp that is not 14 valid
                                        // digits, and the outer catch turns that into the
                                        // load-failed message.
                                        snapInfo.SpecifiedDate = DateTime.ParseExact(snapshottimestamp, "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
                                        //Here the timestamp is in UTC.
                                        SnapShotDataCollection.Add(snapInfo);
                                    }
                                    else
                                    {
                                        continue;
                                    }

                                }
                                else
                                {
                                    continue;
                                }
                            }

                        }
                        // When no message was parsed, the snapshots found are not used and the
                        // user is asked for another file.
                        if (ErrorMessages.Count > 0)
                        {
                            //Sorting the collection so that the warning can show up on the correct location
                            ErrorMessages.Sort(x => x.SpecifiedDate, true);
                            
                            // ShowHasSnapShot's single forward pass and the stored SnapshotIndex
                            // values depend on both lists being sorted by time. ErrorMessagesOnly
                            // is left in load order so that ErrorIndex keeps pointing at the right
                            // element.
                            SnapShotDataCollection.Sort(x => x.SpecifiedDate, true);

                            
                            // Must run after both sorts.
                            ShowHasSnapShot();

                            // Chooses the view from the flag directly, because the IsHideWarning
                            // setter does nothing when the flag has not changed.
                            if (IsHideWarning)
                            {
                                DisplayingMessages = ErrorMessagesOnly;
                            }
                            else
                            {
                                DisplayingMessages = ErrorMessages;
                            }
                        }
                        else
                        {
                            ShowMessage("Please select a zip file that contains ErrorLog or WarningLog.");
                        }                        
                    }
                }
            }
            catch (Exception)
            {
                // Every failure in opening, parsing or matching ends here with the same message;
                // the exception's details are not shown.
                ShowMessage("Unable to Load the error log file", "Loading Failed", true);
            }
        }

        // Message boxes come from here, so the code that reads the log runs where WPF does not load.
        private static void ShowMessage(string message, string caption = "", bool isError = false)
        {
            // MessageBoxImage.Hand has the same value as Error and Stop; other messages show no
            // icon.
            MessageBox.Show(message, caption, MessageBoxButton.OK, isError ? MessageBoxImage.Hand : MessageBoxImage.None);
        }

        /// <summary>
        /// Shows a Windows Forms open dialog limited to .zip files. Returns the chosen path, or
        /// null when the dialog is not confirmed with OK.
        /// </summary>
        private static string PickErrorLogFile()
        {
            System.Windows.Forms.OpenFileDialog fileDialog = new System.Windows.Forms.OpenFileDialog();
            fileDialog.Filter = "Zip files (*.zip)|*.zip";
            fileDialog.Title = "Load Log Files";
            fileDialog.RestoreDirectory = true;
            fileDialog.CheckFileExists = true;
            return fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK ? fileDialog.FileName : null;
        }

        /// <summary>
        /// Dispatches on the bare file name, so the AM and TMRT files of the central folder and its
        /// neighbours all decode into the same SnapShotData. Entries with any other name are
        /// ignored.
        /// </summary>
        public void UpdateSnapData(byte[] BinaryData,string EntryName, SnapShotData snapdata)
        {
            if (EntryName=="DynamicTraceTMRT.txt")
            {
                DecodeBinaryTMRT(BinaryData, snapdata);
            }
            else if (EntryName=="DynamicTraceAM.txt")
            {
                DecodeBinaryAM(BinaryData, snapdata);
            }
        }

        /// <summary>
        /// The first 24 bytes are 6 int header values; the trace data follows as singles.
        /// Trace data is 26 traces per XBot, each trace holds 1000 lines.
        /// The tag, frame lost and system error traces follow the traces of the retrieved XBots.
        /// </summary>
        /// <param name="BinaryData"></param>
        public void DecodeBinaryTMRT(byte[] BinaryData, SnapShotData snapdata)
        {
            try
            {
                if (BinaryData != null)
                {
                    // The header is six 32-bit ints in machine byte order. Of these, startTrace
                    // sets the rotation point, DataLength sets the samples copied per trace, and
                    // XbotRetrieved sets how many XBots are decoded.
                    int headerStart = BitConverter.ToInt32(BinaryData, 0);
                    int startTrace = BitConverter.ToInt32(BinaryData, 4);
                    int DataLength = BitConverter.ToInt32(BinaryData, 8);
                    int TraceRetrieved = BitConverter.ToInt32(BinaryData, 12);
                    int XbotRetrieved = BitConverter.ToInt32(BinaryData, 16);
                    int MaxLinesPerTrace = BitConverter.ToInt32(BinaryData, 20);

                    // One float for each 4 bytes after the 24-byte header. Example: a 400,024-byte
                    // file gives 100,000 floats, which is 100 traces of 1000 values each.
                    float[] tracedata = new float[(BinaryData.Length / 4) - 6];//The first 24 bytes are 6 header
                    // Reinterprets the bytes as singles in machine byte order.
                    Buffer.BlockCopy(BinaryData, 24, tracedata, 0, BinaryData.Length - 24);//we ignore the first 24 bytes, they are header
                    // Stored as the rotation amount for plotting: after RightCircularShiftArray,
                    // the sample at index startTrace ends up in the last position. Each decoded
                    // TMRT file overwrites this value.
                    snapdata.EndDataTMRT = startTrace + 1;
                    // Each call appends XbotRetrieved entries, so SnapDataTMRT[n] is XBot n+1 of
                    // the first TMRT file decoded into this SnapShotData.
                    for (int i = 0; i < XbotRetrieved; i++)
                    {
                        snapdata.SnapDataTMRT.Add(DecodeTMRTForSingleXBot(i, DataLength, tracedata, XbotRetrieved));
                    }
                }
                else
                {
                    // A null buffer becomes an exception; the rethrow below lets the catch in
                    // OpenFileReadData report it.
                    throw new Exception("Couldn't Read the File");
                }
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 6 values for 24 traces +flwtag + FramLost+Syserrline
        /// TraceData is the cutted 
        /// </summary>
        /// <param name="TraceData">The input is the cutted trace from the original zip file</param>
        public SnapDataTMRT_Single DecodeTMRTForSingleXBot(int XBotIndex, int DataLength, float[] TraceData, int MaxXbotNum)
        {
            // Traces lie back to back, 1000 floats each whatever DataLength is, so trace t starts
            // at float t*1000 and DataLength values are taken from it. Each XBot owns 26
            // consecutive traces starting at 26*XBotIndex: +0 to +5 are the reference X, Y, Z, RX,
            // RY and RZ, +6 to +11 are the position in the same axis order, and +12 to +17 are the
            // force for X, Y, Z and the torque for RX, RY, RZ. The destination arrays must hold at
            // least DataLength values.
            SnapDataTMRT_Single singleXbotSnapData = new SnapDataTMRT_Single(DataLength);

            //We have to consider the input is only the whole trace data except the header.
            int numTraceEachDataType = 6;//6 axes for each data type
            int numDataTypeEachXbot = 26;//26 traces for each XBot

            // Example: XBotIndex 1 gives base trace 26, so PosY is trace 26 + 6 + 1 = 33, read
            // from float 33000.
            int dataIndex = XBotIndex * numDataTypeEachXbot;

            //Because we start with zero, the trace = 26*xbotindex+datatypeindex*6+axisindex
            Array.Copy(TraceData, (dataIndex) * (1000), singleXbotSnapData.RefX, 0, DataLength);
            dataIndex = XBotIndex * numDataTypeEachXbot + numTraceEachDataType;
            Array.Copy(TraceData, (dataIndex) * (1000), singleXbotSnapData.PosX, 0, DataLength);
            dataIndex = XBotIndex * numDataTypeEachXbot + 2 * numTraceEachDataType;
            Array.Copy(TraceData, (dataIndex) * (1000), singleXbotSnapData.ForceX, 0, DataLength);
            dataIndex = XBotIndex * numDataTypeEachXbot + 1;
            Array.Copy(TraceData, (dataIndex) * (1000), singleXbotSnapData.RefY, 0, DataLength);
            dataIndex = XBotIndex * numDataTypeEachXbot + numTraceEachDataType + 1;
            Array.Copy(TraceData, (dataIndex) * (1000), singleXbotSnapData.PosY, 0, DataLength);
            dataIndex = XBotIndex * numDataTypeEachXbot + 2 * numTraceEachDataType + 1;
            Array.Copy(TraceData, (dataIndex) * (1000), singleXbotSnapData.ForceY, 0, DataLength);
            dataIndex = XBotIndex * numDataTypeEachXbot + 2;
            Array.Copy(TraceData, (dataIndex) * (1000), singleXbotSnapData.RefZ, 0, DataLength);
            dataIndex = XBotIndex * numDataTypeEachXbot + numTraceEachDataType + 2;
            Array.Copy(TraceData, (dataIndex) * (1000), singleXbotSnapData.PosZ, 0, DataLength);
            dataIndex = XBotIndex * numDataTypeEachXbot + 2 * numTraceEachDataType + 2;
            Array.Copy(TraceData, (dataIndex) * (1000), singleXbotSnapData.ForceZ, 0, DataLength);
            dataIndex = XBotIndex * numDataTypeEachXbot + 3;
            Array.Copy(TraceData, (dataIndex) * (1000), singleXbotSnapData.RefRX, 0, DataLength);
            dataIndex = XBotIndex * numDataTypeEachXbot + numTraceEachDataType + 3;
            Array.Copy(TraceData, (dataIndex) * (1000), singleXbotSnapData.PosRX, 0, DataLength);
            dataIndex = XBotIndex * numDataTypeEachXbot + 2 * numTraceEachDataType + 3;
            Array.Copy(TraceData, (dataIndex) * (1000), singleXbotSnapData.TorqueRX, 0, DataLength);
            dataIndex = XBotIndex * numDataTypeEachXbot + 4;
            Array.Copy(TraceData, (dataIndex) * (1000), singleXbotSnapData.RefRY, 0, DataLength);
            dataIndex = XBotIndex * numDataTypeEachXbot + numTraceEachDataType + 4;
            Array.Copy(TraceData, (dataIndex) * (1000), singleXbotSnapData.PosRY, 0, DataLength);
            dataIndex = XBotIndex * numDataTypeEachXbot + 2 * numTraceEachDataType + 4;
            Array.Copy(TraceData, (dataIndex) * (1000), singleXbotSnapData.TorqueRY, 0, DataLength);
            dataIndex = XBotIndex * numDataTypeEachXbot + 5;
            Array.Copy(TraceData, (dataIndex) * (1000), singleXbotSnapData.RefRZ, 0, DataLength);
            dataIndex = XBotIndex * numDataTypeEachXbot + numTraceEachDataType + 5;
            Array.Copy(TraceData, (dataIndex) * (1000), singleXbotSnapData.PosRZ, 0, DataLength);
            dataIndex = XBotIndex * numDataTypeEachXbot + 2 * numTraceEachDataType + 5;
            Array.Copy(TraceData, (dataIndex) * (1000), singleXbotSnapData.TorqueRZ, 0, DataLength);

            // Four shared traces follow those of all retrieved XBots: the two tag traces, frame
            // lost and the system error line. They start at trace MaxXbotNum*26 (trace 52, float
            // 52000, for two XBots) and are copied alike into every XBot's entry.
            dataIndex = MaxXbotNum * numDataTypeEachXbot;
            float[] temparr = new float[(DataLength)];
            Array.Copy(TraceData, (dataIndex) * (1000), temparr, 0, DataLength);
            // Each single is cast to UInt16, which drops any fraction.
            singleXbotSnapData.PC2flwtag = Array.ConvertAll(temparr, item => (UInt16)item);//the tags are read as singles and then converted to UInt16

            dataIndex = MaxXbotNum * numDataTypeEachXbot + 1;
            temparr = new float[DataLength];
            Array.Copy(TraceData, (dataIndex) * (1000), temparr, 0, DataLength);
            singleXbotSnapData.Flw2PCtag = Array.ConvertAll(temparr, item => (UInt16)item);

            dataIndex = MaxXbotNum * numDataTypeEachXbot + 2;
            Array.Copy(TraceData, (dataIndex) * (1000), singleXbotSnapData.Framelost, 0, DataLength);

            dataIndex = MaxXbotNum * numDataTypeEachXbot + 3;
            Array.Copy(TraceData, (dataIndex) * (1000), singleXbotSnapData.Syserrline, 0, DataLength);
            return singleXbotSnapData;
        }

        /// <summary>
        /// AM has 32xbot + 3 extra data lines
        /// FirstXbot Value: 0-30:for each; 31,32,33: 0
        /// SecondXbot Value: 0-30:for each; 31,32,33: 1
        /// Third Etc:
        /// </summary>
        /// <param name="BinaryData"></param>
        /// <param name="snapdata"></param>
        public void DecodeBinaryAM(byte[] BinaryData, SnapShotData snapdata)
        {
            try
            {
                if (BinaryData != null)
                {
                    // Only the first four header ints are read here, but the trace data still
                    // starts after the full 24-byte header. startTrace becomes EndDataAM for
                    // rotation, and DataLength is the sample count per trace.
                    int headerStart = BitConverter.ToInt32(BinaryData, 0);
                    int startTrace = BitConverter.ToInt32(BinaryData, 4);
                    int DataLength = BitConverter.ToInt32(BinaryData, 8);
                    int TraceRetrieved = BitConverter.ToInt32(BinaryData, 12);

                    float[] tracedata = new float[(BinaryData.Length / 4) - 4];
                    Buffer.BlockCopy(BinaryData, 24, tracedata, 0, BinaryData.Length - 24);//we ignore the first 24 bytes, they are header
                    // Each AM file adds one entry, and PlotAM reads only SnapDataAM[0], the first
                    // AM file decoded into this SnapShotData. Each decoded AM file overwrites
                    // EndDataAM.
                    snapdata.SnapDataAM.Add(DecodeAMForSingleXBot(DataLength, tracedata));
                    snapdata.EndDataAM = startTrace + 1;

                }
                else
                {
                    // Reported through the rethrow to the handler in OpenFileReadData.
                    throw new Exception("Couldn't Read the File");
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// OBSID interested values start from 18
        /// 32 XBot and 3 extra columns
        /// </summary>
        /// <param name="TraceData"></param>
        /// <returns></returns>
        public SnapDataAM_Single DecodeAMForSingleXBot(int DataLength, float[] TraceData)
        {
            // Decodes only the first XBot's block. With XBotIndex fixed at 0, the per-XBot stride
            // of 32*20+3 = 643 traces and the 0*numTraceEachXbot terms drop out, so each field
            // reads its trace by a constant number. Trace t starts at float t*1000; for example,
            // RefY is trace 9, read from float 9000.
            SnapDataAM_Single singleXbotSnapData = new SnapDataAM_Single(DataLength);

            //We have to consider the input is only the whole trace data except the header.

            int numTraceEachXbot = 20;
            int numTraceXbot = 32;
            int numAdditionalTrace = 3;//The last 3 traces are overall property: Calculation Time, Loop count, Flag
            int XBotIndex = 0;
            int DataIndex = numTraceXbot * numTraceEachXbot + numAdditionalTrace;

            // Trace map: 3 is XState, 4 is CmdLabel, 8 to 13 are the references X to RZ, 14 and 15
            // are the velocities X and Y, 18 is OBSID, 19 is OBSState, and 20 to 22 are the buffer
            // number, income and outgo. Traces 0 to 2, 5 to 7 and 16 to 17 are not read.
            int temp = XBotIndex * DataIndex + 0 * numTraceEachXbot + 3;
            Array.Copy(TraceData, temp * 1000, singleXbotSnapData.XState, 0, DataLength); ;
            temp = XBotIndex * DataIndex + 0 * numTraceEachXbot + 4;
            Array.Copy(TraceData, temp * 1000, singleXbotSnapData.CmdLabel, 0, DataLength); ;
            temp = XBotIndex * DataIndex + 0 * numTraceEachXbot + 8;
            Array.Copy(TraceData, temp * 1000, singleXbotSnapData.RefX, 0, DataLength); ;
            temp = XBotIndex * DataIndex + 0 * numTraceEachXbot + 9;
            Array.Copy(TraceData, temp * 1000, singleXbotSnapData.RefY, 0, DataLength); ;
            temp = XBotIndex * DataIndex + 0 * numTraceEachXbot + 10;
            Array.Copy(TraceData, temp * 1000, singleXbotSnapData.RefZ, 0, DataLength); ;
            temp = XBotIndex * DataIndex + 0 * numTraceEachXbot + 11;
            Array.Copy(TraceData, temp * 1000, singleXbotSnapData.RefRX, 0, DataLength); ;
            temp = XBotIndex * DataIndex + 0 * numTraceEachXbot + 12;
            Array.Copy(TraceData, temp * 1000, singleXbotSnapData.RefRY, 0, DataLength); ;
            temp = XBotIndex * DataIndex + 0 * numTraceEachXbot + 13;
            Array.Copy(TraceData, temp * 1000, singleXbotSnapData.RefRZ, 0, DataLength); ;
            temp = XBotIndex * DataIndex + 0 * numTraceEachXbot + 14;
            Array.Copy(TraceData, temp * 1000, singleXbotSnapData.VelX, 0, DataLength); ;
            temp = XBotIndex * DataIndex + 0 * numTraceEachXbot + 15;
            Array.Copy(TraceData, temp * 1000, singleXbotSnapData.VelY, 0, DataLength);
            temp = XBotIndex * DataIndex + 0 * numTraceEachXbot + 18;
            Array.Copy(TraceData, temp * 1000, singleXbotSnapData.OBSID, 0, DataLength); ;
            temp = XBotIndex * DataIndex + 0 * numTraceEachXbot + 19;
            Array.Copy(TraceData, temp * 1000, singleXbotSnapData.OBSState, 0, DataLength); ;
            temp = XBotIndex * DataIndex + 0 * numTraceEachXbot + 20;
            Array.Copy(TraceData, temp * 1000, singleXbotSnapData.BufferNum, 0, DataLength);
            temp = XBotIndex * DataIndex + 0 * numTraceEachXbot + 21;
            Array.Copy(TraceData, temp * 1000, singleXbotSnapData.BufferIncome, 0, DataLength);
            temp = XBotIndex * DataIndex + 0 * numTraceEachXbot + 22;
            Array.Copy(TraceData, temp * 1000, singleXbotSnapData.BufferOutgo, 0, DataLength);

            return singleXbotSnapData;//Store The SnapData
        }

        #region PlotSelection
        /// <summary>
        /// Backing index of the selected row in DisplayingMessages; -1 means no row is selected.
        /// </summary>
        public int listviewIndex = -1;
        /// <summary>
        /// Bound to the list's selected index. Selecting a row whose error has a snapshot reopens
        /// the zip, decodes that snapshot and rebuilds every chart series; selecting any other
        /// valid row clears the chart.
        /// </summary>
        public int getSelectedItem
        {
            get { return listviewIndex; }
            set 
            { 
                // Selecting the same row again does nothing, so a redraw needs a different index
                // first.
                if(listviewIndex == value)
                {
                    return;
                }
                listviewIndex = value;
                // An out-of-range index, such as -1 when the selection is cleared, is stored but
                // leaves the chart and HasPlot as they were.
                if (listviewIndex>= displayMessages.Count || listviewIndex<0)
                {
                    return;
                }
                if (displayMessages[listviewIndex].HasSnapShot)
                {
                    HasPlot = true;
                    SingleChart.ChartsToPlot.Clear();
                    // SnapshotIndex is a position in SnapShotDataCollection as sorted during
                    // loading.
                    int snapindex = displayMessages[listviewIndex].SnapshotIndex;// Only when the error msg has a snapshot
                    // A fresh container for each selection, so series from the previous snapshot
                    // never mix in.
                    SnapShotData snapdata = new SnapShotData();
                    // Sets SnapShottoPlot, to this object on success or to an empty one on
                    // failure, before the plot methods read it.
                    OpenFileReadData(snapindex, snapdata);
                    // Fills every ChartInfo buffer and HasData flag; UpdateCharts then adds the
                    // filled ones to the chart. The order matters because UpdateCharts tests
                    // HasData.
                    UpdatePlotArrays();
                    UpdateCharts();
                }
                else
                {
                    SingleChart.ChartsToPlot.Clear();
                    HasPlot = false;
                }
            }
        }

        /// <summary>
        /// This function try to open the file zip file once again and find the corresponding file and decode it to
        /// "SnapShotData snapshotdata"
        /// </summary>
        /// <param name="snapindex">The corresponding index for 'SnapShotDataCollection'; the neighbouring folders are found by shifting the time</param>
        /// <param name="snapdata"></param>
        public void OpenFileReadData(int snapindex, SnapShotData snapdata)
        {
            try
            {
                // Reads the archive again rather than keeping bytes from loading, so only the
                // selected folder is decoded.
                using (ZipArchive archive = ZipFile.OpenRead(FilePath))
                {
                    // Cleared first so that, if this read fails, no slot keeps data from the last
                    // snapshot.
                    foreach (PlotArray myplot in PlotArrays)
                    {
                        myplot.HasData = false;
                    }

                    // An index outside the list throws here, and the catch below reports it.
                    string centerTimeStamp = SnapShotDataCollection[snapindex].FolderTimeStamp;
                    String path1 = "snapshots/" + centerTimeStamp + "/DynamicTraceAM.txt";
                    String path2 = "snapshots/" + centerTimeStamp + "/DynamicTraceTMRT.txt";

                    // The folders one second later and one second earlier are read too when they
                    // exist; their AM and TMRT entries decode into the same snapdata.
                    String path3 = "snapshots/" + FolderTimeStampShift(centerTimeStamp, 1) + "/DynamicTraceAM.txt";
                    String path4 = "snapshots/" + FolderTimeStampShift(centerTimeStamp, 1) + "/DynamicTraceTMRT.txt";

                    String path5 = "snapshots/" + FolderTimeStampShift(centerTimeStamp, -1) + "/DynamicTraceAM.txt";
                    String path6 = "snapshots/" + FolderTimeStampShift(centerTimeStamp, -1) + "/DynamicTraceTMRT.txt"; 
                    foreach (ZipArchiveEntry entry in archive.Entries)
                    {
                        // Names must match exactly, and a missing neighbour simply matches
                        // nothing. Matches are decoded in archive entry order, not in time order.
                        if (entry.FullName == path1 || entry.FullName == path2 || entry.FullName == path4 || entry.FullName == path3 || entry.FullName == path6 || entry.FullName == path5)
                        {
                            using (Stream stream = entry.Open())
                            {
                                using (var memoryStream = new MemoryStream())
                                {
                                    stream.CopyTo(memoryStream);
                                    // entry.Name has no folder part, so UpdateSnapData sees only
                                    // the bare trace file name.
                                    UpdateSnapData(memoryStream.ToArray(),entry.Name, snapdata);
                                }
                            }
                        }
                    }
                }
                // Published only after every matching entry has been decoded; the property change
                // notifies the view.
                SnapShottoPlot = snapdata;
            }
            catch (Exception)
            {
                // Any failure replaces the plot data with a new, empty SnapShotData and shows a
                // message.
                SnapShottoPlot = new SnapShotData();
                ShowMessage("Fail to read data");
            }
        }

        /// <summary>
        /// This function shift the timestamp; 
        /// </summary>
        /// <param name="timestamp"> The timestamp of the current folder e.g. 20170130145432</param>
        /// <param name="sec">The seconds to be shifted; positive value is shifting forward</param>
        /// <returns></returns>
        public string FolderTimeStampShift(string timestamp, int sec)//UTC-UTC
        {
            // Parses the 14-digit stamp with a 'Z' appended to fit the format, adds sec seconds,
            // and writes the result back in the same 14-digit shape through ToUniversalTime.
            // DateTime arithmetic carries across minute, hour and day boundaries, which editing
            // the digits as text would not. A malformed stamp throws FormatException.
            DateTime calcTime = DateTime.ParseExact(timestamp+'Z', "yyyyMMddHHmmssZ", CultureInfo.InvariantCulture);
            calcTime = calcTime.AddSeconds(sec);
            return calcTime.ToUniversalTime().ToString("yyyyMMddHHmmss");
        }

        /// <summary>
        /// Adds the default plots.
        /// </summary>
        public void GetDefaultSetting()
        {
            // Creates slots 1 and 2. The constructor relies on this running before ChartInfos is
            // built and before the change handler is hooked.
            for (int i = 0; i < 2; i++)
            {
                PlotArrays.Add(new PlotArray()
                {
                    TraceNumber = (i + 1),
                });
            }
        }

        /// <summary>
        /// Any add, remove or replace in PlotArrays rebuilds every series from SnapShottoPlot.
        /// </summary>
        private void PlotArrays_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            UpdatePlotArrays();
            UpdateCharts();
        }

        /// <summary>
        /// We have to put the tracechart plot data to the array
        /// First we verify whether there's any checked plotarray
        /// If so, use the index to verify the correspoding datatype
        /// </summary>
        public void UpdateCharts()
        {

            // Makes ChartsToPlot hold exactly the ChartInfos whose slot is marked for the chart,
            // has a TraceData buffer and has data. The loop runs over ChartInfos.Count and indexes
            // PlotArrays with the same i, so PlotArrays needs at least as many entries.
            for (int i = 0; i < ChartInfos.Count; i++)
            {
                if (PlotArrays[i].IsAddedToSingleChart && ChartInfos[i].TraceData != null && PlotArrays[i].HasData)
                {
                    // Checked first so a ChartInfo is never added twice.
                    if (!(SingleChart.ChartsToPlot.Any(x => x == ChartInfos[i])))
                    {
                        SingleChart.ChartsToPlot.Add(ChartInfos[i]);
                    }
                }
                else
                {
                    if ((SingleChart.ChartsToPlot.Any(x => x == ChartInfos[i])))
                    {
                        SingleChart.ChartsToPlot.Remove(ChartInfos[i]);
                    }
                }
            }
        }

        public void UpdatePlotArrays()
        {
            // Empties the chart before refilling; UpdateCharts must follow to put series back.
            SingleChart.ChartsToPlot.Clear();
            for (int i = 0; i < PlotArrays.Count; i++)
            {
                // Slots with any other Datafile value are left unchanged.
                switch (PlotArrays[i].Datafile)
                {
                    case DataFile.AM:
                        {
                            PlotAM(i);
                            break;
                        }
                    case DataFile.TMRT:
                        {
                            PlotTMRT(i);
                            break;
                        }
                }
            }
        }

        public void PlotTMRT(int i)
        {
            // XbotID is 1-based, and entry XbotID-1 of SnapDataTMRT is read.
            int XbotID = PlotArrays[i].XbotID; // 1-32
            //out of range
            if (XbotID <= 0 || XbotID > SnapShottoPlot.SnapDataTMRT.Count)
            {
                // An ID outside 1 to Count marks the slot empty, so UpdateCharts leaves it off the
                // chart.
                PlotArrays[i].HasData = false;
                return;
            }

            // Each case copies exactly 1000 values of the chosen series into the slot's 1000-value
            // buffer, so the source must hold at least 1000. Array.Copy widens the float series
            // and the UInt16 tag series to double.
            switch (PlotArrays[i].DataNameTMRT)
            {
                case DataNAMETMRT.RefX:
                    {
                        Array.Copy(SnapShottoPlot.SnapDataTMRT[XbotID-1].RefX, ChartInfos[i].TraceData, 1000);
                        break;
                    }
                case DataNAMETMRT.PosX:
                    {
                        Array.Copy(SnapShottoPlot.SnapDataTMRT[XbotID-1].PosX, ChartInfos[i].TraceData, 1000);
                        break;
                    }
                case DataNAMETMRT.ForceX:
                    {
                        Array.Copy(SnapShottoPlot.SnapDataTMRT[XbotID-1].ForceX, ChartInfos[i].TraceData, 1000);
                        break;
                    }
                case DataNAMETMRT.RefY:
                    {
                        Array.Copy(SnapShottoPlot.SnapDataTMRT[XbotID-1].RefY, ChartInfos[i].TraceData, 1000);
                        break;
                    }
                case DataNAMETMRT.PosY:
                    {
                        Array.Copy(SnapShottoPlot.SnapDataTMRT[XbotID-1].PosY, ChartInfos[i].TraceData, 1000);
                        break;
                    }
                case DataNAMETMRT.ForceY:
                    {
                        Array.Copy(SnapShottoPlot.SnapDataTMRT[XbotID-1].ForceY, ChartInfos[i].TraceData, 1000);
                        break;
                    }
                case DataNAMETMRT.RefZ:
                    {
                        Array.Copy(SnapShottoPlot.SnapDataTMRT[XbotID-1].RefZ, ChartInfos[i].TraceData, 1000);
                        break;
                    }
                case DataNAMETMRT.PosZ:
                    {
                        Array.Copy(SnapShottoPlot.SnapDataTMRT[XbotID-1].PosZ, ChartInfos[i].TraceData, 1000);
                        break;
                    }
                case DataNAMETMRT.ForceZ:
                    {
                        Array.Copy(SnapShottoPlot.SnapDataTMRT[XbotID-1].ForceZ, ChartInfos[i].TraceData, 1000);
                        break;
                    }
                case DataNAMETMRT.RefRX:
                    {
                        Array.Copy(SnapShottoPlot.SnapDataTMRT[XbotID-1].RefRX, ChartInfos[i].TraceData, 1000);
                        break;
                    }
                case DataNAMETMRT.PosRX:
                    {
                        Array.Copy(SnapShottoPlot.SnapDataTMRT[XbotID-1].PosRX, ChartInfos[i].TraceData, 1000);
                        break;
                    }
                case DataNAMETMRT.TorqueRX:
                    {
                        Array.Copy(SnapShottoPlot.SnapDataTMRT[XbotID-1].TorqueRX, ChartInfos[i].TraceData, 1000);
                        break;
                    }
                case DataNAMETMRT.RefRY:
                    {
                        Array.Copy(SnapShottoPlot.SnapDataTMRT[XbotID-1].RefRY, ChartInfos[i].TraceData, 1000);
                        break;
                    }
                case DataNAMETMRT.PosRY:
                    {
                        Array.Copy(SnapShottoPlot.SnapDataTMRT[XbotID-1].PosRY, ChartInfos[i].TraceData, 1000);
                        break;
                    }
                case DataNAMETMRT.TorqueRY:
                    {
                        Array.Copy(SnapShottoPlot.SnapDataTMRT[XbotID-1].TorqueRY, ChartInfos[i].TraceData, 1000);
                        break;
                    }
                case DataNAMETMRT.RefRZ:
                    {
                        Array.Copy(SnapShottoPlot.SnapDataTMRT[XbotID-1].RefRZ, ChartInfos[i].TraceData, 1000);
                        break;
                    }
                case DataNAMETMRT.PosRZ:
                    {
                        Array.Copy(SnapShottoPlot.SnapDataTMRT[XbotID-1].PosRZ, ChartInfos[i].TraceData, 1000);
                        break;
                    }
                case DataNAMETMRT.TorqueRZ:
                    {
                        Array.Copy(SnapShottoPlot.SnapDataTMRT[XbotID-1].TorqueRZ, ChartInfos[i].TraceData, 1000);
                        break;
                    }
                case DataNAMETMRT.PC2flwtag:
                    {
                        Array.Copy(SnapShottoPlot.SnapDataTMRT[XbotID-1].PC2flwtag, ChartInfos[i].TraceData, 1000);
                        break;
                    }
                case DataNAMETMRT.Flw2PCtag:
                    {
                        Array.Copy(SnapShottoPlot.SnapDataTMRT[XbotID-1].Flw2PCtag, ChartInfos[i].TraceData, 1000);
                        break;
                    }
                case DataNAMETMRT.Framelost:
                    {
                        Array.Copy(SnapShottoPlot.SnapDataTMRT[XbotID-1].Framelost, ChartInfos[i].TraceData, 1000);
                        break;
                    }
                case DataNAMETMRT.Syserrline:
                    {
                        Array.Copy(SnapShottoPlot.SnapDataTMRT[XbotID-1].Syserrline, ChartInfos[i].TraceData, 1000);
                        break;
                    }
            }
            // Rotates the buffer by EndDataTMRT so that the sample at index startTrace lands at
            // the end.
            RightCircularShiftArray(ChartInfos[i].TraceData, SnapShottoPlot.EndDataTMRT);
            // RealData and TraceData now refer to the same array, so later writes to one are seen
            // through the other.
            ChartInfos[i].RealData = ChartInfos[i].TraceData;//We need this operation so that the data in the scaled chart is consistant with the real chart
            // Builds a label such as XBot3-PosX-TMRT from the slot's ID, series name and data
            // file.
            ChartInfos[i].Description = "XBot" + PlotArrays[i].XbotID.ToString() + "-" + PlotArrays[i].DataNameTMRT.ToString() + "-" + PlotArrays[i].Datafile.ToString();
            PlotArrays[i].HasData = true;
        } 

        public void PlotAM(int i)
        {
            // No AM file was decoded for this snapshot, so the slot is marked empty.
            if (SnapShottoPlot.SnapDataAM.Count == 0)
            {
                PlotArrays[i].HasData = false;
                return;
            }

            // Reads SnapDataAM[0], the single XBot block that DecodeAMForSingleXBot produces, and
            // copies 1000 values as PlotTMRT does.
            switch (PlotArrays[i].DataNameAM)
            {
                //AM
                case DataNAMEAM.XState:
                    {
                        Array.Copy(SnapShottoPlot.SnapDataAM[0].XState, ChartInfos[i].TraceData, 1000);
                        break;
                    }
                case DataNAMEAM.CmdLabel:
                    {
                        Array.Copy(SnapShottoPlot.SnapDataAM[0].CmdLabel, ChartInfos[i].TraceData, 1000);
                        break;
                    }
                case DataNAMEAM.RefX:
                    {
                        Array.Copy(SnapShottoPlot.SnapDataAM[0].RefX, ChartInfos[i].TraceData, 1000);
                        break;
                    }
                case DataNAMEAM.RefY:
                    {
                        Array.Copy(SnapShottoPlot.SnapDataAM[0].RefY, ChartInfos[i].TraceData, 1000);
                        break;
                    }
                case DataNAMEAM.RefZ:
                    {
                        Array.Copy(SnapShottoPlot.SnapDataAM[0].RefZ, ChartInfos[i].TraceData, 1000);
                        break;
                    }
                case DataNAMEAM.RefRX:
                    {
                        Array.Copy(SnapShottoPlot.SnapDataAM[0].RefRX, ChartInfos[i].TraceData, 1000);
                        break;
                    }
                case DataNAMEAM.RefRY:
                    {
                        Array.Copy(SnapShottoPlot.SnapDataAM[0].RefRY, ChartInfos[i].TraceData, 1000);
                        break;
                    }
                case DataNAMEAM.RefRZ:
                    {
                        Array.Copy(SnapShottoPlot.SnapDataAM[0].RefRZ, ChartInfos[i].TraceData, 1000);
                        break;
                    }
                case DataNAMEAM.VelX:
                    {
                        Array.Copy(SnapShottoPlot.SnapDataAM[0].VelX, ChartInfos[i].TraceData, 1000);
                        break;
                    }
                case DataNAMEAM.VelY:
                    {
                        Array.Copy(SnapShottoPlot.SnapDataAM[0].VelY, ChartInfos[i].TraceData, 1000);
                        break;
                    }
                case DataNAMEAM.OBSID:
                    {
                        Array.Copy(SnapShottoPlot.SnapDataAM[0].OBSID, ChartInfos[i].TraceData, 1000);
                        break;
                    }
                case DataNAMEAM.OBSState:
                    {
                        Array.Copy(SnapShottoPlot.SnapDataAM[0].OBSState, ChartInfos[i].TraceData, 1000);
                        break;
                    }
                case DataNAMEAM.BufferNum:
                    {
                        Array.Copy(SnapShottoPlot.SnapDataAM[0].BufferNum, ChartInfos[i].TraceData, 1000);
                        break;
                    }
                case DataNAMEAM.BufferIncome:
                    {
                        Array.Copy(SnapShottoPlot.SnapDataAM[0].BufferIncome, ChartInfos[i].TraceData, 1000);
                        break;
                    }
                case DataNAMEAM.BufferOutgo:
                    {
                        Array.Copy(SnapShottoPlot.SnapDataAM[0].BufferOutgo, ChartInfos[i].TraceData, 1000);
                        break;
                    }
            }
            RightCircularShiftArray(ChartInfos[i].TraceData, SnapShottoPlot.EndDataAM);
            ChartInfos[i].RealData = ChartInfos[i].TraceData;//We need this operation so that the data in the scaled chart is consistant with the real chart
            // The label holds only the series name and the file, with no XBot ID.
            ChartInfos[i].Description = PlotArrays[i].DataNameAM.ToString() + "-" + PlotArrays[i].Datafile.ToString();
            PlotArrays[i].HasData = true;
        }

        /// <summary>
        /// EndDataTMRT
        /// </summary>
        /// <param name="array"></param>
        /// <param name="end"></param>
        public void RightCircularShiftArray(double[] array,int end)
        {
            // Rotates in place so that array[end] becomes array[0] and the first end elements move
            // to the tail. Example: [a,b,c,d,e] with end 2 gives temp [c,d,e]; the next copy makes
            // [a,b,c,a,b], and temp then fills the front, giving [c,d,e,a,b]. An end of 0 or
            // array.Length leaves the array unchanged, and outside that range the allocation or
            // the copies throw.
            double[] temp = new double[(array.Length)-end];
            Array.Copy(array, end, temp, 0, (array.Length) -end);
            // The tail must be saved in temp first, because this copy overwrites part of it.
            Array.Copy(array, 0, array, (array.Length) -end, end);
            Array.Copy(temp, 0, array, 0, (array.Length)-end);
        }

        #endregion //PlotSelection
    }

}
