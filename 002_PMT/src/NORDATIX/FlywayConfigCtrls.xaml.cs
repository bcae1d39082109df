/*
 * Provides a WPF user control that holds system and fieldbus configuration values as bindable
 * properties, shows only the input panels that match the chosen fieldbus type, and checks every
 * value through one shared SystemSettingsValidator. Either LoadSettingsToGUI overload fills the
 * properties and controls from a settings object. Assigning FieldbusType makes FieldbusTypeChanged
 * re-arrange the panels. ValidateInputs then reads each visible panel, or a cached or fixed
 * fallback for a hidden one, and asks the validator for an overall verdict. The fieldbus name and
 * sync mode cached at load time bridge loading and validation, and SystemSeriesChanged is held
 * back while settings are being loaded.
 */
using FenvaNo;
using RALVEVIK;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for FlywayConfigCtrls.xaml
    /// </summary>
    public partial class FlywayConfigCtrls : UserControl, IGuiInputsValidator, INotifyPropertyChanged
    {
        /// <summary>
        /// Every ValidatorHelper call in this control receives this instance, and the final
        /// verdicts in ValidateInputs are read from it, so all checks land in one place. It is
        /// created in the constructor and is never replaced.
        /// </summary>
        private SystemSettingsValidator _systemSettingsValidator;
        /// <summary>
        /// Fieldbus name read from the loaded settings. ValidateInputs submits it under
        /// FBUS_DEVICENAME when neither the device-name panel nor the CC-Link station panel is
        /// visible.
        /// </summary>
        private int _currentConfiguredFieldbusName;
        /// <summary>
        /// Sync mode read from the loaded settings. ValidateInputs submits it in place of the combo
        /// box index while SyncModeDockPanel is hidden.
        /// </summary>
        private int _currentConfiguredFieldBusSyncMode;

        /// <summary>
        /// Event is raised when system series is changed and there is a call to OnPropertyChanged()
        /// </summary>
        public static event EventHandler<SYSTEM_SERIES> SystemSeriesChanged;

        /// <summary>
        /// True only while a LoadSettingsToGUI overload is assigning SystemSeries. In that state
        /// the setter skips the static SystemSeriesChanged event, so listeners on every instance
        /// hear only series changes made after loading.
        /// </summary>
        bool systemSeriesInitialSet = false;
        private SYSTEM_SERIES systemSeries;
        FIELDBUSTYPE fieldbusType;
        PLC_LOST_COMMUNICATION_CONFIG lostCommunicationConfiguration;
        FAIL_FLYWAY_MODE failFlywayMode;
        FBInterfaceTypes interfaceType;
        /// <summary>
        /// Stored as a plain integer. The OperationMode setter never keeps the value 2 here.
        /// </summary>
        int operationMode = 0;
        /// <summary>
        /// Index from 0 to 4, converted to and from XIDTYPE by GetXIDType and GetXIDTypeIndex.
        /// </summary>
        int moverIDMode = 0;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so each setter can call this
        /// method without arguments.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Both events carry the value as stored, after any normalisation, rather than the value
        /// that was assigned.
        /// </summary>
        public event EventHandler<int> OperationModeChanged;
        public event EventHandler<int> MoverIDModeChanged;

        public SYSTEM_SERIES SystemSeries
        {
            get => systemSeries;
            set
            {
                if (systemSeries != value)
                {
                    // The shared ConfigurationConstants instance is updated in both branches,
                    // including during loading, so it follows the control whenever the series
                    // actually changes. Nothing runs when the same series is assigned again.
                    ConfigurationConstants.Instance.SystemSeries = value;

                    if (!systemSeriesInitialSet) // don't send system series change event unless changed in gui
                    {
                        systemSeries = value;
                        OnPropertyChanged();
                        // SystemSeries already returns the new value here because the field was
                        // written just above. The sender is this instance, but the event is
                        // static.
                        SystemSeriesChanged?.Invoke(this, SystemSeries);
                    }
                    else
                    {
                        systemSeries = value;
                        OnPropertyChanged();
                    }
                }
            }
        }

        /// <summary>
        /// The setter runs FieldbusTypeChanged even when the value is unchanged, so assigning the
        /// same type again re-applies the panel layout, for example after the control has finished
        /// loading.
        /// </summary>
        public FIELDBUSTYPE FieldbusType
        {
            get => fieldbusType;
            set
            {
                if (fieldbusType != value)
                {
                    fieldbusType = value;
                    OnPropertyChanged();
                }
                FieldbusTypeChanged();
            }
        }

        /// <summary>
        /// Raises PropertyChanged only on a real change. ValidateInputs submits the value as its
        /// integer form.
        /// </summary>
        public PLC_LOST_COMMUNICATION_CONFIG LostCommunicationConfiguration 
        { 
            get => lostCommunicationConfiguration; 
            set 
            { 
                if(lostCommunicationConfiguration != value) 
                { 
                    lostCommunicationConfiguration = value; 
                    OnPropertyChanged();
                } 
            } 
        }

        public FAIL_FLYWAY_MODE FailFlywayMode 
        { 
            get => failFlywayMode; 
            set 
            { 
                if (failFlywayMode != value) 
                { 
                    failFlywayMode = value; 
                    OnPropertyChanged(); 
                } 
            } 
        }

        public FBInterfaceTypes InterfaceType 
        { 
            get => interfaceType; 
            set 
            { 
                if (interfaceType != value) 
                { 
                    interfaceType = value; 
                    OnPropertyChanged(); 
                } 
            } 
        }

        public int OperationMode
        {
            get => operationMode;
            set
            {
                if( operationMode != value)
                {
                    // The comparison uses the raw assigned value. If 2 is assigned while 1 is
                    // stored, 1 is stored again, yet PropertyChanged and OperationModeChanged both
                    // fire with 1.
                    operationMode = value == 2 ? 1 : value; // Full Configurable Mode should always return value of 1
                    OnPropertyChanged();
                    OperationModeChanged?.Invoke(this, operationMode);
                }
            }
        }

        public int MoverIDMode
        {
            get => moverIDMode;
            set
            {
                if (moverIDMode != value)
                {
                    moverIDMode = value;
                    OnPropertyChanged();
                    MoverIDModeChanged?.Invoke(this, moverIDMode);
                }
            }
        }

        /// <summary>
        /// InitializeComponent has to run first, because every named panel and input used below
        /// comes from the XAML.
        /// </summary>
        public FlywayConfigCtrls()
        {
            InitializeComponent();

            _systemSettingsValidator = new SystemSettingsValidator();
        }

        /// <summary>
        /// Each ValidateInput call passes errorMessage in and gets it back through out, so messages
        /// build up across the checks. The method returns true only when both CheckAllValidity and
        /// CheckFullPMCNetworkValidity report OK. When showPrompts is true, a failure also shows a
        /// message box.
        /// </summary>
        public bool ValidateInputs(out string errorMessage, bool showPrompts = false)
        {
            errorMessage = "";
            // Enum-backed settings are converted to their integer text, so the validator gets
            // strings in the same form as text box input.
            ValidatorHelper.ValidateInput(_systemSettingsValidator, ((int)SystemSeries).ToString(), VALIDATIONCMDS.SYSTEM_SERIES, errorMessage, out errorMessage);
            ValidatorHelper.ValidateInput(_systemSettingsValidator, this.OperationMode.ToString(), VALIDATIONCMDS.OPERATIONMODE, errorMessage, out errorMessage);
            ValidatorHelper.ValidateInput(_systemSettingsValidator, ((int)this.FieldbusType).ToString(), VALIDATIONCMDS.FIELDBUSTYPE, errorMessage, out errorMessage);
            // MoverIDMode is an index, so it is first converted to its XIDTYPE. For example, index
            // 1 becomes QUICK_XID, which is then submitted as that enum's integer.
            ValidatorHelper.ValidateInput(_systemSettingsValidator, ((int)GetXIDType()).ToString(), VALIDATIONCMDS.XIDMODE, errorMessage, out errorMessage);
            ValidatorHelper.ValidateInput(_systemSettingsValidator, ((int)LostCommunicationConfiguration).ToString(), VALIDATIONCMDS.LOST_COMMUNICATION_CONFIGURATION, errorMessage, out errorMessage);
            ValidatorHelper.ValidateInput(_systemSettingsValidator, ((int)FailFlywayMode).ToString(), VALIDATIONCMDS.FAIL_FLYWAY_MODE, errorMessage, out errorMessage);
            ValidatorHelper.ValidateInput(_systemSettingsValidator, ((int)InterfaceType).ToString(), VALIDATIONCMDS.INTERFACETYPE, errorMessage, out errorMessage);

            // Only one PMC IP source is checked: the short panel, then the full panel, and, if
            // neither is visible, the value from NetConnManager.GetCurrentPMCIP(). The overload
            // that also takes the control is used only for inputs that are on screen.
            if( PMCIPDockPanel.Visibility == Visibility.Visible)
            {
                ValidatorHelper.ValidateInput(_systemSettingsValidator, InputPMCIP_Ctrl.Address, VALIDATIONCMDS.PMCIP_ADDRESS, errorMessage, out errorMessage, false, InputPMCIP_Ctrl, true);
            }
            else if (PMCIPFullDockPanel.Visibility == Visibility.Visible)
            {
                ValidatorHelper.ValidateInput(_systemSettingsValidator, InputPMCIPFull_Ctrl.Address, VALIDATIONCMDS.PMCIP_ADDRESS, errorMessage, out errorMessage, false, InputPMCIPFull_Ctrl, true);
            }
            else
            {
                ValidatorHelper.ValidateInput(_systemSettingsValidator, NetConnManager.GetCurrentPMCIP(), VALIDATIONCMDS.PMCIP_ADDRESS, errorMessage, out errorMessage);
            }
            // Subnet and gateway have no fallback value. When their panels are hidden they are
            // simply not submitted.
            if (PMCSubnetDockPanel.Visibility == Visibility.Visible)
            { 
                ValidatorHelper.ValidateInput(_systemSettingsValidator, InputPMCSubnet_Ctrl.Address, VALIDATIONCMDS.SUBNET_MASK, errorMessage, out errorMessage, false, InputPMCSubnet_Ctrl, true); 
            }
            if (PMCGatewayDockPanel.Visibility == Visibility.Visible)
            { 
                ValidatorHelper.ValidateInput(_systemSettingsValidator, InputPMCGateway_Ctrl.Address, VALIDATIONCMDS.GATEWAY, errorMessage, out errorMessage, false, InputPMCGateway_Ctrl, true); 
            }
            // The device-name box takes priority over the CC-Link station box. If both are hidden,
            // the cached fieldbus name is submitted under FBUS_DEVICENAME.
            if (FbusDeviceNameDockPanel.Visibility == Visibility.Visible)
            {
                ValidatorHelper.ValidateInput(_systemSettingsValidator, InputFBusDeviceNameTB.TextboxContent, VALIDATIONCMDS.FBUS_DEVICENAME, errorMessage, out errorMessage, false, InputFBusDeviceNameTB, true);
            }
            else if (CCLinkStationNumberDP.Visibility == Visibility.Visible)
            {
                ValidatorHelper.ValidateInput(_systemSettingsValidator, CCLinkStationNumberTB.Text, VALIDATIONCMDS.CCLINK_STATION, errorMessage, out errorMessage, false, CCLinkStationNumberTB, true);
            }
            else
            { 
                ValidatorHelper.ValidateInput(_systemSettingsValidator, _currentConfiguredFieldbusName.ToString(), VALIDATIONCMDS.FBUS_DEVICENAME, errorMessage, out errorMessage);
            }
            if (CCLinkNetworkNumberDP.Visibility == Visibility.Visible)
            {
                ValidatorHelper.ValidateInput(_systemSettingsValidator, CCLinkNetworkNumberTB.Text, VALIDATIONCMDS.CCLINK_NETWORK, errorMessage, out errorMessage, false, CCLinkNetworkNumberTB, true);
            }
            else
            {
                // With the network panel hidden, the value "1" is submitted, and the hidden
                // CCLinkNetworkNumberTB is still passed to the call.
                ValidatorHelper.ValidateInput(_systemSettingsValidator, "1", VALIDATIONCMDS.CCLINK_NETWORK, errorMessage, out errorMessage, false, CCLinkNetworkNumberTB, true); // default for others
            }
            if (PowerlinkNodeIDDockPanel.Visibility == Visibility.Visible)
            {
                ValidatorHelper.ValidateInput(_systemSettingsValidator, InputPowerlinkNodeIDTB.TextboxContent, VALIDATIONCMDS.POWERLINK_NODEID, errorMessage, out errorMessage, false, InputPowerlinkNodeIDTB, true);
            }
            else
            {
                // A hidden Powerlink node ID is checked as the fixed value "1".
                ValidatorHelper.ValidateInput(_systemSettingsValidator, "1", VALIDATIONCMDS.POWERLINK_NODEID, errorMessage, out errorMessage);
            }
            if (SyncModeDockPanel.Visibility == Visibility.Visible)
            { 
                // The selected index itself is submitted, so no selection is sent as "-1".
                ValidatorHelper.ValidateInput(_systemSettingsValidator, InputSyncModeCombo.SelectedIndex.ToString(), VALIDATIONCMDS.FIELDBUSSYNCMODE, errorMessage, out errorMessage); 
            }
            else
            { 
                ValidatorHelper.ValidateInput(_systemSettingsValidator, _currentConfiguredFieldBusSyncMode.ToString(), VALIDATIONCMDS.FIELDBUSSYNCMODE, errorMessage, out errorMessage); 
            }
            if (PMCCyclesDockPanel.Visibility == Visibility.Visible)
            { 
                ValidatorHelper.ValidateInput(_systemSettingsValidator, InputPMCCycleCombo.SelectedIndex.ToString(), VALIDATIONCMDS.PMC_CYCLES, errorMessage, out errorMessage); 
            }
            else
            { 
                // A hidden PMC cycles selector is checked as "1".
                ValidatorHelper.ValidateInput(_systemSettingsValidator, "1", VALIDATIONCMDS.PMC_CYCLES, errorMessage, out errorMessage); 
            }

            if (EIPAddressDockPanel.Visibility == Visibility.Visible)
            { 
                ValidatorHelper.ValidateInput(_systemSettingsValidator, InputEIP_Ctrl.Address, VALIDATIONCMDS.ETHERNET_IP_ADDRESS, errorMessage, out errorMessage, false, InputEIP_Ctrl, true); 
            }
            else
            { 
                ValidatorHelper.ValidateInput(_systemSettingsValidator, "1.2.3.4", VALIDATIONCMDS.ETHERNET_IP_ADDRESS, errorMessage, out errorMessage, false, InputEIP_Ctrl, false); 
            }

            // The network check runs only after every individual input has passed.
            if (_systemSettingsValidator.CheckAllValidity() == VALIDSTATUS.OK)
            {
                // errorMessage is an out parameter here. If this check fails, the text shown and
                // the text returned come only from the network check, not from the messages
                // gathered above.
                if(_systemSettingsValidator.CheckFullPMCNetworkValidity(out errorMessage) != VALIDSTATUS.OK)
                {
                    if (showPrompts)
                    {
                        MessageBox.Show(errorMessage, "Invalid Inputs");
                    }
                    return false;
                }
                return true;
            }
            else
            {
                if (showPrompts)
                {
                    MessageBox.Show(errorMessage, "Invalid Inputs");
                }
                return false;
            }
        }

        /// <summary>
        /// Nothing happens until the control is loaded. Assignments made earlier leave the XAML
        /// default layout in place until FieldbusType is assigned again. Every panel is first reset
        /// to a common baseline and then opened according to the type, so panels shown for one type
        /// never stay visible for another. Any exception is caught and written to the console.
        /// </summary>
        private void FieldbusTypeChanged()
        {
            try
            {
                if (this.IsLoaded)
                {
                    // In the baseline, only the sync-mode panel is visible. The label text is
                    // restored each time, because EIP_CLIENT changes it.
                    CCLinkStationNumberDP.Visibility = Visibility.Collapsed;
                    CCLinkNetworkNumberDP.Visibility = Visibility.Collapsed;
                    FbusDeviceNameDockPanel.Visibility = Visibility.Collapsed;
                    FbusInterfaceDockPanel.Visibility = Visibility.Collapsed;
                    SyncModeDockPanel.Visibility = Visibility.Visible;
                    EIPAddressDockPanel.Visibility = Visibility.Collapsed;
                    PowerlinkNodeIDDockPanel.Visibility = Visibility.Collapsed;
                    PMCCyclesDockPanel.Visibility = Visibility.Collapsed;
                    EIPAddressLabel.Content = "Ethernet/IP Address";

                    switch (FieldbusType)
                    {
                        case FIELDBUSTYPE.FBUSV1_SLAVE:
                            // The V1 type adds no panels and resets the sync-mode combo box to its
                            // first entry.
                            InputSyncModeCombo.SelectedIndex = 0;
                            break;
                        case FIELDBUSTYPE.FBUSV2_SLAVE:
                            FbusDeviceNameDockPanel.Visibility = Visibility.Visible;
                            // FBUSV2_SLAVE and EP_COM_CLIENT_SLAVE both set this text box's label.
                            // Each type writes its own label, so the label always matches the type
                            // in use, whichever type was selected before.
                            InputFBusDeviceNameTB.LabelContent = "Device Name: pmc-";
                            FbusInterfaceDockPanel.Visibility = Visibility.Visible;
                            SyncModeDockPanel.Visibility = Visibility.Visible;
                            // For FBUSV2_SLAVE, CC_LINK_V2_SLAVE and EP_COM_CLIENT_SLAVE, the
                            // cycles panel depends on PMCompatibility.IsPMCCycleRatioConfigurable.
                            // The two EtherNet/IP types show it without that condition.
                            if (PMCompatibility.IsPMCCycleRatioConfigurable)
                            {
                                PMCCyclesDockPanel.Visibility = Visibility.Visible;
                            }
                            break;
                        case FIELDBUSTYPE.CC_LINK_V2_SLAVE:
                            FbusInterfaceDockPanel.Visibility = Visibility.Visible;
                            SyncModeDockPanel.Visibility = Visibility.Visible;
                            if (PMCompatibility.IsPMCCycleRatioConfigurable)
                            {
                                PMCCyclesDockPanel.Visibility = Visibility.Visible;
                            }
                            break;
                        case FIELDBUSTYPE.ETHERNET_IP_SLAVE:
                            SyncModeDockPanel.Visibility = Visibility.Visible;
                            EIPAddressDockPanel.Visibility = Visibility.Visible;
                            PMCCyclesDockPanel.Visibility = Visibility.Visible;
                            break;
                        case FIELDBUSTYPE.EP_COM_CLIENT_SLAVE:

                            // Only the label of the device-name box changes. That panel stays
                            // collapsed, and the node ID is entered in the Powerlink panel
                            // instead.
                            InputFBusDeviceNameTB.LabelContent = "Node ID";
                            FbusInterfaceDockPanel.Visibility = Visibility.Visible;
                            SyncModeDockPanel.Visibility = Visibility.Visible;
                            PowerlinkNodeIDDockPanel.Visibility = Visibility.Visible;
                            if (PMCompatibility.IsPMCCycleRatioConfigurable)
                            {
                                PMCCyclesDockPanel.Visibility = Visibility.Visible;
                            }
                            break;
                        case FIELDBUSTYPE.CCLINK_SLAVE:
                            // Sync mode stays visible from the baseline, and both CC-Link number
                            // panels are added.
                            CCLinkStationNumberDP.Visibility = Visibility.Visible;
                            CCLinkNetworkNumberDP.Visibility = Visibility.Visible;
                            break;
                        case FIELDBUSTYPE.EIP_CLIENT:
                            SyncModeDockPanel.Visibility = Visibility.Visible;
                            EIPAddressDockPanel.Visibility = Visibility.Visible;
                            PMCCyclesDockPanel.Visibility = Visibility.Visible;
                            // Uses the same panels as ETHERNET_IP_SLAVE, with the shorter label.
                            EIPAddressLabel.Content = "IP Address";
                            break;
                        // Reached for NONE and for any type without a case. Assigning NONE
                        // re-enters the setter, which calls this method again. The second pass
                        // lands here with NONE and makes no further assignment, so the recursion
                        // goes only one level deep.
                        default:
                            InputSyncModeCombo.SelectedIndex = 0;
                            if (FieldbusType != RALVEVIK.FIELDBUSTYPE.NONE)
                            {
                                FieldbusType = RALVEVIK.FIELDBUSTYPE.NONE;
                            }
                            break;
                    }
                }
            }
            catch
            {
                Console.WriteLine("not ready to select indexes for configurator dropdown menus yet");
            }
        }

        /// <summary>
        /// Validates the device name as soon as the box loses focus, using the overload that takes
        /// no error message. The result goes into the same shared validator.
        /// </summary>
        private void InputFBusDeviceNameTB_LostFocus(object sender, RoutedEventArgs e)
        {
            ValidatorHelper.ValidateInput(_systemSettingsValidator, (string)InputFBusDeviceNameTB.TextboxContent, VALIDATIONCMDS.FBUS_DEVICENAME, false, InputFBusDeviceNameTB, true);
        }

        /// <summary>
        /// Passes the whole control to ValidatorHelper.GuiValidateAll instead of querying the
        /// validator directly.
        /// </summary>
        public VALIDSTATUS CheckAllValidity()
        {
            return ValidatorHelper.GuiValidateAll(this);
        }

        public object GetFullValidator()
        {
            return _systemSettingsValidator.SerializedCopy();
        }

        /// <summary>
        /// The cast picks the IGeneralValidator member, which matters only if the validator
        /// implements SerializedCopy explicitly. Otherwise this returns the same as
        /// GetFullValidator.
        /// </summary>
        public object SerializedCopy()
        {
            return ((IGeneralValidator)_systemSettingsValidator).SerializedCopy();
        }

        /// <summary>
        /// Does nothing when given null. Each setting is read in its own try block, so one failing
        /// getter is logged and the rest still load. In this overload the PMC addresses come from
        /// NetConnManager rather than from the settings object.
        /// </summary>
        internal void LoadSettingsToGUI(ISystemSettingsInfo inputSettings)
        {
            if (inputSettings != null)
            {
                try
                {
                    if (PMCompatibility.IsFullIPConfigurable)
                    {
                        InputPMCIPFull_Ctrl.Address = NetConnManager.GetConfiguredPMCIP();
                        InputPMCSubnet_Ctrl.Address = NetConnManager.GetCurrentPMCSubnet();
                        InputPMCGateway_Ctrl.Address = NetConnManager.GetCurrentPMCGateway();
                        // SequenceEqual compares the configured and current addresses element by
                        // element. Any difference shows the warning label through
                        // IsConfiguredIPDifferent.
                        IsConfiguredIPDifferent = InputPMCIPFull_Ctrl.Address.SequenceEqual(NetConnManager.GetCurrentPMCIP()) == false;
                    }
                    else
                    {
                        InputPMCIP_Ctrl.Address = NetConnManager.GetCurrentPMCIP();
                    }
                }
                catch(Exception e)
                {
                    Console.WriteLine("failed to update ip address info. details: " + e);
                }
                

                try
                {
                    InputEIP_Ctrl.Address = inputSettings.GetEthernetIPAddressString();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }

                try
                {
                    // OperationMode shares this try block, so an exception while reading the
                    // series also skips the operation mode.
                    systemSeriesInitialSet = true; // don't fire system series event
                    SystemSeries = (SYSTEM_SERIES)inputSettings.GetSystemSeries();
                    systemSeriesInitialSet = false;

                    OperationMode = inputSettings.GetOperationMode();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
                try
                {
                    LostCommunicationConfiguration = (PLC_LOST_COMMUNICATION_CONFIG)inputSettings.GetLostCommunicationConfig();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
                try
                {
                    FailFlywayMode = (FAIL_FLYWAY_MODE)inputSettings.GetFailFlywayMode();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
                try
                {
                    // The value is cached before it reaches the combo box, so ValidateInputs still
                    // has it while the sync panel is hidden.
                    _currentConfiguredFieldBusSyncMode = inputSettings.GetSystemSyncMode();
                    InputSyncModeCombo.SelectedIndex = _currentConfiguredFieldBusSyncMode;
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
                try
                {
                    InterfaceType = (FBInterfaceTypes)inputSettings.GetFieldbusInterfaceType();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
                try
                {
                    // The setter always calls FieldbusTypeChanged, so the panels follow the loaded
                    // type before the name fields below are filled.
                    FieldbusType = (FIELDBUSTYPE)inputSettings.GetFieldbusType();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
                try // make sure to set field bus type before loading xdevice name settings
                {
                    InputPMCCycleCombo.SelectedIndex = inputSettings.GetPMCNumCycles();
                    // The single fieldbus name fills the device-name box, the Powerlink node ID
                    // box and the CC-Link station box, so whichever panel the type shows already
                    // holds the loaded number.
                    _currentConfiguredFieldbusName = inputSettings.GetFieldbusName();

                    InputFBusDeviceNameTB.TextboxContent = _currentConfiguredFieldbusName.ToString();
                    InputPowerlinkNodeIDTB.TextboxContent = _currentConfiguredFieldbusName.ToString();

                    CCLinkNetworkNumberTB.Text = inputSettings.GetNetworkNumber().ToString();
                    CCLinkStationNumberTB.Text = inputSettings.GetFieldbusName().ToString();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
                try
                {
                    // The stored XIDTYPE is turned back into an index. For example, TEMPORARY_XID
                    // becomes 2, and an unknown value becomes 0.
                    MoverIDMode = GetXIDTypeIndex((XIDTYPE)inputSettings.GetXIDMode());
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }

        /// <summary>
        /// Works like the other overload, but reads the PMC addresses from the settings object and
        /// leaves IsConfiguredIPDifferent unchanged. Because FieldbusType is not assigned, the
        /// panel layout stays as the current fieldbus type left it.
        /// </summary>
        internal void LoadSettingsToGUI(IUserSystemSettingsInfo inputSettings)
        {
            if (inputSettings != null)
            {
                try
                {
                    if (PMCompatibility.IsFullIPConfigurable)
                    {
                        InputPMCIPFull_Ctrl.Address = inputSettings.GetPMCIPAddressString();
                        InputPMCSubnet_Ctrl.Address = inputSettings.GetPMCSubnetString();
                        InputPMCGateway_Ctrl.Address = inputSettings.GetPMCGatewayString();
                    }
                    else
                    {
                        InputPMCIP_Ctrl.Address = inputSettings.GetPMCIPAddressString();
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("failed to update ip address info. details: " + e);
                }


                try
                {
                    InputEIP_Ctrl.Address = inputSettings.GetEthernetIPAddressString();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }

                try
                {
                    systemSeriesInitialSet = true; //don't fire event when initializing GUI
                    SystemSeries = (SYSTEM_SERIES)inputSettings.GetSystemSeries();
                    systemSeriesInitialSet = false;

                    OperationMode = inputSettings.GetOperationMode();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
                try
                {
                    LostCommunicationConfiguration = (PLC_LOST_COMMUNICATION_CONFIG)inputSettings.GetLostCommunicationConfig();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
                try
                {
                    FailFlywayMode = (FAIL_FLYWAY_MODE)inputSettings.GetFailFlywayMode();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
                try
                {
                    _currentConfiguredFieldBusSyncMode = inputSettings.GetSystemSyncMode();
                    InputSyncModeCombo.SelectedIndex = _currentConfiguredFieldBusSyncMode;
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
                try
                {
                    InterfaceType = (FBInterfaceTypes)inputSettings.GetFieldbusInterfaceType();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
                //usersystemsetting does not have getfieldbustype
                try
                {
                    // PMC cycles get their own try block here, so a failure doesn't stop the
                    // fieldbus name from loading.
                    InputPMCCycleCombo.SelectedIndex = inputSettings.GetPMCNumCycles();
                }
                catch (Exception e)
                {
                    Console.Write(e);
                }
                try // make sure to set field bus type before loading xdevice name settings
                {
                    _currentConfiguredFieldbusName = inputSettings.GetFieldbusName();

                    InputFBusDeviceNameTB.TextboxContent = _currentConfiguredFieldbusName.ToString();
                    InputPowerlinkNodeIDTB.TextboxContent = _currentConfiguredFieldbusName.ToString();

                    CCLinkNetworkNumberTB.Text = inputSettings.GetNetworkNumber().ToString();
                    CCLinkStationNumberTB.Text = inputSettings.GetFieldbusName().ToString();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
                try
                {
                    MoverIDMode = GetXIDTypeIndex((XIDTYPE)inputSettings.GetXIDMode());
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }

        /// <summary>
        /// Checks the Powerlink node ID as soon as focus leaves the box, using the same shared
        /// validator.
        /// </summary>
        private void InputPowerlinkNodeIDTB_LostFocus(object sender, RoutedEventArgs e)
        {
            ValidatorHelper.ValidateInput(_systemSettingsValidator, (string)InputPowerlinkNodeIDTB.TextboxContent, VALIDATIONCMDS.POWERLINK_NODEID, false, InputPowerlinkNodeIDTB, true);
        }

        private bool _configuredIPDifferent = false;
        /// <summary>
        /// Only the ISystemSettingsInfo load path sets this property. The setter keeps the warning
        /// label's visibility in step with the value on every assignment.
        /// </summary>
        private bool IsConfiguredIPDifferent
        {
            get => _configuredIPDifferent;
            set
            {
                _configuredIPDifferent = value;
                if (value)
                {
                    LabelIPConfigDifferent.Visibility = Visibility.Visible;
                }
                else
                {
                    LabelIPConfigDifferent.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Converts the MoverIDMode index into an XIDTYPE. Any index outside 0 to 4, such as -1 or
        /// 5, falls back to NORMAL.
        /// </summary>
        private XIDTYPE GetXIDType()
        {
            switch (MoverIDMode)
            {
                case 0:
                    return XIDTYPE.NORMAL;                    
                case 1:
                    return XIDTYPE.QUICK_XID;                   
                case 2:
                    return XIDTYPE.TEMPORARY_XID;                    
                case 3:
                    return XIDTYPE.ENHANCED_XID_SUPPORT;                  
                case 4:
                    return XIDTYPE.ALWAYS_ON_XID_SUPPORT;                   
                default:
                    return XIDTYPE.NORMAL;
                    
            }
        }

        /// <summary>
        /// The inverse of GetXIDType, so an index survives a round trip: 3 becomes
        /// ENHANCED_XID_SUPPORT, which becomes 3 again. Any XIDTYPE without a case maps to 0.
        /// </summary>
        private int GetXIDTypeIndex(XIDTYPE xidType)
        {
            switch (xidType)
            {
                case XIDTYPE.NORMAL:
                    return 0;
                case XIDTYPE.QUICK_XID:
                    return 1;
                case XIDTYPE.TEMPORARY_XID:
                    return 2;
                case XIDTYPE.ENHANCED_XID_SUPPORT:
                    return 3;
                case XIDTYPE.ALWAYS_ON_XID_SUPPORT:
                    return 4;
                default:
                    return 0;

            }
        }

        /// <summary>
        /// Checks the CC-Link network number as soon as focus leaves the box, using the same shared
        /// validator.
        /// </summary>
        private void CCLinkNetworkNumberTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            ValidatorHelper.ValidateInput(_systemSettingsValidator, (string)CCLinkNetworkNumberTB.Text, VALIDATIONCMDS.CCLINK_NETWORK, false, CCLinkNetworkNumberTB, true);
        }

        /// <summary>
        /// Checks the station number on focus loss under CCLINK_STATION, the same command
        /// ValidateInputs uses when the station panel is visible.
        /// </summary>
        private void CCLinkStationNumberTB_LostFocus(object sender, RoutedEventArgs e)
        {
            ValidatorHelper.ValidateInput(_systemSettingsValidator, (string)CCLinkStationNumberTB.Text, VALIDATIONCMDS.CCLINK_STATION, false, CCLinkStationNumberTB, true);
        }
    }
}
