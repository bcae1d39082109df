/*
 * View model for a rectangular zone border on the display, built from bottom-left and top-right
 * corners plus the controller's zone status. AssignZoneInfo maps the zone state to fenced,
 * deactivated and error flags and stores the position, size and speed factors. It also handles
 * zones whose width or height is under 1 as vertical or horizontal lines. The constructor calls
 * it, and it can be called again to refresh the same object in place, with SetField notifying
 * bindings of each change.
 */
using NORDATIX;
using PMCLIB;
using System;
using System.Windows;
namespace NORDATIX
{
    public class RectangleBorderDispViewModel : OtherGuiDisplayVMBase
    {
        private double height;
        public double Height
        {
            get { return height; }

            private set
            {
                SetField(ref height, value, nameof(Height));
            }
        }

        private double width;
        public double Width
        {
            get => width;
            private set
            {
                SetField(ref width, value, nameof(Width));
            }
        }

        private bool isDeactivated;
        public bool IsDeactivated
        {
            get => isDeactivated; set
            {
                SetField(ref isDeactivated, value, nameof(IsDeactivated));
            }
        }

        private bool isFenced;
        public bool IsFenced
        {
            get => isFenced; set
            {
                SetField(ref isFenced, value, nameof(IsFenced));
            }
        }

        private bool isErrorZone;
        public bool IsErrorZone
        {
            get => isErrorZone; set
            {
                SetField(ref isErrorZone, value, nameof(IsErrorZone));
            }
        }

        private int zoneID;
        public int ZoneID
        {
            get => zoneID; set
            {
                SetField(ref zoneID, value, nameof(ZoneID));
            }
        }

        private bool isOverrideZone;
        public bool IsOverrideZone
        {
            get => isOverrideZone; set
            {
                SetField(ref isOverrideZone, value, nameof(IsOverrideZone));
            }
        }

        private ZONEDEFINITION zoneDef;
        /// <summary>
        /// The value is stored as ZONEDEFINITION but exposed as an int; the setter casts any int
        /// without checking its range.
        /// </summary>
        public int ZoneDef
        {
            get => (int)zoneDef; set
            {
                SetField(ref zoneDef, (ZONEDEFINITION)value, nameof(ZoneDef));
            }
        }

        private ZONESTATE zoneState;
        public ZONESTATE ZoneState
        {
            get => zoneState; set
            {
                SetField(ref zoneState, value, nameof(ZoneState));
            }
        }

        private float vFactor;
        public float VFactor
        {
            get => vFactor; set
            {
                SetField(ref vFactor, value, nameof(VFactor));
            }
        }

        private float aFactor;
        public float AFactor
        {
            get => aFactor; set
            {
                SetField(ref aFactor, value, nameof(AFactor));
            }
        }

        private bool isHorizontal = false;
        public bool IsHorizontal
        {
            get => isHorizontal; set
            {
                SetField(ref isHorizontal, value, nameof(IsHorizontal));
            }
        }

        private bool isLineUserZone = false;
        public bool IsLineUserZone
        {
            get => isLineUserZone; set
            {
                SetField(ref isLineUserZone, value, nameof(IsLineUserZone));
            }
        }

        internal RectangleBorderDispViewModel(int ZID, Point BL, Point TR, TM4AZoneStatus ZoneStatus, ZONEDEFINITION ZoneDefinition, bool IsZoneOverride)
        {
            // ZoneID is set outside AssignZoneInfo, so later refresh calls leave the ID unchanged.
            AssignZoneInfo(ZoneStatus, BL, TR, ZoneDefinition, IsZoneOverride);
            ZoneID = ZID;
        }

        internal void AssignZoneInfo(TM4AZoneStatus ZoneStatus, Point BL, Point TR, ZONEDEFINITION ZoneDefinition, bool IsZoneOverride)
        {
            ZoneState = (ZONESTATE)ZoneStatus.state;
            // PREDEACT and PREALERT mark the zone as fenced and deactivated. The activated,
            // deactivated, post and blocked states mark it as fenced only. VIOLATED adds the error
            // flag, and any unlisted state clears all three flags.
            switch ((ZONESTATE)ZoneStatus.state)
            {
                case ZONESTATE.PREDEACT:
                case ZONESTATE.PREALERT:
                    IsFenced = true;
                    IsDeactivated = true;
                    IsErrorZone = false;
                    break;
                case ZONESTATE.DEACTIVATED:
                case ZONESTATE.ACTIVATED:
                case ZONESTATE.POSTALERT:
                case ZONESTATE.POSTDEACT:
                case ZONESTATE.BLOCKED:
                    IsFenced = true;
                    IsDeactivated = false;
                    IsErrorZone = false;
                    break;
                case ZONESTATE.VIOLATED:
                    IsFenced = true;
                    IsDeactivated = false;
                    IsErrorZone = true;
                    break;
                default:
                    IsFenced = false;
                    IsDeactivated = false;
                    IsErrorZone = false;
                    break;
            }


            // The drawn position starts at the bottom-left corner. IsLineUserZone is reset on
            // every call, so it is true only when the CUSTOM branch below sets it this time.
            X = BL.X;
            Y = BL.Y;
            ZIndex = 0;
            IsLineUserZone = false;
            if (ZoneDefinition == ZONEDEFINITION.FENCEOFFSET)
            {
                // A fence-offset zone narrower than 1 in X is drawn as a vertical line, and its X
                // is shifted by 2. If X rounded to two decimals mod 240 is at most 10, X becomes
                // round(X) + 2; otherwise it becomes ceiling(X) - 2. For example, 481 gives 481 %
                // 240 = 1, so X becomes 483. For 479.5, 479.5 % 240 = 239.5, so X becomes 480 - 2
                // = 478.
                if (Math.Abs(BL.X - TR.X) < 1)
                {
                    IsHorizontal = false;
                    if (Math.Round(BL.X, 2) % 240 <= 10)
                    {
                        X = Math.Round(BL.X) + 2;
                    }
                    else
                    {
                        X = Math.Ceiling(BL.X) - 2;
                    }
                }
                else if (Math.Abs(BL.Y - TR.Y) < 1)
                {
                    // The same rule is applied to Y for a fence offset that is flat in Y. When
                    // both dimensions are under 1, the X branch above takes precedence.
                    IsHorizontal = true;
                    if (Math.Round(BL.Y, 2) % 240 <= 10)
                    {
                        Y = Math.Round(BL.Y) + 2;
                    }
                    else
                    {
                        Y = Math.Ceiling(BL.Y) - 2;
                    }
                }
            }
            else if (ZoneDefinition == ZONEDEFINITION.CUSTOM)
            {
                // A CUSTOM zone with either dimension under 1 is flagged as a line user zone, with
                // the X check taking precedence. Fence-offset zones never get this flag.
                if (Math.Abs(BL.X - TR.X) < 1)
                {
                    IsHorizontal = false;
                    IsLineUserZone = true;
                }
                else if (Math.Abs(BL.Y - TR.Y) < 1)
                {
                    IsHorizontal = true;
                    IsLineUserZone = true;
                }

            }

            // Absolute differences keep the size positive even if the corners arrive swapped. A
            // line zone ends up with one dimension under 1.
            Height = Math.Abs(TR.Y - BL.Y);
            Width = Math.Abs(TR.X - BL.X);
            ZoneDef = (int)ZoneDefinition;
            IsOverrideZone = IsZoneOverride;
            VFactor = ZoneStatus.vFactor;
            AFactor = ZoneStatus.aFactor;
        }
    }

}
