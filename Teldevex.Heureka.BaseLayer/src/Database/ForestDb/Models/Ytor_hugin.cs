/*
 * A row of the young-forest plot table YTOR_HUGIN (one plot, its saplings in HSTAM_HUGIN and
 * BSTAM_HUGIN); its members are the ones the program reads.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

public class Ytor_hugin
{
    public int HuginId { get; set; }
    public int Age { get; set; }
    public double? Ar_red { get; set; }
    public int ASINW { get; set; }
    public int METOD { get; set; }
    public int FUKTCLASS { get; set; }
    public int? SITClass { get; set; }
    public int? SIGClass { get; set; }
    public int? AvrClass { get; set; }
}
