using System.Threading.Tasks;

namespace FenvaNo {
    /// <summary>
    /// Represents an asynchronous method that has no parameters and that returns no value.
    /// </summary>
    /// <returns>A task that represents the asynchronous operation.</returns>
    internal delegate Task DExternalTask ();
}
