/*
 * Builds T-SQL SELECT text that loads one stratification and the rows that hang off it. Each
 * method filters on the given GUID and returns the text; none runs the query, and the methods
 * share no state, so they can be called in any order. Child tables are filtered through inner
 * joins to Stratum, StratumCondition or StrataMatrix, whose StratificationGUID column is the one
 * tested, so rows without a matching parent row are not returned. The Guid goes into a quoted
 * literal in its default hyphenated form, such as 'xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx'.
 */
using System;
using System.Text;

namespace Teldevex.Heureka.DomainLayer.StratificationPackage
{
    internal static class TsqlGenerator
    {
        /// <summary>
        /// Returns every column of the Stratification rows whose key equals the GUID, in the
        /// table's own column order.
        /// </summary>
        internal static string SelectStratification(Guid stratificationGuid)
        {
            return string.Format("SELECT * FROM Stratification WHERE StratificationGUID = '{0}'", stratificationGuid);
        }
        /// <summary>
        /// Selects all columns of every Stratum row in the stratification. SelectStrata below reads
        /// the same rows but names seven columns explicitly.
        /// </summary>
        internal static string SelectStratum(Guid stratificationGuid)
        {
            return string.Format("SELECT * FROM Stratum WHERE StratificationGUID = '{0}'", stratificationGuid);
        }

        /// <summary>
        /// Loads the stand-object links of all strata in the stratification, with their
        /// RepresentativeArea, ProductiveArea, PlotCount, PlotRadius and P2 values; the join to
        /// Stratum is what lets the links be filtered by stratification.
        /// </summary>
        internal static string SelectStratumStandObjectJunction(Guid stratificationGuid)
        {
            StringBuilder queryBuilder = new StringBuilder();
            queryBuilder.AppendLine("SELECT ");
            queryBuilder.AppendLine("StratumStandObjectJunction.StandObjectGUID, ");
            queryBuilder.AppendLine("StratumStandObjectJunction.StratumGUID, ");
            queryBuilder.AppendLine("StratumStandObjectJunction.RepresentativeArea, ");
            queryBuilder.AppendLine("StratumStandObjectJunction.ProductiveArea, ");
            queryBuilder.AppendLine("StratumStandObjectJunction.PlotCount, ");
            queryBuilder.AppendLine("StratumStandObjectJunction.PlotRadius, ");
            queryBuilder.AppendLine("StratumStandObjectJunction.P2 ");
            // Each AppendLine ends its fragment with a line break, so fragments stay separate SQL
            // tokens even where one has no trailing space.
            queryBuilder.AppendLine("FROM StratumStandObjectJunction ");
            queryBuilder.AppendLine("INNER JOIN Stratum ");
            queryBuilder.AppendLine("ON StratumStandObjectJunction.StratumGUID = Stratum.StratumGUID ");
            queryBuilder.AppendLine(string.Format("WHERE Stratum.StratificationGUID = '{0}'", stratificationGuid));
            return queryBuilder.ToString();
        }

        /// <summary>
        /// Loads the condition details of every StratumCondition in the stratification, joined on
        /// StratumConditionGuid to reach the stratification key.
        /// </summary>
        internal static string SelectStratumConditionDetail(Guid stratificationGuid)
        {
            StringBuilder queryBuilder = new StringBuilder();
            queryBuilder.AppendLine("SELECT");
            queryBuilder.AppendLine("StratumConditionDetail.StratumConditionDetailGUID,");
            queryBuilder.AppendLine("StratumConditionDetail.Variable,");
            queryBuilder.AppendLine("StratumConditionDetail.Operator,");
            queryBuilder.AppendLine("StratumConditionDetail.LeftValue,");
            queryBuilder.AppendLine("StratumConditionDetail.RightValue,");
            queryBuilder.AppendLine("StratumConditionDetail.StringValue, ");
            queryBuilder.AppendLine("StratumConditionDetail.StratumConditionGuid");
            queryBuilder.AppendLine("FROM StratumConditionDetail");
            queryBuilder.AppendLine("INNER JOIN StratumCondition ");
            queryBuilder.AppendLine("ON StratumConditionDetail.StratumConditionGuid = StratumCondition.StratumConditionGuid ");
            // The leading space adds nothing; the line break from the previous AppendLine already
            // separates WHERE from the join.
            queryBuilder.AppendLine(string.Format(" WHERE StratumCondition.StratificationGUID = '{0}'", stratificationGuid));
            return queryBuilder.ToString();
        }

        /// <summary>
        /// Walks two joins, from value to detail to condition, because the tested
        /// StratificationGUID sits on StratumCondition. One row comes back per stored DoubleValue,
        /// so a detail with three values yields three rows.
        /// </summary>
        internal static string SelectStratumConditionDetailValues(Guid stratificationGuid)
        {
            StringBuilder queryBuilder = new StringBuilder();

            queryBuilder.AppendLine("SELECT ");
            queryBuilder.AppendLine("SCDV.StratumConditionDetailGuid, ");
            queryBuilder.AppendLine("SCDV.DoubleValue, ");
            queryBuilder.AppendLine("SCDV.StratumConditionGuid ");
            queryBuilder.AppendLine("FROM StratumConditionDetailValue AS SCDV ");
            queryBuilder.AppendLine("INNER JOIN StratumConditionDetail AS SCD ");
            queryBuilder.AppendLine("ON SCD.StratumConditionDetailGuid = SCDV.StratumConditionDetailGuid ");
            queryBuilder.AppendLine("INNER JOIN StratumCondition AS SC");
            queryBuilder.AppendLine("ON SC.StratumConditionGuid = SCD.StratumConditionGuid");
            queryBuilder.AppendLine(string.Format(" WHERE SC.StratificationGUID = '{0}'", stratificationGuid));
            return queryBuilder.ToString();
        }

