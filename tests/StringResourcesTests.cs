/*
 * Checks that the program's string resources give the expected text. Two helpers find a type by
 * its full name in one assembly: read gets a static property's value, and mlString calls a static
 * ml_string method with an id and a text. The tests compare single resource properties and
 * ml_string results with expected strings. One test walks every class that has a static
 * ResourceManager property, and another switches the thread's UI culture to check Swedish text and
 * the fallback to English, then restores it.
 */
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Threading;
using Teldevex.Heureka.DomainLayer.TreeWoodPropertyModel;
using Xunit;

namespace PlanStart.Tests
{
    // The string resources: each part's Resources class and MultiLang table, read through the
    // program's own classes (most are internal, so through reflection), give the text of the
    // program's designer comments and ml_string calls.
    public class StringResourcesTests
    {
        /// <summary>
        /// Every lookup by name goes into this one assembly, BaseLayer names included; GetType with
        /// throwOnError true throws when a name isn't found there, so a wrong name fails the test
        /// instead of giving null.
        /// </summary>
        private static readonly Assembly program = typeof(Teldevex.Heureka.DomainLayer.Properties.Resources).Assembly;
        /// <summary>
        /// NonPublic is included so internal and private static members are found as well as public
        /// ones.
        /// </summary>
        private const BindingFlags statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// GetValue gets null as its target because the property is static; an unknown member name
        /// makes GetProperty return null and the call then throws.
        /// </summary>
        private static object read(string type, string member) =>
            program.GetType(type, true).GetProperty(member, statics).GetValue(null);

        /// <summary>
        /// Invoke needs a static ml_string that takes an int and a string; the id is boxed, and the
        /// text is passed on unchanged.
        /// </summary>
        private static string mlString(string type, int id, string text) =>
            (string)program.GetType(type, true).GetMethod("ml_string", statics).Invoke(null, new object[] { id, text });

        [Theory]
        [InlineData("Teldevex.Heureka.DomainLayer.Mcda.Properties.Resources", "AddCriterionCommand", "Add criterion")]
        [InlineData("Teldevex.Heureka.DomainLayer.Properties.Resources", "ValidationCode_LatitudeLow", "Latitude is too Low")]
        [InlineData("Teldevex.Heureka.DomainLayer.Properties.Resources", "HabitatModelDialog_AddNodesToTree_Raster", "Raster")]
        [InlineData("Teldevex.Heureka.DomainLayer.AppSettings.AppSettingsResources", "DefaultControlTableSelection", "")]
        [InlineData("Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator.Properties.Resources", "ControlTable_ValidationWarning_PossibleErrorAtUpdate", "Possible error occurred while updating Control Table.")]
        [InlineData("Teldevex.Heureka.DomainLayer.Import.StandRegister.Properties.Resources", "Import_Completed_Msg_Caption", "Import Complete")]
        [InlineData("Teldevex.Heureka.BaseLayer.Properties.Resources", "EmailIsRequiredForCommunication", "Email is required for communication.")]
        [InlineData("Teldevex.Heureka.DomainLayer.Inventory.Properties.Resources", "EditInventoryDataDialog_Mark_all_text", "Mark all ledger plots")]
        [InlineData("Teldevex.Heureka.DomainLayer.StandVis.Properties.Resources", "AppSettingsVisual_Visualization", "Visualization")]
        [InlineData("Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator.UI.Properties.Resources", "GenerateProgramsBasedOnOptimizationCommand_Management_System_Text", "You cannot generate programs from an optimization '{0}' which is part of a management system.")]
        public void ResourcesClassGivesTheTextOfItsDesignerComment(string type, string member, string text)
        {
            // For DefaultControlTableSelection the expected text is empty, so the property must
            // give an empty string and not null.
            Assert.Equal(text, read(type, member));
        }

        // With no list stored, the default control table setting selects no table: its default is
        // an empty list of table names, not one entry made of a sentence.
        [Fact]
        public void TheDefaultControlTableSettingSelectsNoTableWhenNoListIsStored()
        {
            // Removing any stored TypeList first means the new settings object can only read its
            // default, not a value left by an earlier run.
            Teldevex.Heureka.BaseLayer.ConfigurationHandling.Configuration.Instance.GetStore("DefaultControlTableSettings").Remove("TypeList");
            Assert.Empty(new Teldevex.Heureka.DomainLayer.AppSettings.DefaultControlTableSettings().SelectedControlTables);
        }

