using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.DbHandling.UI;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.CommonForestModels.UI;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling;
using Teldevex.Heureka.DomainLayer.Diagram;
using Teldevex.Heureka.DomainLayer.Diagram.UI;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning.UI;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.UI;
using Teldevex.Heureka.DomainLayer.ProjectHandling.UI;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.DomainLayer.GIS.UI;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.Import.StandRegister.UI;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.UI;
using Teldevex.Heureka.DomainLayer.Inventory;
using Teldevex.Heureka.DomainLayer.Inventory.UI;
using Xunit;
using Xunit.Abstractions;

namespace PlanStart.Tests
{
    // The forms and user controls that set themselves up from their .resx (ComponentResourceManager):
    // each opens under Xvfb in the started program with a new project open, as their callers open
    // them there; its resource-placed controls lie apart and the window fits 1024x768.
    public class FormResourcesTests : ProgramHarness
    {
        private readonly ITestOutputHelper _output;
        // The message boxes a form showed while it was made or loaded (each closed).
        private readonly List<string> _boxes = new List<string>();

        public FormResourcesTests(ITestOutputHelper output)
        {
            _output = output;
        }

        // The arguments the callers pass, for the classes that take any.
        private static readonly Dictionary<string, Func<Project, Control>> Factories = new Dictionary<string, Func<Project, Control>>
        {
            [typeof(InventoryImportReportDialog).FullName] = p => new InventoryImportReportDialog(new InventoryImportReport()),
            [typeof(SqlDownloadDialog).FullName] = p => new SqlDownloadDialog(false),
            [typeof(MissingParametersDialog).FullName] = p => new MissingParametersDialog("Parameters without values: p1"),
            [typeof(DontShowAgainInfoBox).FullName] = p => (Control)Activator.CreateInstance(typeof(DontShowAgainInfoBox),
                BindingFlags.NonPublic | BindingFlags.Instance, null,
                new object[] { "Select the databases first.", "Set databases", "FormResourcesTests", DontShowAgainButtons.OK }, null),
            // The most common characters of a file, as CommonCharHelper hands them.
            [typeof(DelimiterDialog).FullName] = p => new DelimiterDialog(new[] { ';', ',', '\t' }),
            [typeof(AddSpeciesGroupDialog).FullName] = p => new AddSpeciesGroupDialog(Enum.GetValues(typeof(SpeciesGroupCode)).Cast<SpeciesGroupCode>().ToList(), "Species group"),
            // A variable of a result type, as MapPropertyControl lists them for its colour classes (no
            // result type has a text variable).
            [typeof(CreateMapPropertyBoolDialog).FullName] = p => new CreateMapPropertyBoolDialog(new Dictionary<Color, int>(), new Crownwood.DotNetMagic.Controls.Node(), resultVariable(t => t == typeof(bool)), TreatmentUnitResultType.Before),
            [typeof(CreateMapPropertyEnumDialog).FullName] = p => new CreateMapPropertyEnumDialog(new Dictionary<Color, int>(), new Crownwood.DotNetMagic.Controls.Node(), resultVariable(t => t.IsEnum), TreatmentUnitResultType.Before, MapPropertyControl.rgbColor),
            [typeof(CreateMapPropertyStringDialog).FullName] = p => new CreateMapPropertyStringDialog(new Dictionary<Color, int>(), new Crownwood.DotNetMagic.Controls.Node(), typeof(ForestDomain).GetProperty(nameof(ForestDomain.Name)),
                TreatmentUnitResultType.Before, MapPropertyControl.rgbColor, new List<string> { "A", "B" }, false),
            [typeof(DiagramSettings).FullName] = p => new DiagramSettings(new DynamicDiagram()),
            // Its host hands it the project; the thinning guide's coefficients dialog a species' configuration.
            [typeof(ModelManagerControl).FullName] = p =>
            {
                var control = new ModelManagerControl();
                control.SetProject(p);
                return control;
            },
            [typeof(HuginThinningGuideSpeciesControl).FullName] = p => new HuginThinningGuideSpeciesControl(
                ControlCategory.GetDefault(p).GetControlTable<TreatmentModelControlTable>().ThinningGuideCoefficients.Pine),
            // A simulation of the project, as the result pages hand theirs.
            [typeof(ImportOptimizationResultDialog).FullName] = p => new ImportOptimizationResultDialog(newSimulation(p)),
            [typeof(SimulationReportDialog).FullName] = p => new SimulationReportDialog(new[] { newSimulation(p) }),
            // The inventory its page has selected, one of the analysis area's forest database.
            [typeof(ConfigureInventoryWizard).FullName] = p => new ConfigureInventoryWizard(newInventory(p)),
            [typeof(EditInventoryDataForm).FullName] = p => new EditInventoryDataForm(newInventory(p)),
            [typeof(ImportInventDataDialog).FullName] = p => new ImportInventDataDialog(newInventory(p), Service<IInventoryService>.Get()),
            [typeof(PlotExporterForm).FullName] = p => new PlotExporterForm(newInventory(p)),
            [typeof(CalculateCorrectionFactorsDialog).FullName] = p => new CalculateCorrectionFactorsDialog(newInventory(p)),
            // The stand viewer's (its window is absent): a treatment manager as examples/StandVis makes it.
            [typeof(Teldevex.Heureka.DomainLayer.StandVis.TreatmentHandling.UI.LogTallyControl).FullName] = p =>
                new Teldevex.Heureka.DomainLayer.StandVis.TreatmentHandling.UI.LogTallyControl(new Teldevex.Heureka.DomainLayer.StandVis.TreatmentHandling.TreatmentManager(null), new ProjectStatusHandler(), c => c.Do()),
            [typeof(Teldevex.Heureka.DomainLayer.StandVis.Visual3D.View3DUC).FullName] = p => new Teldevex.Heureka.DomainLayer.StandVis.Visual3D.View3DUC(
                new Teldevex.Heureka.DomainLayer.StandVis.VisualForestManager(new Teldevex.Heureka.DomainLayer.StandVis.TreatmentHandling.TreatmentManager(null), null)),
            [typeof(SelectSimulationDialog).FullName] = p => new SelectSimulationDialog(ResultConfiguration.GetResultConfiguration(p).SimulationManager, new Type[] { }),
            // InteractiveAreaProjector: an area of the analysis area's forest database, as the forest manager reads it.
            [typeof(AreaProjectionDialog).FullName] = p =>
            {
                var forestDb = p.GetItem<AnalysisArea>().ForestDb;
                var area = new AreaEntity { AreaGuid = Guid.NewGuid(), Description = "Area" };
                area.TreatmentUnits.Add(new TreatmentUnitEntity { TreatmentUnitGuid = Guid.NewGuid(), Description = "1", Area = 2f, Date = DateOnly.FromDateTime(new DateTime(2024, 6, 1)), CreatedDate = DateTime.Now });
                using (var db = forestDb.CreateForestContext())
                {
                    db.Areas.Add(area);
                    db.SaveChanges();
                }
                return new AreaProjectionDialog(new ForestManager(forestDb).GetArea(area.AreaGuid, 1));
            },
        };

