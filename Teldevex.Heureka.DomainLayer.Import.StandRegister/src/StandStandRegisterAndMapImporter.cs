/*
 * Imports a stand register file and then a shapefile of stand polygons into the same database.
 * Import runs StandRegisterImporter, then SimulateTreeDialog so the user picks the root area, and
 * if an area was chosen it reads the shapefile's attribute list to find the key field and passes
 * that field to ShapeImporter for the area fetched under that root. Message boxes the importer
 * asks for go through ParentControl and are answered No when it is unset. The method returns false
 * when the import or the area dialog is cancelled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.GIS.DBase;
using Teldevex.Heureka.DomainLayer.Import.GIS.Shape;
using Teldevex.Heureka.DomainLayer.Import.StandRegister.Properties;
using Teldevex.Heureka.DomainLayer.Import.StandRegister.UI;
using Teldevex.Heureka.DomainLayer.ProjectHandling.ProjectWizard;

namespace Teldevex.Heureka.DomainLayer.Import.StandRegister
{
    public class StandStandRegisterAndMapImporter
    {
        private DBInfo _dbInfo;
        private string _standFileName, _shapeFileName;
        /// <summary>
        /// Shapefile attribute name matched exactly against FieldName; if no attribute has this
        /// name, First throws InvalidOperationException during Import.
        /// </summary>
        private string _keyField;
        private string _note;
        private string _standRegisterDesc, _areaDesc;
        private IProject _project;

        public StandStandRegisterAndMapImporter(IProject project, DBInfo dbInfo, string standFileName, string shapeFileName, string keyField, string note, string standRegisterDesc, string areaDesc)
        {
            _dbInfo = dbInfo;
            _standFileName = standFileName;
            _shapeFileName = shapeFileName;
            _keyField = keyField;
            _note = note;
            _standRegisterDesc = standRegisterDesc;
            _areaDesc = areaDesc;
            _project = project;
        }

        public string Name
        {
            get { return Resources.NewProjectStandRegisterImporter_Name; }
        }

        public bool Import()
        {
            // The current time and operating system user name are passed to the importer along
            // with the file and database.
            var importer = new StandRegisterImporter(_standFileName, _dbInfo, System.DateTime.Now, System.Environment.UserName);
            importer.DisplayMessageBoxDelegate = this.displayMessageBox;

            int id = importer.Import(_standRegisterDesc, _note, StandRegisterUsage.TreeSimulation);
            // Stays null when the import is cancelled, so the shapefile step is skipped.
            Guid? rootArea = null;

            if (!importer.Cancelled)
            {
                /* When importing the stand register alone, the user must also choose which area to attach it to
                 * when existing trees are simulated and plots are generated. We do this with the SimulateTreeDialog. */
                using (var dlg = new SimulateTreeDialog(id, _project, true))
                {
                    // Cancelling the area dialog marks the import cancelled and returns false,
                    // as the end of the method does for a cancelled import.
                    if (dlg.ShowDialog() == DialogResult.Cancel)
                    {
                        importer.Cancelled = true;
                        return !importer.Cancelled;
                    }
                    rootArea = dlg.RootAreaGuid;
                }

                // With no area or an empty Guid the shapefile is not imported, yet the method
                // still returns true unless cancelled.
                if (rootArea != null && rootArea != Guid.Empty)
                {
                    var area1 = new ForestManager(_dbInfo).GetArea(rootArea.Value, 1);
                    var shapeImporter = new ShapeImporter(area1, _shapeFileName, _dbInfo);
                    var reader = new DBaseReader();
                    var fields = new List<DBaseProperty>();
                    // The shapefile is opened here only to read its attribute list and is closed
                    // again before the shape import runs.
                    var feats = DotSpatial.Data.FeatureSet.OpenFile(_shapeFileName);
                    reader.GetData(feats, fields, false);
                    // The list passed to GetData is replaced by the reader's collected attribute
                    // list.
                    fields = reader.GetAttributeList;
                    feats.Close();
                    var stdIdProp = fields.First(s => s.FieldName == _keyField);

                    // Only the key-field property is passed as the attribute list.
                    shapeImporter.Import(new List<DBaseProperty>() { stdIdProp }, false);
                }
            }
            return !importer.Cancelled;
        }

        /// <summary>
        /// Must be set before Import for the user to see the importer's questions.
        /// </summary>
        public Control ParentControl { get; set; }

        private DialogResult displayMessageBox(MessageBoxArgs args)
        {
            // Without a parent control, every question gets No as its answer.
            if (ParentControl == null) return DialogResult.No;
            // From a worker thread the call is re-invoked synchronously on the parent control's
            // thread.
            if (ParentControl.InvokeRequired) return (DialogResult) ParentControl.Invoke(new Func<DialogResult>(() => displayMessageBox(args)));
            if (args.DefaultButton != null) return MessageBox.Show(ParentControl, args.Text, args.Title, args.Buttons, args.Icon, args.DefaultButton.Value);
            else return MessageBox.Show(ParentControl, args.Text, args.Title, args.Buttons, args.Icon);
        }
    }
}
