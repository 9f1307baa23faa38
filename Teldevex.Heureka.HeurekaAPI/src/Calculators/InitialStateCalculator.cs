/*
 * Builds a compartment's starting state with the base-class prognosis routines, asking only for
 * the first, period-zero result. That state is added to the compartment's projected states and
 * also replaces its initial state, so the returned object and the list entry are the same
 * instance.
 */
using System.Collections.Generic;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.HeurekaAPI.Data;

namespace Teldevex.Heureka.HeurekaAPI.Calculators
{
    internal class InitialStateCalculator : StateCalculatorBase
    {
        public InitialStateCalculator(IControlCategory controlCategory = null, double heightCalibrationWeight = 1) : base(controlCategory, heightCalibrationWeight)
        {
        }

        public ApiState CalculateInitialState(ApiCompartment compartment)
        {
            var tu = compartment.TreatmentUnitObject;
            var heurekaResults = GetHeurekaResults(tu);
            // The layers are copied into a new list first, because the compartment's InitialState
            // is replaced further down.
            var trl = new List<ApiTreeLayerData>(compartment.InitialState.TreeLayers);

            var treeCollectionDictionary = GetTreeCollectionList(tu, compartment.LayerIdIngrownTrees);
            // The final argument 0 and the first entry of the returned collection together select
            // the period-zero result that becomes the state.
            var prognosises = GetPrognosisResultsPerLayer(null, treeCollectionDictionary, trl, 0);
            var initialState = CreateApiStateResult(compartment.InitialState.Date, compartment, prognosises[0], heurekaResults, 0);

            // The state is added to the projected states first and then set as the initial state,
            // so both places refer to one object.
            compartment.ProjectedStates.Add(initialState);
            compartment.InitialState = initialState;

            return compartment.InitialState;
        }
    }
}
