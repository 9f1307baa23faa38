namespace Teldevex.Heureka.DomainLayer.GIS.DBase
{
    /// <summary>
    /// One record of a dBASE file as DBaseReaderRegion.GetData gives it: the region number read
    /// from the requested fields.
    /// </summary>
    public class DBaseFieldRegion
    {
        int _Region;        
        public int Region
        {
            get { return _Region; }
            set { _Region = value; }
        }
    }
}
