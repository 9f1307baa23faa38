/*
 * A row of the young-forest plot table HSTAM_HUGIN (one sapling of a plot in YTOR_HUGIN); its members
 * are the ones the program reads.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

public class HstamHugin
{
    public int Id { get; set; }
    public int HuginId { get; set; }
    public int Species { get; set; }
    public double Height { get; set; }
    public double Weight { get; set; }
}
