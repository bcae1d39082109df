/*
 * Holds one table that maps each validation command to the value type, lower limit, upper limit
 * and display name its input text is checked against, and offers two ways to run a check against
 * it. The static constructor fills the table once, before the class is first used, so both methods
 * work on the same complete set of entries. CheckValidity looks up an entry, lets that entry's own
 * CheckValidity process the text, and converts the result to the entry's data type, passing any
 * exception to the caller. IsInputValid runs the same entry check but turns exceptions into a
 * false result plus a message, so callers can validate without a try block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PMCLIB;

namespace RALVEVIK
{
    /// <summary>
    /// Implements dictionary for validation command's data type and limit
    /// </summary>
    internal static class ParameterLimitsNew
    {
        /// <summary>
        /// Dictionary of data type and limits for each validation command
        /// </summary>
        public static Dictionary<VALIDATIONCMDS, ValidationDataInfo> ParamLimitDictionary;

        /// <summary>
        /// Static constructor to create dictionary
        /// </summary>
        static ParameterLimitsNew()
        {
            // The runtime runs this constructor once, before the first access to any member of the
            // class; if any Add below throws, the class cannot be initialised and every later use
            // of it fails with a TypeInitializationException.
            ParamLimitDictionary = new Dictionary<VALIDATIONCMDS, ValidationDataInfo>();
            // Each entry passes the data type, lower limit, upper limit and display name to
            // ValidationDataInfo, and Dictionary.Add throws on a repeated key, so each
            // VALIDATIONCMDS value may appear only once in this constructor; here byte.MaxValue
            // makes the upper limit 255 although the value is held as an int.
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKSTEREOTYPEID,
                new ValidationDataInfo(typeof(int), 0, byte.MaxValue, "Stereotype ID"));
            // An upper limit of int.MaxValue leaves only the lower limit of 0 to restrict the
            // value, which is the pattern used by most of the ID, operation and option entries
            // below.
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKPERFORMANCELEVEL,
                new ValidationDataInfo(typeof(int), 0, int.MaxValue, "Performance Level"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKMOVERTYPE,
                new ValidationDataInfo(typeof(int), 0, int.MaxValue, "Mover Type"));
            // Double entries take the same form; with Double.MaxValue as the upper limit, only the
            // lower limit of 0 restricts the payload mass.
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKSTEREOTYPEMASSKG, new ValidationDataInfo(typeof(Double), 0, Double.MaxValue, "Payload Mass"));
            // Unlike most double entries, emergency deceleration has a finite upper limit of 20.
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKEMERGENCYDECELERATION, new ValidationDataInfo(typeof(Double), 0, 20, "Emergency Deceleration"));
            // The +X extension is limited from 0.0 upward, while the -X entry below mirrors it
            // with Double.MinValue to 0.0, so the negative side is given as a value in the
            // non-positive range rather than as a positive length; the Y pair follows the same
            // scheme.
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKSTEREOTYPEPAYLOADEXTPOSXMM, new ValidationDataInfo(typeof(Double), 0.0, Double.MaxValue, "Payload Extension in +X"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKSTEREOTYPEPAYLOADEXTNEGXMM, new ValidationDataInfo(typeof(Double), Double.MinValue, 0.0, "Payload Extension in -X"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKSTEREOTYPEPAYLOADEXTPOSYMM, new ValidationDataInfo(typeof(Double), 0.0, Double.MaxValue, "Payload Extension in +Y"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKSTEREOTYPEPAYLOADEXTNEGYMM, new ValidationDataInfo(typeof(Double), Double.MinValue, 0.0, "Payload Extension in -Y"));
            // Centre of gravity coordinates use the full double range on both sides, so the limits
            // exclude no double value.
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKSTEREOTYPECGXMM, new ValidationDataInfo(typeof(Double), Double.MinValue, Double.MaxValue, "Center of Gravity X"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKSTEREOTYPECGYMM, new ValidationDataInfo(typeof(Double), Double.MinValue, Double.MaxValue, "Center of Gravity Y"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKSTEREOTYPECGZMM, new ValidationDataInfo(typeof(Double), Double.MinValue, Double.MaxValue, "Center of Gravity Z"));
            // Both limits come from the members of ASSIGNSTEREOTYPEOPTION when this constructor
            // runs: Cast<int> unboxes each enum value to its integer, and Min and Max pick the
            // smallest and largest, so adding a member to the enum widens this range without
            // editing this line; a value lying between two members' numbers still falls inside the
            // range.
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKASSIGNSTEREOTYPEOPTION, new ValidationDataInfo(typeof(int),
                Enum.GetValues(typeof(ASSIGNSTEREOTYPEOPTION)).Cast<int>().Min(), Enum.GetValues(typeof(ASSIGNSTEREOTYPEOPTION)).Cast<int>().Max(), "Assign Stereotype Option"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKLAYOUTFLYWAYGAPXPOSMM,
                new ValidationDataInfo(typeof(double), 0.00, Double.MaxValue, "Flyway Gap X Position"));
            // Edge lengths are ints with limits 1 and 200, so zero lies below the range, unlike
            // the flyway gap entry above, which starts at 0.00.
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKLAYOUTXEDGELENGTH,
                new ValidationDataInfo(typeof(int), 1, 200, "Flyway X Edge Length"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKLAYOUTYEDGELENGTH,
                new ValidationDataInfo(typeof(int), 1, 200, "Flyway Y Edge Length"));
            // The lower limit is fixed at 0 and only the upper limit follows the largest
            // FEEDBACKOPTION member, unlike the assign stereotype option entry, which also takes
            // the enum's minimum.
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKSTATUSFEEDBACKOPTION,
                new ValidationDataInfo(typeof(int), 0, Enum.GetValues(typeof(FEEDBACKOPTION)).Cast<int>().Max(), "Status Feedback Option"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKXORIGIN,
                new ValidationDataInfo(typeof(double), double.MinValue, double.MaxValue, "Flyway X Origin Offset"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKYORIGIN,
                new ValidationDataInfo(typeof(double), double.MinValue, double.MaxValue, "Flyway Y Origin Offset"));
            // Origin rotation type is limited to the four integers 0 through 3.
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKORIGINROTATION,
                new ValidationDataInfo(typeof(int), 0, 3, "Flyway Origin Rotation Type"));
            // Border IDs run from 1 to 12, while the zone ID entry below starts at 0 and stops at
            // 235.
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKBORDERID,
                new ValidationDataInfo(typeof(int), 1, 12, "Border ID"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKZONEID,
                new ValidationDataInfo(typeof(int), 0, 235, "Zone ID"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKZONESTATE,
                new ValidationDataInfo(typeof(int), 0, int.MaxValue, "Zone State"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKZONEOPERATION,
                new ValidationDataInfo(typeof(int), 0, int.MaxValue, "Zone Operation"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKFENCEOPERATION,
                new ValidationDataInfo(typeof(int), 0, int.MaxValue, "Fence Operation"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKZONESPEEDOVERRIDE,
                new ValidationDataInfo(typeof(double), 0, 2, "Max Acceleration"));
            // This override starts at 0.001, while the entry above starts at 0; both have an upper
            // limit of 2.
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKZONEACCELOVERRIDE,
                new ValidationDataInfo(typeof(double), 0.001, 2, "Max Speed"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKQUEUEID,
                new ValidationDataInfo(typeof(int), 0, int.MaxValue, "Queue ID"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKQUEUEOPERATION,
                new ValidationDataInfo(typeof(int), 0, int.MaxValue, "Queue Operation"));
            // The queue and road rectangle edges carry double limits, with the left and bottom
            // edges spanning the full double range.
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKLEFTXMM,
                new ValidationDataInfo(typeof(double), double.MinValue, double.MaxValue, "Queue Left X Position"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKBOTTOMYMM,
                new ValidationDataInfo(typeof(double), double.MinValue, double.MaxValue, "Queue Bottom Y Position"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKRIGHTXMM,
                new ValidationDataInfo(typeof(double), double.MinValue, Int32.MaxValue, "Queue Right X Position"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKTOPYMM,
                new ValidationDataInfo(typeof(double), double.MinValue, Int32.MaxValue, "Queue Top Y Position"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKQUEUEENTRY,
                new ValidationDataInfo(typeof(int), 0, int.MaxValue, "Queue Entry Option"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKQUEUEEXIT,
                new ValidationDataInfo(typeof(int), 0, int.MaxValue, "Queue Exit Option"));
            // XBot sizes are limited from 0.000 upward with no finite upper limit.
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKXBOTSIZEXMM,
                new ValidationDataInfo(typeof(double), 0.000, double.MaxValue, "XBot Size X"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKXBOTSIZEYMM,
                new ValidationDataInfo(typeof(double), 0.000, double.MaxValue, "XBot Size Y"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKROADID,
                new ValidationDataInfo(typeof(int), 0, int.MaxValue, "Road ID"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKROADOPERATION,
                new ValidationDataInfo(typeof(int), 0, int.MaxValue, "Road Operation"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKROADLEFTXMM,
                new ValidationDataInfo(typeof(double), double.MinValue, double.MaxValue, "Road Left X Position"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKROADBOTTOMYMM,
                new ValidationDataInfo(typeof(double), double.MinValue, double.MaxValue, "Road Bottom Y Position"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKROADRIGHTXMM,
                new ValidationDataInfo(typeof(double), double.MinValue, Int32.MaxValue, "Road Right X Position"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKROADTOPYMM,
                new ValidationDataInfo(typeof(double), double.MinValue, Int32.MaxValue, "Road Top Y Position"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKROADORIENTATION,
                new ValidationDataInfo(typeof(int), 0, int.MaxValue, "Road Orientation"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKROADDIRECTION,
                new ValidationDataInfo(typeof(int), 0, int.MaxValue, "Road Direction"));
            // Space index starts at 1, unlike the surrounding road and space entries, which start
            // at 0.
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKSPACEINDEX,
                new ValidationDataInfo(typeof(int), 1, int.MaxValue, "Space Index"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKSPACETYPE,
                new ValidationDataInfo(typeof(int), 0, int.MaxValue, "Space Type"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKALZONEID,
                new ValidationDataInfo(typeof(int), 0, int.MaxValue, "Auto Load Zone ID"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKALZONEOPERATION,
                new ValidationDataInfo(typeof(int), 0, int.MaxValue, "Auto Load Zone Operation"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKALZONEUNLOADMODE,
                new ValidationDataInfo(typeof(int), 0, int.MaxValue, "Auto Load Zone Unload Mode"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKALZONETYPE,
                new ValidationDataInfo(typeof(int), 0, int.MaxValue, "Auto Load Zone Type"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKALZONEXMM,
                new ValidationDataInfo(typeof(double), double.MinValue, double.MaxValue, "Auto Load Zone Boundary X Position"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKALZONEYMM,
                new ValidationDataInfo(typeof(double), double.MinValue, double.MaxValue, "Auto Load Zone Boundary Y Position"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKALZONELENGTHMM,
                new ValidationDataInfo(typeof(double), double.MinValue, double.MaxValue, "Auto Load Zone Length"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKALZONEWIDTHMM,
                new ValidationDataInfo(typeof(double), double.MinValue, double.MaxValue, "Auto Load Zone Width"));
            // One of the few finite ranges here with a negative lower limit: -0.5 up to 10.
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKALMAXHEIGHT,
                new ValidationDataInfo(typeof(double), -0.5, 10, "Auto Loading Zone Max Detection Height"));
            // G-code IDs run from 1 to 64.
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKGCODEID,
                new ValidationDataInfo(typeof(int), 1, 64, "G-Code ID"));
            // This is the only entry typed as string; its limits 0 and 200000 are numbers, so how
            // they apply to the text is decided inside ValidationDataInfo, and the static
            // CheckValidity below converts this entry's result to string.
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKGCODEFILELENGTH,
                new ValidationDataInfo(typeof(string), 0, 200000, "G-code Text"));
            // From here many limits are read from ParameterLimits constants when this constructor
            // runs, so editing those constants changes these entries without touching this file.
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKMAXACCEL,
                new ValidationDataInfo(typeof(double), ParameterLimits.MinAccel, ParameterLimits.MaxAccel, "Max Acceleration"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKMAXSPEED,
                new ValidationDataInfo(typeof(double), ParameterLimits.MinXYSpeed, ParameterLimits.MaxXYSpeed, "Max Speed"));
            // Ending speed shares the upper limit of the max speed entry but starts at 0 rather
            // than at ParameterLimits.MinXYSpeed.
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKENDSPEED,
                new ValidationDataInfo(typeof(double), 0, ParameterLimits.MaxXYSpeed, "Ending Speed"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKMAXZSPEED,
                new ValidationDataInfo(typeof(double), ParameterLimits.MinZSpeed, ParameterLimits.MaxZSpeed, "Max Z Speed"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKMAXRXYSPEED,
                new ValidationDataInfo(typeof(double), ParameterLimits.MinRXYSpeed, ParameterLimits.MaxRXYSpeed, "Max Tilt Speed"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKMAXRZSPEED,
                new ValidationDataInfo(typeof(double), ParameterLimits.MinRZSpeed, ParameterLimits.MaxRZSpeed, "Max Rotation Speed"));
            // The four XBot ID entries differ only in their limits, 0 to 255, 1 to 255, 1 to 99
            // and 0 to 99, so the command a caller chooses decides whether 0 and IDs above 99 fall
            // inside the range.
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKXBOTID,
                new ValidationDataInfo(typeof(int), 0, 255, "XBot / Macro ID"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKXBOTIDSTRICT,
                new ValidationDataInfo(typeof(int), 1, 255, "XBot / Macro ID"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKXBOTIDREAL,
                new ValidationDataInfo(typeof(int), 1, 99, "XBot ID"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKXBOTIDREALWITHZERO,
                new ValidationDataInfo(typeof(int), 0, 99, "XBot ID"));
            // The two flyway ID entries share the upper limit ParameterLimits.MaxFlywayID and
            // differ only in whether 0 lies inside the range.
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKFLYWAYID,
                new ValidationDataInfo(typeof(int), 1, ParameterLimits.MaxFlywayID, "Flyway ID"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKFLYWAYIDWITHZERO,
                new ValidationDataInfo(typeof(int), 0, ParameterLimits.MaxFlywayID, "Flyway ID"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKMACROID,
                new ValidationDataInfo(typeof(int), ParameterLimits.MinMacroID, ParameterLimits.MaxMacroID, "Macro ID"));
            // The three jerk limit entries are ints with separate fixed ranges: 50 to 5000, 10 to
            // 500 for Rx and Ry, and 10 to 30000 for Rz.
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKJERKLIMIT,
                new ValidationDataInfo(typeof(int), 50, 5000, "Jerk Limit"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKJERKLIMITFORRXRY,
                new ValidationDataInfo(typeof(int), 10, 500, "Rx and Ry Jerk Limit"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKJERKLIMITFORRZ,
                new ValidationDataInfo(typeof(int), 10, 30000, "Rz Jerk Limit"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKCMDLABEL,
                new ValidationDataInfo(typeof(int), ParameterLimits.MinCommandLabel, ParameterLimits.MaxCommandLabel, "Command label"));
            // Motion mode allows only the two integers 0 and 1.
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKMOTIONMODE,
                new ValidationDataInfo(typeof(int), 0, 1, "Motion type"));
            // CHECKDOUBLE and CHECKINT span the full range of their type and carry the display
            // name "this", so their limits exclude no value of that type.
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKDOUBLE,
                new ValidationDataInfo(typeof(double), double.MinValue, double.MaxValue, "this"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKINT,
                new ValidationDataInfo(typeof(int), int.MinValue, int.MaxValue, "this"));
            // Number of XBots runs from 0 to 250, while the CHECKXBOTNUMBER entry further down
            // starts at 1 and has no finite upper limit.
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKNUMBEROFXBOT,
                new ValidationDataInfo(typeof(int), 0, 250, "Number of XBots")); 
            // The axis rotation and rotation angle entries are both limited from 0.0 to 180.0,
            // while the semi-axis and eccentricity entries only have a lower limit of 0.0.
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKELLIPSEAXISROTATION,
                new ValidationDataInfo(typeof(double), 0.0, 180.0, "Ellipse Motion Axis Rotation"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKELLIPSECENTER,
                new ValidationDataInfo(typeof(double), double.MinValue, double.MaxValue, "Ellipse Motion Center Co-ord"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKELLIPSESEMIAXIS,
                new ValidationDataInfo(typeof(double), 0.0, double.MaxValue, "Ellipse Motion Semi-Axis"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKELLIPSEROTATIONANGLE,
                new ValidationDataInfo(typeof(double), 0.0, 180.0, "Ellipse Motion Rotation Angle"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKELLIPSEECCENTRICITY,
                new ValidationDataInfo(typeof(double), 0.0, double.MaxValue, "Ellipse Motion Eccentricity"));
            // Motion axis is limited to the six integers 0 through 5.
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKMOTIONAXIS,
                new ValidationDataInfo(typeof(int), 0, 5, "Motion Axis"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKTARGETPOSITION,
                new ValidationDataInfo(typeof(double), double.MinValue, double.MaxValue, "Target Position"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKROTATIONUNIT,
                new ValidationDataInfo(typeof(Double), 0, 1, "Rotation Unit"));
            // As with the feedback option entry, the lower limit is fixed at 0 and the upper limit
            // is the largest RECOVERXBOTMODE member; the option entry below does the same with
            // RECOVERXBOTOPTIONS.
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKRECOVERXBOTMODE,
                new ValidationDataInfo(typeof(int), 0, Enum.GetValues(typeof(RECOVERXBOTMODE)).Cast<int>().Max(), "Recover Accident Xbot Mode"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKRECOVERXBOTOPTION,
                new ValidationDataInfo(typeof(int), 0, Enum.GetValues(typeof(RECOVERXBOTOPTIONS)).Cast<int>().Max(), "Recover Accident Xbot Option"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKXIDSTATIONID,
                new ValidationDataInfo(typeof(int), 0, 200, "XID Station ID"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKXBOTNUMBER,
                new ValidationDataInfo(typeof(int), 1, int.MaxValue, "Number of XBot"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKFUNCTIONID,
                new ValidationDataInfo(typeof(int), 1, int.MaxValue, "Function ID"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKNUMBEROFCOMMANDS,
               new ValidationDataInfo(typeof(int), 1, int.MaxValue, "Number of Commands"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKSECTORID,
               new ValidationDataInfo(typeof(int), 1, 50, "Sector ID"));
            // Weighing time is a double from 0.02 to 10, so zero lies below the range.
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKWEIGHINGTIME,
               new ValidationDataInfo(typeof(double), 0.02, 10, "Weighing Time"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKTRACEDURATION,
               new ValidationDataInfo(typeof(int), 1, int.MaxValue, "Trace Duration"));
            // Like the assign stereotype option entry, both limits follow the smallest and largest
            // ASYNCOPTIONS members.
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKASYNCMOTIONOPTION, new ValidationDataInfo(typeof(int),
                Enum.GetValues(typeof(ASYNCOPTIONS)).Cast<int>().Min(), Enum.GetValues(typeof(ASYNCOPTIONS)).Cast<int>().Max(), "Async Motion Option"));
            // The Z height limit takes its bounds from ConfigurationLimits rather than from
            // ParameterLimits.
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKZLIMITFORZONE,
                new ValidationDataInfo(typeof(Double), ConfigurationLimits.MinDefaultZHeightmm, ConfigurationLimits.MaxDefaultZHeightmm, "Z Height Limit for Zone"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKDIGITALOUTPUTID,
                new ValidationDataInfo(typeof(int), ParameterLimits.MinDigitalOutputID, ParameterLimits.MaxDigitalOutputID, "Digital Output ID"));
            // Entries typed as float pass float.MinValue and float.MaxValue as their limits, and
            // the static CheckValidity converts their result to Single.
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKDISPLACEMENTTHRESHOLDMM,
                new ValidationDataInfo(typeof(float), float.MinValue, float.MaxValue, "Displacement Threshold"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKLINEARAX,
                new ValidationDataInfo(typeof(float), float.MinValue, float.MaxValue, "A Parameter"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKLINEARBY,
                new ValidationDataInfo(typeof(float), float.MinValue, float.MaxValue, "B Parameter"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKFORCETHRESHOLD,
                new ValidationDataInfo(typeof(float), float.MinValue, float.MaxValue, "Force Threshold"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKNUMBEROFGRID,
                new ValidationDataInfo(typeof(int), 1, 400, "Number of Grid"));
            // The limits 2 and 800 are exactly twice the 1 and 400 of the entry above.
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKNUMBEROFGRID120,
                new ValidationDataInfo(typeof(int), 2, 800, "Number of Grid"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKARCANGLE,
               new ValidationDataInfo(typeof(double), 0, double.MaxValue, "Arc Angle"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKSPINDURATION,
               new ValidationDataInfo(typeof(float), 0, float.MaxValue, "Spin Duration"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKANGULARSPEED,
               new ValidationDataInfo(typeof(float), float.MinValue, float.MaxValue, "Angular Speed"));
            // A lower limit of 1e-5 keeps zero below the range while still allowing very small
            // accelerations.
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKANGULARACCELERATION,
               new ValidationDataInfo(typeof(float), 1e-5, float.MaxValue, "Angular Acceleration"));
            // The layout sector ID starts at 0, while CHECKSECTORID above starts at 1; both stop
            // at 50.
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKSECTORIDFORLAYOUT,
                new ValidationDataInfo(typeof(int), 0, 50, "Sector ID"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKCORNERRADIUS,
                new ValidationDataInfo(typeof(double), 0, double.MaxValue, "Corner Radius"));
            // Radius and angle share the same ParameterLimits bounds, so changing MinAngleOrRadius
            // or MaxAngleOrRadius affects both entries.
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKRADIUS,
                new ValidationDataInfo(typeof(double), ParameterLimits.MinAngleOrRadius, ParameterLimits.MaxAngleOrRadius, "Radius"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKANGLE,
                new ValidationDataInfo(typeof(double), ParameterLimits.MinAngleOrRadius, ParameterLimits.MaxAngleOrRadius, "Angle"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKWAITDELAYMS,
                new ValidationDataInfo(typeof(int), 0, ParameterLimits.MaxWaitUntilDelayMS, "Delay Time"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKCHANNELID,
                new ValidationDataInfo(typeof(int), 1, ParameterLimits.MaxDIChannelID, "Channel ID"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKDELAYTIMESECOND,
                new ValidationDataInfo(typeof(float), 0, float.MaxValue, "Delay Time"));
            // Station IDs run from 1 to 65535, while bay IDs below run from 0 to 50.
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKSTATIONID,
                new ValidationDataInfo(typeof(int), 1, 65535, "Station ID"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKBAYID,
                new ValidationDataInfo(typeof(int), 0, 50, "Bay ID"));
            // Force and torque take both limits from ParameterLimits constants.
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKFORCE,
                new ValidationDataInfo(typeof(double), ParameterLimits.MinForce, ParameterLimits.MaxForce, "Force"));
            ParamLimitDictionary.Add(VALIDATIONCMDS.CHECKTORQUE,
                new ValidationDataInfo(typeof(double), ParameterLimits.MinTorque, ParameterLimits.MaxTorque, "Toque"));
        }

        /// <summary>
        /// Checks data validity and returns the value as objecct
        /// </summary>
        /// <param name="validationIndex">Check validity command</param>
        /// <param name="value">Text to be validated</param>
        public static object CheckValidity(VALIDATIONCMDS validationIndex, string value)
        {
            // This method reports failure by throwing rather than by a status: anything the
            // entry's CheckValidity or the conversion throws reaches the caller unchanged.
            ValidationDataInfo dataInfo;
            ParamLimitDictionary.TryGetValue(validationIndex, out dataInfo);
            // Convert.ChangeType returns an object of the entry's DataType, so a CHECKXBOTID
            // result comes back as a boxed Int32 and a CHECKLINEARAX result as a boxed Single, and
            // the caller can unbox it to that exact type.
            return Convert.ChangeType(dataInfo.CheckValidity(value), dataInfo.DataType);
        }

        /// <summary>
        /// Validates the input string
        /// </summary>
        /// <param name="validationIndex">Command to use for validation</param>
        /// <param name="value">Input string to validate</param>
        /// <param name="errorMessage">Output error message</param>
        /// <returns>Returns true if the validation is successful, false otherwise</returns>
        public static bool IsInputValid(VALIDATIONCMDS validationIndex, string value, out string errorMessage)
        {
            // The whole lookup and check sit inside try, so this method reports failure through
            // its return value and errorMessage instead of throwing.
            try
            {
                ValidationDataInfo checkInfo;
                ParamLimitDictionary.TryGetValue(validationIndex, out checkInfo);
                // The checked value is discarded; only whether this call throws decides the
                // result.
                checkInfo.CheckValidity(value);

                // An out parameter must be assigned on every path, so success also sets
                // errorMessage, here to an empty string.
                errorMessage = string.Empty;
                return true;
            }
            catch (ArgumentNullException)
            {
                // This catch must come before the general one, which would otherwise take it; an
                // ArgumentNullException gives false with an empty message, so a false result does
                // not always come with text.
                errorMessage = string.Empty;
                return false;
            }
            catch (Exception ex)
            {
                // Any other exception supplies its Message as the error text; if it is an
                // InvalidInputDataException, its Message override returns the string passed to its
                // constructor.
                errorMessage = ex.Message;
                return false;
            }
        }
    }
}