        /// <summary>
        /// Loads the stratum conditions of the stratification with their RowNo and ColumnNo
        /// positions.
        /// </summary>
        internal static string SelectStratumCondition(Guid stratificationGuid)
        {
            StringBuilder queryBuilder = new StringBuilder();
            queryBuilder.AppendLine("SELECT StratumConditionGuid,");
            queryBuilder.AppendLine("RowNo, ");
            queryBuilder.AppendLine("ColumnNo, ");
            queryBuilder.AppendLine("StratificationGuid ");
            queryBuilder.AppendLine("FROM StratumCondition ");
            queryBuilder.AppendLine(string.Format("WHERE StratificationGuid = '{0}'", stratificationGuid));
            return queryBuilder.ToString();
        }

        /// <summary>
        /// Loads the interval settings of every strata matrix in the stratification: table and
        /// column names, Size, NumberOfSteps and RowInterval.
        /// </summary>
        internal static string SelectIntervalInfo(Guid stratificationGuid)
        {
            StringBuilder queryBuilder = new StringBuilder();
            queryBuilder.AppendLine("SELECT IntervalGuid,");
            queryBuilder.AppendLine("RowInterval, ");
            queryBuilder.AppendLine("TableName, ");
            queryBuilder.AppendLine("ColumnName, ");
            queryBuilder.AppendLine("Size, ");
            queryBuilder.AppendLine("NumberOfSteps, ");
            queryBuilder.AppendLine("StrataMatrixGuid ");
            queryBuilder.AppendLine("FROM StrataMatrixInterval smi ");
            queryBuilder.AppendLine("INNER JOIN StrataMatrix sm ");
            // Append adds no line break, so the trailing space is what keeps MatrixGuid apart from
            // the WHERE that follows; without it the two would run together as
            // "sm.MatrixGuidWHERE".
            queryBuilder.Append(" ON smi.StrataMatrixGuid = sm.MatrixGuid ");
            queryBuilder.AppendLine(string.Format("WHERE sm.StratificationGuid = '{0}'", stratificationGuid));
            return queryBuilder.ToString();
        }

        /// <summary>
        /// Loads the matrix header rows (key and Description) for the stratification.
        /// </summary>
        internal static string SelectStrataMatrix(Guid stratificationGuid)
        {
            StringBuilder queryBuilder = new StringBuilder();
            queryBuilder.AppendLine("SELECT MatrixGuid,");
            queryBuilder.AppendLine("Description, ");
            queryBuilder.AppendLine("StratificationGuid ");
            queryBuilder.AppendLine("FROM StrataMatrix");
            queryBuilder.AppendLine(string.Format("WHERE StratificationGuid = '{0}'", stratificationGuid));
            return queryBuilder.ToString();
        }

        /// <summary>
        /// Loads each stored matrix cell as one row of MatrixGuid, RowIndex, ColumnIndex and
        /// MatrixValue; a 3 by 4 matrix with every cell stored gives 12 rows.
        /// </summary>
        internal static string SelectStrataMatrixValues(Guid stratificationGuid)
        {
            StringBuilder queryBuilder = new StringBuilder();

            queryBuilder.AppendLine("SELECT ");
            queryBuilder.AppendLine("smv.MatrixGuid, ");
            queryBuilder.AppendLine("smv.RowIndex, ");
            queryBuilder.AppendLine("smv.ColumnIndex, ");
            queryBuilder.AppendLine("smv.MatrixValue ");
            queryBuilder.AppendLine("FROM StrataMatrixValue AS smv ");
            queryBuilder.AppendLine("INNER JOIN StrataMatrix AS sm ");
            queryBuilder.AppendLine("ON smv.MatrixGuid = sm.MatrixGuid ");
            queryBuilder.AppendLine(string.Format(" WHERE sm.StratificationGUID = '{0}'", stratificationGuid));
            return queryBuilder.ToString();
        }

        internal static string SelectStrata(Guid stratificationGuid)
        {
            StringBuilder queryBuilder = new StringBuilder();
            queryBuilder.AppendLine("SELECT");
            queryBuilder.AppendLine("S.StratumGuid, ");
            queryBuilder.AppendLine("S.Description, ");
            queryBuilder.AppendLine("S.StratumLevel, ");
            queryBuilder.AppendLine("S.Color, ");
            queryBuilder.AppendLine("S.SelectedDepartmentCount, ");
            queryBuilder.AppendLine("S.ParentStratumGUID, ");
            queryBuilder.AppendLine("S.StratificationGUID ");
            // The empty AppendLine only adds a blank line, which SQL treats as whitespace.
            queryBuilder.AppendLine();
            queryBuilder.AppendLine("FROM Stratum AS S ");
            queryBuilder.AppendLine(string.Format("WHERE S.StratificationGUID = '{0}'", stratificationGuid));
            return queryBuilder.ToString();
        }

        internal static string SelectStratumConditionJunction(Guid stratificationGuid)
        {
            StringBuilder queryBuilder = new StringBuilder();

            queryBuilder.AppendLine("SELECT");
            queryBuilder.AppendLine("SCJ.StratumGuid, ");
            queryBuilder.AppendLine("SCJ.StratumConditionGuid ");
            queryBuilder.AppendLine("FROM StratumConditionJunction AS SCJ ");
            // Append adds no line break here, so the trailing space is what separates the join
            // condition from WHERE.
            queryBuilder.Append("INNER JOIN Stratum ON Stratum.StratumGuid = SCJ.StratumGuid ");
            queryBuilder.AppendLine(string.Format("WHERE Stratum.StratificationGUID = '{0}'", stratificationGuid));
            return queryBuilder.ToString();
        }
    }
}
