/*
 * Bundles a project with lists of report results, integer periods and habitat models so they
 * travel as one object; private setters mean only the constructor assigns them.
 */
using System.Collections.Generic;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.DomainLayer.ReportHandling;
using Teldevex.Heureka.DomainLayer.HabitatModel2.Models;

namespace Teldevex.Heureka.DomainLayer.HabitatModel.Models
{
    public class ModelWorkData
    {
        public ModelWorkData(IProject project, IList<ReportResult> optimizationList, IList<int> periodList,
                             IList<IHabitatModel> modelsList)
        {
            // Arguments are stored as given, without null checks, so the caller's list instances
            // are shared, not copied.
            Project = project;
            OptimizationList = optimizationList;
            PeriodList = periodList;
            ModelsList = modelsList;
        }

        public IProject Project {get; private set;}

        public IList<ReportResult> OptimizationList {get; private set;}
        public IList<int> PeriodList {get; private set;}
        public IList<IHabitatModel> ModelsList {get; private set;}
    }
}
