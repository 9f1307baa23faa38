using System.Linq;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.CommonForestModels {

    /// <summary>
    /// Contains dictionary of species/value pairs. All species are always represented in the collection.
    /// If a value for a specific species is not defined, a zero value is returned.
    /// </summary>
    public class SpeciesDict : SpeciesDict<double> {
        /// <summary>
        /// Starts empty. A species gets an entry only when it is set or first read through the
        /// indexer.
        /// </summary>
        public SpeciesDict() { }

        /// <summary>
        /// Sets every value of SpeciesCode, Unknown included, to d.
        /// </summary>
        public SpeciesDict(double d) {
            foreach (SpeciesCode s in System.Enum.GetValues(typeof(SpeciesCode))) {
                this[s] = d;
            }
        }

        public static SpeciesDict operator +(SpeciesDict dict1, SpeciesDict dict2) {
            return applyOperator((d1, d2) => d1 + d2, dict1, dict2);
        }

        public static SpeciesDict operator -(SpeciesDict dict1, SpeciesDict dict2) {
            return applyOperator((d1, d2) => d1 - d2, dict1, dict2);
        }

        public static SpeciesDict operator *(SpeciesDict dict1, SpeciesDict dict2) {
            return applyOperator((d1, d2) => d1 * d2, dict1, dict2);
        }

        public static SpeciesDict operator /(SpeciesDict dict1, SpeciesDict dict2) {
            // Division follows IEEE double rules, so a zero divisor gives infinity or NaN instead
            // of throwing.
            return applyOperator((d1, d2) => d1 / d2, dict1, dict2);
        }

        public static SpeciesDict operator *(SpeciesDict dict1, double d) {
            return applyOperator((d1, d2) => d1 * d2, dict1, d);
        }

        public static SpeciesDict operator /(SpeciesDict dict1, double d) {
            return applyOperator((d1, d2) => d1 / d2, dict1, d);
        }

        /// <summary>
        /// The result holds the keys of both dict1 and dict2.
        /// Reading through the indexer adds a zero entry to either dict for each key it lacked.
        /// </summary>
        private static SpeciesDict applyOperator(System.Func<double, double, double> op, SpeciesDict dict1, SpeciesDict dict2) {
            SpeciesDict newDict = new SpeciesDict();
            foreach (var s in dict1.Select(kv => kv.Key).Union(dict2.Select(kv => kv.Key)).ToList()) {
                newDict[s] = op(dict1[s], dict2[s]);
            }
            return newDict;
        }

        private static SpeciesDict applyOperator(System.Func<double, double, double> op, SpeciesDict dict1, double v) {
            SpeciesDict newDict = new SpeciesDict();
            foreach (var kv in dict1) {
                newDict[kv.Key] = op(kv.Value, v);
            }
            return newDict;
        }

        /// <summary>
        /// Scales the values so they sum to 1. For example, Pine 2 and Spruce 6 become 0.25 and
        /// 0.75. When the total is zero or below, this same instance is returned, not a copy.
        /// </summary>
        public SpeciesDict Normalize() {
            var total = this.Sum(kv => kv.Value);
            if (total > 0) {
                return this / total;
            }
            return this;
        }

        public double GetTotal() {
            return this.Sum(kv => kv.Value);
        }

        public void Multiply(double factor) {
            // The keys are copied first because writing through the indexer while enumerating the
            // dictionary itself would throw.
            foreach (var kv in this.ToList()) {
                var s = kv.Key;
                this[s] = this[s] * factor;
            }
        }
    }
}
