namespace Teldevex.Heureka.DomainLayer.ResultHandling.UI.Charts
{
    /// <summary>
    /// Class width data structure
    /// </summary>
    public struct ClassWidthSettings
    {
        /// <summary>
        /// Minimum value 
        /// </summary>
        public int MinValue;
        /// <summary>
        /// Number of classes
        /// </summary>
        public int NumClasses;
        /// <summary>
        /// Class width
        /// </summary>
        public int ClassWidth;

        /// <summary>
        /// Conntructor
        /// </summary>
        /// <param name="minVaule">Minimum value of classification</param>
        /// <param name="numClasses">Number of classes</param>
        /// <param name="classWidth">Class width</param>
        public ClassWidthSettings(int minVaule, int numClasses, int classWidth)
        {
            // A struct constructor must assign every field before it returns.
            // default(ClassWidthSettings) bypasses this constructor and leaves MinValue,
            // NumClasses and ClassWidth all at zero. No range check is made, so zero or negative
            // values are stored as given.
            this.MinValue = minVaule;
            this.NumClasses = numClasses;
            this.ClassWidth = classWidth;
        }
    }

}
