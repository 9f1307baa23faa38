/*
 * Creates and loads control categories. The single Instance loads the control tables in its
 * private constructor. The two instance factory methods are therefore reached only through an
 * object whose construction has already done that load. LoadControlCategoryFromFile is static and
 * does not go through Instance. It deserializes a saved category with a BinaryFormatter restricted
 * by AllowedTypesBinder.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.TreatmentModel;

namespace Teldevex.Heureka.HeurekaAPI.ConfigurationHandling
{
    public class ApiControlTableManager
    {
        public static readonly ApiControlTableManager Instance = new ApiControlTableManager();

        private ApiControlTableManager()
        {
            ControlTableManager.LoadControlTables();
        }

        public static IControlCategory LoadControlCategoryFromFile(string pathToControlCategory)
        {
            // A missing path fails here with FileNotFoundException before any stream is opened.
            if (!File.Exists(pathToControlCategory))
                throw new FileNotFoundException("The specified file does not exist");

            using (var fs = new FileStream(pathToControlCategory, FileMode.Open))
            {
                var formatter = new BinaryFormatter { Binder = new AllowedTypesBinder() };
                // A file holding another type fails the cast with InvalidCastException.
                return (ControlCategory)formatter.Deserialize(fs);
            }
        }

        public IControlCategory CreateControlCategory()
        {
            // New control categories have services turned off. Their treatment model is set to
            // leave an existing overstorey.
            var retValue = new ControlCategory(null, ControlCategoryType.ControlCategory, true) { UseServices = false };
            retValue.GetControlTable<TreatmentModelControlTable>().RemoveExistingOverstorey = RemoveExistingOverstoreyStrategy.Leave;
            return retValue;
        }
        public IControlCategory CreateDomainCategory()
        {
            // Domain settings categories get no adjustments.
            return new ControlCategory(null, ControlCategoryType.DomainSettingsCategory, true);
        }
    }
}
