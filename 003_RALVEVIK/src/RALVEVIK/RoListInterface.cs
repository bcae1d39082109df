using System.Collections;
using System.Collections.Generic;

namespace RALVEVIK
{

    /// <summary>
    /// read only list interface
    /// </summary>
    internal interface IRoList<T>: IEnumerable<T>
    {
        /// <summary>
        /// indexer
        /// </summary>
        T this[int index] { get; }
        /// <summary>
        /// get number of objects in array
        /// </summary>
        int Count { get; }
        /// <summary>
        /// get the array index of one element
        /// </summary>
        int IndexOf(T item);
    }
}
