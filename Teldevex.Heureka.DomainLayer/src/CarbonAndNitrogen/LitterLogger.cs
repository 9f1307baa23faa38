/*
 * Writes litter values from carbon and nitrogen results to one CSV file per treatment unit, and
 * later merges those files into a single litter.csv. Every writer gets its folder from
 * GetLitterLogLocation and returns without writing if that folder is null or missing. Each
 * LogLitterFromResults overload writes a header, then calls logLitter for every prediction unit in
 * each period that has CarbonAndNitrogenData. Finalize checks the settings and calls
 * mergeLitterResults, which appends the per-unit files and keeps only the first header. Per-unit
 * files are named from the unit's Guid, so writing, merging and removal must be given the same
 * units.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Teldevex.Heureka.BaseLayer.AppSettings;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.AppSettings;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Properties;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling;

namespace Teldevex.Heureka.DomainLayer.CarbonAndNitrogen
{
	public class LitterLogger
	{
		// Use system setting for CSV list separate (for Excel)
		private static readonly string Separator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;

		/// <summary>
		/// Overwrites any existing file for the unit; p is written as the Program column and i, the
		/// position in program.Results, as the period index.
		/// </summary>
		public static void LogLitterFromResults(TreatmentUnit tUnit, IList<TreatmentProgram> programs)
		{
			string directory = GetLitterLogLocation();

			if (directory == null || !Directory.Exists(directory))
			{
				return;
			}

			string filename = getFilenameFromTUnit(tUnit);

			using (var writer = new StreamWriter(Path.Combine(directory, filename)))
			{
				writeHeader(writer);

                // iterate over programs
                for (int p = 0; p < programs.Count; p++)
				{
					TreatmentProgram program = programs[p];
                    // iterate over periods
                    for (int i = 0; i < program.Results.Count; i++)
                    {
                        // Only the first CarbonAndNitrogenData of a period is used, and periods
                        // without one add no rows.
                        CarbonAndNitrogenData carbon = program.Results[i].Treatment<CarbonAndNitrogenData>().FirstOrDefault();
                        // if results exists (e.g. simulation includes CarbonAndNitrogenData)
                        if (carbon != null)
                        {
                            // iterate over prediction units
                            for (int u = 0; u < tUnit.PredictionUnits.Count; u++)
                            {
                                logLitter(writer,p,i,tUnit, tUnit.PredictionUnits[u], u, carbon);
                            }
                        }
                    }
                }
			}
		}

		/// <summary>
		/// Logs the unit's own results as program 0, named from the unit's Guid unless a filename
		/// is given.
		/// </summary>
		public static void LogLitterFromResults(TreatmentUnit tUnit, string filename = null)
		{
			string directory = GetLitterLogLocation();

			if (directory == null || !Directory.Exists(directory))
			{
				return;
			}

			if (filename == null)
			{
				filename = getFilenameFromTUnit(tUnit);
			}

            string path = Path.Combine(directory, filename);

            if (!Directory.Exists(directory))
                return;

            using (var writer = new StreamWriter(path))
            {
                writeHeader(writer);

                int ii = 0;
                foreach (Result r in tUnit.GetResults())
                {
                    // Results past CurrentPeriod are skipped; with CurrentPeriod 3, indices 0 to 3
                    // are logged.
                    if (ii > tUnit.CurrentPeriod)
                        break;
                    // A null result ends the method; the using block still closes the file with
                    // the rows written so far.
                    if (r == null)
                        return;
                    CarbonAndNitrogenData carbon = r.Treatment<CarbonAndNitrogenData>().FirstOrDefault();
                    
                    if (carbon != null)
                    {
                        for (int u = 0; u < tUnit.PredictionUnits.Count; u++)
                        {
                            logLitter(writer, 0, ii, tUnit, tUnit.PredictionUnits[u], u, carbon);
                        }
                    }
                    // Counts every result, including those without carbon data, so the period
                    // index stays equal to the position in GetResults.
                    ii++;
                }
            }
		}

		/// <summary>
		/// Appends the existing per-unit files in enumeration order; units without a file are
		/// skipped.
		/// </summary>
		private static void mergeLitterResults(IEnumerable<TreatmentUnitInfo> treatmentUnits, string filename)
		{
			string directory = GetLitterLogLocation();

			if (directory == null || !Directory.Exists(directory))
			{
				return;
			}

			string path = Path.Combine(directory, filename);

			bool copied = false;
			// Stays true only until the first existing file is read, so only that file contributes
			// its header line.
			bool includeHeader = true;

			using (var stream = new StreamWriter(path))
			{
				foreach (TreatmentUnitInfo treatmentUnit in treatmentUnits)
				{
					string source = Path.Combine(directory, getFilenameFromTUnit(treatmentUnit));

					if (File.Exists(source))
					{
						using (var reader = new StreamReader(source))
						{
							if (!includeHeader)
							{
								// We want to discard the header
								// Read the header line and get length of string in bytes
								string header = reader.ReadLine();
								if (header != null)
								{
									// Use byte count since reader BaseStream.Position refers to bytes
									reader.BaseStream.Position = Encoding.UTF8.GetByteCount(header) + 2; // + 2 for CR LF
									// Drops what ReadLine buffered ahead, so the reader agrees
									// with the new position.
									reader.DiscardBufferedData();
								}
							}

							// Raw bytes go to the writer's base stream; nothing is written through
							// the StreamWriter itself, so its buffer never mixes with them.
							copyStream(stream.BaseStream, reader.BaseStream);

							copied = true;
						}
						includeHeader = false;
					}
				}
			}

			// Opening the StreamWriter creates the file even when no source exists, so an empty
			// result is removed.
			if (!copied && File.Exists(path))
			{
				// Nothing copied to merged file; remove it
				File.Delete(path);
			}
		}

		/// <summary>
		/// Acts only when litter logging is on; each failed check writes a warning and stops, and
		/// the per-unit files are left in place.
		/// </summary>
		public static void Finalize(IEnumerable<TreatmentUnitInfo> tUnits, Simulation simulation)
		{
			LogFileSettings logSettings = AppSettingsManager.Settings<LogFileSettings>();

			// Finalize and merge log files
			if (logSettings.LogLitter)
			{
				PerformanceSettings performanceSettings = AppSettingsManager.Settings<PerformanceSettings>();

				if (performanceSettings.AggregatePUnits)
				{
					OutputWindow.OutputWarning(Resources.TreatmentProgramGenerator_Could_not_write_litter_log +
					                           Resources.TreatmentProgramGenerator_Aggregate_prediction_units_was_enabled);
					return;
				}

				// All is true when no result type is CarbonAndNitrogenData, including when the
				// list is empty.
				if (simulation.ResultTypes.All(t => t != typeof(CarbonAndNitrogenData)))
				{
					OutputWindow.OutputWarning(Resources.TreatmentProgramGenerator_Could_not_write_litter_log +
					                           Resources.TreatmentProgramGenerator_Carbon_and_Nitrogen_data_was_not_included);
					return;
				}

				string directory = GetLitterLogLocation();

				if (directory == null || !Directory.Exists(directory))
				{
					OutputWindow.OutputWarning(Resources.TreatmentProgramGenerator_Could_not_write_litter_log +
					                           Resources.TreatmentProgramGenerator_Target_directory_does_not_exist_ + directory);
					return;
				}

				const string filename = "litter.csv";
				mergeLitterResults(tUnits, filename);
			}
		}

		private static string getFilenameFromTUnit(TreatmentUnit tUnit)
		{
			// Wraps the unit so both overloads derive the name from the same Guid.
			return getFilenameFromTUnit(new TreatmentUnitInfo(tUnit, false));
		}

		private static string getFilenameFromTUnit(TreatmentUnitInfo tUnit)
		{
			string id = replaceInvalidChars(tUnit.Guid.ToString(), "_");
			return id + ".csv";
		}

		private static string replaceInvalidChars(string str, string separator)
		{
			// Each invalid file name character is replaced by the separator; a Guid's digits and
			// hyphens are kept as they are.
			return string.Join(separator, str.Split(Path.GetInvalidFileNameChars()));
		}

		public static void RemoveLogsForTreatmentUnits(IEnumerable<TreatmentUnitInfo> treatmentUnits)
		{
			string directory = GetLitterLogLocation();

			foreach (TreatmentUnitInfo tUnit in treatmentUnits)
			{
				string filename = getFilenameFromTUnit(tUnit);

				string path = Path.Combine(directory, filename);
				if (File.Exists(path))
				{
					File.Delete(path);
				}
			}
		}

		private static void copyStream(Stream destination, Stream source)
		{
			int read;

			// The buffer is reused for each read and only the bytes read are written, so a final
			// short chunk is not padded.
			byte[] buffer = new byte[1048576]; //1MB-chunks
			while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
			{
				destination.Write(buffer, 0, read);
			}
		}

		public static string GetLitterLogLocation()
		{
			// A blank or whitespace-only setting falls back to the folder of the active project,
			// or null if there is none.
			string directory = AppSettingsManager.Settings<LogFileSettings>().LitterLogDirectory;

			if (!string.IsNullOrWhiteSpace(directory))
			{
				return directory;
			}
			else
			{
				return getProjectDirectory();
			}
		}

		private static string getProjectDirectory()
		{
			IProject project = Service<IProjectService>.Get().ActiveProject;
			if (project is not null)
			{
				string projectFolder = Path.GetDirectoryName(project.FileName);
				return projectFolder;
			}

			return null;
		}

		private static void writeHeader(StreamWriter stream)
		{
			// Column order must match the object array written for each row in logLitter.
			string header = string.Join(Separator, new[]
			{
				"TreatmentUnit",
				"PredictionUnit",
				"Program",
				"Period",
				"Year",
				"LitterGroup",
				"Species",
				"Value"
			});

			stream.WriteLine(header);
		}

        private static void logLitter( StreamWriter stream, int programIndex, int periodIndex, TreatmentUnit tUnit,
            PredictionUnit pUnit, int pUnitIndex, CarbonAndNitrogenData carbon )
		{
			double decadePeriodLen = tUnit.GetPeriodLength( 1 );
            // True when the length of period 1 is 2.5 or 0.5 within 0.0001; it selects the year
            // formula and is passed to GetPeriodForYear.
            bool dLen = (Math.Abs( decadePeriodLen - 2.5 ) < 0.0001) || (Math.Abs( decadePeriodLen - 0.5 ) < 0.0001);

            Litter litter;
			// Prediction units with no litter entry write no rows.
			if(!carbon.GetPredictionUnitLitter().TryGetValue(pUnit.PredictionUnitGuid, out litter))
				return;

			// The depth comes from Ln, and every group is indexed with the same depthIndex, so
			// each group's array needs at least this many entries.
			int depth = litter.Ln.Length;
			for (int depthIndex = 0; depthIndex < depth; depthIndex++)
			{
				foreach (Litter.LitterGroup group in Enum.GetValues(typeof (Litter.LitterGroup)))
				{
					SpeciesCollection[] speciesLitter;

					switch (group)
					{
						case Litter.LitterGroup.Ln:
							speciesLitter = litter.Ln;
							break;
						case Litter.LitterGroup.Lb:
							speciesLitter = litter.Lb;
							break;
						case Litter.LitterGroup.Lm:
							speciesLitter = litter.Lm;
							break;
						case Litter.LitterGroup.Lf:
							speciesLitter = litter.Lf;
							break;
						case Litter.LitterGroup.Lc:
							speciesLitter = litter.Lc;
							break;
						case Litter.LitterGroup.Ls:
							speciesLitter = litter.Ls;
							break;
						default:
							speciesLitter = new SpeciesCollection[0];
							break;
					}

					SpeciesCollection speciesValues = speciesLitter[depthIndex];

                    double year;
                    // When a later period reports year 0, the year is rebuilt from 5-year steps:
                    // with dLen false, periodIndex 2, length 5 and depth 0 give 10 - 5 + 1 + 0 =
                    // 6; with dLen true and a period length of 2.5, they give 5 - 5 + 1 + 0 + 2.5
                    // = 3.5.
                    if( (periodIndex > 0 ) && tUnit.GetYear( periodIndex ) < double.Epsilon )
                    {
                        if( dLen )
                        {
                            year = ( periodIndex - 1 ) * 5 - speciesLitter.Length + 1 + depthIndex + tUnit.GetPeriodLength( 1 );
                        }
                        else
                        {
                            year = periodIndex * 5 - speciesLitter.Length + 1 + depthIndex;
                        }
                    }
                    else
                    {
					    // The last depth index falls on the period's year; GetYear 10 with length
					    // 5 maps depths 0 to 4 to years 6 to 10.
					    year = tUnit.GetYear( periodIndex ) - speciesLitter.Length + 1 + depthIndex;
                    }
                    int period = tUnit.GetPeriodForYear( year, dLen );
                    
                    // Writes one row per model species, so each period and prediction unit yields
                    // depth × groups × species rows.
                    foreach (SpeciesGroupCode code in Litter.ModelSpecies)
					{
						string line = string.Join(Separator, new object[]
						{
							tUnit.Description.Trim(),
							pUnitIndex,
							programIndex,
							period,
							year,
							group.ToString(),
							code.ToString(),
							speciesValues[code]
						});

						stream.WriteLine(line);
					}
				}
			}
		}

	}
}
