/*
 * Provides WPF binding converters that turn machine state into display values: grid sizes and
 * positions into layout cells, XBot and PMC status enums into German or English text, two 32-bit
 * halves into a dashed hex ID, metre ranges into a margin, and XBot numbers into XBot objects.
 * Each converter is independent and keeps no state of its own. The text converters read
 * SystemInfoBindingClass.Instance.IsGermanLanguage on every call, so a language switch shows only
 * after a binding re-evaluates. Most ConvertBack methods throw; only GlobalIDConverter and
 * XBotValueToNonOrientXBotObjectConverter convert in both directions.
 */
using PMCLIB;
using RALVEVIK;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Data;

namespace NORDATIX
{
    /// <summary>
    /// Maps a flyway grid position onto the layout grid, halving it for the 240 mm and 320 mm grid
    /// widths so those flyways use half as many cells.
    /// </summary>
    public class FlwGridPosBasedOnGridSizeConverter : IMultiValueConverter
    {
        /// <summary>
        /// Expects value[0] as a FLYWAYGRIDSIZE and value[1] as an int position; any target type
        /// other than int yields null, which the binding treats as a failed conversion.
        /// </summary>
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType != typeof(int))
                return null;
            // The null check makes the null-conditional redundant; both a null array and a wrong
            // count fall back to 1 rather than null, so a row, column or span stays valid.
            if (value == null || (value?.Length != 2))
                return 1;
            if (value[0] is RALVEVIK.FLYWAYGRIDSIZE gridSize)
            {
                if (value[1] is int gridPos)
                {
                    // Integer division truncates, so gridPos 5 becomes 2 and gridPos 1 becomes 0;
                    // an odd position therefore shares a cell with the even one below it.
                    if (gridSize == FLYWAYGRIDSIZE.GRID_WIDTH_240MM || gridSize == FLYWAYGRIDSIZE.GRID_WIDTH_320MM)
                    {
                        if (parameter is string s)
                        {
                            // With parameter "Span" a halved result of 0 (gridPos 0 or 1) is
                            // raised to 1, because a span must be at least one cell; positions use
                            // 0 unchanged.
                            if (s == "Span" && ((gridPos / 2) == 0))
                                return 1;
                        }
                        return gridPos / 2;
                    }
                    // Every other grid size passes the position through as-is, and the parameter
                    // is ignored there.
                    return gridPos;
                }
            }
            // Reached when either value has an unexpected type, for example while a binding source
            // is still unset.
            return 1;
        }

        /// <summary>
        /// One-way converter: a TwoWay or OneWayToSource binding that writes back would hit this
        /// exception.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Computes the bottom row for the wiring view from a grid position, a flyway height and an
    /// optional wiring tunnel length.
    /// </summary>
    public class WiringWindowBottomViewConverter : IMultiValueConverter
    {
        /// <summary>
        /// Inputs in order: int gridPos, int flwHeight, bool renderWiringTunnel, int
        /// wiringTunnelLength; all four must match their types or the result is 0.
        /// </summary>
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType != typeof(int))
                return null;
            if (value == null || (value?.Length != 4))
                return 0;
            if (value[0] is int gridPos)
            {
                if (value[1] is int flwHeight)
                {
                    if (value[2] is bool renderWiringTunnel)
                    {
                        if (value[3] is int wiringTunnelLength)
                        {
                            // Without a tunnel a gap of one cell is kept; with a tunnel the gap is
                            // the tunnel length, so a tunnel of length 1 gives the same result as
                            // no tunnel.
                            int bottomGap = 1;
                            if(renderWiringTunnel)
                            {
                                bottomGap = wiringTunnelLength;
                            }
                            // Example: gridPos 10, flwHeight 3 and a tunnel of length 2 give 10 -
                            // 3 - 2 = 5; with the tunnel off the result is 6. Nothing clamps the
                            // result, so it can be negative.
                            return gridPos - flwHeight - (bottomGap);
                        }
                    }
                }
            }
            // Fallback for a null array, a wrong count or any mismatched type.
            return 0;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }


    /// <summary>
    /// Turns an XBOTSTATE in value[0] into a state label in German or English; further values,
    /// targetType and parameter are not read.
    /// </summary>
    public class XBotStateTextConverter : IMultiValueConverter
    {
        /// <summary>
        /// Expects at least one element: unlike the grid converters this method reads value[0]
        /// without checking the array first.
        /// </summary>
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value[0] is PMCLIB.XBOTSTATE botState)
            {
                switch (botState)
                {
                    case PMCLIB.XBOTSTATE.XBOTSTATE_PREVIEW:
                        // The language flag is read again in every case, so the same bound state
                        // can give different text before and after a language switch.
                        return SystemInfoBindingClass.Instance.IsGermanLanguage? "Vorschau" : "Preview";
                    case PMCLIB.XBOTSTATE.XBOTSTATE_UNKNOWN:
                        return SystemInfoBindingClass.Instance.IsGermanLanguage? "Unbekannt" : "Unknown";
                    case PMCLIB.XBOTSTATE.XBOTSTATE_STATE_MASK:
                        return SystemInfoBindingClass.Instance.IsGermanLanguage? "Versteckt" : "Hidden";
                    case PMCLIB.XBOTSTATE.XBOTSTATE_DISCOVER:
                        return SystemInfoBindingClass.Instance.IsGermanLanguage? "Entdecken" : "Discover";
                    case PMCLIB.XBOTSTATE.XBOTSTATE_LANDED:
                        return SystemInfoBindingClass.Instance.IsGermanLanguage? "Gelandet" : "Landed";
                    case PMCLIB.XBOTSTATE.XBOTSTATE_IDLE:
                        return SystemInfoBindingClass.Instance.IsGermanLanguage? "Leerlauf" : "Idle";
                    case PMCLIB.XBOTSTATE.XBOTSTATE_DISABLED:
                        return SystemInfoBindingClass.Instance.IsGermanLanguage? "Deaktiviert" : "Disabled";
                    case PMCLIB.XBOTSTATE.XBOTSTATE_MOTION:
                        return SystemInfoBindingClass.Instance.IsGermanLanguage? "Bewegung" : "Motion";
                    case PMCLIB.XBOTSTATE.XBOTSTATE_WAITING:
                        return SystemInfoBindingClass.Instance.IsGermanLanguage? "Warten" : "Waiting";
                    case PMCLIB.XBOTSTATE.XBOTSTATE_STOPPING:
                        return SystemInfoBindingClass.Instance.IsGermanLanguage? "Anhalten" : "Stopping";
                    case PMCLIB.XBOTSTATE.XBOTSTATE_OBSTACLE:
                        return SystemInfoBindingClass.Instance.IsGermanLanguage? "Hindernis" : "Obstacle";
                    case PMCLIB.XBOTSTATE.XBOTSTATE_HOLDING:
                        return SystemInfoBindingClass.Instance.IsGermanLanguage? "Halten" : "Holding";
                    case PMCLIB.XBOTSTATE.XBOTSTATE_STOPPED:
                        return SystemInfoBindingClass.Instance.IsGermanLanguage? "Gestoppt" : "Stopped";
                    // These three states have no label and fall through to the "?" result, as do
                    // any values the switch does not list.
                    case PMCLIB.XBOTSTATE.XBOTSTATE_CENTERING:
                    case PMCLIB.XBOTSTATE.XBOTSTATE_MOTORSTART:
                    case PMCLIB.XBOTSTATE.XBOTSTATE_PICKLOST:
                        break;
                    case PMCLIB.XBOTSTATE.XBOTSTATE_ERROR:
                        return SystemInfoBindingClass.Instance.IsGermanLanguage? "Fehler" : "Error";
                    case PMCLIB.XBOTSTATE.XBOTSTATE_UNINSTALLED:
                        return SystemInfoBindingClass.Instance.IsGermanLanguage? "Deinstalliert" : "Uninstalled";
                    default:
                        break;
                }
                // "?" is the same in both languages and marks a valid XBOTSTATE without a label,
                // while null below marks a value that is not an XBOTSTATE.
                return "?";
            }
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Turns a PMCSTATUS (value[0]) and an int error code (value[1]) into status text prefixed with
    /// NamingPMCStr; only the error status reads the code.
    /// </summary>
    public class PMCStatusTextConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            // Both values must have the expected types, otherwise the result is null; like
            // XBotStateTextConverter it reads the array without a length check.
            if (value[0] is PMCLIB.PMCSTATUS pmcState)
            {
                if (value[1] is int errorCode)
                {
                    switch (pmcState)
                    {
                        case PMCLIB.PMCSTATUS.PMCSTATUS_ACTIVATING:
                            return String.Format("{0} {1}", SystemInfoBindingClass.Instance.NamingPMCStr, SystemInfoBindingClass.Instance.IsGermanLanguage? "Aktivierend" : "Activating");
                        case PMCLIB.PMCSTATUS.PMCSTATUS_BOOTUP:
                            return String.Format("{0} {1}", SystemInfoBindingClass.Instance.NamingPMCStr, SystemInfoBindingClass.Instance.IsGermanLanguage? "Hochfahren..." : "Booting up...");
                        case PMCLIB.PMCSTATUS.PMCSTATUS_DEACTIVATING:
                            return String.Format("{0} {1}", SystemInfoBindingClass.Instance.NamingPMCStr, SystemInfoBindingClass.Instance.IsGermanLanguage? "Deaktivieren..." : "Deactivating...");
                        case PMCLIB.PMCSTATUS.PMCSTATUS_ERROR:
                            // The base text is "<name> Error" or "<name> Fehler"; the decoding
                            // below only appends detail to it, so a code that matches no group
                            // leaves just this base text.
                            string errorMsg = SystemInfoBindingClass.Instance.IsGermanLanguage? String.Format("{0} Fehler", SystemInfoBindingClass.Instance.NamingPMCStr) : String.Format("{0} Error", SystemInfoBindingClass.Instance.NamingPMCStr);
                            try
                            {
                                // Bits 24 to 30 hold the sub-system ID; the 7-bit mask drops bit
                                // 31, so even a negative code gives an ID from 0 to 127. Example:
                                // 0x02003005 gives 2.
                                int pmcSubId = (errorCode >> 24) & 0b01111111;

                                if (pmcSubId == (int)PMC_SUB_ID.PMC_SUB_ID_SYSTEM)
                                {
                                    // For system errors German text comes from the switch below,
                                    // while English text comes from the enum member's
                                    // DescriptionAttribute; an exception from that lookup is
                                    // caught below and shows the raw code instead.
                                    if (SystemInfoBindingClass.Instance.IsGermanLanguage)
                                    {
                                        // The whole code, sub-ID bits included, is cast to the
                                        // enum, so system error members must be defined with their
                                        // sub-ID bits set, unlike the flyway and XBot cases, which
                                        // mask out a field first.
                                        switch ((PMC_SUB_ERROR_SYSTEM)errorCode)
                                        {
                                            case PMC_SUB_ERROR_SYSTEM.PMC_SUB_ERROR_SYSTEM_PMNET:
                                                errorMsg += " | PMNET getrennt"; break;
                                            case PMC_SUB_ERROR_SYSTEM.PMC_SUB_ERROR_SYSTEM_MISMATCH_FLYWAY_VERSION:
                                                errorMsg += " | Die Flyway-Versionsnummer stimmt nicht überein"; break;
                                            case PMC_SUB_ERROR_SYSTEM.PMC_SUB_ERROR_SYSTEM_FLYWAY_INIT:
                                                errorMsg += " | Flyway-Startfehler"; break;
                                            case PMC_SUB_ERROR_SYSTEM.PMC_SUB_ERROR_SYSTEM_TOO_MANY_XBOTS:
                                                errorMsg += " | Mehr XBots identifiziert als Konfiguration"; break;
                                            case PMC_SUB_ERROR_SYSTEM.PMC_SUB_ERROR_SYSTEM_NO_XBOTS:
                                                errorMsg += " | Es wird kein XBot gefunden"; break;
                                            case PMC_SUB_ERROR_SYSTEM.PMC_SUB_ERROR_SYSTEM_POSITION_INVALID:
                                                errorMsg += " | Ungültige XBot-Position"; break;
                                            case PMC_SUB_ERROR_SYSTEM.PMC_SUB_ERROR_SYSTEM_XID_SCAN:
                                                errorMsg += " | XID-Scan-Fehler"; break;
                                            case PMC_SUB_ERROR_SYSTEM.PMC_SUB_ERROR_SYSTEM_FLYWAY_ACTIVATION:
                                                errorMsg += " | Flyway-Aktivierungsfehler"; break;
                                            case PMC_SUB_ERROR_SYSTEM.PMC_SUB_ERROR_SYSTEM_PMC_INIT:
                                                errorMsg += " | PMC-Startfehler"; break;
                                            case PMC_SUB_ERROR_SYSTEM.PMC_SUB_ERROR_SYSTEM_FLYWAY_CONFIG:
                                                errorMsg += " | Fehler bei der Flyway-Konfiguration"; break;
                                            case PMC_SUB_ERROR_SYSTEM.PMC_SUB_ERROR_SYSTEM_NOT_INIT_XBOT:
                                                errorMsg += " | XBot kann nicht identifiziert werden"; break;
                                            case PMC_SUB_ERROR_SYSTEM.PMC_SUB_ERROR_SYSTEM_ROTATION_LIMIT:
                                                errorMsg += " | Die XBot-Rotation liegt außerhalb des Limits"; break;
                                            case PMC_SUB_ERROR_SYSTEM.PMC_SUB_ERROR_SYSTEM_XBOT_ACTIVATION:
                                                errorMsg += " | XBot-Aktivierungsfehler"; break;
                                            case PMC_SUB_ERROR_SYSTEM.PMC_SUB_ERROR_SYSTEM_XID_PRE_ASSIGNED:
                                                errorMsg += " | Vorab zugewiesener XID-Fehler"; break;
                                            case PMC_SUB_ERROR_SYSTEM.PMC_SUB_ERROR_SYSTEM_EVENT_OVERFLOW:
                                                errorMsg += " | Ereignisüberlauf"; break;
                                            // An unlisted system code appends the decimal code in
                                            // parentheses, directly after the base text without
                                            // the " | " separator.
                                            default:
                                                errorMsg += string.Format("({0})", errorCode);
                                                break;
                                        }
                                    }
                                    else
                                        errorMsg += " | " + ((PMC_SUB_ERROR_SYSTEM)errorCode).GetAttributeOfType<DescriptionAttribute>().Description;
                                }
                                else if (pmcSubId == (int)PMC_SUB_ID.PMC_SUB_ID_FLYWAY)
                                {
                                    // Bits 12 to 23 give the flyway number and bits 0 to 11 the
                                    // error; example: low 24 bits 0x005007 give flyway 5, error 7.
                                    int flywayId = (errorCode >> 12) & 0b0111111111111;
                                    int errorId = (errorCode) & 0b0111111111111;

                                    if (SystemInfoBindingClass.Instance.IsGermanLanguage)
                                    {
                                        // Only the masked errorId is cast, so these enum members
                                        // hold plain error numbers without sub-ID or flyway bits.
                                        switch ((PMC_SUB_ERROR_FLYWAY)errorId)
                                        {
                                            case PMC_SUB_ERROR_FLYWAY.PMC_SUB_ERROR_FLYWAY_COM:
                                                errorMsg += string.Format(" | Flyway {0}: Einschalten des Flyway fehlgeschlagen", flywayId); break;
                                            case PMC_SUB_ERROR_FLYWAY.PMC_SUB_ERROR_FLYWAY_POWER:
                                                errorMsg += string.Format(" | Flyway {0}: Stromversorgungsfehler", flywayId); break;
                                            case PMC_SUB_ERROR_FLYWAY.PMC_SUB_ERROR_FLYWAY_PMNET:
                                                errorMsg += string.Format(" | Flyway {0}: PMNet-Fehler", flywayId); break;
                                            case PMC_SUB_ERROR_FLYWAY.PMC_SUB_ERROR_FLYWAY_CURR_MOTOR:
                                                errorMsg += string.Format(" | Flyway {0}: Motorwicklungsstrom überschreitet das Limit", flywayId); break;
                                            case PMC_SUB_ERROR_FLYWAY.PMC_SUB_ERROR_FLYWAY_CURR_12V:
                                                errorMsg += string.Format(" | Flyway {0}: Stromversorgung 12V Strom überschreitet das Limit", flywayId); break;
                                            case PMC_SUB_ERROR_FLYWAY.PMC_SUB_ERROR_FLYWAY_CURR_24V:
                                                errorMsg += string.Format(" | Flyway {0}: Stromversorgung 24V Strom überschreitet das Limit", flywayId); break;
                                            case PMC_SUB_ERROR_FLYWAY.PMC_SUB_ERROR_FLYWAY_VOLT_CPU_3:
                                                errorMsg += string.Format(" | Flyway {0}: CPU-Spannungsfehler 3", flywayId); break;
                                            case PMC_SUB_ERROR_FLYWAY.PMC_SUB_ERROR_FLYWAY_VOLT_CPU_2:
                                                errorMsg += string.Format(" | Flyway {0}: CPU-Spannungsfehler 2", flywayId); break;
                                            case PMC_SUB_ERROR_FLYWAY.PMC_SUB_ERROR_FLYWAY_VOLT_CPU_1:
                                                errorMsg += string.Format(" | Flyway {0}: CPU-Spannungsfehler 1", flywayId); break;
                                            case PMC_SUB_ERROR_FLYWAY.PMC_SUB_ERROR_FLYWAY_VOLT_UNDER_24V:
                                                errorMsg += string.Format(" | Flyway {0}: 24V Unterspannungsfehler", flywayId); break;
                                            case PMC_SUB_ERROR_FLYWAY.PMC_SUB_ERROR_FLYWAY_VOLT_OVER_24V:
                                                errorMsg += string.Format(" | Flyway {0}: 24V Überspannungsfehler", flywayId); break;
                                            case PMC_SUB_ERROR_FLYWAY.PMC_SUB_ERROR_FLYWAY_VOLT_UNDER_12V:
                                                errorMsg += string.Format(" | Flyway {0}: 12V Unterspannungsfehler", flywayId); break;
                                            case PMC_SUB_ERROR_FLYWAY.PMC_SUB_ERROR_FLYWAY_VOLT_OVER_12V:
                                                errorMsg += string.Format(" | Flyway {0}: 12V Überspannungsfehler", flywayId); break;
                                            case PMC_SUB_ERROR_FLYWAY.PMC_SUB_ERROR_FLYWAY_TEMP_UNDER_CPU:
                                                errorMsg += string.Format(" | Flyway {0}: CPU-Temperaturfehler", flywayId); break;
                                            case PMC_SUB_ERROR_FLYWAY.PMC_SUB_ERROR_FLYWAY_TEMP_UNDER_AMP:
                                                errorMsg += string.Format(" | Flyway {0}: Verstärker-Temperaturfehler", flywayId); break;
                                            case PMC_SUB_ERROR_FLYWAY.PMC_SUB_ERROR_FLYWAY_TEMP_UNDER_MOTOR:
                                                errorMsg += string.Format(" | Flyway {0}: Motor-Temperaturfehler", flywayId); break;
                                            case PMC_SUB_ERROR_FLYWAY.PMC_SUB_ERROR_FLYWAY_VOLT_UNDER_ANALOG_1P0:
                                                errorMsg += string.Format(" | Flyway {0}: Analog 1p0 Unterspannungsfehler", flywayId); break;
                                            case PMC_SUB_ERROR_FLYWAY.PMC_SUB_ERROR_FLYWAY_VOLT_OVER_ANALOG_1P0:
                                                errorMsg += string.Format(" | Flyway {0}: Analog 1p0 Überspannungsfehler", flywayId); break;
                                            case PMC_SUB_ERROR_FLYWAY.PMC_SUB_ERROR_FLYWAY_VOLT_UNDER_ANALOG_1P2:
                                                errorMsg += string.Format(" | Flyway {0}: Analog 1p2 Unterspannungsfehler", flywayId); break;
                                            case PMC_SUB_ERROR_FLYWAY.PMC_SUB_ERROR_FLYWAY_VOLT_OVER_ANALOG_1P2:
                                                errorMsg += string.Format(" | Flyway {0}: Analog 1p2 Überspannungsfehler", flywayId); break;
                                            case PMC_SUB_ERROR_FLYWAY.PMC_SUB_ERROR_FLYWAY_VOLT_UNDER_ANALOG_5P0:
                                                errorMsg += string.Format(" | Flyway {0}: Analog 5p0 Unterspannungsfehler", flywayId); break;
                                            case PMC_SUB_ERROR_FLYWAY.PMC_SUB_ERROR_FLYWAY_VOLT_OVER_ANALOG_5P0:
                                                errorMsg += string.Format(" | Flyway {0}: Analog 5p0 Überspannungsfehler", flywayId); break;
                                            case PMC_SUB_ERROR_FLYWAY.PMC_SUB_ERROR_FLYWAY_VOLT_UNDER_ANALOG_PLUS15:
                                                errorMsg += string.Format(" | Flyway {0}: Analog +15 Unterspannungsfehler", flywayId); break;
                                            case PMC_SUB_ERROR_FLYWAY.PMC_SUB_ERROR_FLYWAY_VOLT_OVER_ANALOG_PLUS15:
                                                errorMsg += string.Format(" | Flyway {0}: Analog +15 Überspannungsfehler", flywayId); break;
                                            case PMC_SUB_ERROR_FLYWAY.PMC_SUB_ERROR_FLYWAY_VOLT_UNDER_ANALOG_MINUS15:
                                                errorMsg += string.Format(" | Flyway {0}: Analog -15 Unterspannungsfehler", flywayId); break;
                                            case PMC_SUB_ERROR_FLYWAY.PMC_SUB_ERROR_FLYWAY_VOLT_OVER_ANALOG_MINUS15:
                                                errorMsg += string.Format(" | Flyway {0}: Analog -15 Überspannungsfehler", flywayId); break;
                                            // An unknown flyway error appends only the masked
                                            // errorId, not the flyway number.
                                            default:
                                                errorMsg += string.Format("({0})", errorId); break;
                                        }
                                    }
                                    else
                                        errorMsg += string.Format(" | Flyway {0}: {1}", flywayId, ((PMC_SUB_ERROR_FLYWAY)errorId).GetAttributeOfType<DescriptionAttribute>().Description);
                                }
                                else if (pmcSubId == (int)PMC_SUB_ID.PMC_SUB_ID_XBOT)
                                {
                                    // Bits 16 to 23 give the XBot number and bits 0 to 15 the
                                    // error; example: low 24 bits 0x030002 give XBot 3, error 2.
                                    int xbotId = (errorCode >> 16) & 0b011111111;
                                    int errorId = (errorCode) & 0b01111111111111111;

                                    if (SystemInfoBindingClass.Instance.IsGermanLanguage)
                                    {
                                        switch ((PMC_SUB_ERROR_XBOT)errorId)
                                        {
                                            case PMC_SUB_ERROR_XBOT.PMC_SUB_ERROR_XBOT_STATUS_ERROR:
                                                errorMsg += string.Format(" | XBot {0}: XBOT-Statusfehler", xbotId); break;
                                            case PMC_SUB_ERROR_XBOT.PMC_SUB_ERROR_XBOT_POSITION_ERROR:
                                                errorMsg += string.Format(" | XBot {0}: XBOT-Positionsfehler", xbotId); break;
                                            case PMC_SUB_ERROR_XBOT.PMC_SUB_ERROR_XBOT_TRACKING_ERROR_MOTION_TOO_LARGE:
                                                errorMsg += string.Format(" | XBot {0}: XBOT-Verfolgungsfehler in Bewegung", xbotId); break;
                                            case PMC_SUB_ERROR_XBOT.PMC_SUB_ERROR_XBOT_TRACKING_ERROR_STATIONARY_TOO_LARGE:
                                                errorMsg += string.Format(" | XBot {0}: XBOT-Verfolgungsfehler im Stillstand", xbotId); break;
                                            case PMC_SUB_ERROR_XBOT.PMC_SUB_ERROR_XBOT_ERROR_PATCHED:
                                                errorMsg += string.Format(" | XBot {0}: XBOT-Schwerwiegender Fehler", xbotId); break;
                                            case PMC_SUB_ERROR_XBOT.PMC_SUB_ERROR_XBOT_ERROR_MPADATA:
                                                errorMsg += string.Format(" | XBot {0}: XBOT-Bewegungsparameterfehler", xbotId); break;
                                            case PMC_SUB_ERROR_XBOT.PMC_SUB_ERROR_XBOT_DYNAMIC_PALE_OVERFLOW:
                                                errorMsg += string.Format(" | XBot {0}: Dynamischer Zaunüberlauf", xbotId); break;
                                            case PMC_SUB_ERROR_XBOT.PMC_SUB_ERROR_XBOT_ADAPTIVE_DMP_TRACE_NOT_STOPPED:
                                                errorMsg += string.Format(" | XBot {0}: Strombewegung abgebrochen", xbotId); break;
                                            // As with flyways, an unknown XBot error appends only
                                            // the masked errorId in parentheses.
                                            default:
                                                errorMsg += string.Format("({0})", errorId); break;
                                        }
                                    }
                                    else
                                        errorMsg += string.Format(" | XBot {0}: {1}", xbotId, ((PMC_SUB_ERROR_XBOT)errorId).GetAttributeOfType<DescriptionAttribute>().Description);
                                }
                            }
                            catch
                            {
                                // Any exception while decoding appends the full raw code to
                                // whatever text was built so far, so the error status still shows
                                // text instead of breaking the binding.
                                errorMsg += string.Format("({0})", errorCode);
                            }

                            // Every path of the error case returns here, after the try as well as
                            // after the catch.
                            return errorMsg;
                        case PMCLIB.PMCSTATUS.PMCSTATUS_ERROR_HANDLING:
                            return SystemInfoBindingClass.Instance.IsGermanLanguage ? String.Format("{0} Fehlerbehandlung", SystemInfoBindingClass.Instance.NamingPMCStr) : String.Format("{0} Error Handling...", SystemInfoBindingClass.Instance.NamingPMCStr);
                        case PMCLIB.PMCSTATUS.PMCSTATUS_OPERATIONAL:
                            return SystemInfoBindingClass.Instance.IsGermanLanguage ? String.Format("{0} Betriebsbereit", SystemInfoBindingClass.Instance.NamingPMCStr) : String.Format("{0} Operational", SystemInfoBindingClass.Instance.NamingPMCStr);
                        case PMCLIB.PMCSTATUS.PMCSTATUS_OFF:
                            return SystemInfoBindingClass.Instance.IsGermanLanguage ? String.Format("{0} Inaktiv", SystemInfoBindingClass.Instance.NamingPMCStr) : String.Format("{0} Inactive", SystemInfoBindingClass.Instance.NamingPMCStr);
                        case PMCLIB.PMCSTATUS.PMCSTATUS_OPERATIONAL_INTELLIGENT:
                            return SystemInfoBindingClass.Instance.IsGermanLanguage ? String.Format("{0} Operative, intelligente Steuerung", SystemInfoBindingClass.Instance.NamingPMCStr) : String.Format("{0} Operational, Intelligent Control", SystemInfoBindingClass.Instance.NamingPMCStr);
                        case PMCLIB.PMCSTATUS.PMCSTATUS_SERVICE:
                            // "Service" is used in both languages, so this case does not read the
                            // language flag.
                            return String.Format("{0} Service", SystemInfoBindingClass.Instance.NamingPMCStr);
                        case PMCLIB.PMCSTATUS.PMCSTATUS_START_DISCOVERY:
                            return SystemInfoBindingClass.Instance.IsGermanLanguage ? String.Format("{0} Entdeckung", SystemInfoBindingClass.Instance.NamingPMCStr) : String.Format("{0} Discovery", SystemInfoBindingClass.Instance.NamingPMCStr);
                        default:
                            break;
                    }
                    // Statuses not listed return English "Unknown" regardless of the language
                    // setting and without the name prefix.
                    return "Unknown";
                }
            }
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Shows connection text for the address bound as value[0]; any string, even an empty one,
    /// counts as connected.
    /// </summary>
    public class IPConnectionTextConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-string value[0] selects the disconnected text, so clearing the bound
            // address is enough to show the disconnected state.
            if (value[0] is string ipAddress)
            {
                if (SystemInfoBindingClass.Instance.IsGermanLanguage)
                    return "Verbinden mit " + ipAddress;
                else
                    return "Connected to " + ipAddress;
            }
            else
            {
                if (SystemInfoBindingClass.Instance.IsGermanLanguage)
                    return "Entfernt";
                else
                    return "Disconnected";
            }
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public partial class AxisToLinearAxisConverter : IValueConverter
    {
    }

    /// <summary>
    /// Builds a Thickness in millimetres that centres a single flyway inside the layout range, from
    /// ranges given in metres.
    /// </summary>
    public class LayoutGapMarginConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            // Inputs in order: layout X and Y range, left and bottom range (all double, metres)
            // and a SingleFlywayLayoutVM; any mismatch returns null.
            if (value[0] is double layoutRangeX)
            {
                if (value[1] is double layoutRangeY)
                {
                    if (value[2] is double leftRangeM)
                    {
                        if (value[3] is double bottomRangeM)
                        {
                            if (value[4] is SingleFlywayLayoutVM singleFlywayLayoutVM)
                            {
                                // The surplus of the layout over the flyway is converted to mm and
                                // rounded to 0.1 mm to remove floating-point noise: 0.96 - 0.72
                                // gives about 239.99999 mm before rounding, and 240.0 after it.
                                double layoutRangeMmX = Math.Round((layoutRangeX - singleFlywayLayoutVM.FlywayXRangeM) * 1000, 1);
                                double layoutRangeMmY = Math.Round((layoutRangeY - singleFlywayLayoutVM.FlywayYRangeM) * 1000, 1);

                                // Thickness order is left, top, right, bottom: the Y surplus goes
                                // on top and the X surplus on the right, each halved, while left
                                // and bottom come from their own ranges, halved and not rounded.
                                // Example: leftRangeM 0.1 gives a left margin of 50.
                                return new Thickness(
                                    leftRangeM * 1000 / 2,
                                    layoutRangeMmY / 2,
                                    layoutRangeMmX / 2,
                                    bottomRangeM * 1000 / 2);
                            }
                        }
                    }
                }
            }

            // Null here leaves the target without a value instead of a zero margin.
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
    /// <summary>
    /// Shows two uint halves of a global ID as eight dash-separated hex bytes and parses that text
    /// back into the two halves.
    /// </summary>
    public class GlobalIDConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a string target and exactly two values are accepted; anything else yields null.
            if (targetType != typeof(string))
                return null;
            if (value == null || (value?.Length != 2))
                return null;
            if (value[0] is uint macPart1)
            {
                if (value[1] is uint macPart2)
                {
                    var mac = new Byte[8];
                    // BitConverter returns the bytes in host order, and reversing them puts the
                    // most significant byte first, so the text reads like the hex value of each
                    // half.
                    var macPart1Bytes = BitConverter.GetBytes(macPart1);
                    Array.Reverse(macPart1Bytes);
                    var macPart2Bytes = BitConverter.GetBytes(macPart2);
                    Array.Reverse(macPart2Bytes);

                    System.Buffer.BlockCopy(macPart1Bytes, 0, mac, 0, 4);
                    System.Buffer.BlockCopy(macPart2Bytes, 0, mac, 4, 4);

                    // Example: macPart1 0x01020304 and macPart2 0x0A0B0C0D give
                    // "01-02-03-04-0A-0B-0C-0D", which is 23 characters.
                    return BitConverter.ToString(mac);
                }
            }

            return null;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Both targets must be UInt32; a targetType array with fewer than two entries
                // throws and ends in the catch, which returns null.
                if (targetType[0] != typeof(UInt32) || targetType[1] != typeof(UInt32))
                    return null;
                // 6 * 4 - 1 is 23, the length of eight two-digit hex bytes joined by seven dashes,
                // the same shape that Convert produces.
                if (!(value is string strGlobalID) || (strGlobalID.Length != (6 * 4 - 1)))
                    return null;

                // Convert.ToByte with base 16 throws on a part that is not hex; too few parts make
                // the BlockCopy calls below throw; both cases end in the catch.
                var mac = strGlobalID.Split('-').Select(str => { return System.Convert.ToByte(str, 16); }).ToArray();
                var macPart1Bytes = new Byte[4];
                var macPart2Bytes = new Byte[4];
                System.Buffer.BlockCopy(mac, 0, macPart1Bytes, 0, 4);
                System.Buffer.BlockCopy(mac, 4, macPart2Bytes, 0, 4);

                // The byte reversal undoes the one done in Convert, so a round trip gives back the
                // original uint values.
                Array.Reverse(macPart1Bytes);
                Array.Reverse(macPart2Bytes);

                return new object[] { BitConverter.ToUInt32(macPart1Bytes, 0), BitConverter.ToUInt32(macPart2Bytes, 0) };
            }
            catch
            {

            }
            // Returning null from ConvertBack after any failure means the source halves are not
            // updated from invalid text.
            return null;
        }
    }

    /// <summary>
    /// Converts between an int XBot value and the matching XBot object from the list for
    /// PMCConstants.SystemSeries, for bindings that need the object, such as a selection.
    /// </summary>
    public class XBotValueToNonOrientXBotObjectConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if(value is Int32 xBotValue)
            {
                // The object is only returned when the target type is exactly Object; any other
                // target type gives null.
                if (targetType == typeof(Object))
                {
                    // FirstOrDefault gives null when no XBot in the series list has this value,
                    // and the first match when several do.
                    return XBot.GetNonOrientXBotForSeries(PMCConstants.SystemSeries).FirstOrDefault(x => x.Value == xBotValue);
                }
            }
            return null;
        }

        /// <summary>
        /// The reverse direction writes back the XBot's Value, but only when the source type is
        /// int; any other type or value gives null.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if(value is XBot xbot)
            {
                if(targetType == typeof(int))
                {
                    return xbot.Value;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// True when the list of XBot values (values[1]) holds the XBot (values[0]); values[2], the list's Count, only
    /// makes the binding update when the list changes.
    /// </summary>
    public class XBotInListConverter : IMultiValueConverter
    {
        /// <summary>
        /// Returns a boxed bool; values[2] is never read, and a missing XBot, a list that is not an
        /// ICollection&lt;int&gt; (for example a plain IEnumerable&lt;int&gt;) or a missing value
        /// all give false.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return values[0] is XBot xbot && values[1] is System.Collections.Generic.ICollection<int> list && list.Contains(xbot.Value);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Membership cannot be set through the binding, so any write-back attempt throws.
            throw new NotSupportedException();
        }
    }
}
