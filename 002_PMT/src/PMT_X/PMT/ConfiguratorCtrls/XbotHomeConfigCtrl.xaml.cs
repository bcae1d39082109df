/*
 * A WPF control for editing mover home positions and the mover settings that go with them:
 * detection types, default orientation, Z height, maximum overhang and expected mover count. Each
 * edit is handed to the settings validator held by the loaded XbotConfigCtrl through
 * ValidatorHelper.ValidateInput, so LoadXBotValidator has to run before any setter or handler that
 * validates, and LoadLayoutValidator and LoadSysValidator before table resizing or generation.
 * Changes to the home table recompute a per-type summary string. A system series change resets the
 * table to one default row. Generation validates the layout, places movers symmetrically or
 * compactly, and pads the table up to the expected count.
 */
using NORDATIX.Properties;
using RALVEVIK;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;

namespace NORDATIX
{
  public partial class XbotHomeConfigCtrl : UserControl, INotifyPropertyChanged
  {
    /// <summary>
    /// Host of the settings validator; every ValidateInput call in this control dereferences its
    /// _xbotSettingsValidator, so it must be set through LoadXBotValidator first.
    /// </summary>
    private XbotConfigCtrl _xbotValidator;
    /// <summary>
    /// Only checked for null in UpdateExternalValidationInfo; its mode events keep the table's
    /// OperationMode and MoverIDMode current.
    /// </summary>
    private FlywayConfigCtrls _sysValidator;
    /// <summary>
    /// Supplies flyway grid positions, origin and grid size; null until LoadLayoutValidator runs.
    /// </summary>
    private FlywayLayoutModel layoutModel;
    /// <summary>
    /// When PMCompatibility.IsDetectionListAvailable is set, this list carries the detection set
    /// and DetectionType is kept at -1.
    /// </summary>
    private ObservableCollection<int> detectionList;
    private int detectionType;
    private int defaultOrientationType;
    private bool isBusy;
    private XBot generateHomeXBotType;
    private string summaryOfMovers;

    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged([CallerMemberName] string name = null)
    {
      PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
      if (propertyChanged == null)
        return;
      propertyChanged((object) this, new PropertyChangedEventArgs(name));
    }

    /// <summary>
    /// Row source of the grid; its CollectionChanged and XBotTypeChanged events both route to
    /// XBotHomeTableChanged.
    /// </summary>
    public XbotHomeDataTable<SingleXbotHomeDataGUI> XBotHomeTable { get; set; }

    public ObservableCollection<int> DetectionList
    {
      get => this.detectionList;
      set
      {
        if (this.detectionList == value)
          return;
        this.detectionList = value;
        this.OnPropertyChanged(nameof (DetectionList));
      }
    }

    /// <summary>
    /// Assigning the current value skips both the notification and the validation; any other value
    /// is validated right after listeners are told.
    /// </summary>
    public int DetectionType
    {
      get => this.detectionType;
      set
      {
        if (this.detectionType == value)
          return;
        this.detectionType = value;
        this.OnPropertyChanged(nameof (DetectionType));
        ValidatorHelper.ValidateInput((IValidatorMultiplexer) this._xbotValidator._xbotSettingsValidator, value.ToString(), VALIDATIONCMDS.SETDETECTIONTYPE, true, (Control) null, false);
      }
    }

    /// <summary>
    /// Same pattern as DetectionType, validated under SETDEFAULTORIENTATIONTYPE.
    /// </summary>
    public int DefaultOrientationType
    {
      get => this.defaultOrientationType;
      set
      {
        if (this.defaultOrientationType == value)
          return;
        this.defaultOrientationType = value;
        this.OnPropertyChanged(nameof (DefaultOrientationType));
        ValidatorHelper.ValidateInput((IValidatorMultiplexer) this._xbotValidator._xbotSettingsValidator, value.ToString(), VALIDATIONCMDS.SETDEFAULTORIENTATIONTYPE, true, (Control) null, false);
      }
    }

    public bool IsBusy
    {
      get => this.isBusy;
      set
      {
        if (value == this.isBusy)
          return;
        this.isBusy = value;
        this.OnPropertyChanged(nameof (IsBusy));
      }
    }

