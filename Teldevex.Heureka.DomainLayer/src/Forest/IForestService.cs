/*
 * Service for stand data: a flag for new projects, a typed data table of stand registers in a
 * given database, and the stand objects of one register selected by integer id.
 */
using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.Forest.DB;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.DomainLayer.Diagram;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    public interface IForestService : IService
    {
        bool IncludeInNewProjects { get; set; }

        dsForest.StandRegisterDataTable GetStandRegisters(DBInfo db);
        IList<StandObjectData> GetStandObjects(DBInfo db, int standRegisterId);

    }
}
