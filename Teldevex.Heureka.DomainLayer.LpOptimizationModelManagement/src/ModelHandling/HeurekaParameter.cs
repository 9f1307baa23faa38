/*
 * Supplies an optimization-model parameter whose values come from a simulation result property
 * rather than being entered by hand. Assigning ResultProperty builds an empty template table,
 * caches the position of the value column, rebuilds the parameter's index sets from the model's
 * special sets, and revalidates. GetEnumerator then streams rows from the simulation database
 * through a nested enumerator, and GetValue formats the cached column of each row. Serialization
 * appends the result property after the base data, and reading accepts two stream layouts.
 */
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Design;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Drawing.Design;
using System.Runtime.Serialization;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling
{
	[Serializable()]
	public class HeurekaParameter
		: DataSourceParameter
	{

		#region Fields (3) 

		/// <summary>
		/// Stays -1 while no result property is set; it is recomputed every time ResultProperty
		/// changes.
		/// </summary>
		private int _columnIndex = -1;
		private Forest.ResultProperty _resultProperty;
		/// <summary>
		/// Empty template table for the current result property; its column count sizes each
		/// enumerated row, and Columns exposes its columns.
		/// </summary>
		private DataTable _table;

		#endregion Fields 

		#region Constructors (3) 

		public HeurekaParameter(Model model)
			: base(model)
		{
			initialize();
		}

		public HeurekaParameter(Model model, ResultProperty resultProperty, string name, string specialName, string description, bool includeDefaultValue, double defaultValue, bool includeNumberOfDecimals, int numberOfDecimals, params string[] indices)
			: base(model, name, specialName, description, includeDefaultValue, defaultValue, includeNumberOfDecimals, numberOfDecimals)
		{
			initialize();
			// Goes through the setter, so the template table, column index and sets are rebuilt
			// before the given indices are appended after whatever updateSet added; the instance
			// adds itself to model.Parameters last.
			ResultProperty = resultProperty;
			foreach (string set in indices)
			{
				Sets.Add(set);
			}
			model.Parameters.Add(this);
		}

		public HeurekaParameter(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			initialize();
		}

		#endregion Constructors 

		#region Properties (2) 

		[System.ComponentModel.Category("4. More information")]
		[System.ComponentModel.ReadOnly(true)]
		[System.ComponentModel.Description("How the parameter is populated")]
		public override PopulationMode PopulationMode
		{
			get { return PopulationMode.DataSource; }
		}

		[System.ComponentModel.Category("2. Data binding")]
		[System.ComponentModel.Description("The population column for this parameter")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Editor(typeof(ChooseColumnNameEditor), typeof(UITypeEditor))]
		public virtual ResultProperty ResultProperty
		{
			get { return _resultProperty; }
			set
			{
				if (_resultProperty != value)
				{
					var oldValue = _resultProperty;
					// A result property whose Property is null is stored as null, so validate then
					// reports the parameter as invalid.
					_resultProperty = value?.Property == null ? null : value;
					_table = _resultProperty == null ? null : Simulation.GetEmptyDataTable(_resultProperty);
					// Position of the value column in every row array, which GetValue reads.
					_columnIndex = _resultProperty == null ? -1 : _table.Columns.IndexOf(Simulation.GetColumnName(_resultProperty));
					updateSet();
					NotifyPropertyChanged(oldValue, value, "ResultProperty");
					validate();
				}
			}
		}

		#endregion Properties 

		#region Methods (6) 

		// Protected Methods (4) 

		protected override IList<string> GetPropertyNamesToHide()
		{
			return new[] { "Sets" };
		}

		protected override void ModelChanged()
		{
			updateSet();
		}

		protected override void ReadSerializationData(SerializationReader sr)
		{
			base.ReadSerializationData(sr);

			// Peeking does not consume the marker. An object or null marker means the result
			// property follows directly; any other value means a flag comes first, with a
			// missing-values substitute only when that flag is true, and then the result property.
			int next = sr.PeekChar();
			if (next == (int)SerializationType.otherType)
			{
				// Assigning through the setter rebuilds the table, the sets and the validity
				// state.
				ResultProperty = (ResultProperty)sr.ReadObject();
			}
			else if (next == (int)SerializationType.nullType)
			{
				ResultProperty = null;
			}
			else
			{
				if (sr.ReadBoolean())
				{
					MissingValuesSubstitute = sr.ReadDouble();
				}
				ResultProperty = (ResultProperty)sr.ReadObject();
			}
		}

		protected override void WriteSerializationData(SerializationWriter sw)
		{
			base.WriteSerializationData(sw);
			// Written after the base data, which matches the first branch of
			// ReadSerializationData.
			sw.WriteObject(_resultProperty);
		}

		// Internal Methods (1) 

		internal override void validate()
		{
			OnValidChanged(_resultProperty != null, _resultProperty == null ? "The configured result type does not exist" : string.Empty);
		}

		// Private Methods (1) 

		private void updateSet()
		{
			// Without a parent model the special sets cannot be looked up, so Sets is left as it
			// is.
			if (ParentModel == null)
			{
				return;
			}

			var alternativeSet = (DatabaseSet)ParentModel.Sets.Find("SpecialName", "Alternatives");
			var treatmentUnitSet = (DatabaseSet)ParentModel.Sets.Find("SpecialName", "TreatmentUnits");
			var years = (DatabaseSet)ParentModel.Sets.Find("SpecialName", "Periods");
			var rows = (DatabaseSet)ParentModel.Sets.Find("SpecialName", "Rows");

			// The treatment-unit index is always added first. Alternatives follow only for
			// treatment-unit results, and periods follow unless the result is single. Rows follow
			// only when the result has rows, so a periodic result with rows yields four indices in
			// that order.
			Sets.Clear();
			Sets.Add(treatmentUnitSet.DefaultIndex);
			if (ResultProperty == null || ResultProperty.TreatmentUnitResult == null)
			{
				return;
			}
			Sets.Add(alternativeSet.DefaultIndex);
			if (!ResultProperty.SingleResult)
			{
				Sets.Add(years.DefaultIndex);
				if (ResultProperty.HasRows)
				{
					Sets.Add(rows.DefaultIndex);
				}
			}
		}

		#endregion Methods 

		#region Nested Classes (1) 

		/// <summary>
		/// Holds an open connection and data reader. MoveNext advances the reader, and Current
		/// copies the first _columnCount fields into a new array on each call.
		/// </summary>
		private class HeurekaParameterEnumerator
			: IEnumerator<object[]>
		{

			#region Fields (6) 

			private double? _defaultValue;
			private Forest.ResultProperty _property;
			private IDataReader _reader;
			private IList<Simulation> _simulations;
			private DBBase _db;
			private int _columnCount;

			#endregion Fields 

			#region Constructors (1) 

			public HeurekaParameterEnumerator(DataTable table, IList<Simulation> simulations, ResultProperty property, double? defaultValue)
			{
				_columnCount = table.Columns.Count;
				_simulations = simulations;
				_property = property;
				_defaultValue = defaultValue;
				// Runs the query right away, so the reader is ready before the first MoveNext.
				Reset();
			}

			#endregion Constructors 

			#region Properties (2) 

			object[] System.Collections.Generic.IEnumerator<object[]>.Current
			{
				get
				{
					var value = new object[_columnCount];
					for (int i = 0; i < _columnCount; i++)
					{
						value[i] = _reader[i];
					}
					return value;
				}
			}

			object System.Collections.IEnumerator.Current
			{
				get { return ((System.Collections.Generic.IEnumerator<object[]>)this).Current; }
			}

			#endregion Properties 

			#region Methods (4) 

			// Private Methods (1) 

			private void dispose()
			{
				// Closes the reader before the connection is disposed; both fields are nulled, so
				// a repeated call does nothing.
				if (_reader != null)
				{
					if (!_reader.IsClosed)
					{
						_reader.Close();
					}
					_reader.Dispose();
					_reader = null;
				}

				if (_db != null)
				{
					_db.Dispose();
					_db = null;
				}
			}

			// Public Methods (3) 

			public void Dispose()
			{
				dispose();
			}

			public bool MoveNext()
			{
				return _reader.Read();
			}

			public void Reset()
			{
				// Releases any previous reader and connection, so a repeated Reset reruns the
				// query from the start.
				dispose();
				var select = Simulation.GetSelectStatement(_simulations, _property, _defaultValue);
				// With the ordering cleared, rows arrive in whatever order the database returns
				// them.
				select.ClearOrderBy();
				try
				{
					// The connection comes from the first simulation's target database. If this or
					// a later step throws, the catch releases what was opened and rethrows.
					_db = DBFactory.GetDB(_simulations[0].TargetDatabase);
					_db.Open();
					DbCommand cmd = _db.BuildDbCommand(select.GenerateSql());
					// Timeout is 600 seconds.
					cmd.CommandTimeout = 600;
					_reader = cmd.ExecuteReader();
				}
				catch (Exception)
				{
					dispose();
					throw;
				}
			}
			#endregion Methods 
		}
		#endregion Nested Classes 

		public override DataColumnCollection Columns
		{
			get {
				if (_table == null) return null;
				return _table.Columns; }
		}

		public override DataType DataType
		{
			get
			{
				// Only a Guid-typed property reports String; every other case, including no
				// property, reports Integer.
				if (this.ResultProperty?.Property?.PropertyType == typeof(System.Guid))
				{
					return DataType.String;
				}
				else
				{
					return DataType.Integer;
				}
			}
		}

		public override IEnumerator<object[]> GetEnumerator()
		{
			if (ParentModel == null || ParentModel.Simulations == null)
			{
				throw new InvalidOperationException("Model or simulation not defined for this parameter");
			}
			if (ResultProperty == null)
			{
				throw new InvalidOperationException("Result property not defined for this parameter");
			}

			// The default value is handed to the select-statement builder together with the
			// simulations and the property.
			return new HeurekaParameterEnumerator(_table, ParentModel.Simulations, ResultProperty, DefaultValue);
		}

		public override string GetValue(object[] row)
		{
			return formatValue(row[_columnIndex]);
		}
	}
}
