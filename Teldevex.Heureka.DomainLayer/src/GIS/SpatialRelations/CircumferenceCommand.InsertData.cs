/*
 * Fills in missing TreatmentUnitCircumference rows for the selected treatment units, one batch
 * from Split(200) at a time. For each batch it reads which units already have a row, keeps only
 * the Guids that exist in TreatmentUnit, and writes one multi-row INSERT with values from
 * getCircumference. Progress is reported through onStatusChanged and onProgressChanged. A true
 * return from onProgressChanged during the insert loop sets _cancelled and stops; that batch is
 * not written, but earlier batches stay in the database.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.GIS.SpatialRelations
{
	public partial class CircumferenceCommand
	{
		private void insertData()
		{
			onStatusChanged("Calculating circumferences", _selectedTreatmentUnits.Count);
			// Reset so that a cancellation from an earlier run does not carry over.
			_cancelled = false;

			using (DBBase database = DBFactory.GetDB(_dbInfo))
			{
				// Make sure that database is open.
				database.Open();

				foreach (var tuGuids in _selectedTreatmentUnits.Split(200))
				{
					bool shouldBreak = false;
					// Starts as every Guid in the batch; Guids that already have a row are removed
					// below, leaving only units that still need a circumference.
					var missingGuids = new HashSet<Guid>(tuGuids);
					// Upper case, as the forest database stores a Guid in text (SQLite).
					var stringTuGuids = string.Join(", ", tuGuids.Select(
						tu => $"'{tu.ToString().ToUpperInvariant()}'"));

					using (IDbCommand findMissingCommand =
						database.BuildCommand(
							$"Select * from TreatmentUnitCircumference where TreatmentUnitGuid in ({stringTuGuids})"))
					{
						using (IDataReader reader = findMissingCommand.ExecuteReader())
						{
							while (reader.Read())
							{
								var tUnitGuid = reader.GetGuid(reader.GetOrdinal("TreatmentUnitGuid"));
								missingGuids.Remove(tUnitGuid);
								// The return value is ignored here, so cancellation is only
								// honoured while the INSERT is being built.
								onProgressChanged();
							}
						}
					}
					// Every unit in the batch already has a row, so no TreatmentUnit lookup or
					// insert is needed.
					if (missingGuids.Count == 0)
					{
						continue;
					}

					//Check that the guids match tu
					{
						var foundTus = new HashSet<Guid>();
						using (IDbCommand findTusCommand =
							database.BuildCommand(
								$"Select * from TreatmentUnit where TreatmentUnitGuid in ({stringTuGuids})"))
						{
							using (IDataReader reader = findTusCommand.ExecuteReader())
							{
								while (reader.Read())
								{
									var tUnitGuid = reader.GetGuid(reader.GetOrdinal("TreatmentUnitGuid"));
									foundTus.Add(tUnitGuid);
								}
							}
						}
						// Drops Guids with no TreatmentUnit row, so circumferences are inserted
						// only for units present in that table.
						missingGuids.IntersectWith(foundTus);
						//Now all TU's are validated
					}
					if (missingGuids.Count == 0)
					{
						continue;
					}
					StringBuilder sqlCommand =
						new StringBuilder("INSERT INTO TreatmentUnitCircumference (TreatmentUnitGuid, Circumference) VALUES ");
					sqlCommand.AppendLine();
					bool commaNeeded = false;
					foreach (var missingGuid in missingGuids)
					{
						// A unit for which getCircumference returns null gets no row and does not
						// count towards progress.
						float? value = getCircumference(missingGuid);
						if (!value.HasValue)
						{
							continue;
						}
						if (commaNeeded)
						{
							sqlCommand.Append(",");
						}
						// Formatted with the invariant culture so the SQL always uses a point as
						// the decimal separator, e.g. 12.5 rather than 12,5 under a comma-decimal
						// locale.
						var circumference = value.Value.ToString(CultureInfo.InvariantCulture);
						sqlCommand.AppendLine($"('{missingGuid.ToString().ToUpperInvariant()}', {circumference})");
						commaNeeded = true;
						shouldBreak = onProgressChanged();
						if (shouldBreak)
						{
							break;
						}
					}
					// The partly built INSERT for this batch is discarded; batches already
					// executed are left as they are.
					if (shouldBreak)
					{
						_cancelled = true;
						return;
					}
					// If every value was null, the statement has no VALUES rows and would not be
					// valid SQL, so the batch is skipped.
					if (!commaNeeded)
					{
						continue;
					}
					using (IDbCommand command = database.BuildCommand(sqlCommand.ToString()))
					{
						command.ExecuteNonQuery();
					}
				}
				database.Close();
			}
		}
	}
}
