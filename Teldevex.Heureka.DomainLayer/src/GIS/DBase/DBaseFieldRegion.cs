namespace Teldevex.Heureka.DomainLayer.GIS.DBase
{
    /// <summary>
    /// Its Region is never set by DBaseReaderRegion.GetData, which leaves it at 0.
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
