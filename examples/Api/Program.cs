// The API's configuration calls (the HeurekaAPI part) as an outside program makes them: it opens a saved project
// (ApiProjectManager), reads its control categories, puts a price list file into one
// (ApiPricelistManager), saves that category to a file of its own and opens it again
// (ApiControlTableManager), printing what it read back. Without an argument the project is one
// that PlanStart's File › New and Save make, with a second category "Spruce stands" added as the
// category explorer's New adds one; the price list file is written as the program writes one
// (Pricelist.Save). With an argument, the project file (.HeuLTP) given is opened instead.
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using PlanStart = Teldevex.Heureka.ApplicationLayer.PlanStart.Program;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ProductionModel;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.ValueModel;
using Teldevex.Heureka.HeurekaAPI.ConfigurationHandling;

PlanStart.StartServices();
var dir = Path.Combine(Path.GetTempPath(), "api-example-" + Guid.NewGuid().ToString("N"));
string path = args.Length > 0 ? Path.GetFullPath(args[0]) : null;
if (path == null)
{
    var project = (Project)Service<IProjectService>.Get().NewProject(Path.Combine(dir, "Api.HeuLTP"));
    ControlCategory.GetDefault(project).GetControlTable<TreatmentModelControlTable>().MinFinalFellingAges = new SpeciesIntCollection(70);
    var spruce = new ControlCategory("Spruce stands", ControlCategoryType.ControlCategory, false);
    project.AddItem(spruce);
    spruce.ProjectLoaded(project);
    spruce.GetControlTable<TreatmentModelControlTable>().MinFinalFellingAges = new SpeciesIntCollection(80);
    project.Save();
    project.Dispose();
    path = project.FileName;
}

// A price list: spruce timber from 14 cm at 450-585 kr/m3fub, pulpwood 300, fuelwood 150.
var pricelist = new Pricelist("Example prices") { FuelWoodPrice = 150 };
pricelist.Pulp.Spruce = 300;
for (int d = 14; d <= 32; d += 2)
{
    var price = pricelist.Timber[SpeciesGroupCode.Spruce][d];
    price.ButtLogPrice = price.MiddleLogPrice = price.TopLogPrice = 450 + 7.5 * (d - 14);
}
var pricelistFile = Path.Combine(dir, "Example prices.Pricelist");
pricelist.Save(pricelistFile);

// What the outside program does.
Console.WriteLine("Project " + path + ":");
var categories = ApiProjectManager.GetControlCategoriesFromProject(path);
foreach (var c in categories)
    print("  ", c);
var category = categories.FirstOrDefault(c => !c.Default) ?? ApiProjectManager.GetDefaultControlCategoryFromProject(path);
ApiPricelistManager.LoadPricelistIntoControlCategory(pricelistFile, category);
var categoryFile = Project.GetItemFileName(dir, (IProjectItem)category, true, true);
using (var stream = File.Create(categoryFile))
    new BinaryFormatter().Serialize(stream, category);
var reopened = ApiControlTableManager.LoadControlCategoryFromFile(categoryFile);
Console.WriteLine($"Price list file {pricelistFile} put into \"{category.Name}\", saved to {categoryFile} and opened again:");
print("  ", reopened);
var costs = (CostControlTable)reopened.GetControlTable(typeof(CostControlTable));
foreach (var (name, list) in new[] { ("final felling", costs.PricelistFinalFelling), ("young stand", costs.PricelistOrdinaryYoungStand), ("other thinnings", costs.PricelistOtherThinnings) })
    Console.WriteLine($"    price list of {name}: {list?.Name}, pulpwood spruce {list?.Pulp.Spruce} kr/m3fub, fuelwood {list?.FuelWoodPrice} kr/m3fub");
// The reopened price list bucks a spruce (30 cm, 24 m, southern taper) into logs and values it.
var bucked = costs.PricelistFinalFelling.GetBuckingResult(SpeciesGroupCode.Spruce, TaperEdgrenNylinder.EdgrenNylinderRegion.South, 30, 24);
Console.WriteLine($"    a spruce of 30 cm and 24 m: {bucked.VolFub:0.000} m3fub in {bucked.Sections.Count} pieces, {bucked.ValuePerM3Fub:0} kr/m3fub");
Directory.Delete(dir, true);

void print(string indent, IControlCategory c) =>
    Console.WriteLine($"{indent}{c.Name}{(c.Default ? " (default)" : "")}: {c.AllControlTables.Count()} control tables, minimum final felling age of spruce "
        + c.GetControlTable<TreatmentModelControlTable>().MinFinalFellingAges[SpeciesGroupCode.Spruce]);