        private static Inventory newInventory(Project project)
        {
            var forestDb = project.GetItem<AnalysisArea>().ForestDb;
            var design = Teldevex.Heureka.DomainLayer.StratificationPackage.Stratification.NewStratification(forestDb, "Forms");
            design.Save();
            var inventory = Inventory.NewInventory(forestDb, "Forms", "Inventory", design);
            inventory.Save();
            return inventory;
        }

        private static Simulation newSimulation(Project project) => ResultConfiguration.GetResultConfiguration(project).SimulationManager
            .NewSimulation(SimulationType.Strategic, new Dictionary<Type, IList<ResultProperty>>(), "Forms", 2024, 2024);

        private static PropertyInfo resultVariable(Func<Type, bool> kind) => typeof(CreateForestDBTinyDialog).Assembly.GetTypes()
            .Where(t => t.IsDefined(typeof(TreatmentUnitResultAttribute), false)).OrderBy(t => t.FullName)
            .SelectMany(t => t.GetProperties(BindingFlags.Public | BindingFlags.Instance)).First(p => kind(p.PropertyType));

        // Created and laid out but not shown: its Load asks in a message box for administrator rights.
        private static readonly HashSet<string> NotShown = new HashSet<string> { typeof(SqlDownloadDialog).FullName };

        [Fact]
        public void EveryFormAndControlWithResourcesOpensWithItsControlsApart()
        {
            var project = NewProject("Forms");
            Step = () =>
            {
                var box = MessageBox();
                if (box != null)
                {
                    _boxes.Add("showed " + box.Text + ": " + box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(box));
                    Post(box, () => box.Close());
                }
                return false;
            };
            // An exception in a form's Load reaches Application.ThreadException (without a handler Mono
            // leaves the program); it is listed as the form's failure.
            ThreadExceptionEventHandler loadFailed = (s, e) => _boxes.Add("threw " + firstLine(e.Exception));
            Application.ThreadException += loadFailed;
            var assembly = typeof(CreateForestDBTinyDialog).Assembly;
            var resources = new HashSet<string>(assembly.GetManifestResourceNames());
            var failures = new List<string>();
            var notCovered = new List<string>();
            int opened = 0;
            foreach (var type in assembly.GetTypes().Where(t => typeof(Control).IsAssignableFrom(t) && !t.IsAbstract
                && !t.ContainsGenericParameters && resources.Contains(t.FullName + ".resources")).OrderBy(t => t.FullName))
            {
                // The main window is the one the program opened.
                if (type.IsInstanceOfType(Form))
                {
                    var problems = new List<string>();
                    check(Form, null, problems);
                    failures.AddRange(problems.Select(f => type.FullName + ": " + f));
                    opened++;
                    continue;
                }
                Func<Control> create;
                if (Factories.TryGetValue(type.FullName, out var factory))
                    create = () => factory(project);
                else
                {
                    // The constructor with the fewest arguments, given what the open project holds.
                    var constructor = type.GetConstructors().OrderBy(c => c.GetParameters().Length).FirstOrDefault();
                    if (constructor == null)
                    {
                        notCovered.Add(type.FullName);
                        continue;
                    }
                    create = () => (Control)constructor.Invoke(constructor.GetParameters().Select(a => a.HasDefaultValue ? a.DefaultValue : argument(a.ParameterType, project)).ToArray());
                }
                Control control;
                _boxes.Clear();
                try
                {
                    control = create();
                }
                catch (Exception e) when (!Factories.ContainsKey(type.FullName) && !(e.GetBaseException() is MissingManifestResourceException))
                {
                    // Needs what a new project does not hold yet, or arguments only its caller has.
                    notCovered.Add(type.FullName + " (" + firstLine(e.GetBaseException()) + ")");
                    continue;
                }
                try
                {
                    failures.AddRange(open(control, !NotShown.Contains(type.FullName)).Select(f => type.FullName + ": " + f));
                    // What its Load did without the state its caller sets, or on a project that lacks it.
                    if (_boxes.Any(b => b.Contains(nameof(MissingManifestResourceException))))
                        failures.Add(type.FullName + ": " + string.Join("; ", _boxes));
                    else if (_boxes.Count > 0)
                        notCovered.Add(type.FullName + " (Load " + string.Join("; ", _boxes) + ")");
                    else
                        opened++;
                }
                catch (Exception e)
                {
                    failures.Add(type.FullName + ": " + e.GetBaseException());
                }
            }
            Application.ThreadException -= loadFailed;
            _output.WriteLine(opened + " opened; not made (" + notCovered.Count + "): " + string.Join(Environment.NewLine, notCovered));
            Assert.True(failures.Count == 0, string.Join(Environment.NewLine, failures));
            Assert.True(opened >= 130, opened + " opened");
        }

