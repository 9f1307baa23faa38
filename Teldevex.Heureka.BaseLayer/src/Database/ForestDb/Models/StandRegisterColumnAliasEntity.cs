/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

public class StandRegisterColumnAliasEntity
{
    public string? UserDefined10Alias { get; set; }
    public string? UserDefined1Alias { get; set; }
    public string? UserDefined2Alias { get; set; }
    public string? UserDefined3Alias { get; set; }
    public string? UserDefined4Alias { get; set; }
    public string? UserDefined5Alias { get; set; }
    public string? UserDefined6Alias { get; set; }
    public string? UserDefined7Alias { get; set; }
    public string? UserDefined8Alias { get; set; }
    public string? UserDefined9Alias { get; set; }
    public int StandRegisterId { get; set; }
}
