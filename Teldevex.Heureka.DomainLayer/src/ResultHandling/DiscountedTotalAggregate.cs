/*
 * DiscountedTotalAggregate is a total aggregate that reports net present value. It builds a sum
 * aggregate over the NetPresentValue property of AlternativeSummaryData for treatment results on
 * actual area. It then asks the ResultReader for the matching period-total query, wraps that query
 * and keeps only the Period 0 row. Totals for specific periods are rejected, and serialization
 * stores only a version number.
 */
namespace Teldevex.Heureka.DomainLayer.ResultHandling;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Text;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ValueModel;

[Serializable]
public class DiscountedTotalAggregate : TotalAggregate, ISerializable
{
    public DiscountedTotalAggregate()
    {
    }

    public override double? GetTotal(ResultReader reader, IList<int> periods, out IList<PeriodAggregate> excludedAggregates)
    {
        // Always throws, whatever periods are passed; only the overall total is supported.
        throw new ArgumentException("Net Present Value cannot be retrieved for specific periods.");
    }

    public override double? GetTotal(ResultReader reader, out IList<PeriodAggregate> excludedAggregates)
    {
        SimplePeriodAggregate discountedPeriodAggregate =
            new SimplePeriodAggregate(new ResultProperty(
                typeof(AlternativeSummaryData).GetProperty(
                    "NetPresentValue"),
                    TreatmentUnitResultType.Treatment),
            AggregateType.Sum, AreaType.ActualArea);
        // excludedAggregates comes straight from the reader and is returned to the caller
        // unchanged.
        var selectStatement = reader.GetPeriodTotalSelectStatement(new[] { discountedPeriodAggregate }, out excludedAggregates);
        // The inner query becomes a derived table, and many SQL dialects reject an ORDER BY inside
        // one.
        selectStatement.ClearOrderBy();
        StringBuilder sb = new StringBuilder();
        sb.AppendLine("SELECT NetPresentValue FROM (")
            .AppendLine(selectStatement.GenerateSql())
            .AppendLine(") AS NetPresentValue_Derived")
            .Append("WHERE Period = 0");
        object result = reader.GetScalar(sb.ToString());
        // A database null means no value and becomes null; any other result is unboxed as double.
        if (result is DBNull)
        {
            return null;
        }
        return (double)result;
    }

    #region Serializable

    private DiscountedTotalAggregate(SerializationInfo info, StreamingContext context)
    {
        int version = info.GetInt32("Version");
        // Only version 1 is accepted, and no fields follow the version.
        if (version != 1)
        {
            throw new InvalidOperationException(
                "Unexpected version of DiscountedTotalAggregate");
        }
        using (var reader = SerializationReader.GetReader(info, null))
        {
        }
    }

    [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        const int versionNum = 1;
        info.AddValue("Version", versionNum);
        using (var writer = SerializationWriter.GetWriter())
        {
            writer.AddToInfo(info);
        }
    }

    #endregion Serializable

    public override string GetUnit()
    {
        // Returns the UnitAttribute description of NetPresentValue, or an empty string when the
        // property has no such attribute.
        PropertyInfo pi = typeof(AlternativeSummaryData).GetProperty("NetPresentValue");
        Forest.UnitAttribute attribute =
            (Forest.UnitAttribute)Attribute.
            GetCustomAttribute(pi, typeof(Forest.UnitAttribute));
        if (attribute != null)
        {
            return attribute.Description;
        }
        return string.Empty;
    }
}