        private static string firstLine(Exception e) => e.GetType().Name + ": " + e.Message.Split('\n')[0];

        // What the program hands a form for an argument of this type: the open project, an item of it,
        // its analysis area's forest database, the program's service, an empty list, or a new object of the type.
        private object argument(Type type, Project project)
        {
            var area = project.GetItem<AnalysisArea>();
            if (type.IsInstanceOfType(project))
                return project;
            if (typeof(IProjectItem).IsAssignableFrom(type))
                return project.GetItem(type);
            if (type.IsInstanceOfType(area.ForestDb))
                return area.ForestDb;
            // A service of the program: the one it runs (Service<T>.Get() of the type or of its service interface).
            if (typeof(IService).IsAssignableFrom(type))
                return new[] { type }.Concat(type.GetInterfaces()).Where(typeof(IService).IsAssignableFrom).Select(i =>
                    {
                        try { return typeof(ServiceManager).GetMethod(nameof(ServiceManager.GetService)).MakeGenericMethod(i).Invoke(ServiceManager.Instance, null); }
                        catch (TargetInvocationException) { return null; }
                    }).FirstOrDefault(type.IsInstanceOfType);
            if (type == typeof(ForestDomain))
                return project.GetItem<ForestDomainTemplate>().ForestDomains.First();
            if (type.IsInstanceOfType(Form))
                return Form;
            if (type == typeof(string))
                return "Forms";
            if (type.IsArray)
                return Array.CreateInstance(type.GetElementType(), 0);
            if (typeof(Delegate).IsAssignableFrom(type))
            {
                var parameters = type.GetMethod("Invoke").GetParameters().Select(a => System.Linq.Expressions.Expression.Parameter(a.ParameterType)).ToArray();
                return System.Linq.Expressions.Expression.Lambda(type, System.Linq.Expressions.Expression.Default(type.GetMethod("Invoke").ReturnType), parameters).Compile();
            }
            if (type.IsGenericType && type.IsInterface && type.GetGenericArguments().Length == 1)
                return Activator.CreateInstance(typeof(List<>).MakeGenericType(type.GetGenericArguments()));
            if (type.IsValueType)
                return Activator.CreateInstance(type);
            return type.IsAbstract || type.IsInterface || type.GetConstructor(Type.EmptyTypes) == null ? null : Activator.CreateInstance(type);
        }