        [Fact]
        public void EveryMemberOfEveryResourcesClassFindsItsEntry()
        {
            int classes = 0;
            foreach (var type in program.GetTypes())
            {
                var manager = type.GetProperty("ResourceManager", statics);
                // MultiLang classes are skipped here because their text is read through ml_string
                // in the tests below.
                if (manager == null || manager.PropertyType != typeof(ResourceManager) || type.Name == "MultiLang")
                    continue;
                classes++;
                foreach (var member in type.GetProperties(statics))
                {
                    // ResourceManager and Culture are accessors, not resource entries, so they are
                    // left out of the value checks.
                    if (member.Name == "ResourceManager" || member.Name == "Culture")
                        continue;
                    var value = member.GetValue(null);
                    Assert.True(value != null, type.FullName + "." + member.Name);
                    // A value must also fit its declared property type, so a string entry declared
                    // as a Bitmap would fail here.
                    Assert.IsAssignableFrom(member.PropertyType, value);
                }
            }
            // The lower bound of 18 stops the test from passing when the scan finds no Resources
            // classes at all.
            Assert.True(classes >= 18, classes + " Resources classes");
            Assert.IsType<Bitmap>(read("Teldevex.Heureka.DomainLayer.Properties.Resources", "view"));
            Assert.IsType<Icon>(read("Teldevex.Heureka.DomainLayer.Properties.Resources", "TELDEVEX"));
        }

        [Theory]
        [InlineData("MultiLang.ml", 16, "Climate Scenario Import Failed")]
        [InlineData("MultiLang.ml", 83, "The following treatmentunits/species had a correction factor with more than a 30% deviation from empirical height model.")]
        [InlineData("MultiLang.ml", 74, "The selected database name is not valid. Database name can only contain the following characters: a-ö, A-Ö, and _ (underscore).")]
        [InlineData("MultiLang.ml", 120, "Creating plots...")]
        [InlineData("MultiLang.ml", 138, "Reading")]
        [InlineData("MultiLang.ml", 138, " is required for 3d view to be available")]
        [InlineData("MultiLang.LocalizedStrings", 138, "SiteIndexSpecies is mandatory")]
        [InlineData("MultiLang.LocalizationHelper", 107, "Description")]
        public void EachPartReadsItsOwnTextForAnIdThePartsShare(string type, int id, string text)
        {
            // Id 138 of MultiLang.ml appears in two rows with different texts, and each row
            // expects its own text back, so for that table the id alone does not decide the
            // result.
            Assert.Equal(text, mlString(type, id, text));
        }

        [Fact]
        public void MultiLangTextComesFromTheTableNotFromTheCallersText()
        {
            Assert.Equal("Age", new AgeProperty(10, 12).Name);
            // The Inventory part's _120 property must give the same text that id 120 gives through
            // MultiLang.ml above.
            Assert.Equal("Creating plots...", read("Teldevex.Heureka.DomainLayer.Inventory.MultiLang", "_120"));
            // A text no table holds leaves only the id to decide, as the Text argument was never shown.
            Assert.StartsWith("Selected standregister already has treatment proposals registered.", mlString("MultiLang.ml", 171, "2 proposals"));
            // Both sides are read at the current UI culture, so this only needs the two tables to
            // agree with each other.
            Assert.Equal(read("Teldevex.Heureka.BaseLayer.Resource1", "DatabaseCreator_msg_creatingDb"), mlString("MultiLang.ml", 72, "Creating database..."));
        }

        [Fact]
        public void SwedishReadsTheSwedishTextAndFallsBackToEnglish()
        {
            // CurrentUICulture belongs to the thread, so it is saved here and restored in finally;
            // otherwise later tests on this thread would read Swedish text.
            var culture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("sv-SE");
                Assert.Equal("Enhet", read("Teldevex.Heureka.DomainLayer.AppSettings.AppSettingsResources", "CategoryAssignmentPreviewDialog_Treatment_Unit"));
                // No Swedish text is expected for this entry, so under sv-SE the English text is
                // what comes back.
                Assert.Equal("Latitude is too Low", Teldevex.Heureka.DomainLayer.Properties.Resources.ValidationCode_LatitudeLow);
                Assert.Equal("Age", new AgeProperty(10, 12).Name);
                // The invariant culture reads the neutral English table, so the same property now
                // gives its English text.
                Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
                Assert.Equal("Treatment unit", read("Teldevex.Heureka.DomainLayer.AppSettings.AppSettingsResources", "CategoryAssignmentPreviewDialog_Treatment_Unit"));
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = culture;
            }
        }
    }
}
