namespace Teldevex.Heureka.DomainLayer.HabitatModel2.Models
{
    /// <summary>
    /// Defines the properties of a Habitat model.
    /// </summary>
    public interface IHabitatModel
    {
        /// <summary>
        /// Habitat model name.
        /// </summary>
        /// <remarks>
        /// The name of the habitat model
        /// </remarks>
        string Name { get; set; }

        /// <summary>
        /// Habitat model type (Raster or Vector).
        /// </summary>
        /// <remarks>
        /// The type of the habitat model, either Raster or Vector model.
        /// </remarks>
        HabitatModelType HabitatModelType { get; set; }

        /// <summary>
        /// Habitat model path.
        /// </summary>
        /// <remarks>
        /// The path to the habitat model directory
        /// </remarks>
        string Path { get; set; }

        /// <summary>
        /// Habitat model cell size.
        /// </summary>
        /// <remarks>
        /// The spatial resolution of the habitat model in meter, i.e. 20 m.
        /// </remarks>
        double CellSize { get; set; }

        /// <summary>
        /// Habitat model short name.
        /// </summary>
        string ShortName { get; }

        /// <summary>
        /// Habitat model table name.
        /// </summary>
        /// <remarks>
        /// The name of the table in the database which is used for individual scenario values for the current habitat model.
        /// </remarks>
        string TableName { get; }
    }


}
