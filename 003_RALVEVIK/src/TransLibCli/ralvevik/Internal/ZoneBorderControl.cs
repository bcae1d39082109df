/*
 * Keeps a list of the zones currently counted as active, with their boundary corners and status,
 * refreshed by a timer that starts in the constructor and fires every 500 ms. Each tick takes one
 * of two refresh paths, chosen by PMCompatibility.IsAllBoundariesInfoAvailable: a zone-by-zone
 * scan of IDs 1 through 324, or a single bulk boundary read. Both paths add newly active zones,
 * drop zones that are no longer active, and rewrite the remaining entries in place. As a result,
 * entries in ActiveZoneList persist across ticks instead of being rebuilt each time.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Timers;

namespace RALVEVIK {
    public class ZoneBorderControl {
        /// <summary>
        /// Filled only by the timer ticks; both paths check Any before adding, so the list holds at
        /// most one entry per ZoneID.
        /// </summary>
        internal List<ZoneStruct> ActiveZoneList;
        private Timer BorderTimer;

        /// <summary>
        /// Polling begins as soon as the object is built, and nothing in this class stops it apart
        /// from each tick's own Stop and Start.
        /// </summary>
        public ZoneBorderControl() {
            ActiveZoneList = new List<ZoneStruct>();

            BorderTimer = new Timer();
            BorderTimer.Interval = 500;
            BorderTimer.Elapsed += BorderTimer_Elapsed;
            BorderTimer.Start();
        }

        /// <summary>
        /// Stopping first and restarting only after the refresh keeps ticks from overlapping when a
        /// refresh takes longer than 500 ms, so the next tick fires 500 ms after this one ends.
        /// </summary>
        public void BorderTimer_Elapsed(object sender, ElapsedEventArgs e) {
            BorderTimer.Stop();

            if (PMCompatibility.IsAllBoundariesInfoAvailable) {
                FindAllActiveZonesUsingGetAllBoundaries();
            }
            else {
                FindAllActiveZonesWithIteration();
            }
            
            BorderTimer.Start();
        }

        /// <summary>
        /// Eight states count as active; any other value, including one not named in the enum,
        /// counts as inactive.
        /// </summary>
        private bool IsZoneActive(PMCLIB.ZONESTATE ZoneState) {
            if (ZoneState == PMCLIB.ZONESTATE.ZON_SLOW_MOVING        ||
                ZoneState == PMCLIB.ZONESTATE.ZON_CONTINUOUS_MOVING        ||
                ZoneState == PMCLIB.ZONESTATE.ZON_STATIONARY            ||
                ZoneState == PMCLIB.ZONESTATE.ZON_STATIONARY_LP            ||
                ZoneState == PMCLIB.ZONESTATE.ZON_SLOW_STEP_MOVING        ||
                ZoneState == PMCLIB.ZONESTATE.ZON_CONTINUOUS_MOVING_LP    ||
                ZoneState == PMCLIB.ZONESTATE.ZON_ACTIVE            ||
                ZoneState == PMCLIB.ZONESTATE.ZON_ACTIVE_LP) {
                return true;
            }
            return false;
        }

        private void FindAllActiveZonesWithIteration() {
            // Queries every ID from 1 through 324, so one tick costs one status call per ID plus
            // one boundary call per active zone.
            for (int i = 1; i <= 324; i++) {
                PMCLIB.TM4AZoneStatus zoneStatus = new PMCLIB.TM4AZoneStatus();
                APIHelper.Tm4a.GetZoneStatus(i, out zoneStatus);

                if (ActiveZoneList.Any(x => x.ZoneID == i)) {
                    if (!IsZoneActive((PMCLIB.ZONESTATE)zoneStatus.state)) {
                        // this zone exists in our list, but is now an inactive zone
                        ActiveZoneList.Remove(ActiveZoneList.Find(Zone => Zone.ZoneID == i));
                    }
                    else {
                        // this zone exists in our list, but its coordinates may have changed since it was last read
                        ZoneStruct zone = ActiveZoneList.Find(x => x.ZoneID == i);

                        // ZoneStruct is a class, so the entry returned by Find is updated in place
                        // and never needs re-adding.
                        double xbl, ybl, xtr, ytr;
                        APIHelper.Tm4a.GetZoneInfo(i, out xbl, out ybl, out xtr, out ytr);
                        // Corners are scaled by 1000; for example, a bottom-left x of 0.24 is
                        // stored as 240.
                        zone.BL = new Point(xbl * 1000, ybl * 1000);
                        zone.TR = new Point(xtr * 1000, ytr * 1000);
                        zone.ZoneStatus = zoneStatus;
                    }
                }
                else {
                    // this zone is new to our list
                    if (IsZoneActive((PMCLIB.ZONESTATE)zoneStatus.state)) {

                        ZoneStruct zone = new ZoneStruct();


                        double xbl, ybl, xtr, ytr;
                        APIHelper.Tm4a.GetZoneInfo(i, out xbl, out ybl, out xtr, out ytr);

                        zone.ZoneID = i;
                        zone.BL = new Point(xbl * 1000, ybl * 1000);
                        zone.TR = new Point(xtr * 1000, ytr * 1000);
                        // Zones found by this path are never marked as override zones.
                        zone.IsOverrideZone = false;
                        zone.ZoneStatus = zoneStatus;
                        // This path gets no zone definition from the controller, so the ID alone
                        // decides it: ID 280 gets ZONEDEF_MAX_EXTENDED, and ID 275 gets NATIVE.
                        if (zone.ZoneID >= 276)
                                zone.ZoneDef = PMCLIB.ZONEDEFINITION.ZONEDEF_MAX_EXTENDED;
                        else
                                zone.ZoneDef = PMCLIB.ZONEDEFINITION.NATIVE;

                        ActiveZoneList.Add(zone);
                    }
                    // We do nothing here if the zone status is inactive
                }
            }
        }

        private void FindAllActiveZonesUsingGetAllBoundaries() {
            // Acquiring all boundaries but for those having no region type

            PMCLIB.AM4AAllBoundaryInfo info = new PMCLIB.AM4AAllBoundaryInfo();
            // If the bulk read returns anything other than USER_OK, the list stays exactly as it
            // was until the next tick.
            if (APIHelper.Am4a.GetAllBoundaries(out info) == ((int)PMCLIB.USER_RANGE.USER_OK)) {
                // Only the first nBdr entries of the returned array are used; the rest are
                // ignored.
                PMCLIB.AM4ARegionInfo[] nonNoneRegion = info.bInfo.Take(info.nBdr).ToArray();

                // Among non None type, acquire only those having region for either continuous and stationary
                PMCLIB.AM4ARegionInfo[] activeZonesInfo = nonNoneRegion.Where(
                    x => x.type == (int)PMCLIB.CONTZONESTATE.CON_SET ||
                    x.status == (int)PMCLIB.CONTSTASTATE.STA_SET).ToArray();

                // Compare two, clean up all and replace based
                ZoneStruct[] ZonesNoLongerActive = (from item in ActiveZoneList
                                                    where !(activeZonesInfo.Any(y => y.zoneID == item.ZoneID))
                                                    select item).ToArray();

                // The stale entries were first copied into an array, so removing them here does
                // not change the list while the query is still enumerating it.
                for (int i = 0; i < ZonesNoLongerActive.Count(); i++) {
                    ActiveZoneList.Remove(ZonesNoLongerActive[i]);
                }

                // Each active zone costs one GetZoneStatus call, whether it is being added or
                // updated.
                foreach (PMCLIB.AM4ARegionInfo zone in activeZonesInfo) {
                    // If zone doesn't exists, create it one
                    if (!ActiveZoneList.Any(x => x.ZoneID == zone.zoneID)) {
                        PMCLIB.TM4AZoneStatus zoneStatus;
                        APIHelper.Tm4a.GetZoneStatus(zone.zoneID, out zoneStatus);

                        ActiveZoneList.Add(new ZoneStruct {
                            ZoneID = zone.zoneID,
                            BL = new Point(zone.xbl * 1000.0f, zone.ybl * 1000.0f),
                            TR = new Point(zone.xtr * 1000.0f, zone.ytr * 1000.0f),
                            IsOverrideZone = !(zone.status == ((int)PMCLIB.CONTSTASTATE.STA_INVALID)),
                            ZoneDef = (PMCLIB.ZONEDEFINITION)(zone.zDef),
                            ZoneStatus = zoneStatus
                        });
                    }
                    else {
                        // if zone in our active list already, just update the boundary
                        ZoneStruct exist = ActiveZoneList.Find(x => x.ZoneID == zone.zoneID);

                        PMCLIB.TM4AZoneStatus zoneStatus;
                        APIHelper.Tm4a.GetZoneStatus(zone.zoneID, out zoneStatus);

                        exist.BL = new Point(zone.xbl * 1000.0f, zone.ybl * 1000.0f);
                        exist.TR = new Point(zone.xtr * 1000.0f, zone.ytr * 1000.0f);
                        // A zone is an override zone whenever its status is anything other than
                        // STA_INVALID, so a zone matched only by its CON_SET type can also be
                        // flagged.
                        exist.IsOverrideZone = !(zone.status == ((int)PMCLIB.CONTSTASTATE.STA_INVALID));
                        exist.ZoneDef = (PMCLIB.ZONEDEFINITION)(zone.zDef);
                        exist.ZoneStatus = zoneStatus;
                    }
                }
            }

        }

        /// <summary>
        /// Mutable record for one active zone; BL holds the xbl/ybl corner and TR the xtr/ytr
        /// corner, both scaled by 1000.
        /// </summary>
        internal class ZoneStruct {
            internal int ZoneID { get; set; }
            internal Point BL { get; set; }
            internal Point TR { get; set; }
            internal PMCLIB.ZONEDEFINITION ZoneDef { get; set; }
            internal bool IsOverrideZone { get; set; }
            internal PMCLIB.TM4AZoneStatus ZoneStatus { get; set; }
        }

    }
}