    /// <summary>
    /// Mover type used for new rows, for the narrow-flyway check and for generation; when it is
    /// null, UpdateExternalValidationInfo leaves the row count alone.
    /// </summary>
    public XBot GenerateHomeXBotType
    {
      get => this.generateHomeXBotType;
      set
      {
        if (value == this.generateHomeXBotType)
          return;
        this.generateHomeXBotType = value;
        this.OnPropertyChanged(nameof (GenerateHomeXBotType));
      }
    }

    public string SummaryOfMovers
    {
      get => this.summaryOfMovers;
      set
      {
        if (!(value != this.summaryOfMovers))
          return;
        this.summaryOfMovers = value;
        this.OnPropertyChanged(nameof (SummaryOfMovers));
      }
    }

    /// <summary>
    /// SystemSeriesChanged is a static event, so this instance stays subscribed; its handler
    /// validates through _xbotValidator, so LoadXBotValidator has to run before the series changes.
    /// </summary>
    public XbotHomeConfigCtrl()
    {
      this.InitializeComponent();
      this.XBotHomeTable = new XbotHomeDataTable<SingleXbotHomeDataGUI>();
      ((ObservableCollection<SingleXbotHomeDataGUI>) this.XBotHomeTable).CollectionChanged += new NotifyCollectionChangedEventHandler(this.XBotHomeTableChanged);
      this.XBotHomeTable.XBotTypeChanged += new EventHandler(this.XBotHomeTableChanged);
      FlywayConfigCtrls.SystemSeriesChanged += new EventHandler<SYSTEM_SERIES>(this.SystemSeriesChanged);
    }

    /// <summary>
    /// Groups rows by type name, with rows lacking a type sharing a null key, and joins one "count
    /// name" entry per group. Groups keep the order in which each key first appears, so rows typed
    /// A, B, A give "2 A, 1 B".
    /// </summary>
    private void XBotHomeTableChanged(object sender, EventArgs e)
    {
      this.SummaryOfMovers = string.Join(", ", ((IEnumerable<SingleXbotHomeDataGUI>) this.XBotHomeTable).GroupBy<SingleXbotHomeDataGUI, string>((Func<SingleXbotHomeDataGUI, string>) (x =>
      {
        XBot xbotType = x.XbotType;
        return xbotType == null ? (string) null : xbotType.NameWithoutXY;
      })).Select<IGrouping<string, SingleXbotHomeDataGUI>, string>((Func<IGrouping<string, SingleXbotHomeDataGUI>, string>) (g => string.Format("{0} {1}", (object) ((IEnumerable<SingleXbotHomeDataGUI>) g).Count<SingleXbotHomeDataGUI>(), (object) g.Key))));
    }

    /// <summary>
    /// Resets the table to a single row with ID 1 whose type and grid size depend on whether the
    /// new series is MMover. It then forces the count to 1, resets the overhang to the factory
    /// value for the series, and resets detection.
    /// </summary>
    private void SystemSeriesChanged(object sender, SYSTEM_SERIES e)
    {
      this.XBotHomeTable.Clear();
      if (e == SYSTEM_SERIES.MMover)
      {
        this.GenerateHomeXBotType = XBot.M409;
        this.XBotHomeTable.Add(new SingleXbotHomeDataGUI(1, 160.0, 160.0, XBot.M409, FLYWAYGRIDSIZE.LARGE));
      }
      else
      {
        this.GenerateHomeXBotType = XBot.M306;
        this.XBotHomeTable.Add(new SingleXbotHomeDataGUI(1, 120.0, 120.0, XBot.M306, FLYWAYGRIDSIZE.SMALL));
      }
      if (this.InputXbotCnt != null)
      {
        this.InputXbotCnt.TextboxContent = "1";
        // Calling the handler directly validates the new count and lets
        // UpdateExternalValidationInfo resize the table to match it.
        this.InputXbotCnt_LostFocus((object) null, (RoutedEventArgs) null);
      }
      if (this.InputMaxOverhang != null && PMCompatibility.IsMaxOverhangConfigAvailable)
      {
        // Overhang comes from the factory limit for the new series, not from saved settings.
        this.InputMaxOverhang.TextboxContent = ConfigurationLimits.GetFactoryMaxOverhangmm(e).ToString();
        ValidatorHelper.ValidateInput((IValidatorMultiplexer) this._xbotValidator._xbotSettingsValidator, this.InputMaxOverhang.TextboxContent.ToString(), VALIDATIONCMDS.SETMAXCFGOVERHANG, true, (Control) null, false);
      }
      if (PMCompatibility.IsDetectionListAvailable)
      {
        this.DetectionList = new ObservableCollection<int>();
        // Reads the series from ConfigurationConstants rather than from the event argument, then
        // fills the list with every type for that series.
        foreach (XBot bot in XBot.GetXBotsForSeriesConsideringXYRemovedComp(ConfigurationConstants.Instance.SystemSeries))
          this.DetectionList.Add(bot.Value);
      }
      else
        this.DetectionType = -1;
    }

