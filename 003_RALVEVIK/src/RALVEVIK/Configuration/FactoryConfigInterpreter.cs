/*
 * Loads a factory configuration description into a PMCMCS decoder at construction. A nonzero load
 * result becomes a ConfigDecodeErrorException carrying that code.
 */
using System;
using System.Xml.Serialization;

using System.Diagnostics.Contracts;
using PMCLIB;

namespace RALVEVIK.Configuration
{
    internal class FactoryConfigInterpreter
    {
        readonly PMCMCS fcDecoder;
        internal FactoryConfigInterpreter(byte[] fcDesc)
        {
            //1.Load the FC plugin
            fcDecoder = new PMCMCS();
            int errCode = fcDecoder.LoadDesFile(fcDesc);
            if (errCode != 0)
                throw new ConfigDecodeErrorException(errCode, "Failed to load FC Descritpion file!");


        }
    }
    /// <summary>
    /// The text lives in the message field, not Exception.Message, because the base constructor
    /// gets no arguments.
    /// </summary>
    internal class ConfigDecodeErrorException : Exception
    {
        public int tm4tRtnCode;
        public string message;
        public ConfigDecodeErrorException(int code, string msg)
        {

            tm4tRtnCode = code;
            this.message = msg;
        }
    }
}