        private List<string> open(Control control, bool show)
        {
            var form = control as Form ?? new Form { ClientSize = control.Size };
            if (form != control)
            {
                form.Controls.Add(control);
            }
            form.StartPosition = FormStartPosition.Manual;
            form.Location = Point.Empty;
            var problems = new List<string>();
            // A window that opens modally while the form loads would wait for ever under Xvfb:
            // the timer closes it and reports it.
            var before = Application.OpenForms.Cast<Form>().ToList();
            var watchdog = new System.Windows.Forms.Timer { Interval = 3000 };
            watchdog.Tick += (s, e) =>
            {
                foreach (var other in Application.OpenForms.Cast<Form>().Where(f => f != form && !before.Contains(f) && f.GetType().Name != "MessageBoxForm").ToList())
                {
                    problems.Add("opened a window while loading: " + other.Text);
                    other.Close();
                }
            };
            try
            {
                if (show)
                {
                    watchdog.Start();
                    form.Show();
                    Application.DoEvents();
                }
                else
                {
                    form.PerformLayout();
                }
                if (form.Width > 1024 || form.Height > 768)
                {
                    problems.Add("window " + form.Size + " is larger than 1024x768");
                }
                check(control, null, problems);
            }
            finally
            {
                watchdog.Dispose();
                form.Close();
                form.Dispose();
            }
            return problems;
        }

        // Meant to lie over others: the forest domain preview's loader covers its grid while the evaluation runs.
        private static readonly HashSet<string> Overlays = new HashSet<string> { "_loaderPictureBox" };

        // Visible siblings that both take their Location from the same .resx may not overlap.
        private static void check(Control container, HashSet<string> placed, List<string> problems)
        {
            placed = placedBy(container.GetType()) ?? placed;
            if (placed != null && !(container is TabControl) && !(container is UpDownBase))
            {
                var children = container.Controls.Cast<Control>().Where(c => c.Visible && placed.Contains(c.Name) && !Overlays.Contains(c.Name)).ToList();
                for (int i = 0; i < children.Count; i++)
                {
                    for (int j = i + 1; j < children.Count; j++)
                    {
                        if (children[i].Bounds.IntersectsWith(children[j].Bounds))
                        {
                            problems.Add(children[i].Name + " " + children[i].Bounds + " overlaps " + children[j].Name + " " + children[j].Bounds);
                        }
                    }
                }
            }
            foreach (Control child in container.Controls)
            {
                check(child, placed, problems);
            }
        }

        private static HashSet<string> placedBy(Type type)
        {
            if (type.Assembly != typeof(CreateForestDBTinyDialog).Assembly
                || type.Assembly.GetManifestResourceInfo(type.FullName + ".resources") == null)
            {
                return null;
            }
            var set = new ComponentResourceManager(type).GetResourceSet(CultureInfo.InvariantCulture, true, true);
            return new HashSet<string>(set.Cast<DictionaryEntry>().Select(e => (string)e.Key)
                .Where(k => k.EndsWith(".Location")).Select(k => k.Substring(0, k.Length - ".Location".Length)));
        }
    }
}
