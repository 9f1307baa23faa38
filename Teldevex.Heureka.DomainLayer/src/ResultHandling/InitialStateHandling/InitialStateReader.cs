/*
 * Reads the initial state of the chosen treatment units into a DataSet holding a treatment-unit
 * table and, when prediction-unit columns are requested, a related prediction-unit table.
 * GetResultDataSet turns TreatmentProperties (copied by initializePropertyDictionaries) into
 * PropertyRequest lists through addCommonColumns and addResultColumns. It then loads
 * TreatmentUnitEntity objects through Entity Framework, with one Include per requested table name,
 * and copies values out by reflection, rounding them, dividing area factors and converting enums
 * as the flags say. The requested table names double as navigation property names on the entity,
 * which is why getTableName returns mixed-case names. A second set of methods
 * (selectCommonColumns, selectResultColumns, addFromAndJoins, addConditions,
 * completePredictionUnitQuery) writes equivalent SQL text using the upper-case names from
 * GetTableName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Data;
using Teldevex.Heureka.BaseLayer.Database.ForestDb;
using System.ComponentModel;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.DomainLayer.Forest;
using static Teldevex.Heureka.DomainLayer.Forest.TreeCollection;
using Teldevex.Heureka.DomainLayer.Statistics;
using Teldevex.Heureka.BaseLayer.Database.Common;
using Teldevex.Heureka.DomainLayer.Persistence.EntityMappings;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Microsoft.EntityFrameworkCore;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling;
using Teldevex.Heureka.BaseLayer.Reflection;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.InitialStateHandling;

public class InitialStateReader : ResultReader
{
	/// <summary>
	/// Read by selectColumn, which upper-cases it and joins it with _tableName as TABLE.COLUMN.
	/// </summary>
	private readonly string _columnName = "";	// saves current column name (class variable)
	private readonly string _tableName = "";	// saves current table name (class variable)
	/// <summary>
	/// Limits the rows read: an empty set gives an empty result in the EF query and WHERE 0 = 1 in
	/// the SQL text.
	/// </summary>
	private ICollection<Guid> _treatmentUnitGuids;
	private readonly InitialState _initialState;
	bool _getRows = false;
	string[] _standRegisterColumnAliases;
	/// <summary>
	/// Divisor for AreaFactor in selectCommonColumns.
	/// </summary>
	int _numYears;
	private const int BatchSize = 400;

	#region Constructor

	/// <summary>
	/// Initializes the reader with the treatment units and stand register aliases of the InitialState
	/// </summary>
	/// <param name="initialState">reference to the InitialState</param>
	public InitialStateReader(InitialState initialState)
	{
		if (initialState == null)
		{
			throw new ArgumentNullException(nameof(initialState));
		}

		_initialState = initialState;
		// The GUIDs are copied into a new list, so later changes to the InitialState's
		// collection don't change which units are read.
		_treatmentUnitGuids = new List<Guid>(initialState.TreatmentUnitGuids);
		if (initialState.AnalysisArea != null)
		{
			_standRegisterColumnAliases = initialState.AnalysisArea.GetStandRegisterColumnAlias();
			_numYears = 1;
			// The first area with inventory years ends the scan; for example, areas [none, yes,
			// yes] with NumYears 3 give _numYears 3, and areas with no inventory years leave it at
			// 1.
			foreach (var area in _initialState.AnalysisArea.Areas)
			{
				if (area.HasInventoryYears)
				{
					_numYears = _initialState.AnalysisArea.NumYears;
					break;
				}
			}
		}
	}
	#endregion
	#region Properties

	public override ISimulation? Simulation => _initialState;

	/// <summary>
	/// TreatmentUnitGuid. Only data of this treatmentUnit will be read from Database
	/// </summary>
	public Guid TreatmentUnitGuid
	{
		set
		{
			// Replaces the whole set with this one GUID, so only that unit is read.
			_treatmentUnitGuids = new List<Guid>() { value };
		}
	}

	/// <summary>
	/// TreatmentUnitGuids. Only data of treatmentUnits with this Guid will be read from Database
	/// </summary>
	public ICollection<Guid> TreatmentUnitGuids
	{
		// Returns a copy, so callers can't change the reader's set through it.
		get { return new HashSet<Guid>(_treatmentUnitGuids); }
		// Copying into a HashSet drops duplicate GUIDs.
		set { _treatmentUnitGuids = new HashSet<Guid>(value); }
	}


	/// <summary>
	/// Gets the stand register column aliases. 
	/// </summary>
	public string[] StandRegisterColumnAliases
	{
		// Element N-1 holds the alias for the StandObjectData property UserDefinedN; see
		// GetColumnDisplayName.
		get { return _standRegisterColumnAliases; }
	}
	#endregion

	#region Methods
	public override void AddProperty(PropertyInfo property, IList<SpeciesGroupCode> speciesList, TreatmentUnitResultType treatmentUnitResultType)
	{
		// The caller's result type is ignored: initial-state properties are always registered
		// under Treatment.
		treatmentUnitResultType = TreatmentUnitResultType.Treatment;
		base.AddProperty(property, speciesList, treatmentUnitResultType);
	}

	public override void AddProperty(IDictionary<PropertyInfo, IList<SpeciesGroupCode>> dictionary, TreatmentUnitResultType treatmentUnitResultType)
	{
		treatmentUnitResultType = TreatmentUnitResultType.Treatment;
		base.AddProperty(dictionary, treatmentUnitResultType);
	}

	public override string GetColumnDisplayName(PropertyInfo property, SpeciesGroupCode? species, TreatmentUnitResultType treatmentUnitResultType)
	{
		treatmentUnitResultType = TreatmentUnitResultType.Before;
		if (property.DeclaringType == typeof(SiteData) ||
		    property.DeclaringType == typeof(AggregatedValues) ||
		    property.DeclaringType == typeof(StandObjectData) ||
		    property.DeclaringType == typeof(StatisticsData)
		   )
		{
			treatmentUnitResultType = TreatmentUnitResultType.Treatment;
		}

		var columnName = string.Empty;

		// Use (optional) display name short for the columns
		if (UseShortDisplayNames)
		{
			// A short display name wins over stand register aliases and display names, and only
			// the species is appended, with a space.
			var displayNameShortAttr = DisplayNameShortAttribute.Get(property);
			if (displayNameShortAttr != null)
			{
				columnName = displayNameShortAttr.Description;
				columnName += (species.HasValue ? " " + species.ToString() : string.Empty);
				return columnName;
			}
		}

		if (property.DeclaringType == typeof(StandObjectData) && property.Name.StartsWith("UserDefined") && _standRegisterColumnAliases != null)
		{
			// "UserDefined" has 11 characters, so UserDefined3 yields "3" and index 2. A
			// non-numeric suffix makes int.Parse throw, and a null alias falls through to the
			// normal naming below.
			var ix = int.Parse(property.Name.Substring(11)) - 1;
			if (_standRegisterColumnAliases[ix] != null)
			{
				return _standRegisterColumnAliases[ix];
			}
		}


		var displayName = (DisplayNameAttribute)Attribute.GetCustomAttribute(property, typeof(DisplayNameAttribute));
		var s = (species.HasValue ? " " + species.ToString() : string.Empty);
		// The DisplayName attribute is used only when UseDisplayNames is set and the attribute
		// exists; otherwise the property name is used.
		columnName = displayName != null && UseDisplayNames ? displayName.DisplayName : property.Name;
		columnName += s;

		// Appends the declaring type in parentheses with a trailing space, so a SiteData property
		// P becomes "P (SiteData) ".
		if (CleanColumnNames)
			columnName = columnName + " (" + property.DeclaringType.Name + ") ";

		return columnName;
	}

	/// <summary>
	/// Builds the column name of the property, with the species as suffix
	/// </summary>
	public override string GetColumnName(PropertyInfo property, SpeciesGroupCode? species, TreatmentUnitResultType treatmentUnitResultType)
	{
		treatmentUnitResultType = TreatmentUnitResultType.Before;
		if (property.DeclaringType == typeof(SiteData) ||
			property.DeclaringType == typeof(AggregatedValues) ||
			property.DeclaringType == typeof(StandObjectData) ||
			property.DeclaringType == typeof(StatisticsData)
		   )
		{
			treatmentUnitResultType = TreatmentUnitResultType.Treatment;
		}

		// With a species the name gets an underscore and the species' ToString text; without one
		// the bare property name is returned. The alias logic in addResultColumns and
		// selectResultColumns starts from this value.
		var columnName = property.Name;
		var columnSuffix = string.Empty;
		if (species.HasValue)
		{
			columnSuffix = "_" + species.ToString();
		}

		return columnName + columnSuffix;
	}
	/// <summary>
	/// Upper-case names for the SQL text built by selectResultColumns. Prediction-unit aggregates,
	/// stand objects and external data have fixed names; every other type maps to INITIALSTATE_
	/// plus its upper-cased type name.
	/// </summary>
	public override string GetTableName(Type t)
	{
		if (t == typeof(AggregatedValues))
			return "INITIALSTATE_PREDICTIONUNIT";

		if (t == typeof(StandObjectData))
			return "STANDOBJECT";

		if (t == typeof(TreatmentUnitExternalData))
			return "TREATMENTUNITEXTERNALINFO";

		return "INITIALSTATE_" + t.Name.ToUpper();
	}

	/// <summary>
	/// Mixed-case variant for the EF path: GetResultDataSet passes these names to Include and looks
	/// them up as properties of TreatmentUnitEntity, so they must match its navigation property
	/// names exactly.
	/// </summary>
	public string getTableName(Type t)
	{
		if (t == typeof(AggregatedValues))
			return "InitialState_PredictionUnit";

		if (t == typeof(StandObjectData))
			return "StandObject";

		if (t == typeof(TreatmentUnitExternalData))
			return "TreatmentUnitExternalInfo";

		return "InitialState_" + t.Name;
	}

	/// <summary>
	/// Range of one initial-state column over the reader's treatment units, read from the target
	/// forest database like GetResultDataSet; floats and doubles round to whole numbers.
	/// </summary>
	public override void GetMinMax(PropertyInfo property, TreatmentUnitResultType treatmentUnitResultType, SpeciesGroupCode? species, out int min, out int max)
	{
		(min, max) = getInitialStateValues(property, species, treatmentUnitResultType)
			.Select(obj => obj switch
			{
				float fl => (int?)Math.Round(fl),
				double db => (int?)Math.Round(db),
				int i => i,
				_ => null
			})
			.GetMinMax(0);
	}

	/// <summary>
	/// As the integer overload, widened to double and rounded to two decimals; NaN when no unit has
	/// a value.
	/// </summary>
	public override void GetMinMax(PropertyInfo property, TreatmentUnitResultType treatmentUnitResultType, SpeciesGroupCode? species, out double min, out double max)
	{
		(min, max) = getInitialStateValues(property, species, treatmentUnitResultType)
			.Select(obj => obj switch
			{
				float fl => (double?)fl,
				double db => db,
				int i => Convert.ToDouble(i),
				_ => null
			})
			.GetMinMax(double.NaN);
		if (!double.IsNaN(min)) min = Math.Round(min, 2);
		if (!double.IsNaN(max)) max = Math.Round(max, 2);
	}

	/// <summary>
	/// The property's values of every selected treatment unit: the navigation named by
	/// getTableName, then the column named by GetColumnName; prediction units give one value each.
	/// </summary>
	private List<object?> getInitialStateValues(PropertyInfo property, SpeciesGroupCode? species, TreatmentUnitResultType treatmentUnitResultType)
	{
		using var ctx = _initialState.TargetDatabase.CreateForestContext();
		var tableName = getTableName(property.DeclaringType!);
		var columnName = GetColumnName(property, species, treatmentUnitResultType);
		var treatmentUnits = ctx.TreatmentUnits.Include(tableName)
			.Where(t => _treatmentUnitGuids.Contains(t.TreatmentUnitGuid)).AsNoTracking().ToList();
		var values = new List<object?>();
		foreach (var treatmentUnit in treatmentUnits)
		{
			var tableValue = typeof(TreatmentUnitEntity).GetProperty(tableName)?.GetValue(treatmentUnit);
			var rows = tableValue is System.Collections.IEnumerable enumerable and not string ? enumerable.Cast<object>() : new[] { tableValue };
			foreach (var row in rows.Where(r => r != null))
			{
				values.Add(row!.GetType().GetProperty(columnName)?.GetValue(row));
			}
		}

		return values;
	}

	/// <summary>
	/// Builds a DataSet of the InitialState attributes with the rows defined by treatmentUnitGuid
	/// </summary>
	public override DataSet GetResultDataSet()
	{
		// Same result, without the column metadata.
		return GetResultDataSet(out _);
	}

	/// <summary>
	/// Returns two arrays: [0] describes the treatment-unit result columns and [1] the
	/// prediction-unit columns, each in the order their requests were appended.
	/// </summary>
	private ColumnMetaData[][] addResultColumns
	(
		TreatmentUnitResultType[] treatmentUnitResultTypes,
		Dictionary<PropertyInfo, List<SpeciesGroupCode>>[] propertyDicts,
		List<PropertyRequest> requestedProperties, 
		List<PropertyRequest> requestedPredictionUnitProperties
	)
	{
		// Initialize lists for adding columns in output datatables
		var result_columns = new List<ColumnMetaData>();
		var prediction_columns = new List<ColumnMetaData>();

		// Keep a set of how columns should be named in the output tables
		var usedColumnNames = new HashSet<string>(
			from req in requestedProperties
			select req.ColumnName
		);

		// Add result columns: combination of treatment unit result types, properties and species
		foreach (var treatmentUnitResultType in treatmentUnitResultTypes)
			foreach ((PropertyInfo property, List<SpeciesGroupCode> species) 
				in propertyDicts[treatmentUnitResultType.ToInt()])
			{
				// Only inlcude browsable properties
				var browsable = property.GetAttribute<BrowsableAttribute>()?.Browsable;
				// A property without a Browsable attribute is included; only Browsable(false)
				// leaves it out.
				if (!browsable.HasValue || browsable == true)
				{
					// There are property attribute lists with species and with null
					// values (though converted to an empty list)
					// Both should be handled with the same code
					List<SpeciesGroupCode?> speciesList = new List<SpeciesGroupCode?>();
					// A null or empty species list becomes a single null entry, giving exactly one
					// column without a species suffix.
					if (species?.Count == 0 || null == species) 
					{
						// Add null to the species list
						speciesList.Add(null);
					}
					else 
					{
						speciesList.AddRange(from SpeciesGroupCode s in species select (SpeciesGroupCode?)s);
					}

					var obsoleteInfo = property.GetAttribute<ObsoleteInitialStateAttribute>();
					// An ObsoleteInitialState attribute replaces both the table and the column
					// with the values it carries.
					var tableName = obsoleteInfo?.Table ?? getTableName(property.DeclaringType);
					// The counter is shared by all species columns of this property and restarts
					// at 2 for each new property.
					var columnNameNr = 2;
					foreach (var spc in speciesList)
					{
						// Construct aliased and ordinary columns names and make sure
						// there is no repetition of a column name
						var columnName = obsoleteInfo?.Column ?? 
							GetColumnName(property, spc, TreatmentUnitResultType.Before);
						// The alias starts as the column name and gets a rising number until it is
						// unique. The set was seeded with the common column names, so a result
						// column called Description becomes Description2.
						var aliasedColumnName = columnName;
						while (usedColumnNames.Contains(aliasedColumnName))
							aliasedColumnName = $"{columnName}{columnNameNr++}";
						usedColumnNames.Add(aliasedColumnName);

						// Add the new column name to the request dictionary and
						// an element to the respective column metadata list
						if (tableName.Equals("InitialState_PredictionUnit"))
						{
							// Prediction-unit values are later read straight from each
							// prediction-unit entity rather than through a navigation, so they get
							// their own request list.
							requestedPredictionUnitProperties.Add(
								new PropertyRequest(tableName, columnName, aliasedColumnName)	
							);
							prediction_columns.Add(
								new ColumnMetaData(property, treatmentUnitResultType, spc)
							);
						}
						else 
						{
							// Other columns keep their table name, so GetResultDataSet can Include
							// that navigation and read the value through it.
							requestedProperties.Add(
								new PropertyRequest(tableName, columnName, aliasedColumnName)	
							);
							result_columns.Add(
								new ColumnMetaData(property, treatmentUnitResultType, spc)
							);
						}					
					}
				}
			}
			return new ColumnMetaData[][] { result_columns.ToArray(), prediction_columns.ToArray() };
	}

	/// <summary>
	/// These two must be added first, so columns 0 and 1 of the treatment-unit table hold the GUID
	/// and description; addResultColumns also reserves their names.
	/// </summary>
	private static void addCommonColumns(ICollection<PropertyRequest> requestedProperties)
	{
		requestedProperties.Add(new PropertyRequest(
			"InitialState_TreatmentUnit", nameof(TreatmentUnitEntity.TreatmentUnitGuid)));
		requestedProperties.Add(new PropertyRequest(
			"InitialState_TreatmentUnit", nameof(TreatmentUnitEntity.Description)));
	}

	/// <summary>
	/// Builds a DataSet of the InitialState attributes with the rows defined by treatmentUnitGuid
	/// </summary>
	public override DataSet GetResultDataSet(out ColumnMetaData[][] columnMetaData)
	{
		// The context is disposed when the method returns; the query is materialized with ToList
		// before that.
		using var ctx = _initialState.TargetDatabase.CreateForestContext();

		initializePropertyDictionaries(out var propertyDicts, out var treatmentUnitResultTypeValues);

		// Initialize list for required properties, used in main query
		var requestedProperties = new List<PropertyRequest>();
		var requestedPredictionUnitProperties = new List<PropertyRequest>();
		columnMetaData = Array.Empty<ColumnMetaData[]>();
		// Add common columns
		addCommonColumns(requestedProperties);

		// Add result columns
		columnMetaData = 
			addResultColumns(
				treatmentUnitResultTypeValues, 
				propertyDicts, 
				requestedProperties, 
				requestedPredictionUnitProperties
			);

		DataSet dataSet = new DataSet();
		
		// Treatment Unit Table

		var treatmentUnitTable = new DataTable("Treatment Units");
		// Column order equals request order, and the row loop below writes by that same index.
		foreach (var req in requestedProperties)
		{
			treatmentUnitTable.Columns.Add(req.AsColumnName ?? "", typeof(object));
		}

		// Prediction units are always loaded, even when none of their columns are requested.
		IQueryable<TreatmentUnitEntity> query = ctx.TreatmentUnits.Include(t => t.InitialState_PredictionUnits);

		// One group per distinct navigation name, including InitialState_TreatmentUnit from the
		// common columns.
		var requestedTables = (from p in requestedProperties
			group p by p.TableName into g
			select g).ToList();

		// Predictionunit table
		var predictionUnitTable = new DataTable("Prediction Units");
		// The key columns are put in front so every prediction row carries its unit's
		// TreatmentUnitGuid, which the DataRelation at the end joins on.
		if (requestedPredictionUnitProperties.Any())
		{
			var oldPredictionUnitProperties = requestedPredictionUnitProperties.ToList();
			requestedPredictionUnitProperties.Clear();

			requestedPredictionUnitProperties.Add(new PropertyRequest(
				"InitialState_PredictionUnit", 
				"TreatmentUnitGuid"));
			requestedPredictionUnitProperties.Add(new PropertyRequest(
				"InitialState_PredictionUnit", 
				"PredictionUnitGuid"));
			requestedPredictionUnitProperties.Add(new PropertyRequest(
				"InitialState_PredictionUnit", 
				"PredictionUnit"));	
			requestedPredictionUnitProperties = requestedPredictionUnitProperties.
				Concat(oldPredictionUnitProperties).ToList();
		}

		// With nothing requested the table has no columns; the loop below still adds empty rows to
		// it, but it is never put into the DataSet.
		foreach (var pr in requestedPredictionUnitProperties)
		{
			predictionUnitTable.Columns.Add(pr.AsColumnName, typeof(object));
		}

		// Add join on the tables requested by the user
		foreach (var requestedTable in requestedTables)
		{
			// String-based Include: each key must name a navigation on TreatmentUnitEntity.
			query = query.Include(requestedTable.Key);
		} 

		try
		{
			// EF translates the GUID filter into an IN test; AsNoTracking fits because the
			// entities are only read.
			var treatmentUnits = query.Where(t => _treatmentUnitGuids.Contains(t.TreatmentUnitGuid)).AsNoTracking().ToList();

			foreach (var treatmentUnit in treatmentUnits)
			{
				var treatmentUnitRow = treatmentUnitTable.NewRow();
				for (int colIndex = 0; colIndex < requestedProperties.Count; colIndex++)
				{
					var req = requestedProperties[colIndex];

					// Two reflection steps: first the navigation named by TableName, then the
					// property named by ColumnName. A missing navigation, a missing property or a
					// null value each give DBNull.
					var tableValue = treatmentUnit.GetType().GetProperty(req.TableName)?.GetValue(treatmentUnit);
					if (tableValue == null)
					{
						treatmentUnitRow[colIndex] = DBNull.Value;
						continue;
					}

					object? value = tableValue.GetType().GetProperty(req.ColumnName)?.GetValue(tableValue);
					if (value == null)
					{
						treatmentUnitRow[colIndex] = DBNull.Value;
						continue;
					}

					Type dataType = value.GetType();
					dataType = Nullable.GetUnderlyingType(dataType) ?? dataType;

					// Rounds to two decimals except for statistics data, so 12.3456 becomes 12.35;
					// floats are widened to double. Math.Round uses banker's rounding by default,
					// so exact midpoints go to the even digit.
					if (RoundNumericValues && !req.TableName.Equals("InitialState_StatisticsData"))
					{
						if (dataType == typeof(double) || dataType == typeof(float))
						{
							double roundedValue = value switch
							{
								double d => Math.Round(d, 2),
								float f => MathF.Round(f, 2),
								_ => throw new ArgumentException($"Unexpected value type {value.GetType()}")
							};
							value = roundedValue;
						}
					}

					// Divides the area factor by the inventory-year count of the analysis area
					// itself, not by _numYears. Rounding ran first, so 1.0 over 3 years stores
					// 0.333… with more than two decimals.
					if (!req.TableName.Equals("InitialState_PredictionUnits")
					    && req.TableName.Equals("InitialState_TreatmentUnit")
					    && req.ColumnName.Equals("AdjustedAreaFactor"))
					{
						var numYears = _initialState.AnalysisArea.HasInventoryYears ? _initialState.AnalysisArea.NumYears : 1;
						if (numYears > 1)
						{
							double adjXaf = value switch
							{
								double d => d / numYears,
								float f => f / numYears,
								_ => throw new ArgumentException($"Unexpected value type {value.GetType()}")
							};
							value = adjXaf;
						}
					}

					// Enum values become their names here; ConvertEnumsInTableToStrings runs on
					// the finished table as well.
					if (ConvertEnumsToStrings && dataType.IsEnum)
					{
						value = value.ToString();
					}
					treatmentUnitRow[colIndex] = value ?? DBNull.Value;
				}

				// One prediction row is added per prediction unit, before the unit's own row;
				// neither table is sorted.
				var predictionUnits = treatmentUnit.InitialState_PredictionUnits;
				foreach (var predictionUnit in predictionUnits)
				{
					var predictionUnitRow = predictionUnitTable.NewRow();
					var predictionType = predictionUnit.GetType();
					for (int index = 0; index < requestedPredictionUnitProperties.Count; index++)
					{
						var prop = requestedPredictionUnitProperties[index];
						// Read directly from the prediction-unit entity by column name; TableName
						// is not used to navigate here.
						object? value = predictionType.GetProperty(prop.ColumnName)?.GetValue(predictionUnit);
						if (value == null)
						{
							predictionUnitRow[index] = DBNull.Value;
							continue;
						}

						Type dataType = value.GetType();
						dataType = Nullable.GetUnderlyingType(dataType) ?? dataType;

						// Same two-decimal rule as for treatment-unit values.
						if (RoundNumericValues && !prop.TableName.Equals("InitialState_StatisticsData"))
						{
							if (dataType == typeof(double) || dataType == typeof(float))
							{
								double roundedValue = value switch
								{
									double d => Math.Round(d, 2),
									float f => MathF.Round(f, 2),
									_ => throw new ArgumentException($"Unexpected value type {value.GetType()}")
								};
								value = roundedValue;
							}
						}

						if (!prop.TableName.Equals("InitialState_PredictionUnits")
						    && prop.TableName.Equals("InitialState_TreatmentUnit")
						    && prop.ColumnName.Equals("AdjustedAreaFactor"))
						{
							var numYears = _initialState.AnalysisArea.HasInventoryYears ? _initialState.AnalysisArea.NumYears : 1;
							if (numYears > 1)
							{
								double adjXaf = value switch
								{
									double d => d / numYears,
									float f => f / numYears,
									_ => throw new ArgumentException($"Unexpected value type {value.GetType()}")
								};
								value = adjXaf;
							}
						}

						if (ConvertEnumsToStrings && dataType.IsEnum)
						{
							value = value.ToString();
						}
						predictionUnitRow[index] = value ?? DBNull.Value;

					}
					predictionUnitTable.Rows.Add(predictionUnitRow);
				}
				treatmentUnitTable.Rows.Add(treatmentUnitRow);
			}
		}
		catch (Exception)
		{
			throw;
		}
		
		// Both steps receive only the result-column metadata in [0]; the common columns have no
		// metadata entry.
		if (UseDisplayNames && columnMetaData.Any())
		{
			UpdateDisplayNames(treatmentUnitTable, columnMetaData[0]);
		}

		if (ConvertEnumsToStrings && columnMetaData.Any())
		{
			ConvertEnumsInTableToStrings(treatmentUnitTable, columnMetaData[0]);
		}
		
		dataSet.Tables.Add(treatmentUnitTable);

		if (requestedPredictionUnitProperties.Count > 0)
		{
			if (UseDisplayNames && columnMetaData.Any())
			{
				UpdateDisplayNames(predictionUnitTable, columnMetaData[1]);
			}

			if (ConvertEnumsToStrings && columnMetaData.Any())
			{
				ConvertEnumsInTableToStrings(predictionUnitTable, columnMetaData[1]);
			}
			
			// Renamed from "Prediction Units" before it is added; the relation below keeps the
			// plural name.
			predictionUnitTable.TableName = "Prediction Unit";
			dataSet.Tables.Add(predictionUnitTable);
			
			// The lookup runs after display names were applied, so both key columns must still be
			// named TreatmentUnitGuid (case ignored), or InvalidOperationException is thrown.
			var treatmentUnitGuidColumn = treatmentUnitTable.Columns.Cast<DataColumn>().FirstOrDefault(
				c => c.ColumnName.Equals(nameof(TreatmentUnitEntity.TreatmentUnitGuid), StringComparison.OrdinalIgnoreCase));
			var predictionUnitTreatmentGuidColumn = predictionUnitTable.Columns.Cast<DataColumn>().FirstOrDefault(
				c => c.ColumnName.Equals(nameof(TreatmentUnitEntity.TreatmentUnitGuid), StringComparison.OrdinalIgnoreCase));
			if (treatmentUnitGuidColumn == null || predictionUnitTreatmentGuidColumn == null)
			{
				throw new InvalidOperationException($"{nameof(TreatmentUnitEntity.TreatmentUnitGuid)} column missing in one of the tables.");
			}

			// createConstraints is false, so no unique or foreign-key constraint is added, and
			// prediction rows need no matching parent row.
			var relation = new DataRelation("Prediction Units", treatmentUnitGuidColumn, predictionUnitTreatmentGuidColumn, false);
			dataSet.Relations.Add(relation);
		}

		return dataSet;
	}

	/// <summary>
	/// Adds Guid key columns and makes them the primary key: StandObjectGuid for stand objects, the
	/// PredictionUnitGuid and TreatmentUnitGuid pair for aggregated values, and TreatmentUnitGuid
	/// otherwise. The table must not already hold columns with those names, because Columns.Add
	/// throws on duplicates.
	/// </summary>
	private void setupPrimaryKeys(DataTable dataTable, Type type)
	{
		var pk = new List<DataColumn>();
		if (type == typeof(StandObjectData))
		{
			pk.Add(dataTable.Columns.Add(nameof(StandObjectEntity.StandObjectGuid), typeof(Guid)));
		}
		else if (type == typeof(AggregatedValues))
		{
			pk.Add(dataTable.Columns.Add(nameof(InitialState_PredictionUnit.PredictionUnitGuid), typeof(Guid)));
			pk.Add(dataTable.Columns.Add(nameof(InitialState_PredictionUnit.TreatmentUnitGuid), typeof(Guid)));
		}
		else
		{
			pk.Add(dataTable.Columns.Add(nameof(TreatmentUnitEntity.TreatmentUnitGuid), typeof(Guid)));
		}

		dataTable.PrimaryKey = pk.ToArray();
	}

	/// <summary>
	/// Method makes a string of the column name + table name.
	/// If this connection already exists, then ther is no need to add it
	/// </summary>
	/// <param name="sbMainQuery"></param>
	private void selectColumn(StringBuilder sbMainQuery)
	{
		StringBuilder sb = new StringBuilder();
		string colAndTable = "";

		_ = sb.Append(_tableName.ToUpper())
			.Append(".")
			.Append(_columnName.ToUpper());
		colAndTable = sb.ToString();

		// Check if string is already in the select statement, if not insert it.
		if (!sbMainQuery.ToString().Contains(colAndTable))
		{
			_ = sbMainQuery.Append(_tableName.ToUpper()).Append(".")
				.Append(_columnName.ToUpper()).AppendLine();
		}
	}


	/// <summary>
	/// Writes no leading comma, while every column from selectResultColumns starts with ", ", so
	/// this text must be appended before them.
	/// </summary>
	private void selectCommonColumns(StringBuilder sbMainQuery)
	{
		// Add Treatment Units common columns to query
		sbMainQuery.Append("INITIALSTATE_TREATMENTUNIT.TREATMENTUNITGUID, ").Append("INITIALSTATE_TREATMENTUNIT.Description ");

		// if the tree, stand or site level data should be presented. Only valid for the Initial State data at the momement
		if (ReadArea)
		{
			// AreaFactor is divided in SQL by _numYears: with 4 inventory years the text reads
			// [AreaFactor] / 4 AS AreaFactor.
			sbMainQuery
				.AppendFormat(", INITIALSTATE_TREATMENTUNIT.[Area], INITIALSTATE_TREATMENTUNIT.[AreaFactor] / {0} AS AreaFactor, INITIALSTATE_TREATMENTUNIT.[Impediment] ", _numYears)
				.AppendLine();
		}
	}

	/// <summary>
	/// Makes the same selection as addResultColumns, but as SQL text. Main-query columns go to
	/// sbMainQuery, site-data and prediction-unit columns go to sbPredictionUnitQuery, and every
	/// joined table is recorded in tableNamesMainQuery.
	/// </summary>
	private void selectResultColumns(
		List<string> tableNamesMainQuery,
		Dictionary<PropertyInfo, List<SpeciesGroupCode>>[] propertyDicts,
		TreatmentUnitResultType[] treatmentUnitResultTypes, 
		StringBuilder sbMainQuery,  
		ref StringBuilder? sbPredictionUnitQuery,
		out ColumnMetaData[][] columnMetaData)
	{
		var result_columns = new List<ColumnMetaData>();
		var prediction_columns = new List<ColumnMetaData>();

		// Starts empty, unlike addResultColumns, so aliases only avoid clashes among the result
		// columns themselves.
		var usedColumnNames = new HashSet<string>();
		
		// iterate the dictionaries of properties and forest object respresentantion
		for (int i = 0; i < treatmentUnitResultTypes.Length; i++)
		{
			if (propertyDicts[i] != null)
			{
				foreach (PropertyInfo property in propertyDicts[i].Keys)
				{
					// Only inlcude browsable properties
					List<SpeciesGroupCode> species = propertyDicts[i][property];
					var speciesList = new List<SpeciesGroupCode?>();
					if (species == null || species.Count == 0)
					{
						speciesList.Add(null);
					}
					else
					{
						foreach (SpeciesGroupCode s in species)
						{
							speciesList.Add(s);
						}
					}

					foreach (SpeciesGroupCode? spc in speciesList)
					{
						// Browsable is checked once per species here, with the same outcome for
						// each.
						var browsable = property.GetAttribute<BrowsableAttribute>()?.Browsable;
						if (!browsable.HasValue || browsable == true)
						{
							var obsoleteInfo = property.GetAttribute<ObsoleteInitialStateAttribute>();

							// Initialize column name, table name and look for aliases
							var tableName = obsoleteInfo == null ? GetTableName(property.DeclaringType) : obsoleteInfo.Table;
							var columnName = obsoleteInfo == null ? GetColumnName(property, spc, treatmentUnitResultTypes[i]) : obsoleteInfo.Column;
							var columnNameNr = 2;
							var aliasedColumnName = columnName;
							while (usedColumnNames.Contains(aliasedColumnName))
							{
								aliasedColumnName = $"{columnName}{columnNameNr++}";
							}
							usedColumnNames.Add(aliasedColumnName);

							// Handle custom SQL stuff
							var propType = property.PropertyType.ConvertNullableToUnderlyingType();

							var roundStart = "";
							var roundEnd = "";
							// ROUND(…, 2) is applied to double and SpeciesCollection columns,
							// except for statistics data.
							if (RoundNumericValues && (propType == typeof(double) || propType == typeof(SpeciesCollection)))
							{
								if (tableName != "INITIALSTATE_STATISTICSDATA")
								{
									roundStart = "ROUND(";
									roundEnd = ", 2)";
								}
							}

							// STR replaces any ROUND wrapper, since both write the same two
							// variables.
							if (ConvertEnumsToStrings && propType.IsEnum)
							{
								roundStart = "STR(";
								roundEnd = ")";
							}

							// Site-data columns land in both queries: the prediction query reads
							// them from INITIALSTATE_PREDICTIONUNIT under the same column name,
							// and the main query reads them from INITIALSTATE_SITEDATA.
							if ((tableName == "INITIALSTATE_SITEDATA" ||
							     tableName == "INITIALSTATE_PREDICTIONUNIT"))
							{
								// Created on first use with the three key columns; it stays null
								// when no column needs it.
								if (sbPredictionUnitQuery == null)
								{
									sbPredictionUnitQuery = new StringBuilder();
									sbPredictionUnitQuery.AppendFormat("SELECT [{0}].TREATMENTUNITGUID, [{0}].PREDICTIONUNITGUID, [{0}].PREDICTIONUNIT", "INITIALSTATE_PREDICTIONUNIT").AppendLine();
								}

								sbPredictionUnitQuery
									.AppendFormat(", {1}[INITIALSTATE_PREDICTIONUNIT].[{0}]{2} AS {3}", columnName, roundStart,
										roundEnd, aliasedColumnName).AppendLine();
								prediction_columns.Add(new ColumnMetaData(property, treatmentUnitResultTypes[i], spc));
							}
							
							// PREDICTIONUNIT properties should not be added to the main query
							if (tableName != "INITIALSTATE_PREDICTIONUNIT")
							{
								// The division goes inside the wrapper, so SQL divides before it
								// rounds. With 3 years and rounding on, the text becomes ",
								// ROUND([INITIALSTATE_TREATMENTUNIT].[AdjustedAreaFactor] / 3, 2)
								// AS AdjustedAreaFactor".
								if (tableName == "INITIALSTATE_TREATMENTUNIT" && property.Name == "AdjustedAreaFactor")
								{
									var numYears = _initialState.AnalysisArea.HasInventoryYears ? _initialState.AnalysisArea.NumYears : 1;
									if (numYears > 1)
									{
										roundEnd = $" / {numYears}" + roundEnd;
									}
								}
								var columnText = $", {roundStart}[{tableName}].[{columnName}]{roundEnd} AS {aliasedColumnName}";
								sbMainQuery.AppendLine(columnText);
								result_columns.Add(new ColumnMetaData(property, treatmentUnitResultTypes[i], spc));
								
								// Keep track of which tables where referenced in the
								// query - the joins will be addeed later
								if (!tableNamesMainQuery.Contains(tableName) 
									&& tableName != "INITIALSTATE_TREATMENTUNIT")
								{
									// INITIALSTATE_TREATMENTUNIT is left out because
									// addFromAndJoins always inner-joins it.
									tableNamesMainQuery.Add(tableName);
								}
							} // if -> result columns
						} // Browsable
					} // foreach species
				} // foreach property
			} // if property != null
		} // foreach result type
		// Same layout as in addResultColumns: [0] for main-query columns and [1] for
		// prediction-query columns.
		columnMetaData = new ColumnMetaData[][] { result_columns.ToArray(), prediction_columns.ToArray() };
	}

	private void addConditions(
		IEnumerable<Guid> treatmentUnitGuids, 
		StringBuilder sbQuery)
	{
		// Tests the field's count but writes the GUIDs passed in. An empty set gives WHERE 0 = 1,
		// returning no rows instead of an empty IN list. Two GUIDs give IN ('g1','g2') in Guid's
		// default hyphenated form.
		if (_treatmentUnitGuids.Count > 0)
		{
			sbQuery
				.AppendFormat(
					"WHERE (TREATMENTUNIT.TreatmentUnitGuid IN ({0}))",
					string.Join(",", from g in treatmentUnitGuids
						select "'" + g + "'")).AppendLine();
		}
		else
		{
			sbQuery
				.AppendLine("WHERE 0 = 1");
		}
	}

	private void addFromAndJoins(List<string> tableNames, bool siteDataIncluded, StringBuilder sbQuery)
	{
		// Units come from TREATMENTUNIT inner-joined with INITIALSTATE_TREATMENTUNIT, so a unit
		// without an initial-state row is dropped.
		sbQuery.AppendLine("FROM TREATMENTUNIT")
			.AppendLine("INNER JOIN INITIALSTATE_TREATMENTUNIT ON TREATMENTUNIT.TreatmentUnitGuid = INITIALSTATE_TREATMENTUNIT.TreatmentUnitGuid");
		foreach (string tableName in tableNames)
		{
			// Stand objects join on the unit's StandObjectGuid and every other table on
			// TreatmentUnitGuid. LEFT JOIN keeps units that have no row there, with NULLs in those
			// columns.
			if (tableName.ToUpper() == "STANDOBJECT")
			{
				sbQuery.AppendFormat(" LEFT JOIN [{0}] ON TREATMENTUNIT.StandObjectGuid = [{0}].StandObjectGuid", tableName);
			}
			else
			{
				sbQuery.AppendFormat(" LEFT JOIN [{0}] ON TREATMENTUNIT.TreatmentUnitGuid = [{0}].TreatmentUnitGuid", tableName);
			}

			sbQuery.AppendLine();
		}
	}

	/// <summary>
	/// Must follow the SELECT list built in selectResultColumns. The inner join drops units without
	/// prediction units, and ORDER BY comes after WHERE so the rows arrive grouped by unit.
	/// </summary>
	private void completePredictionUnitQuery(IEnumerable<Guid> treatmentUnitGuids, StringBuilder sbQuery)
	{
		sbQuery.AppendLine(" FROM TREATMENTUNIT")
			.AppendLine(
				" INNER JOIN INITIALSTATE_TREATMENTUNIT ON TREATMENTUNIT.TreatmentUnitGuid = INITIALSTATE_TREATMENTUNIT.TreatmentUnitGuid")
			.AppendLine(
				" INNER JOIN INITIALSTATE_PREDICTIONUNIT ON TREATMENTUNIT.TreatmentUnitGuid = INITIALSTATE_PREDICTIONUNIT.TreatmentUnitGuid");
		addConditions(treatmentUnitGuids, sbQuery);
		sbQuery.Append(" ORDER BY TREATMENTUNIT.TreatmentUnitGuid");
	}

	/// <summary>
	/// Uses a single slot holding copies of TreatmentProperties' species lists; null lists stay
	/// null, and addResultColumns treats them like empty ones.
	/// </summary>
	private void initializePropertyDictionaries(out Dictionary<PropertyInfo, List<SpeciesGroupCode>>[] propertyDicts, out TreatmentUnitResultType[] treatmentUnitResultTypeValues)
	{
		// Organize the results in the proper TreatmentUnitResultType
		propertyDicts = new Dictionary<PropertyInfo, List<SpeciesGroupCode>>[1];

		propertyDicts[0] = new Dictionary<PropertyInfo, List<SpeciesGroupCode>>();
		foreach ((PropertyInfo key, IList<SpeciesGroupCode> value) in TreatmentProperties)
			propertyDicts[0][key] = value == null ? null : new List<SpeciesGroupCode>(value);

		// One element holding the enum's default value; addResultColumns passes it through ToInt
		// to index propertyDicts.
		treatmentUnitResultTypeValues = new TreatmentUnitResultType[1];
	}

	#endregion Methods
}
