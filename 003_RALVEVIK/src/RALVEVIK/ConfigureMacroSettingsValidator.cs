/*
 * Holds a list of macro command lists for the configure macro settings command and returns it
 * through SerializerHelper.BinaryCopy.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace RALVEVIK
{
    /// <summary>
    /// Validator class for configure macro settings command
    /// </summary>
    [Serializable()]
    class ConfigureMacroSettingsValidator : ParamValidator, IMacroSettingsInfo
    {
        List<List<ICmdDataObject>> _allConfiguredMacros;


        internal ConfigureMacroSettingsValidator() : base()
        {
            
            _allConfiguredMacros = new List<List<ICmdDataObject>>();
            

        }

        /// <summary>
        /// Returns all the configured macros
        /// </summary>
        /// <returns>Configured macros</returns>
        public List<List<ICmdDataObject>> GetMacroConfig()
        {

            // If the copy call or the cast to the nested list type throws, the method returns
            // null, so callers must handle null.
            try
            {
                return (List<List<ICmdDataObject>>)SerializerHelper.BinaryCopy(_allConfiguredMacros);
            }
            catch (Exception)
            {
                return null;
            }
        }

    }
}
