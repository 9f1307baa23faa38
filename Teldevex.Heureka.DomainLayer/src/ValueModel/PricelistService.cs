/*
 * The price list service: the default price list is a file in the service's own folder (its
 * DefaultPath under the common directory), which new projects take their first list from and
 * which PricelistDefaultSaver overwrites.
 */
using System.IO;
using Teldevex.Heureka.BaseLayer.Services;

namespace Teldevex.Heureka.DomainLayer.ValueModel
{
    public interface IPriceListService : IService
    {
        /// <summary>The default list, null when no default file exists.</summary>
        Pricelist GetDefaultPricelist();
    }

    [Service]
    public class PricelistService : ServiceBase, IPriceListService
    {
        public const string DefaultPricelistFileName = "Default.Pricelist";

        public override string Name => "Pricelists";

        public override bool HasDefaultPath() => true;

        public string GetDefaultPricelistFileName() => Path.Combine(DefaultPath, DefaultPricelistFileName);

        public bool DefaultPricelistExists() => File.Exists(GetDefaultPricelistFileName());

        public Pricelist GetDefaultPricelist() => DefaultPricelistExists() ? Pricelist.Load(GetDefaultPricelistFileName()) : null;
    }
}
