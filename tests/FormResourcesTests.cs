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
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.DbHandling.UI;
using Microsoft.Extensions.DependencyInjection;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.Import.StandRegister.UI;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.UI;
using Teldevex.Heureka.DomainLayer.Inventory;
using Teldevex.Heureka.DomainLayer.Inventory.UI;
using Xunit;
using Xunit.Abstractions;

namespace PlanStart.Tests
{
    // The forms and user controls that set themselves up from their .resx (ComponentResourceManager):
    // each opens under Xvfb, its resource-placed controls lie apart and the window fits 1024x768.
    public class FormResourcesTests
    {
        private readonly ITestOutputHelper _output;

        public FormResourcesTests(ITestOutputHelper output)
        {
            _output = output;
        }

        // The arguments the callers pass, for the classes that take any.
        private static readonly Dictionary<string, Func<Control>> Factories = new Dictionary<string, Func<Control>>
        {
            [typeof(InventoryImportReportDialog).FullName] = () => new InventoryImportReportDialog(new InventoryImportReport()),
            [typeof(SqlDownloadDialog).FullName] = () => new SqlDownloadDialog(false),
            // Asks the service manager, which the start configures, whether an environment service is loaded.
            [typeof(PropertiesControl).FullName] = () =>
            {
                if (!ServiceLocator.IsConfigured)
                    ServiceLocator.ConfigureRootProvider(new ServiceCollection().AddSingleton<ServiceManager>().BuildServiceProvider(), desktopMode: true);
                return new PropertiesControl();
            },
            [typeof(MissingParametersDialog).FullName] = () => new MissingParametersDialog("Parameters without values: p1"),
            [typeof(SelectEncodingControl).FullName] = () => new SelectEncodingControl(Path.GetTempFileName()),
            [typeof(DontShowAgainInfoBox).FullName] = () => (Control)Activator.CreateInstance(typeof(DontShowAgainInfoBox),
                BindingFlags.NonPublic | BindingFlags.Instance, null,
                new object[] { "Select the databases first.", "Set databases", "FormResourcesTests", DontShowAgainButtons.OK }, null),
        };

        // Created and laid out but not shown: its Load asks in a message box for administrator rights.
        private static readonly HashSet<string> NotShown = new HashSet<string> { typeof(SqlDownloadDialog).FullName };

        [Fact]
        public void EveryFormAndControlWithResourcesOpensWithItsControlsApart()
        {
            var assembly = typeof(CreateForestDBTinyDialog).Assembly;
            var resources = new HashSet<string>(assembly.GetManifestResourceNames());
            var failures = new List<string>();
            var notCovered = new List<string>();
            int opened = 0;
            foreach (var type in assembly.GetTypes().Where(t => typeof(Control).IsAssignableFrom(t) && !t.IsAbstract
                && !t.ContainsGenericParameters && resources.Contains(t.FullName + ".resources")).OrderBy(t => t.FullName))
            {
                Func<Control> create;
                if (!Factories.TryGetValue(type.FullName, out create))
                {
                    if (type.GetConstructor(Type.EmptyTypes) == null)
                    {
                        notCovered.Add(type.FullName);
                        continue;
                    }
                    create = () => (Control)Activator.CreateInstance(type);
                }
                Control control;
                try
                {
                    control = create();
                }
                catch (Exception e) when (!Factories.ContainsKey(type.FullName))
                {
                    // Made only where the program has a project and its databases open, as its callers do.
                    notCovered.Add(type.FullName + " (" + e.GetBaseException().GetType().Name + ")");
                    continue;
                }
                try
                {
                    failures.AddRange(open(control, !NotShown.Contains(type.FullName)).Select(f => type.FullName + ": " + f));
                    opened++;
                }
                catch (Exception e)
                {
                    failures.Add(type.FullName + ": " + e.GetBaseException());
                }
            }
            _output.WriteLine(opened + " opened; not covered (no factory for their arguments yet): " + string.Join(", ", notCovered));
            Assert.True(failures.Count == 0, string.Join(Environment.NewLine, failures));
            Assert.True(opened >= 5, opened + " opened");
        }

        private static List<string> open(Control control, bool show)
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
            var watchdog = new System.Windows.Forms.Timer { Interval = 3000 };
            watchdog.Tick += (s, e) =>
            {
                foreach (var other in Application.OpenForms.Cast<Form>().Where(f => f != form).ToList())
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

        // Visible siblings that both take their Location from the same .resx may not overlap.
        private static void check(Control container, HashSet<string> placed, List<string> problems)
        {
            placed = placedBy(container.GetType()) ?? placed;
            if (placed != null && !(container is TabControl) && !(container is UpDownBase))
            {
                var children = container.Controls.Cast<Control>().Where(c => c.Visible && placed.Contains(c.Name)).ToList();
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