    /// <summary>
    /// After validating the count, UpdateExternalValidationInfo adds or removes table rows so the
    /// table matches it.
    /// </summary>
    private void InputXbotCnt_LostFocus(object sender, RoutedEventArgs e)
    {
      ValidatorHelper.ValidateInput((IValidatorMultiplexer) this._xbotValidator._xbotSettingsValidator, this.InputXbotCnt.TextboxContent.ToString(), VALIDATIONCMDS.SETEXPECTEDXBOTCOUNT, false, (Control) this.InputXbotCnt, true);
      this.UpdateExternalValidationInfo();
    }

    private void InputZheight_LostFocus(object sender, RoutedEventArgs e)
    {
      ValidatorHelper.ValidateInput((IValidatorMultiplexer) this._xbotValidator._xbotSettingsValidator, this.InputZheight.TextboxContent.ToString(), VALIDATIONCMDS.SETDEFAULTZHEIGHTMM, false, (Control) this.InputZheight, true);
    }

    private void InputMaxOverhang_LostFocus(object sender, RoutedEventArgs e)
    {
      ValidatorHelper.ValidateInput((IValidatorMultiplexer) this._xbotValidator._xbotSettingsValidator, this.InputMaxOverhang.TextboxContent.ToString(), VALIDATIONCMDS.SETMAXCFGOVERHANG, false, (Control) this.InputMaxOverhang, true);
    }

    /// <summary>
    /// One home entry per table row, in table order.
    /// </summary>
    internal List<SingleXbotHomeData> GetXbotHomePositionsList()
    {
      return ((IEnumerable<SingleXbotHomeDataGUI>) this.XBotHomeTable).Select<SingleXbotHomeDataGUI, SingleXbotHomeData>((Func<SingleXbotHomeDataGUI, SingleXbotHomeData>) (x => x.GetHomeData())).ToList<SingleXbotHomeData>();
    }

