namespace Teldevex.Heureka.DomainLayer.GIS.DBase
{
    /// <summary>
    /// One record of a dBASE file as DBaseReader gives it: the object id read from the id field
    /// (null when it is blank) and the description joined from the chosen fields.
    /// </summary>
    public class DBaseField
    {
        public int? ObjectId { get; set; }

        public string Description { get; set; }
    }
}
