/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

public class TaxTreatmentUnitConverterEntity
{
    public Guid TreatmentUnitGuid { get; set; }
}
