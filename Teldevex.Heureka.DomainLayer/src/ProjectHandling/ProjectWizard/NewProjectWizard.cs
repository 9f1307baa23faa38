/*
 * Runs a multi-page wizard that builds a new project, or reconfigures an existing one, from a
 * chosen project start. The page list changes at run time: committing the first page rebuilds
 * every page after the database page (or after the first page when an existing project is passed
 * in), adding import, importer, price list and custom pages as the start asks. Every Next and
 * Finish click goes through commitPage, which acts on whichever page is current and cancels the
 * move on failure. The project is created when the database page is committed, and later pages
 * write into it. Finish makes it the active project.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.ProjectHandling.UI;
using Teldevex.Heureka.DomainLayer.Properties;
using Teldevex.Heureka.DomainLayer.ValueModel;
using Crownwood.DotNetMagic.Controls;
using Teldevex.Heureka.DomainLayer.ValueModel.UI;
using System.Linq;

namespace Teldevex.Heureka.DomainLayer.ProjectHandling.ProjectWizard
{
    public partial class NewProjectWizard : HeurekaForm
    {
        /// <summary>
        /// Empty page added when the start has custom pages. Those pages need a project to build,
        /// so this stands in for them until addCustomPagesForSelectedStart replaces it, and
        /// meanwhile earlier pages are not the last one.
        /// </summary>
        private readonly WizardPage _customPagePlaceholder=new WizardPage();
        private IList<IProjectStart> _startsList;
        /// <summary>
        /// One button per entry of _startsList, in the same order; each button's Tag holds its
        /// index into that list.
        /// </summary>
        private IList<RadioButton> _startsRadioButtons;
        /// <summary>
        /// One button per importer plus a final don't-import button whose Tag is -1; the other Tags
        /// index _importers.
        /// </summary>
        private IList<RadioButton> _importerRadioButtons;
        private IProjectStart _start;
        private IList<IForestImporter> _importers;
        private IForestImporter _importer;
        private ProjectPricelistsEditorControl _pricelistControl;
        /// <summary>
        /// Set once the start's custom pages are in the page list and cleared by removeOldPages, so
        /// they are built at most once per chosen start.
        /// </summary>
        private bool _customPagesAdded;
        /// <summary>
        /// Filled by selectTemplate on the project type page and read by loadTemplate after the
        /// project exists.
        /// </summary>
        private string _templateFile;
        private IProject _project;
        /// <summary>
        /// True when an existing project was passed in; the database page is then removed and no
        /// new project is created.
        /// </summary>
        private bool _applyToExistingProject;

        public NewProjectWizard(IEnumerable<IProjectStart> starts, IEnumerable<IForestImporter> importers = null, IProject oldProject = null)
        {
            InitializeComponent();
            if (starts != null)
            {
                _startsList = new List<IProjectStart>(starts);
            }
            if (importers != null)
            {
                _importers = new List<IForestImporter>(importers);
            }
            if (oldProject != null)
            {
                _applyToExistingProject = true;
                // The given project takes the place of the one the database page would create, so
                // later pages work on it directly.
                Project = oldProject;
                _wizardControl1.WizardPages.Remove(_dbPage); //Skip database selection page
            }
        }

        private void NewProjectWizard_Load(object sender, EventArgs e)
        {
            // Both button lists must exist before the first commit, which reads the checked
            // buttons.
            prepareProjectStarts();
            prepareImporters();
            // Keeps the Finish button in step with the current page as pages are added or removed.
            _wizardControl1.WizardPageEnter += delegate {
                updateButtons();
            };
        }

        private void _wizardControl1_BackClick(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Moving back from the first two pages clears the start, so addOrRemoveImporterPage
            // does nothing until a start is chosen again.
            if (_wizardControl1.SelectedIndex <= 1)
            {
                _start = null;
            }
            // Moving back from the database page or the page after it drops the new project, so
            // the next commit of the database page creates a fresh one. A passed-in project is
            // kept.
            if (_wizardControl1.SelectedIndex <= 2 && !_applyToExistingProject)
            {
                Project = null;
            }
            
        }

        private void _wizardControl1_NextClick(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // A failed commit cancels the move, so the user stays on the page.
            if(!commitPage())
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Pages are added and removed at run time, so commitPage compares page objects, not fixed
        /// indices.
        /// </summary>
        private WizardPage CurrentPage{
            get { return _wizardControl1.WizardPages[_wizardControl1.SelectedIndex]; }
            }

        private IProject Project
        {
            get
            {
                return _project;
            }
            set
            {
                _project = value;
            }
        }

        private bool commitPage()
        {
            try
            {       
                // Committing this page throws away all later pages and rebuilds them for the
                // chosen start, so changing the start after going back gives a fresh page list.
                if (CurrentPage == _projectTypePage)
                {
                    _start = getSelectedTemplate();
                    if (_start == null)
                    {
                        return false; //Need to select something
                    }
                    // The template file is only chosen here; it is loaded into the project after
                    // the database page creates it, or below for an existing project.
                    if(_start.LoadFromTemplate)
                    {
                        if(!selectTemplate())
                        {
                            return false; //User canceled
                        }                        
                    }

                    removeOldPages();
                    addPagesForSelectedTemplate();
                    
                    if(_start.HasCustomPages)
                    {
                        _wizardControl1.WizardPages.Add(_customPagePlaceholder);
                    }
                    // With an existing project there is no database page, so the start's
                    // initialization and template load run here instead.
                    if(_applyToExistingProject)
                    {
                        _start.DoCustomInitialization(Project);
                        if(_start.LoadFromTemplate)
                        {
                            if(!loadTemplate())
                            {
                                return false;
                            }
                        }
                    }
                    return true; //Nothing to do
                }
                // Runs for every page once a project exists, before the page-specific checks: it
                // syncs the importer page with the checked button and turns the placeholder into
                // real custom pages. On the first commit of the database page the project is still
                // null, so custom pages appear on a later commit.
                if(Project != null)
                {
                    addOrRemoveImporterPage(); //Perhaps a new importer is chosen on this page without triggering the event
                    addCustomPagesForSelectedStart();
                }
                if (CurrentPage == _dbPage)
                {
                    try
                    {
                        // Creating the project may take a while; the finally block restores the
                        // cursor even if it throws.
                        Cursor.Current = Cursors.WaitCursor;
                        // Input validation decides whether the wizard moves on; a failed template
                        // load also keeps it on this page.
                        bool t = createProject();
                        if (!t) return false;
                        _start.DoCustomInitialization(Project);
                        if(_start.LoadFromTemplate)
                        {
                            if(!loadTemplate())
                            {
                                return false;
                            }
                        }
                        return t;
                    }
                    finally
                    {
                        Cursor.Current = Cursors.Default;
                    }
                }            
                if (CurrentPage == _importForestPage)
                {
                    // Null when the don't-import button is checked; the importer page is then left
                    // empty with a blank subtitle.
                    _importer = getSelectedImporter();
                    _importerControlPage.Controls.Clear();
                    _importerControlPage.SubTitle = _importer == null ? String.Empty : Resources.NewProjectWizard_Import_from + " " + _importer.Name;
                    if (_importer != null)
                    {
                        // The importer receives the project before its control is shown, and its
                        // control replaces whatever an earlier choice put on the page.
                        _importer.SetProject(Project);
                        _importer.Control.Location = new System.Drawing.Point(8, 10);
                        _importer.Control.Dock = DockStyle.Fill;
                        _importerControlPage.Controls.Add(_importer.Control);
                    }
                    // Always succeeds; the import itself runs when the importer's own page is
                    // committed.
                    return true;
                }
                if (CurrentPage == _importerControlPage)
                {
                    // Import runs only when the importer reports valid input, and a failed import
                    // keeps the wizard on this page.
                    return _importer.IsValid() && _importer.Import();
                }

                if (CurrentPage == _pricelistPage)
                {
                    string errorMsg;
                    // Saves through the editor that _pricelistPage_VisibleChanged built for the
                    // current project.
                    bool result = _pricelistControl.Save(out errorMsg);
                    if (!result)
                    {
                        MessageBox.Show(errorMsg, Resources.NewProjectWizard_Pricelist_error_title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    return result;
                }

                // Custom pages carry their ICustomPage in Tag; fixed pages and the placeholder
                // have none and end in success.
                ICustomPage customPage = CurrentPage.Tag as ICustomPage;
                if (customPage != null)
                {
                    string errorMsg;
                    if (!customPage.IsValid(out errorMsg))
                    {
                        MessageBox.Show(errorMsg, Application.ProductName,MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                    // Only input that passed validation is saved into the project.
                    customPage.Save(Project);
                }
                return true;
            }
            catch (Exception e)
            {
                // Any exception from a page is shown and counts as a failed commit, so Next or
                // Finish is cancelled.
                new ErrorDialog(e, true).ShowDialog(this);
                return false;
            }
        }

        private bool selectTemplate()
        {
            // Returns false if the user cancels the file choice; _templateFile receives the chosen
            // file.
            return TemplateManager.SelectTemplateFromFile(this, out _templateFile);
        }

        private bool loadTemplate()
        {
            return TemplateManager.LoadFromTemplate(_project, _templateFile);
        }

        private IProjectStart getSelectedTemplate()
        {
            RadioButton active = _startsRadioButtons.FirstOrDefault(r => r.Checked);
            if (active != null)
            {
                // The Tag is the index into _startsList set in prepareProjectStarts.
                return _startsList[(int)active.Tag];
            }
            return null;
        }

        private IForestImporter getSelectedImporter()
        {
            RadioButton active = _importerRadioButtons.FirstOrDefault(r => r.Checked);
            if (active != null)
            {
                // Tag -1 marks the don't-import button, which maps to no importer.
                if ((int)active.Tag != -1)
                return _importers[(int)active.Tag];
                return null;
            }
            return null;
        }

        private bool createProject()
        {
            // Nothing is created when the database input does not validate.
            if (_newProjectControl.ValidateInput())
            {
                Project = _newProjectControl.CreateProject();

                // When the start asks for it, the project's existing price lists are removed so
                // only the start's defaults remain; otherwise the defaults are added alongside
                // them.
                if (_start.OverwritePricelists)
                {
                    foreach (Pricelist s in Project.GetItems(typeof(Pricelist)))
                    {
                        Project.RemoveItem(s);
                    }
                }

                //Apply default pricelist from start
                foreach (Pricelist pl in _start.GetDefaultPricelists())
                {
                    Project.AddItem(pl);
                }
                return true;
            }
            return false;
        }

        private void removeOldPages()
        {
            // first project type page has index 0,
            // second db-page has index 1,
            // then follows optional import pages and
            // optional pricelist page
            // then optionally custom start pages
            for (int i = _applyToExistingProject?1:2, c = _wizardControl1.WizardPages.Count - 1; c >= i; --c)
            {
                _wizardControl1.WizardPages.RemoveAt(c);
            }
            // The custom pages went with the rest, so they must be built again.
            _customPagesAdded = false;
        }

        private void addPagesForSelectedTemplate()
        {
            // Import pages come before the price list page; the importer page is added here and
            // later removed if no importer is chosen.
            if (_start.ShowImportForestPage)
            {
                _wizardControl1.WizardPages.Add(_importForestPage);
                _wizardControl1.WizardPages.Add(_importerControlPage);
            }

            if (_start.ShowPricelistPage)
            {
                _wizardControl1.WizardPages.Add(_pricelistPage);
            }
        }

        private void addCustomPagesForSelectedStart()
        {
            if (!_customPagesAdded)
            {
                if (_start.HasCustomPages)
                {
                    // The custom pages are built from the project, which is why this only runs
                    // once Project is set.
                    foreach (ICustomPage p in _start.GetCustomPages(Project))
                    {
                        WizardPage wizzPage=new WizardPage();
                        // The Tag lets commitPage find the ICustomPage to validate and save.
                        wizzPage.Tag = p;
                        Control customControl = p.Control;
                        if (customControl != null)
                        {
                            wizzPage.Controls.Add(customControl);
                            customControl.Dock = DockStyle.Fill;
                        }
                        wizzPage.SubTitle = p.Subtitle;
                        _wizardControl1.WizardPages.Add(wizzPage);
                    }
                    // The placeholder is dropped once the real pages follow.
                    if (_wizardControl1.WizardPages.Contains(_customPagePlaceholder))
                    {
                        _wizardControl1.WizardPages.Remove(_customPagePlaceholder);
                    }
                    _customPagesAdded = true;
                } 
            }
        }

        private void _wizardControl1_FinishClick(object sender, EventArgs e)
        {

            // The last page is committed like any other; on failure the wizard stays open.
            if (commitPage())
            {
                
                 
                DialogResult = DialogResult.OK;
                IProjectService projectService = Service<IProjectService>.Get();
                
                if (projectService != null)
                {
                    // Without a registered project service the dialog still returns OK, but no
                    // project is made active.
                    projectService.ActiveProject = Project;
                } 
                Close();
            }
        }

        private void _wizardControl1_CancelClick(object sender, EventArgs e)
        {
            // The project built so far is not made active.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void prepareProjectStarts()
        {
            _startsRadioButtons = new List<RadioButton>();
            // Each start takes a 78-pixel row from y 20, so the third start sits at 20 + 2 × 78 =
            // 176; its description label sits 30 pixels lower, to the right of the icon.
            int y = 20;
            var font = new System.Drawing.Font("Tahoma",12);
            var smallFont = new System.Drawing.Font("Arial",9);

            for(int i = 0; i < _startsList.Count; ++i)
            {
                var start = _startsList[i];
                var rb = new RadioButton
                {
                    Text = start.Name,
                    TextAlign = System.Drawing.ContentAlignment.TopLeft,
                    Image = start.TemplateIcon,
                    ImageAlign = System.Drawing.ContentAlignment.MiddleLeft,
                    TextImageRelation = TextImageRelation.ImageBeforeText,
                    Width = Width - 40, Height = 78, UseVisualStyleBackColor = true,
                    Location = new System.Drawing.Point(40, y), Font = font, Tag = i,
                    Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right)),
                };
                if(!string.IsNullOrWhiteSpace(start.Description))
                {
                    var descrLabel = new Label
                    {
                        Text = "- "+start.Description,
                        Width = Width - 40-120,
                        Height = 48, AutoSize = false, Font = smallFont,
                        Location = new System.Drawing.Point(130, y+30),
                        Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right)),
                    };
                    _projectTypePage.Controls.Add(descrLabel);
                }

                y += 78;

                _projectTypePage.Controls.Add(rb);
                _startsRadioButtons.Add(rb);
                // Preselecting the first start means the type page always has a choice unless the
                // start list is empty.
                if(i==0)
                {
                    rb.Checked = true;
                }
            }
        }

        private void prepareImporters()
        {
            _importerRadioButtons = new List<RadioButton>();
            // Importer buttons stack 30 pixels apart from y 40, with don't-import below the last
            // importer.
            int y = 40;
            if (_importers!=null)
            {
                for (int i = 0; i < _importers.Count; ++i)
                {
                    var imp = _importers[i];
                    var rb = new RadioButton { Location = new System.Drawing.Point(50, y), Text = imp.Name, Tag = i, AutoSize = true };
                    y += 30;
                    _importForestPage.Controls.Add(rb);
                    _importerRadioButtons.Add(rb);
                }
            }
            // Always added, even with no importers, so the list is never empty and index 0 below
            // exists.
            var noImport = new RadioButton { Location = new System.Drawing.Point(50, y), Text = Resources.NewProjectWizard_Dont_Import, Tag = -1, AutoSize = true };

            _importForestPage.Controls.Add(noImport);
            _importerRadioButtons.Add(noImport);

            foreach (RadioButton rb in _importerRadioButtons)
            {
                // The handler is attached before the default check below, so that check fires it;
                // with no start chosen yet it returns at once.
                rb.CheckedChanged += importerRadioButtonSelected;
            }

            // Checks the first importer, or don't-import when there are none.
            _importerRadioButtons[0].Checked = true;
        }

        /// <summary>
        /// event handler to add or remove the importer page dependent on importer and start
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void importerRadioButtonSelected(object sender, EventArgs e)
        {
            addOrRemoveImporterPage();
        }

        /// <summary>
        /// adds or removes importer page depending on the current selected importer
        /// </summary>
        private void addOrRemoveImporterPage()
        {
            if (_start == null) return; //No start has been selected
            IForestImporter selectedImporter = getSelectedImporter();
            bool importerPageInserted = _wizardControl1.WizardPages.Contains(_importerControlPage);
            if (importerPageInserted)
            {
                // The importer page is dropped when the start has no import pages or don't-import
                // is checked.
                if (!_start.ShowImportForestPage || selectedImporter == null)
                {
                    _wizardControl1.WizardPages.Remove(_importerControlPage);
                    return;
                }
            }

            if (!importerPageInserted && _start.ShowImportForestPage && selectedImporter != null)
            {
                // Otherwise it goes straight after the selection page, appended when that page is
                // last: with type, database, import selection and price list pages it is inserted
                // at index 3, before the price list page.
                int index = _wizardControl1.WizardPages.IndexOf(_importForestPage);
                if (index == _wizardControl1.WizardPages.Count - 1)
                {
                    _wizardControl1.WizardPages.Add(_importerControlPage);
                    return;
                }
                _wizardControl1.WizardPages.Insert(index + 1, _importerControlPage);
            }
        }

        private void updateButtons()
        {
            updateBackButton();
            updateNextButton();
            updateFinishButton();
        }

        private void updateBackButton()
        {
        }

        private void updateNextButton()
        {
        }

        private void updateFinishButton()
        {
            // Finish is enabled only on the last page, so it moves as pages change; with four
            // pages it is enabled at index 3.
            if (_wizardControl1.SelectedIndex == _wizardControl1.WizardPages.Count - 1)
            {
                _wizardControl1.EnableFinishButton = Status.Yes;
            } else {
                _wizardControl1.EnableFinishButton = Status.No;
            }
        }

        private void _pricelistPage_VisibleChanged(object sender, EventArgs e)
        {
            // Runs on every visibility change, showing or hiding, and builds a fresh editor for
            // the current project, so a project recreated after going back gets its own editor.
            // With no project the page stays empty.
            _pricelistPage.Controls.Clear();
            if (_project != null)
            {
                _pricelistControl = new ProjectPricelistsEditorControl(_project)
                {
                    Dock = DockStyle.Fill
                };
                _pricelistPage.Controls.Add(_pricelistControl);
            }
        }

        private void _helpButton_Click(object sender, EventArgs e)
        {
            HeurekaHelp.ShowHelp(this, Resources.NewProjectDialog_helpPage);
        }
    }
}