    /// <summary>
    /// The error text is threaded through every call, so messages from all the checks accumulate.
    /// Only the status of the last call, the count check, is kept, and the later narrow-flyway
    /// check may overwrite it. The statuses of the earlier checks are discarded.
    /// </summary>
    internal VALIDSTATUS ValidateCountAndType(string errorMessageIn, out string errorMessageOut)
    {
      errorMessageOut = errorMessageIn;
      ValidatorHelper.ValidateInput((IValidatorMultiplexer) this._xbotValidator._xbotSettingsValidator, this.DetectionType.ToString(), VALIDATIONCMDS.SETDETECTIONTYPE, errorMessageOut, out errorMessageOut, false, (Control) null, false);
      ValidatorHelper.ValidateInput((IValidatorMultiplexer) this._xbotValidator._xbotSettingsValidator, this.DefaultOrientationType.ToString(), VALIDATIONCMDS.SETDEFAULTORIENTATIONTYPE, errorMessageOut, out errorMessageOut, false, (Control) null, false);
      ValidatorHelper.ValidateInput((IValidatorMultiplexer) this._xbotValidator._xbotSettingsValidator, this.InputZheight.TextboxContent.ToString(), VALIDATIONCMDS.SETDEFAULTZHEIGHTMM, errorMessageOut, out errorMessageOut, false, (Control) this.InputZheight, true);
      ValidatorHelper.ValidateInput((IValidatorMultiplexer) this._xbotValidator._xbotSettingsValidator, this.InputMaxOverhang.TextboxContent.ToString(), VALIDATIONCMDS.SETMAXCFGOVERHANG, errorMessageOut, out errorMessageOut, false, (Control) this.InputMaxOverhang, true);
      VALIDSTATUS validstatus = ValidatorHelper.ValidateInput((IValidatorMultiplexer) this._xbotValidator._xbotSettingsValidator, this.InputXbotCnt.TextboxContent.ToString(), VALIDATIONCMDS.SETEXPECTEDXBOTCOUNT, errorMessageOut, out errorMessageOut, false, (Control) this.InputXbotCnt, true);
      // The detection list is only handed to the validator when the single type is unused (-1),
      // OperationMode is 0 and the list feature is on.
      if (this.DetectionType == -1 && this.XBotHomeTable.OperationMode == 0 && PMCompatibility.IsDetectionListAvailable)
        this._xbotValidator._xbotSettingsValidator.InputDetectionList(((IEnumerable<int>) this.DetectionList).ToList<int>(), errorMessageOut, out errorMessageOut);
      // Applies when neither mode equals 1 and at least one flyway is not S3A. A detection type
      // above the M313 value then appends a message and forces INVALID, whatever the earlier
      // status was.
      if (this.XBotHomeTable.OperationMode != 1 && this.XBotHomeTable.MoverIDMode != 1 && ((IEnumerable<FlywayGridPosition>) this.layoutModel.GetFlywaysGridPositions()).Any<FlywayGridPosition>((Func<FlywayGridPosition, bool>) (x => x.FlywayType.Value != Flyway.S3A.Value)) && this.DetectionType > XBot.M313.Value)
      {
        // Dispatcher.Invoke reads the series on the UI thread; when called from that thread it
        // runs directly.
        SYSTEM_SERIES systemSeries = this.Dispatcher.Invoke<SYSTEM_SERIES>((Func<SYSTEM_SERIES>) (() => ConfigurationConstants.Instance.SystemSeries));
        errorMessageOut = errorMessageOut + string.Format("\r\nDetection Type bigger than {0} are not currently supported with narrow S{1}-AN flyways.", (object) XBot.FromValue(XBot.M313.Value, systemSeries), (object) (int) systemSeries);
        validstatus = VALIDSTATUS.INVALID;
      }
      return validstatus;
    }

