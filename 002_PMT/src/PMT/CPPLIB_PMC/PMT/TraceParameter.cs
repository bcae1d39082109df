/*
 * Holds the settings of one trace: a trace number, an xbot ID, a trace type, an axis, a signal
 * option and two flags, each stored through the base class's SetField. The Type, Axis and Signal
 * setters work together to keep one rule: when the type is Force and the axis is X1, Y1 or Z1, the
 * signal becomes COMMAND. Type and Axis apply this after storing their own value, so the rule
 * holds whichever of the two is set last.
 */
using System;
using System.Collections.Concurrent;

namespace NORDATIX
{
    internal class TraceParameter : PropertyChangedViewModelBase
    {
        private int traceNumber;
        private int xbotID;
        private TraceType type;
        private PMCLIB.Trace.TraceAxis axis;
        private PMCLIB.Trace.SignalOption signal;
        private bool isAddedToSingleChart;
        private bool isFiltered;
        public int TraceNumber
        {
            get { return this.traceNumber; }
            set { this.SetField(ref this.traceNumber, value, nameof(this.TraceNumber)); }
        }

        public int XBotID
        {
            get { return this.xbotID; }
            set { this.SetField(ref this.xbotID, value, nameof(this.XBotID)); }
        }

        public TraceType Type
        {
            get { return this.type; }
            set
            {
                // The new type is stored before the check, and Axis is read as it stands, so
                // setting Type to Force while Axis is X1, Y1 or Z1 overwrites any current signal
                // with COMMAND.
                this.SetField(ref this.type, value, nameof(this.Type));

                if (value == TraceType.Force)
                {
                    if (this.Axis == PMCLIB.Trace.TraceAxis.X1
                        || this.Axis == PMCLIB.Trace.TraceAxis.Y1
                        || this.Axis == PMCLIB.Trace.TraceAxis.Z1)
                    {
                        this.Signal = PMCLIB.Trace.SignalOption.COMMAND;
                    }
                }
            }
        }

        public PMCLIB.Trace.TraceAxis Axis
        {
            get { return this.axis; }
            set
            {
                // Mirrors the Type setter: the axis is stored first, then the current Type
                // decides; for example, with Type Force, setting Axis to Z1 sets Signal to COMMAND
                // through its setter.
                this.SetField(ref this.axis, value, nameof(this.Axis));

                if (this.Type == TraceType.Force)
                {
                    if (value == PMCLIB.Trace.TraceAxis.X1
                        || value == PMCLIB.Trace.TraceAxis.Y1
                        || value == PMCLIB.Trace.TraceAxis.Z1)
                    {
                        this.Signal = PMCLIB.Trace.SignalOption.COMMAND;
                    }
                }
            }
        }

        public PMCLIB.Trace.SignalOption Signal
        {
            get { return this.signal; }
            set
            {
                // Only NONE is replaced: with Type Force on axis X1, Y1 or Z1, a request for NONE
                // is stored as COMMAND, while any other value is stored as given.
                if (value == PMCLIB.Trace.SignalOption.NONE && this.Type == TraceType.Force)
                {
                    if (this.Axis == PMCLIB.Trace.TraceAxis.X1
                        || this.Axis == PMCLIB.Trace.TraceAxis.Y1
                        || this.Axis == PMCLIB.Trace.TraceAxis.Z1)
                    {
                        this.SetField(ref this.signal, PMCLIB.Trace.SignalOption.COMMAND, nameof(this.Signal));
                        return;
                    }
                }

                this.SetField(ref this.signal, value, nameof(this.Signal));
            }
        }

        public bool IsAddedToSingleChart
        {
            get { return this.isAddedToSingleChart; }
            set { this.SetField(ref this.isAddedToSingleChart, value, nameof(this.IsAddedToSingleChart)); }
        }

        public bool IsFiltered
        {
            get { return this.isFiltered; }
            set { this.SetField(ref this.isFiltered, value, nameof(this.IsFiltered)); }
        }
    }
}
