/*
 * Result service contract with flags for inclusion in new projects and for adding to projects
 * where it is missing. It lists the DataTables it requires, can add more, and prepares a result
 * database.
 */
using System.Data;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.DomainLayer.Import;
using Teldevex.Heureka.BaseLayer.DbHandling;

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
	public interface IResultService : IService
	{
		bool IncludeInNewProjects { get; set; }
		bool AddToProjectsWhenMissing { get; set; }

		DataTable[] RequiredTables { get; }
		void AddRequiredResultsTables(DataTable[] tables);

		void InitializeDatabase(DBInfo resultDb);
	}
}
