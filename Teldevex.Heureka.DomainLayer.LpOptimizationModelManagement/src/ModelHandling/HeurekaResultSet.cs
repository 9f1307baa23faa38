/*
 * Builds the members of an optimization-model set from the parent model's simulations, and the set
 * type chooses one of five ways to fill it. PopulateData needs Simulations to be non-null. It
 * clears the set, then adds either one named entry per treatment unit or an integer span, and
 * finally calls isParameterReferenced. Serialization writes the set type as an int after the base
 * data, and reading takes it back in the same order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.DomainLayer;
using Teldevex.Heureka.DomainLayer.Properties;
using System.Linq;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling
{
	[Serializable()]
	class HeurekaResultSet : HeurekaSet
	{
		/// <summary>
		/// Chooses the branch that PopulateData uses to fill the set.
		/// </summary>
		public enum HeurekaSetType {
			TreatmentUnits,
			Alternatives,
			Periods,
			Rows,
            OriginalTreatmentUnitGuid
        };

		private HeurekaSetType _setType;

		public HeurekaResultSet(string name, string index, HeurekaSetType setType) : base(name, index)
		{
			_setType = setType;
		}

		protected HeurekaResultSet(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) 
		{
		}
		
		[Category("4. More information"), Description("Type of set")] 
		public HeurekaSetType SetType
		{
			get
			{
				return _setType;
			}
		}
		public override void PopulateData()
		{
			if (this.ParentModel.Simulations == null)
			{
				throw new HeurekaOptimizationModelError("Cannot populate data for a HeurekaResultSet when simulation has not been set");

            }

			// Clearing first makes each call rebuild the set from the current simulations.
			ClearData();

			switch(_setType)
			{
				case HeurekaSetType.TreatmentUnits:
					#region Treatment Units
					base.DataType = DataType.Integer;
					base.DataMode = DataMode.SpannedInteger;

					// Units from all simulations are merged into one list in simulation order, and
					// its size fixes the span: two simulations with 3 and 4 units give 0..6.
					var allTUData = base.ParentModel.Simulations.SelectMany(simulation => simulation.GetTreatmentUnitData()).ToList();

					setSpan(0, allTUData.Count-1);

					Dictionary<Guid, string> tuNameLookup = new Dictionary<Guid, string>();

					foreach(var unit in allTUData)
					{
						string name = unit.Description ?? string.Empty;
						Guid id = unit.TreatmentUnitGuid;
						// A unit present in more than one simulation throws, because the merged
						// list keeps every unit.
						if (tuNameLookup.ContainsKey(id) == true)
						{
							throw new ArgumentException(String.Format(Resources.The_treatment_unit_with_name_was_found_included_more_than_once, name));
						}
						// Each unit's entry is named by its guid string and carries the
						// description, or an empty string when the description is null.
						AddData(new Data(id.ToString(), name));
						tuNameLookup.Add(id, name);
                    }

					break;
					#endregion Treatment Units
				case HeurekaSetType.Alternatives:
					#region Alternatives
					SpanFrom = 1;
					// The span starts at 1 and ends at the highest last alternative of any
					// simulation: last alternatives 3 and 5 give 1..5.
					SpanTo = ParentModel.Simulations.Max((simulation) => { return simulation.GetLastAlternative(); } );
					
					base.populateSpannedData();

					break;
					#endregion Alternatives
				case HeurekaSetType.Periods:
					#region Periods
					SpanFrom = 0;
					// Periods count from 0, up to the highest last period of any simulation.
					SpanTo = ParentModel.Simulations.Max((simulation) => { return simulation.GetLastPeriod(); } );
							
					base.populateSpannedData();
					break;
					#endregion Periods
				case HeurekaSetType.Rows:
					#region Rows
					// The end of the span is the sum of each simulation's last row number: 10 and
					// 7 give 0..17.
					SpanFrom = 0;
					SpanTo = 0;
					foreach(Simulation simulation in base.ParentModel.Simulations)
					{
						SpanTo += simulation.GetLastRowNo();
					}
					
					base.populateSpannedData();
					break;
					#endregion Rows
				case HeurekaSetType.OriginalTreatmentUnitGuid:
                    base.DataType = DataType.Integer;
                    base.DataMode = DataMode.SpannedInteger;

                    // This set stays empty, because the branch throws whenever any simulation
                    // exists; with none, the span is 0..-1 and nothing is added.
                    HashSet<Guid> guids = new HashSet<Guid>();

					// The other version read each unit's OriginalTreatmentUnitGuid from the result database;
					// this version's TreatmentUnitResultEntity does not keep it.
					if (base.ParentModel.Simulations.Count > 0)
					{
						throw new HeurekaOptimizationModelError("The result database keeps no original treatment unit of its units");
					}

					setSpan(0, guids.Count-1);
					
					foreach(Guid guid in guids)
					{
						AddData(new Data(guid.ToString()));
                    }
                    break;
            }

			// This runs after every branch, once the set's data is in place.
			isParameterReferenced();
        }

		protected override void WriteSerializationData(SerializationWriter sw)
		{
			base.WriteSerializationData (sw);
			// The set type is written after the base data, and ReadSerializationData must read it
			// back in the same order.
			sw.Write((int) _setType);
		}

		protected override void ReadSerializationData(SerializationReader sr)
		{
			base.ReadSerializationData (sr);
			// DataType is reset to Integer on every read.
			base.DataType = DataType.Integer;
			_setType = (HeurekaSetType) sr.ReadInt32();
		}

    }
}
