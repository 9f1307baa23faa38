/*
 * Supplies one page of rows at a time as a DataTable.
 */
using System.Data;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.UI
{
	public interface IDataPageRetriever
	{
		DataTable SupplyPageOfData(int lowerPageBoundary, int rowsPerPage);
	}
}
