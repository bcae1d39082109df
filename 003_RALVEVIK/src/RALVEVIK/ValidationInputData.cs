namespace RALVEVIK
{
    /// <summary>
    /// Serializing needs the runtime type stored in InputData to be serializable too.
    /// </summary>
    [System.Serializable]
    class ValidationInputData
    {
        public ValidationInputData()
        {
            // Set explicitly so a new instance starts INVALID whatever value the enum's zero
            // member has; only a later check should mark it valid.
            ValidityStatus = VALIDSTATUS.INVALID;
        }
        /// <summary>
        /// Command of what data will be checked
        /// </summary>
        public VALIDATIONCMDS CmdDataType 
        { get; set; }

        /// <summary>
        /// Whether the input is valid or not
        /// </summary>
        public VALIDSTATUS ValidityStatus 
        {get; set;}

        /// <summary>
        /// User input to be checked eg. "1, [1,2,3], "home""
        /// </summary>
        public object InputData 
        { get; set; }
        /// <summary>
        /// Type of data that is to be checked eg. typeof(int), typeof(int[]), typeof(string)
        /// </summary>
        public System.Type DataType 
        { get; set; }
        /// <summary>
        /// Name of the parameter that is to be checked eg. "X-target parameter", "Y Px" etc
        /// </summary>
        public string DataName 
        { get; set; }

       
    }
}
