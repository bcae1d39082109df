/*
 * Base for trace users that defines a trace on either the Tm4a or Am4a API and sends later status,
 * data and stop calls to that same API. DefineTraceParameters records the command domain and trace
 * ID that the later instance calls rely on. The ID stays -1 until a definition runs, and the
 * status check reports that as undefined. Most failures become -1 codes or status values instead
 * of exceptions; StopTrace and SendSoftwareTrigger have no such handling. The static methods act
 * on all traces at once, not on this instance's trace.
 */
using System;
using Microsoft.Win32;
using PMCLIB;

namespace RALVEVIK
{
    abstract class TracerAndLogger
    {
        internal enum CMD_DOMAIN
        {
            TM4A,
            AM4A,
            // the names the GUI uses for the same values
            TRACE_CMD_DOMAIN_AXIS_CTRL = AM4A, TRACE_CMD_DOMAIN_AXIS_DATA = TM4A,
        }

        internal enum TRACE_STATUS
        {
            EXCEPTION = -1,
            READY = 0,
            BUSY = 1,
            NOTSTARTED = 2,
            TRACE_UNDEFINED = 3,
            CHECK_FAILED = 4,
            // the names the GUI uses for the same values
            TRACE_ARMED = BUSY, TRACE_SUCCESS = READY, TRACE_TRIGGERED = 5,
        }

        /// <summary>
        /// Set by DefineTraceParameters and read by the later instance calls to pick which API to
        /// use.
        /// </summary>
        private CMD_DOMAIN _cmdDomain;

        private int _traceID;

        internal TracerAndLogger()
        {
            _traceID = -1;
        }

        internal int TraceID
        {
            get
            {
                return _traceID;
            }
        }

        public string TraceDescription { get; set; }

        protected int DefineTraceParameters(TMXITraceParams tmxiTraceParameters, CMD_DOMAIN commandDomain)
        {
            // Both start at -1, so an unknown domain returns -1 and stores a trace ID of -1.
            int traceStatus = -1;
            int traceID = -1;

            try
            {
                _cmdDomain = commandDomain;
                switch (_cmdDomain)
                {
                    case CMD_DOMAIN.TM4A:
                        traceStatus = APIHelper.Tm4a.DefineTrace(tmxiTraceParameters, out traceID);
                        break;
                    case CMD_DOMAIN.AM4A:
                        traceStatus = APIHelper.Am4a.DefineTrace(tmxiTraceParameters, out traceID);
                        break;
                    default:
                        traceStatus = -1;
                        break;
                }
                // The returned ID is kept even when traceStatus is nonzero; if the call throws,
                // the earlier ID stays.
                _traceID = traceID;
            }
            catch (Exception)
            {
                traceStatus = -1;
            }

            return traceStatus;
        }

        protected TRACE_STATUS GetCurrentTraceStatus()
        {
            TRACE_STATUS status = TRACE_STATUS.EXCEPTION;
            int result = int.MinValue;
            bool isReady = false;

            try
            {
                // A negative ID means no trace has been defined, which gives TRACE_UNDEFINED
                // without any API call.
                if (_traceID >= 0)
                {
                    switch (_cmdDomain)
                    {
                        case CMD_DOMAIN.TM4A:
                            result = APIHelper.Tm4a.ReadTraceState(_traceID, out isReady);
                            break;
                        case CMD_DOMAIN.AM4A:
                            result = APIHelper.Am4a.ReadTraceState(_traceID, out isReady);
                            break;
                        default:
                            status = TRACE_STATUS.TRACE_UNDEFINED;
                            break;
                    }

                    // A zero result maps to READY when the trace reports ready and to BUSY
                    // otherwise; any other result gives CHECK_FAILED.
                    if (result == 0)
                    {
                        if (isReady)
                            status = TRACE_STATUS.READY;
                        else
                            status = TRACE_STATUS.BUSY;
                    }
                    else
                        status = TRACE_STATUS.CHECK_FAILED;
                }
                else
                    status = TRACE_STATUS.TRACE_UNDEFINED;
            }
            catch (Exception)
            {
                status = TRACE_STATUS.EXCEPTION;
            }

            return status;
        }

        protected int GetTraceData(out TMXITraceData traceData)
        {
            // traceData is preset so that the out value is set even when the switch reaches
            // default or the call throws.
            traceData = new TMXITraceData();
            int result = -1;

            try
            {
                switch (_cmdDomain)
                {
                    case CMD_DOMAIN.TM4A:
                        result = APIHelper.Tm4a.GetTrace(_traceID, out traceData);
                        break;
                    case CMD_DOMAIN.AM4A:
                        result = APIHelper.Am4a.GetTrace(_traceID, out traceData);
                        break;
                    default:
                        result = -1;
                        break;
                }
            }
            catch (Exception)
            {
                result = -1;
            }

            return result;
        }

        protected int StopTrace()
        {
            int result = -1;

            // There is no exception handling here, so API exceptions reach the caller; an unknown
            // domain returns -1.
            switch (_cmdDomain)
            {
                case CMD_DOMAIN.TM4A:
                    result = APIHelper.Tm4a.StopTrace(_traceID);
                    break;
                case CMD_DOMAIN.AM4A:
                    result = APIHelper.Am4a.StopTrace(_traceID);
                    break;
            }

            return result;
        }

        public static int StopAndDeallocatedAllTrace()
        {
            try
            {
                // Am4a traces are stopped only after Tm4a reports 0. The first nonzero code is
                // returned, and -2 marks an exception from either call.
                var result = APIHelper.Tm4a.StopAndDeallocateAllTraces();
                if (result == 0)
                {
                    result = APIHelper.Am4a.StopAndDeallocateAllTraces();
                }
                return result;
            }
            catch
            {
                return -2;
            }
        }

        public static int SendSoftwareTrigger()
        {
            // Passes 0 to the Tm4a trigger call and returns its code unchanged.
            return APIHelper.Tm4a.GenerateSWTrigger(0);
        }

    }
}
