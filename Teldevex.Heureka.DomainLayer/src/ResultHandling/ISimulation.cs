/*
 * ISimulationPlan returns treatment unit data, optionally by area type, and the last alternative,
 * period and row number. ISimulation extends the result header with its result types, treatment
 * program saving, save and delete, its analysis area, the selected properties and a project flag.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Data.SqlClient;
using Teldevex.Heureka.DomainLayer.Forest;
using System.Data;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.DomainLayer.ReportHandling;
using Teldevex.Heureka.DomainLayer.MonteCarlo;

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
  public interface ISimulationPlan
  {
    DataTable GetTreatmentUnitData();
    DataTable GetTreatmentUnitData(AreaType? areaType);
    int GetLastAlternative();
    int GetLastPeriod();
    int GetLastRowNo();
  }

  public interface ISimulation : IResultHeader
	{
    ReadOnlyCollection<Type> ResultTypes { get; }

    void SaveTreatmentProgram(TreatmentProgram treatmentProgram);

    void Save();
    void Delete();

    AnalysisArea AnalysisArea { get; }

    ISet<string> SelectedProperties { get; }
    bool NativeToProject { get; set; }

  }
}
