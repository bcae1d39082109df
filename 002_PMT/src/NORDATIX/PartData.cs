namespace NORDATIX
{
    // A part as GetPartConverter finds it by PartID (Converters.cs).
    public class PartData : PropertyChangedViewModelBase
    {
        /// <summary>
        /// Backing field for PartID; writes go through the property setter.
        /// </summary>
        private int partID;

        public int PartID
        {
            get => partID;
            set => SetField(ref partID, value);
        }
    }
}
