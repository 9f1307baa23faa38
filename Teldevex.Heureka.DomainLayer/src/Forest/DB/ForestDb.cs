/*
 * The forest database of a simulation's analysis area, as the simulation manager hands it to the
 * simulations: it carries the area's database connection (DBInfo).
 */
using Teldevex.Heureka.BaseLayer.DbHandling;

namespace Teldevex.Heureka.DomainLayer.Forest.DB
{
    public class ForestDb
    {
        public ForestDb(DBInfo dbInfo)
        {
            DBInfo = dbInfo;
        }

        public DBInfo DBInfo { get; }
    }
}
