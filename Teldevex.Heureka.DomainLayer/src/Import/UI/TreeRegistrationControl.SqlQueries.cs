/*
 * Holds the SQL text the tree registration control runs: fixed queries for stand registers, areas,
 * treatment units and stand objects, limited to areas whose IMPORTSOURCE is 4, plus format strings
 * that each fetch rows for one ReferenceUnitGuid.
 */
namespace Teldevex.Heureka.DomainLayer.Import.UI {
    public partial class TreeRegistrationControl : System.Windows.Forms.UserControl {
        private static string selectStandRegisterSql = "SELECT * FROM STANDREGISTER";
        /// <summary>
        /// Keeps only stand objects that some treatment unit in an IMPORTSOURCE 4 area points to;
        /// AppendFormat adds no line break, so the bare AppendLine ends that line.
        /// </summary>
        private static string selectStandObjectSql = (new System.Text.StringBuilder())
            .AppendLine("SELECT STANDOBJECT.*")
            .AppendLine("FROM STANDOBJECT")
            .AppendLine("WHERE EXISTS")
            .AppendLine("(")
            .AppendLine("SELECT 1")
            .AppendLine("FROM TREATMENTUNIT")
            .AppendLine("WHERE TREATMENTUNIT.STANDOBJECTGUID = STANDOBJECT.STANDOBJECTGUID")
            .AppendLine("AND TREATMENTUNIT.AreaGuid IN")
            .AppendFormat("(SELECT AreaGuid FROM AREA WHERE IMPORTSOURCE = {0})", 4)
            .AppendLine()
            .AppendLine(")")
            .ToString();
        private static string selectAreaSql = string.Format("SELECT * FROM AREA WHERE IMPORTSOURCE = {0}", 4);
        private static string selectTreatmentUnitSql = string.Format("SELECT * FROM TREATMENTUNIT WHERE AreaGuid IN (SELECT AreaGuid FROM AREA WHERE IMPORTSOURCE = {0})", 4);
        /// <summary>
        /// Each Format string takes the reference unit GUID as argument 0, which lands inside
        /// single quotes.
        /// </summary>
        private static string selectReferenceUnitSqlFormat = "SELECT * FROM REFERENCEUNIT WHERE ReferenceUnitGuid = '{0}'";
        private static string selectCellSqlFormat = "SELECT * FROM CELL WHERE ReferenceUnitGuid = '{0}'";
        private static string selectTreatmentHistorySqlFormat = "SELECT * FROM TREATMENTHISTORY WHERE ReferenceUnitGuid = '{0}'";
        /// <summary>
        /// Trees come back sorted by OriginalId.
        /// </summary>
        private static string selectTreeSqlFormat = "SELECT * FROM TREE WHERE ReferenceUnitGuid = '{0}' ORDER BY OriginalId";
    }
}
