/*
 * Base for calculators that compute section properties into a TreeWoodProperties. Subclasses name
 * the calculators they need in DefineDependencies through AddDependency. AddChainDependencies then
 * follows those to collect indirect dependencies, creating a temporary instance of each dependency
 * to ask for its list. Each added link is flagged in DependencySorter for sorting.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Teldevex.Heureka.DomainLayer.TreeWoodPropertyModel {
    public abstract class TreeWoodPropertyCalculatorBase {

        public abstract void Calculate(TreeWoodProperties treeWoodProperties);

        #region Dependencies
        private List<System.Type> _dependencies = new List<Type>();

        /// <summary>
        /// Returns a copy, so callers cannot alter the stored list.
        /// </summary>
        public List<System.Type> Dependencies {
            get {
                List<System.Type> dependencies = new List<Type>();
                foreach (System.Type type in _dependencies) {
                    dependencies.Add(type);
                }

                return dependencies;
            }
        }

        public void AddChainDependencies() {
            addChainDependencies(_dependencies);
        }
        /// <summary>
        /// Iterates by index against the live count, so dependencies appended during the loop are
        /// visited too.
        /// </summary>
        private void addChainDependencies(List<Type> dependencies) {
            for (int i = 0; i < dependencies.Count; i++) {
                System.Type dependency = dependencies[i];
                // Only a chain that leads back to this calculator's own type is reported as
                // circular.
                if (dependency == GetType()) {
                    throw new Exception("Circular dependencies found!");
                }

                AddDependency(dependency);

                if (dependency.BaseType == typeof(TreeWoodPropertyCalculatorBase)) {
                    System.Type[] signature = new System.Type[] { };
                    ConstructorInfo ci = dependency.GetConstructor(signature);
                    if (ci != null) {
                        TreeWoodPropertyCalculatorBase twpc = (TreeWoodPropertyCalculatorBase)ci.Invoke(new object[] { });
                        if (twpc != null) {
                            twpc.DefineDependencies();
                            addChainDependencies(twpc.Dependencies);
                        }
                    }
                }
            }
        }
        #endregion

        public virtual void DefineDependencies() { }

        /// <summary>
        /// Types that are null or not direct calculator subclasses are ignored. Duplicates are
        /// stored once, but both types are flagged on every call.
        /// </summary>
        protected void AddDependency(System.Type type) {
            if (type == null ||
                type.BaseType != typeof(TreeWoodPropertyCalculatorBase)) {
                return;
            }
            if (!_dependencies.Contains(type)) {
                _dependencies.Add(type);
            }

            DependencySorter.SetHasDependencyFlag(GetType());
            DependencySorter.SetHasDependencyFlag(type);
        }
    }
}
