namespace Teldevex.Heureka.DomainLayer.TreeWoodPropertyModel {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Diagnostics;

	/// <summary>
	/// Sorts a list of PropertyCalculatorBase objects in dependency order
	/// </summary>
	public class DependencySorter : IComparer<TreeWoodPropertyCalculatorBase> {
		/// <summary>
		/// Static, so flags set through any sorter persist for all sorters in the process.
		/// </summary>
		private static Dictionary<Type, bool> _hasDependencies =
			new Dictionary<Type, bool>();
		
		/// <summary>
		/// The arguments, x and y, must be IPropertyCalculator
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <returns></returns>
		public int Compare(TreeWoodPropertyCalculatorBase x, TreeWoodPropertyCalculatorBase y) {

			// Nulls sort after every calculator.
			if(x==null && y==null) {
				return 0;
			} 
			if(x==null) {
				return 1;
			}
			if(y==null) {
				return -1;
			}

			// A calculator that lists the other's type among its dependencies sorts after it.
			foreach(Type dependOnThis in x.Dependencies) {
				if(dependOnThis==y.GetType()) {
					return 1;
				}
			}

			foreach(Type dependOnThis in y.Dependencies) {
				if(dependOnThis==x.GetType()) {
					return -1;
				}
			}

			// Unflagged types read as false. When neither depends on the other, flagged
			// calculators sort first, and then those with fewer dependencies: with the chains
			// flattened, a calculator has more than each one it depends on.
			bool xHasDependencies, yHasDependencies;
			_hasDependencies.TryGetValue(x.GetType(), out xHasDependencies);
			_hasDependencies.TryGetValue(y.GetType(), out yHasDependencies);

			if(xHasDependencies && !yHasDependencies) {
				return -1;
			} 
			if(!xHasDependencies && yHasDependencies) {
				return 1;
			}
			
			return x.Dependencies.Count.CompareTo(y.Dependencies.Count);
		}

		/// <summary>
		/// Set a flag for faster dependenchy sorting
		/// </summary>
		/// <param name="type"></param>
		public static void SetHasDependencyFlag(Type type) {
			Debug.Assert(type != null);

			Type basetype = typeof(TreeWoodPropertyCalculatorBase);
			// Only direct subclasses of TreeWoodPropertyCalculatorBase are flagged. Deeper
			// subclasses return unflagged.
			if(type.BaseType!=basetype) {
				return;
			}

			_hasDependencies[type] = true;
		}
	}
}
