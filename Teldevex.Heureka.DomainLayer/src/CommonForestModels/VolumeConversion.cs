namespace Teldevex.Heureka.DomainLayer.CommonForestModels
{
    /// <summary>
    /// Enables volume conversion between two different ways of measuring timber volume 
    /// </summary>
    public static class VolumeConversion
    {
        /// <summary>
        /// A reference to the volume types
        /// </summary>
        public enum VolumeType
        {
            /// <summary>
            /// The integer values are used as array positions in the conversion tables below, so
            /// they must stay 0 to 4 and in this order.
            /// </summary>
            m3sk         = 0,
            m3fpb        = 1,
            m3fub        = 2,
            m3t          = 3,
            m3to         = 4
        }

        /// <summary>
        /// Each table holds the factor from every source type, indexed by VolumeType, to the named
        /// target type; the entry at the target's own position is 1.00.
        /// </summary>
        static double[] _to_m3sk = { 1.00, 1.05, 1.20, 0.67, 1.46 };
        static double[] _to_m3fpb = { 0.95, 1.00, 1.14, 0.64, 1.40 };
        static double[] _to_m3fub = { 0.84, 0.88, 1.00, 0.56, 1.23 };
        /// <summary>
        /// For example, 10 m3sk becomes 10 * 1.49 = 14.9 m3t, and 10 m3t becomes 10 * 0.67 = 6.7
        /// m3sk.
        /// </summary>
        static double[] _to_m3t = { 1.49, 1.56, 1.78, 1.00, 2.19 };
        static double[] _to_m3to = { 0.68, 0.71, 0.81, 0.46, 1.00 };

        /// <summary>
        /// Converts volume to m3sk from a given type of volume measure
        /// </summary>
        /// <param name="volume">Volume to be converted</param>
        /// <param name="typeFrom">Volume type of initial volume</param>
        /// <returns>Volume measured in m3sk</returns>
        public static double m3sk(double volume, VolumeType typeFrom)
        {
            // The result is a plain multiplication, so converting there and back rounds to the
            // two-decimal factors, e.g. 100 m3sk to m3fub and back gives 100 * 0.84 * 1.20 =
            // 100.8.
            return volume * _to_m3sk[(int)typeFrom];
        }

        /// <summary>
        /// Converts volume to m3fpb from a given type of volume measure
        /// </summary>
        /// <param name="volume">Volume to be converted</param>
        /// <param name="typeFrom">Volume type of initial volume</param>
        /// <returns>Volume measured in cubic metres over bark</returns>
        public static double m3fpb(double volume, VolumeType typeFrom)
        {
            return volume * _to_m3fpb[(int)typeFrom];
        }

        /// <summary>
        /// Converts volume to m3fub from a given type of volume measure
        /// </summary>
        /// <param name="volume">Volume to be converted</param>
        /// <param name="typeFrom">Volume type of initial volume</param>
        /// <returns>Volume measured in cubic metres under bark</returns>
        public static double m3fub(double volume, VolumeType typeFrom)
        {
            return volume * _to_m3fub[(int)typeFrom];

        }

        /// <summary>
        /// Converts volume to m3t from a given type of volume measure
        /// </summary>
        /// <param name="volume">Volume to be converted</param>
        /// <param name="typeFrom">Volume type of initial volume</param>
        /// <returns>Volume measured in m3t</returns>
        public static double m3t(double volume, VolumeType typeFrom)
        {
            return volume * _to_m3t[(int)typeFrom];

        }

        /// <summary>
        /// Converts volume to m3to from a given type of volume measure
        /// </summary>
        /// <param name="volume">Volume to be converted</param>
        /// <param name="typeFrom">Volume type of initial volume</param>
        /// <returns>Volume measured in m3to</returns>
        public static double m3to(double volume, VolumeType typeFrom)
        {
            return volume * _to_m3to[(int)typeFrom];
        }


    }
}
