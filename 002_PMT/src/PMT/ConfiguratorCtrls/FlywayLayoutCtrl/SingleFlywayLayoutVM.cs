/*
 * Wraps one FlywayGridPosition for the layout grid: every bindable property reads from and writes
 * into that object, so a grid edit changes the same position that FlywayLayoutModel later clones
 * when it validates. The grid-cell and master-flag setters go through Set, which writes and
 * notifies only on a real change. FlywayType always writes, and it also notifies the two range
 * properties.
 */
using RALVEVIK;
using System.Runtime.CompilerServices;

namespace NORDATIX
{
    /// <summary>
    /// One flyway of the layout being configured: its grid cell, type and master flag, kept in the
    /// layout's own <see cref="FlywayGridPosition"/> (which also carries its zone, province and gaps).
    /// </summary>
    class SingleFlywayLayoutVM : PropertyChangedViewModelBase
    {
        /// <summary>
        /// Starts from a fresh FlywayGridPosition. The add button's object initializer then sets
        /// FlywayType on it, after this constructor has run.
        /// </summary>
        internal SingleFlywayLayoutVM() : this(new FlywayGridPosition())
        {
        }

        internal SingleFlywayLayoutVM(FlywayGridPosition gridPosition)
        {
            GridPosition = gridPosition;
        }

        internal FlywayGridPosition GridPosition { get; }

        public int GridPosX
        {
            get => GridPosition.FlywayXGridPosition;
            set => Set(GridPosition.FlywayXGridPosition != value, () => GridPosition.FlywayXGridPosition = value);
        }

        public int GridPosY
        {
            get => GridPosition.FlywayYGridPosition;
            set => Set(GridPosition.FlywayYGridPosition != value, () => GridPosition.FlywayYGridPosition = value);
        }

        public Flyway FlywayType
        {
            get => GridPosition.FlywayType;
            set
            {
                // There is no equality check here, so assigning the same type still raises all
                // three notifications.
                GridPosition.FlywayType = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(FlywayXRangeM));
                OnPropertyChanged(nameof(FlywayYRangeM));
            }
        }

        public bool IsMaster
        {
            get => GridPosition.IsMasterNode;
            set => Set(GridPosition.IsMasterNode != value, () => GridPosition.IsMasterNode = value);
        }

        public double FlywayXRangeM => GridPosition.FlywayXRangeM;
        public double FlywayYRangeM => GridPosition.FlywayYRangeM;

        /// <summary>
        /// The compiler fills propertyName with the calling property's name, e.g. GridPosX, so each
        /// setter notifies its own property.
        /// </summary>
        private void Set(bool changed, System.Action apply, [CallerMemberName] string propertyName = null)
        {
            if (changed)
            {
                apply();
                OnPropertyChanged(propertyName);
            }
        }
    }
}
