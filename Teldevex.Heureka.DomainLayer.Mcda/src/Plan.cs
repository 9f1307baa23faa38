using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.DomainLayer.MonteCarlo;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.OptimizationHandling;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Teldevex.Heureka.DomainLayer.Mcda
{
	/// <summary>
	/// Represents a plan in Mcda model
	/// </summary>
	[Serializable]
	public class Plan : UndoablePropertyChangedBase, IOptimization, ISerializable, IPlan
	{
		/// <summary>
		/// Serialized fields are written in a fixed order by GetObjectData and read back in the
		/// same order by the private constructor.
		/// </summary>
		bool _selected;
		readonly Guid _projectGuid; //The project this plan belongs to
		readonly DBInfo _targetDb; //Reference to original database with results
		McdaModel _mcdaModel; //Our model
		bool _useSimulationResultReader;

		#region Constructors

		/// <summary>
		/// Used when the plan represents an optimization
		/// </summary>
		internal Plan(int optimizationNo, Guid projectGuid, DBInfo targetDb, int simulationNo, 
			string simulationDescription, string optimizationDescription, string alias, 
			Guid guid, McdaModel mcdaModel)
		{
			// OptimizationNo stays 0 and _useSimulationResultReader stays false, so
			// GetResultReader returns an OptimizationReader.
			_selected = false;
			OptimizationNo = optimizationNo;
			_projectGuid = projectGuid;
			_targetDb = targetDb;
			SimulationNo = simulationNo;
			SimulationDescription = simulationDescription;
			OptimizationDescription = optimizationDescription;
			Guid = guid;
			_mcdaModel = mcdaModel;
			Alias = alias;
		}

		/// <summary>
		/// Used when the plan represents a simulation
		/// </summary>
		internal Plan(Guid projectGuid, DBInfo targetDb, int simulationNo,
			string simulationDescription, string alias,
			Guid guid, McdaModel mcdaModel)
		{
			_selected = false;
			_projectGuid = projectGuid;
			_targetDb = targetDb;
			SimulationNo = simulationNo;
			SimulationDescription = simulationDescription;
			Guid = guid;
			_mcdaModel = mcdaModel;
			Alias = alias;
			// This flag is what makes GetResultReader return a SimulationReader instead of an
			// OptimizationReader.
			_useSimulationResultReader = true;
		}

		/// <summary>
		/// Accepts stream versions 1 and 2 only; version 1 has no SimulationDescription.
		/// </summary>
		private Plan(SerializationInfo info, StreamingContext context)
		{
			int version = info.GetInt32("Version");
			if (version != 1 && version != 2)
				throw new InvalidOperationException("Wrong version of plan");
			using (SerializationReader reader = SerializationReader.GetReader(info, null))
			{
				_selected = reader.ReadBoolean();
				OptimizationNo = reader.ReadInt32();
				_projectGuid = reader.ReadGuid();
				// The reader is given a null context, matching the writer's WriteObject call.
				_targetDb = (DBInfo)reader.ReadObject(null);
				SimulationNo = reader.ReadInt32();
				// Version 1 streams leave SimulationDescription null.
				if (version > 1)
				{
					SimulationDescription = reader.ReadString();
				}
				OptimizationDescription = reader.ReadString();
				Guid = reader.ReadGuid();
				// _mcdaModel and _useSimulationResultReader are not in the stream, so the owning
				// model must call SetMcdaModel before Simulation or GetResultReader is used, and a
				// restored plan always gets an OptimizationReader.
				Alias = reader.ReadString();
			}
		}

		#endregion
		#region Public properties and methods

		/// <summary>
		/// Is this alternatives set selected in GUI?
		/// </summary>
		public bool Selected
		{
			get { return _selected; }
			set { ChangeProperty(ref _selected, value, "Selected"); }
		}

		/// <summary>
		/// Method used by McdaModel to set select value without triggering the Selected setter
		/// </summary>
		/// <param name="selected">True if it should be selected</param>
		public void SetSelected(bool selected)
		{
			// Writes the field directly so no property change or undo entry is recorded.
			_selected = selected;
		}

		/// <summary>
		/// Reference to the model owning this plan
		/// </summary>
		internal void SetMcdaModel(McdaModel mcdaModel)
		{
			_mcdaModel = mcdaModel;
		}

		#endregion
		#region IPlan Members

		/// <summary>
		/// The guid of the project we belongs to.
		/// </summary>
		public Guid ProjectGuid
		{
			get { return _projectGuid; }
		}

		/// <summary>
		/// The database where the results are stored.
		/// This is not the same as Project.Db
		/// </summary>
		public DBInfo TargetDatabase
		{
			get { return _targetDb; }
		}

		/// <summary>
		/// The simulation number in table TreatmentProgramResult
		/// </summary>
		public int SimulationNo { get; private set; }

		/// <summary>
		/// Description
		/// </summary>
		public string Description
		{
			// Returns OptimizationDescription, so a plan built with the simulation constructor has
			// a null Description.
			get { return OptimizationDescription; }
		}

		/// <summary>
		/// The guid to identify this alternatives set
		/// </summary>
		public Guid Guid { get; private set; }

		/// <summary>
		/// Read access to the result via result reader
		/// </summary>
		public ResultReader GetResultReader()
		{
			// Throws if no model was set, and throws InvalidOperationException when the model has
			// no simulation with this number.
			Simulation simulation = _mcdaModel.GetSimulation(SimulationNo);
			if (simulation == null)
				throw new InvalidOperationException("Simulation not found for this plan");
			if (_useSimulationResultReader)
				return new SimulationReader(simulation);
			return new OptimizationReader(this, simulation);
		}

		public SimulationType SimulationType
		{
			get { return SimulationType.MCDA; }
		}
		
		/// <summary>
		/// Nature of the Monte Carlo simulation.
		/// </summary>
		/// <remarks>This simulation is the baseline, outside MCS. Hence MonteCarloType.RegularSimulation will apply.
		/// This is also true if the plan is an optimization, one of teh alternatives sets come form an MCS externaly.</remarks>
		public MonteCarloType MonteCarloType { get { return MonteCarloType.RegularSimulation; } }

		/// <summary>
		/// Related plan raping index within MCS simulation (if relevant)
		/// </summary>
		/// <remarks>This simulation is outside the Monte Carlo simulation, which means no index will apply.
		/// This is also true if the plan is an optimization, one of its alternatives sets come form an MCS externaly.</remarks>
		public int MonteCarloIndex { get { return 0; } }

		/// <summary>
		/// The qualifier shown to users in GUI
		/// </summary>
		public string Alias { get; set; }

		#endregion
		#region ISerializable Members

		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Bump this version and extend the reader whenever the write order below changes.
			info.AddValue("Version", 2);
			using (SerializationWriter writer = SerializationWriter.GetWriter())
			{
				writer.Write(_selected);
				writer.Write(OptimizationNo);
				writer.Write(_projectGuid);
				writer.WriteObject(_targetDb);
				writer.Write(SimulationNo);
				writer.Write(SimulationDescription);
				writer.Write(OptimizationDescription);
				writer.Write(Guid);
				writer.Write(Alias);
				writer.AddToInfo(info, null);
			}
		}

		#endregion
		#region IOptimization Members

		public int OptimizationNo
		{
			get;
			private set;
		}

		public Simulation Simulation
		{
			get
			{
				return _mcdaModel.GetSimulation(SimulationNo);
			}
		}

		public double? NPV
		{
			get;
		}

		public IList<IOptimizationResult> GetOptimizationResults()
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public ICollection<TreatmentUnitAlternative> GetAlternatives()
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public string SimulationDescription
		{
			get;
			private set;
		}

		public string OptimizationDescription
		{
			get;
			private set;
		}

		public string ModelName
		{
			get { throw new NotImplementedException(); }
		}

		public DateTime OptimizationDate
		{
			get { throw new NotImplementedException(); }
		}

		public string ModelFileName
		{
			get { throw new NotImplementedException(); }
		}

		public string ResultTypesString
		{
			get
			{
				// Each access looks the simulation up again through the model.
				if (Simulation == null)
					return string.Empty;
				return Simulation.ResultTypesString;
			}
		}

		public int? ProblemType
		{
			get { throw new NotImplementedException(); }
		}

		public int? NumberOfConstraints
		{
			get { throw new NotImplementedException(); }
		}

		public int? NumberOfVariables
		{
			get { throw new NotImplementedException(); }
		}

		public string OptimizationStatus
		{
			get { throw new NotImplementedException(); }
		}

		public double? MipGap
		{
			get { throw new NotImplementedException(); }
		}

		public bool? MipGapRelative
		{
			get { throw new NotImplementedException(); }
		}

        public int? SolutionTime
        {
            get { throw new NotImplementedException(); }
        }

        public double? ObjFuncValue
        {
            get { throw new NotImplementedException(); }
        }

        public event ResultChangedEventHandler ResultChanged
		{
			// Empty accessors, so subscribers are accepted but never called.
			add {  }
			remove {  }
		}
		#endregion
		#region IHeureka Members

		public string DisplayName
		{
			get { return Alias; }
		}
		#endregion
		#region IResultHeader Members

        [Browsable(false)]
        public DateTime CreateDate
        {
            get { return DateTime.MinValue; }
        }

        /// <summary>
        /// Always true; assignments are ignored.
        /// </summary>
        public bool NativeToProject { get { return true; } set { } }

		#endregion
	}
}
