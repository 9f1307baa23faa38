            /*
             * Copies a maximum proportion stored in a serialized settings object onto a control
             * table's ThinningProportion property when ThinningVolume is the property being
             * mapped. Both type lookups pass false for throwOnError, so an unresolvable type name
             * gives null, and the checks that use it then fail without an exception.
             */
            using Teldevex.Heureka.BaseLayer;
            using System;
            using System.Linq;
            using Teldevex.Heureka.BaseLayer.SerializationManagement;

            namespace Teldevex.Heureka.DomainLayer.ProjectHandling
            {

            public class ControlTablePropertyMapper
            {
            static readonly Type TreatmentModelCCType = Type.GetType("Teldevex.Heureka.DomainLayer.TreatmentModel.TreatmentModelControlTable, Teldevex.Heureka.DomainLayer.TreatmentModel", false);
            static readonly Type SimulationCCType = Type.GetType("Teldevex.Heureka.DomainLayer.RegionalFramework.SimulationControlTable, Teldevex.Heureka.DomainLayer.RegionalFramework", false);
            public static void MapProperties(string propName, IModifiedProperties p, object controlTable)
            {
            // The second test holds only when the control table's type is the simulation control
            // table type itself or one of its base types.
            if (p.GetType() == Type.GetType("Teldevex.Heureka.DomainLayer.RegionalFramework.TreatmentMaxVolumeSettings, Teldevex.Heureka.DomainLayer.RegionalFramework", false) &&
            controlTable.GetType().IsAssignableFrom(SimulationCCType))
            {
            var propertyName = "ThinningVolume";
            var otherPropertyname = "ThinningProportion";
            
            
            var targetProperty = controlTable.GetType().GetProperty(otherPropertyname);
            

            // SetValue runs only when the serialized data actually contains "_maxProportion";
            // otherwise the target property is left unchanged.
            if (propName == propertyName && SerializationHelper.GetSerializedNames(p.GetSerializationInfo()).Contains("_maxProportion"))
            {
            double newVal = p.GetSerializationInfo().GetDouble("_maxProportion");
            targetProperty.SetValue(controlTable, newVal);
            }
            }
            }
            }
            }
