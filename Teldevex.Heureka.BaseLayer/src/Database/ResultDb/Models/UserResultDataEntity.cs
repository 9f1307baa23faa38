/*
 * A row of the result database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;

public class UserResultDataEntity
{
    public long ResultGuid { get; set; }
    public float? UserResult01Before { get; set; }
    public float? UserResult02Before { get; set; }
    public float? UserResult03Before { get; set; }
    public float? UserResult04Before { get; set; }
    public float? UserResult05Before { get; set; }
    public float? UserResult06Before { get; set; }
    public float? UserResult07Before { get; set; }
    public float? UserResult08Before { get; set; }
    public float? UserResult09Before { get; set; }
    public float? UserResult10Before { get; set; }
}