    /// <summary>
    /// Pending cell edits are committed first, so row errors reflect what was typed. The first row
    /// with a row error or an XbotID error stops the loop, is optionally shown, and gives false. An
    /// empty table returns true with an empty message.
    /// </summary>
    internal bool ValidateInputs(out string errMsg, bool showPrompts)
    {
      this.UpdateValidation(this.XbotTableGrid);
      errMsg = string.Empty;
      foreach (SingleXbotHomeDataGUI xbotHomeDataGui in (ObservableCollection<SingleXbotHomeDataGUI>) this.XBotHomeTable)
      {
        if (xbotHomeDataGui.Error != string.Empty)
        {
          errMsg = xbotHomeDataGui.Error;
          if (showPrompts)
            MessageBox.Show(errMsg, "Error");
          this.UpdateValidation(this.XbotTableGrid);
          return false;
        }
        // The row indexer returns the error for one column; only XbotID is checked here.
        if (xbotHomeDataGui["XbotID"] != string.Empty)
        {
          errMsg = xbotHomeDataGui["XbotID"];
          if (showPrompts)
            MessageBox.Show(errMsg, "Error");
          this.UpdateValidation(this.XbotTableGrid);
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Commits the binding group of each realized row. Rows without a generated container, such as
    /// virtualized ones, return null and are skipped.
    /// </summary>
    public void UpdateValidation(DataGrid datagrid)
    {
      foreach (object obj in (IEnumerable) datagrid.ItemContainerGenerator.Items)
      {
        DependencyObject container = (DependencyObject) datagrid.ItemContainerGenerator.ContainerFromItem(obj);
        if (container != null)
        {
          DataGridRow dataGridRow = container as DataGridRow;
          if (dataGridRow != null)
            dataGridRow.BindingGroup.CommitEdit();
        }
      }
    }

    /// <summary>
    /// The table is rebuilt only when both arguments are non-null. Its row count is the smaller of
    /// GetXbotCount and the array length: a count of 5 with 3 positions gives 3 rows. Each later
    /// field sits in its own try, so a failing getter only logs to the console and the remaining
    /// fields still load.
    /// </summary>
    internal void LoadSettingsToGUI(SingleXbotHomeData[] homePositions, IUserXbotSettingsInfo inputSettings)
    {
      if (homePositions != null && inputSettings != null)
        this.Dispatcher.Invoke((Action) (() =>
        {
          this.XBotHomeTable.Clear();
          for (int index = 0; index < inputSettings.GetXbotCount() && index < homePositions.Length; ++index)
            this.XBotHomeTable.Add(new SingleXbotHomeDataGUI(homePositions[index], this.layoutModel == null ? FLYWAYGRIDSIZE.SMALL : this.layoutModel.GridSize));
          if (this.XBotHomeTable.Count > 0)
            this.GenerateHomeXBotType = XBot.FromValue((int) this.XBotHomeTable[0].XbotType, ConfigurationConstants.Instance.SystemSeries);
        }));
      if (inputSettings == null)
        return;
      try
      {
        this.InputZheight.TextboxContent = inputSettings.GetDefaultZHeightmm().ToString();
      }
      catch (Exception ex)
      {
        Console.WriteLine((object) ex);
      }
      try
      {
        if (PMCompatibility.IsMaxOverhangConfigAvailable)
        {
          this.InputMaxOverhang.TextboxContent = inputSettings.GetMaxCfgOverhangmm().ToString();
          ValidatorHelper.ValidateInput((IValidatorMultiplexer) this._xbotValidator._xbotSettingsValidator, this.InputMaxOverhang.TextboxContent.ToString(), VALIDATIONCMDS.SETMAXCFGOVERHANG, true, (Control) null, false);
        }
      }
      catch (Exception ex)
      {
        Console.WriteLine((object) ex);
      }
      try
      {
        // A saved single detection type becomes a one-element list when lists are supported, and
        // DetectionType is reset to -1. Without list support the single type is kept.
        this.DetectionType = inputSettings.GetDetectionType();
        if (PMCompatibility.IsDetectionListAvailable && this.DetectionType != -1)
        {
          this.DetectionList = new ObservableCollection<int>()
          {
            this.DetectionType
          };
          this.DetectionType = -1;
        }
        else if (PMCompatibility.IsDetectionListAvailable)
        {
          this.DetectionType = -1;
          // Keeps only even values from the saved list: [2, 3, 4] becomes [2, 4], while [1, 3]
          // becomes empty and falls through.
          List<int> list = ((IEnumerable<int>) inputSettings.GetDetectionList()).Where<int>((Func<int, bool>) (x => x % 2 == 0)).ToList<int>();
          if (list.Count > 0)
            this.DetectionList = new ObservableCollection<int>((IEnumerable<int>) list);
          else if (inputSettings.GetDetectionType() != -1)
          {
            this.DetectionList = new ObservableCollection<int>()
            {
              inputSettings.GetDetectionType()
            };
          }
          else
          {
            // With no usable saved list, every type for the current series is selected.
            this.DetectionList = new ObservableCollection<int>();
            foreach (XBot bot in XBot.GetXBotsForSeriesConsideringXYRemovedComp(ConfigurationConstants.Instance.SystemSeries))
              this.DetectionList.Add(bot.Value);
          }
        }
        // Validates whatever DetectionType ended as, which is -1 whenever the list is in use.
        ValidatorHelper.ValidateInput((IValidatorMultiplexer) this._xbotValidator._xbotSettingsValidator, this.DetectionType.ToString(), VALIDATIONCMDS.SETDETECTIONTYPE, true, (Control) null, false);
      }
      catch (Exception ex)
      {
        Console.WriteLine((object) ex);
      }
      try
      {
        this.DefaultOrientationType = inputSettings.GetDefaultOrientationType();
        ValidatorHelper.ValidateInput((IValidatorMultiplexer) this._xbotValidator._xbotSettingsValidator, this.DefaultOrientationType.ToString(), VALIDATIONCMDS.SETDEFAULTORIENTATIONTYPE, true, (Control) null, false);
      }
      catch (Exception ex)
      {
        Console.WriteLine((object) ex);
      }
      try
      {
        // Only the text is set here; no validation or table resize follows.
        this.InputXbotCnt.TextboxContent = inputSettings.GetXbotCount().ToString();
      }
      catch (Exception ex)
      {
        Console.WriteLine((object) ex);
      }
      try
      {
        string text2 = "Licensed # of XBOTs: Real Mode: " + ConfigurationLimits.LicensedXbotCountForRealMode.ToString();
        // A negative emulation licence count displays the real-mode count in its place.
        if (ConfigurationLimits.LicensedXbotCountForEmulationMode >= 0)
          text2 = text2 + " Emulation Mode: " + ConfigurationLimits.LicensedXbotCountForEmulationMode.ToString();
        else
          text2 = text2 + " Emulation Mode: " + ConfigurationLimits.LicensedXbotCountForRealMode.ToString();
        this.MaxXbotCountLabel.Content = (object) text2;
      }
      catch (Exception ex)
      {
        Console.WriteLine((object) ex);
      }
    }

    internal void LoadLayoutValidator(FlywayLayoutModel validator) => this.layoutModel = validator;

    internal void LoadXBotValidator(XbotConfigCtrl validator) => this._xbotValidator = validator;

    /// <summary>
    /// Subscribes to both mode events, copies the current modes into the table, then commits row
    /// edits so rows revalidate under the new modes.
    /// </summary>
    internal void LoadSysValidator(FlywayConfigCtrls validator)
    {
      this._sysValidator = validator;
      validator.OperationModeChanged += new EventHandler<int>(this.OperationModeChanged);
      validator.MoverIDModeChanged += new EventHandler<int>(this.MoverIDModeChanged);
      this.XBotHomeTable.OperationMode = validator.OperationMode;
      this.XBotHomeTable.MoverIDMode = validator.MoverIDMode;
      this.UpdateValidation(this.XbotTableGrid);
    }

    /// <summary>
    /// Does its work only when all three collaborators are loaded, the layout passes CheckValidity,
    /// and ValidateCountAndType returns VALID or WARNING. The layout positions and origin are then
    /// handed to the table, and the table is resized to the validator's count. With 2 rows and a
    /// count of 4, rows 3 and 4 are added at 0,0; with a count of 1, the last row is removed.
    /// </summary>
    public void UpdateExternalValidationInfo()
    {
      string errorMessageOut = "";
      if (this._xbotValidator != null && this._sysValidator != null && this.layoutModel != null)
      {
        IFlywayFullSettings flywayFullSettings = (IFlywayFullSettings) null;
        string errorMessageOut1;
        if (((IFlywayLayoutSizeValidator) this.layoutModel).CheckValidity(out errorMessageOut1, false, -1, true))
          flywayFullSettings = (IFlywayFullSettings) this.layoutModel;
        if (flywayFullSettings != null)
        {
          VALIDSTATUS validstatus = this.ValidateCountAndType(errorMessageOut, out errorMessageOut);
          if (validstatus == VALIDSTATUS.WARNING || validstatus == VALIDSTATUS.VALID)
          {
            XbotSettingsValidator validator = (XbotSettingsValidator) this._xbotValidator.GetFullValidator();
            this.XBotHomeTable.layoutPositions = ((IUserFlywayLayoutInfo) flywayFullSettings).GetFlywaysGridPositions();
            // Origin offsets are narrowed from the getters' type to float.
            this.XBotHomeTable.originInfo = new FlywayOriginInfo()
            {
              rotationType = ((IFlywayOriginInfo) flywayFullSettings).GetOriginRotationType(),
              xOffsetM = (float) ((IFlywayOriginInfo) flywayFullSettings).GetXOriginOffsetM(),
              yOffsetM = (float) ((IFlywayOriginInfo) flywayFullSettings).GetYOriginOffsetM()
            };
            int xbotCount = validator.GetXbotCount();
            if (this.GenerateHomeXBotType != null)
            {
              while (this.XBotHomeTable.Count < xbotCount)
                this.XBotHomeTable.Add(new SingleXbotHomeDataGUI(this.XBotHomeTable.Count + 1, 0.0, 0.0, this.GenerateHomeXBotType, this.layoutModel?.GridSize ?? FLYWAYGRIDSIZE.SMALL));
              while (this.XBotHomeTable.Count > xbotCount)
                this.XBotHomeTable.RemoveAt(this.XBotHomeTable.Count - 1);
            }
          }
        }
      }
      else
        MessageBox.Show(errorMessageOut, "Error");
    }

    /// <summary>
    /// Keeps the table's mode in step with the system config, which ValidateCountAndType and the
    /// rows read.
    /// </summary>
    private void OperationModeChanged(object sender, int operationMode)
    {
      this.XBotHomeTable.OperationMode = operationMode;
    }

    private void MoverIDModeChanged(object sender, int operationMode)
    {
      this.XBotHomeTable.MoverIDMode = operationMode;
    }

    private void GenerateHomeButton_Click(object sender, RoutedEventArgs e)
    {
      this.GenerateHomePositions();
    }

    /// <summary>
    /// IsBusy is true while generating, and every exit path resets it. An InvalidInputDataException
    /// shows its own message; any other exception shows a generic failure. Checks run in order:
    /// layout validity, then the narrow-flyway limit on GenerateHomeXBotType, then count and type
    /// validation.
    /// </summary>
    private async void GenerateHomePositions()
    {
      XbotHomeConfigCtrl homeConfigCtrl = this;
      try
      {
        homeConfigCtrl.IsBusy = true;
        VALIDSTATUS validation = VALIDSTATUS.INVALID;
        IFlywayFullSettings flyway = (IFlywayFullSettings) null;
        SYSTEM_SERIES systemSeries = homeConfigCtrl.Dispatcher.Invoke<SYSTEM_SERIES>((Func<SYSTEM_SERIES>) (() => ConfigurationConstants.Instance.SystemSeries));
        string errorMessageOut;
        if (!((IFlywayLayoutSizeValidator) homeConfigCtrl.layoutModel).CheckValidity(out errorMessageOut, false, -1, true))
          throw new InvalidInputDataException("Flyway layout is invalid.");
        // Any non-S3A flyway combined with a generation type above the M313 value is rejected
        // before placement is attempted.
        if (((IEnumerable<FlywayGridPosition>) homeConfigCtrl.layoutModel.GetFlywaysGridPositions()).Any<FlywayGridPosition>((Func<FlywayGridPosition, bool>) (x => x.FlywayType.Value != Flyway.S3A.Value)) && homeConfigCtrl.GenerateHomeXBotType.Value > XBot.M313.Value)
          throw new InvalidInputDataException(string.Format("Mover sizes bigger than {0} are not currently supported with narrow (S{1}-AN) flyways.", (object) XBot.FromValue(XBot.M313.Value, systemSeries), (object) (int) systemSeries));
        flyway = (IFlywayFullSettings) homeConfigCtrl.layoutModel;
        validation = homeConfigCtrl.ValidateCountAndType("", out errorMessageOut);
        if (validation != VALIDSTATUS.VALID && validation != VALIDSTATUS.WARNING)
          throw new InvalidInputDataException("XBot layout is invalid.");
        List<FlywayGridPosition> flywaysGridPositions = ((IUserFlywayLayoutInfo) flyway).GetFlywaysGridPositions();
        int xbotCount = ((XbotSettingsValidator) homeConfigCtrl._xbotValidator.GetFullValidator()).GetXbotCount();
        FlywayOriginInfo origin = new FlywayOriginInfo()
        {
          rotationType = ((IFlywayOriginInfo) flyway).GetOriginRotationType(),
          xOffsetM = (float) ((IFlywayOriginInfo) flyway).GetXOriginOffsetM(),
          yOffsetM = (float) ((IFlywayOriginInfo) flyway).GetYOriginOffsetM()
        };
        // The cast keeps the numeric value, so the member picked is the one whose value equals
        // GridSizemm.
        FLYWAYGRIDSIZE gridSize = (FLYWAYGRIDSIZE) ((IFlywaysLayoutInfo) flyway).GridSizemm;
        List<SingleXbotHomeData> generatedHomes = new List<SingleXbotHomeData>();
        // The symmetric generator takes the grid size, while the compact one takes the system
        // series instead; both are awaited.
        if (XbotHomeConfigValidator.IsSymmetricPlacementFeasible(flywaysGridPositions, homeConfigCtrl.GenerateHomeXBotType, xbotCount, gridSize))
          generatedHomes = await XbotHomeConfigValidator.GenerateSymmetricHomePositions(flywaysGridPositions, homeConfigCtrl.GenerateHomeXBotType, xbotCount, origin, gridSize);
        else
          generatedHomes = await XbotHomeConfigValidator.GenerateCompactXBotHomePositions(flywaysGridPositions, homeConfigCtrl.GenerateHomeXBotType, xbotCount, origin, systemSeries);
        if (generatedHomes.Count == 0)
          throw new InvalidInputDataException(string.Format("For current layout it is not possible to place {0} XBots.", (object) homeConfigCtrl.GenerateHomeXBotType));
        homeConfigCtrl.XBotHomeTable.Clear();
        // Generated homes fill the first rows; the rest get ID index+1 at 0,0. A count of 5 with 3
        // generated gives rows 4 and 5 at zero, then a message that at most 3 fit.
        for (int index = 0; index < xbotCount; ++index)
        {
          if (index < ((IEnumerable<SingleXbotHomeData>) generatedHomes).Count<SingleXbotHomeData>())
            homeConfigCtrl.XBotHomeTable.Add(new SingleXbotHomeDataGUI(generatedHomes[index], gridSize));
          else
            homeConfigCtrl.XBotHomeTable.Add(new SingleXbotHomeDataGUI(new SingleXbotHomeData(index + 1, 0.0, 0.0, homeConfigCtrl.GenerateHomeXBotType), gridSize));
        }
        homeConfigCtrl.IsBusy = false;
        if (generatedHomes?.Count < xbotCount)
          homeConfigCtrl.Dispatcher.Invoke((Action) (() => MessageBox.Show(string.Format("The maximum number of XBots that can be placed is {0}.", (object) generatedHomes?.Count))));
      }
      catch (InvalidInputDataException ex)
      {
        homeConfigCtrl.IsBusy = false;
        homeConfigCtrl.Dispatcher.Invoke((Action) (() => MessageBox.Show(((Exception) ex).Message, "Invalid Input", MessageBoxButton.OK, MessageBoxImage.Exclamation)));
      }
      catch
      {
        homeConfigCtrl.IsBusy = false;
        homeConfigCtrl.Dispatcher.Invoke((Action) (() => MessageBox.Show("Failed to auto calculate home positions", "Calculation Failure", MessageBoxButton.OK, MessageBoxImage.Exclamation)));
      }
    }

    private void DetectionXBot_Checked(object sender, RoutedEventArgs e)
    {
      // Ignores senders that are not check boxes bound to an XBot, and values already present, so
      // the list holds no duplicates.
      if (!(sender is CheckBox checkBox) || !(checkBox.DataContext is XBot dataContext) || this.DetectionList.Contains(dataContext.Value))
        return;
      this.DetectionList.Add(dataContext.Value);
    }

    private void DetectionXBot_Unchecked(object sender, RoutedEventArgs e)
    {
      // Removes the value only if present; other senders are ignored.
      if (!(sender is CheckBox checkBox) || !(checkBox.DataContext is XBot dataContext) || !this.DetectionList.Contains(dataContext.Value))
        return;
      this.DetectionList.Remove(dataContext.Value);
    }

    /// <summary>
    /// Replaces the collection instead of mutating it, so PropertyChanged fires and bindings to
    /// DetectionList refresh.
    /// </summary>
    private void CheckAllDetectionXBots(object sender, RoutedEventArgs e)
    {
      List<int> intList = new List<int>();
      foreach (XBot bot in XBot.GetXBotsForSeriesConsideringXYRemovedComp(ConfigurationConstants.Instance.SystemSeries))
        intList.Add(bot.Value);
      this.DetectionList = new ObservableCollection<int>((IEnumerable<int>) intList);
    }

    private void UncheckAllDetectionXBots(object sender, RoutedEventArgs e)
    {
      this.DetectionList = new ObservableCollection<int>();
    }

    private void XbotTableGrid_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
    {
      // The generated XbotType column is swapped for the XbotTypeColumn resource.
      if (e.PropertyName == "XbotType")
        e.Column = (DataGridColumn) this.Resources["XbotTypeColumn"];
    }

    private void XbotTableGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
    {
      // Pushes the editing TextBox text to its source before the rows are committed, so validation
      // sees the new value.
      FrameworkElement editingElement = e.EditingElement;
      if (editingElement != null)
      {
        BindingExpression bindingExpression = editingElement.GetBindingExpression(TextBox.TextProperty);
        if (bindingExpression != null)
          bindingExpression.UpdateSource();
      }
      this.UpdateValidation(this.XbotTableGrid);
    }
  }
}
