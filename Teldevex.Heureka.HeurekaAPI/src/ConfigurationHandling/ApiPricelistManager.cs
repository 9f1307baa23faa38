/*
 * Loads price lists, either from a given path or from the embedded default, and installs them into
 * a control category. Every installing overload ends in the Pricelist overload. That overload puts
 * the same list into the cost table's final-felling, ordinary-young-stand and other-thinnings
 * slots.
 */
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.DomainLayer.ValueModel;
using Teldevex.Heureka.HeurekaAPI.Helpers;

namespace Teldevex.Heureka.HeurekaAPI.ConfigurationHandling
{
    public static class ApiPricelistManager
    {
        public static Pricelist LoadPricelist(string path)
        {
            return Pricelist.Load(path);
        }

        public static Pricelist LoadDefaultPricelist()
        {
            return Pricelist.Load(PathHelper.GetLocalPath(@"EmbeddedData\Default.Pricelist"));
        }

        public static void LoadDefaultPricelistIntoControlCategory(IControlCategory cc)
        {
            LoadPricelistIntoControlCategory(LoadDefaultPricelist(), cc);
        }

        public static void LoadPricelistIntoControlCategory(string path, IControlCategory cc)
        {
            LoadPricelistIntoControlCategory(LoadPricelist(path), cc);
        }

        public static void LoadPricelistIntoControlCategory(Pricelist pricelist, IControlCategory cc)
        {
            var costControlTable = (CostControlTable) cc.GetControlTable(typeof(CostControlTable), true);
            // If the category yields no cost table, nothing is changed and no error is raised.
            if (costControlTable != null)
            {
                costControlTable.PricelistFinalFelling = pricelist;
                costControlTable.PricelistOrdinaryYoungStand = pricelist;
                costControlTable.PricelistOtherThinnings = pricelist;
            }
        }
    }
}
