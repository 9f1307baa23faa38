using System.Collections.Generic;

namespace Teldevex.Heureka.DomainLayer.CommonForestModels {

    /// <summary>
    /// Contains dictionary of species/value pairs. All species are always represented in the collection.
    /// If a value for a specific species is not defined, a zero value is returned.
    /// </summary>
    /// <typeparam name="T">Value to index per species.</typeparam>
    public class SpeciesGroupDict<T> : Dictionary<SpeciesGroupCode, T> {

        /// <summary>
        /// Key of value in dictionary. If value is not defined for species, a zero value is returned.
        /// </summary>
        /// <param name="k">Species</param>
        /// <returns></returns>
        public new T this[SpeciesGroupCode k] {
            get {
                if (!TryGetValue(k, out var newVal)) {
                    base[k] = default;
                    return default;
                }
                return newVal;
            }
            set { base[k] = value; }
        }
    }
}
