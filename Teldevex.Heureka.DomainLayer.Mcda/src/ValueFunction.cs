using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using CurveFitting;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using JetBrains.Annotations;
using System.Runtime.Serialization;

namespace Teldevex.Heureka.DomainLayer.Mcda
{
	/// <summary>
	/// A versioned function that will allow ut to keep track of more required data
	/// </summary>
	[Serializable]
	public class ValueFunction : ISerializable, INotifyPropertyChanged
	{
		/// <summary>
		/// Results for a rename check; this class itself does not check for names that are empty or
		/// already in use.
		/// </summary>
		public enum ValueFunctionNameChangeResult { OK, NameAlreadyExists, NameEmpty }

		#region Public properties

        /// <summary>
        /// The guid of this value function.
        /// Needed to allow Mcda to calculate values quickly during value function update
        /// </summary>
        public Guid Guid { get; private set; }

		/// <summary>
		/// The Name of this function.
		/// Could contain the parameters: {0}=Strata, {1}=Node, {2}=Stakeholder, {3}=Time
		/// The name itself has to be unique 
		/// </summary>
		public string Name { get; private set; }

		/// <summary>
		/// The actual function
		/// </summary>
		public ICurveFitFunction Function { get; private set; }

		#endregion
		#region Constructors

		/// <summary>
		/// Gets a fresh guid; use the guid overload to keep the link to an existing function.
		/// </summary>
		public ValueFunction(string name, ICurveFitFunction function)
		{
			Guid = Guid.NewGuid();
			Name = name;
			Function = function;
		}

		/// <summary>
		/// Used when copying existing function. 
		/// Needed to keep important linkage with supplied guid.
		/// </summary>
		public ValueFunction(string name, Guid guid, ICurveFitFunction function)
		{
			Guid = guid;
			Name = name;
			Function = function;
		}

		public ValueFunction(SerializationInfo info, StreamingContext context)
		{
			// Restores properties through PropertySerializer, so the stored layout follows
			// whatever GetObjectData writes with the same helper.
			PropertySerializer.Deserialize(this, info);
		}
		#endregion
		#region public methods

		/// <summary>
		/// Rename the value function
		/// </summary>
		public void Rename(string name)
		{
			// Does no uniqueness or emptiness check, so callers must validate the name first.
			Name = name;
			onPropertyChanged("Name");
		}

		/// <summary>
		/// Set a new curve
		/// </summary>
		public void ChangeFunction(ICurveFitFunction function)
		{
			Function = function;
			onPropertyChanged("Function");
		}

        /// <summary>
        /// Set a new guid
        /// </summary>
        public void SetGuid(Guid guid)
        {
            Guid = guid;
            // Changing the guid breaks any link that was keyed on the old one.
            onPropertyChanged("Guid");
        }

        #endregion
        #region ISerializable Members

        public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			PropertySerializer.Serialize(this, info);
		}
		#endregion
		#region Implementation of INotifyPropertyChanged

		public event PropertyChangedEventHandler PropertyChanged;

		[NotifyPropertyChangedInvocator]
		private void onPropertyChanged([CallerMemberName] string propertyName = null)
		{
			// Copying the handler to a local first avoids a race with a subscriber detaching
			// between the null check and the call.
			var handler = PropertyChanged;
			if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
		}
		#endregion
	}
}
