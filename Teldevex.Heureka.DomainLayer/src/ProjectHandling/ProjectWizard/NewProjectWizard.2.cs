/*
 * Drives a multi-page wizard that creates a new project, or reconfigures an existing one, from a
 * chosen project start. The first page lists the starts as radio buttons. Committing it rebuilds
 * the later pages for that start: database, forest import, importer settings, price lists and the
 * start's own custom pages. Each Next or Finish click runs commitPage for the current page and
 * stays put if it fails. The selected start, the current project and the custom-pages flag are
 * shared across pages. Going back to an early page clears the start and, for a new project, the
 * project, so the later pages are rebuilt when the user moves forward again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Controls;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.DomainLayer.ProjectHandling.Strategies;
using Teldevex.Heureka.DomainLayer.ValueModel.UI;

namespace Teldevex.Heureka.DomainLayer.ProjectHandling.ProjectWizard
{
	public partial class NewProjectWizard : HeurekaForm
	{
		private IList<IProjectStart> _startsList;
		private IList<RadioButton> _startsRadioButtons;
        private IList<RadioButton> _importerRadioButtons;
		private IProjectStart _start;

        private IList<IForestImporter> _importers;
        private IForestImporter _importer;

        private ProjectPricelistsEditorControl _pricelistControl;
        private bool _customPagesAdded = false;
        /// <summary>
        /// Keeps a page slot at the end while a start with custom pages has no project yet;
        /// addCustomPagesForSelectedStart removes it once the real custom pages exist.
        /// </summary>
        private WizardPage _customPagePlaceholder = new WizardPage();

		/// <summary>
		/// Set by selectTemplate on the start page and read by loadTemplate once a project exists.
		/// </summary>
		private string _templateFile;

		private IProject _project;
		/// <summary>
		/// True when an existing project was passed in; the database page is then removed and that
		/// project is used instead of a new one.
		/// </summary>
		private bool _applyToExistingProject;

		public NewProjectWizard(IEnumerable<IProjectStart> starts, IEnumerable<IForestImporter> importers = null, IProject oldProject = null)
		{
			InitializeComponent();

            if (starts != null)
                _startsList = new List<IProjectStart>(starts);

            if (importers != null)
			    _importers = new List<IForestImporter>(importers);

			if (oldProject != null)
			{
				_applyToExistingProject = true;
				Project = oldProject;
				// Without the database page, the page after the start page sits at index 1 instead
				// of 2, which removeOldPages and the back handler allow for.
				_wizardControl1.WizardPages.Remove(_dbPage);
			}
		}

		private void NewProjectWizard_Load(object sender, EventArgs e)
		{
			prepareProjectStarts();
			prepareImporters();

			// Finish is enabled again on every page change, because pages are added and removed
			// while the wizard runs.
			_wizardControl1.WizardPageEnter += (o, ev) => updateButtons();
		}


		private void _wizardControl1_BackClick(object sender, CancelEventArgs e)
		{
			// SelectedIndex is the page being left. Leaving page 1 returns to the start page, so
			// the start is chosen again. For a new project, leaving page 2 or earlier also drops
			// the project, so the database page creates it anew.
			if (_wizardControl1.SelectedIndex <= 1)
                _start = null;
			if (_wizardControl1.SelectedIndex <= 2 && !_applyToExistingProject)
				Project = null;
		}

		private void _wizardControl1_NextClick(object sender, CancelEventArgs e)
		{
			if (!commitPage())
				e.Cancel = true;
		}

		private WizardPage CurrentPage { get { return _wizardControl1.WizardPages[_wizardControl1.SelectedIndex]; } }

		private IProject Project
		{
			get { return _project; }
			set { _project = value; }
		}

		/// <summary>
		/// Checks and applies the current page and returns false to keep the user on it. Any
		/// exception is shown in an error dialog and also returns false.
		/// </summary>
		private bool commitPage()
		{
			try
			{
				if (CurrentPage == _projectTypePage)
				{
					_start = getSelectedTemplate();
					if (_start == null)
						return false;

					if (_start.LoadFromTemplate)
						if (!selectTemplate())
							return false;

					// Keeps only the start page, plus the database page for a new project, and
					// then adds the pages the new start needs.
					removeOldPages();
					addPagesForSelectedTemplate();

					if (_start.HasCustomPages)
						_wizardControl1.WizardPages.Add(_customPagePlaceholder);

					if (_applyToExistingProject)
					{
						// Load data from the selected project start
						_start.DoCustomInitialization(Project);

						// An existing project is initialized here because it never reaches the
						// database page.
						if (_start.LoadFromTemplate)
							if (!loadTemplate())
								return false;
					}

					return true;
				}

				
				// Needs a project, so for a new project this only runs on pages after the database
				// page. It syncs the importer page with the current radio choice and builds any
				// custom pages once.
				if (Project != null)
				{
					addOrRemoveImporterPage();
                    addCustomPagesForSelectedStart();
				}

				if (CurrentPage == _dbPage)
				{
					try
					{
						Cursor.Current = Cursors.WaitCursor;
						bool res = createProject();
						if (!res)
							return false;

						// The template load runs before the result is returned, so a failed load
						// keeps the user on this page.
						_start.DoCustomInitialization(Project);

						if (_start.LoadFromTemplate)
							if (!loadTemplate())
								return false;
						return res;
					}
					finally
					{
						Cursor.Current = Cursors.Default;
					}
				}

                if (CurrentPage == _importForestPage)
                {
                    _importer = getSelectedImporter();
                    _importerControlPage.Controls.Clear();
                    // A null importer means the "don't import" option was chosen;
                    // addOrRemoveImporterPage then removes the importer page, so this page is
                    // followed directly by the next one.
                    _importerControlPage.SubTitle = _importer == null ? string.Empty : Properties.Resources.NewProjectWizard_Import_from + " " + _importer.Name;
                    if (_importer != null)
                    {
                        _importer.SetProject(Project);
                        _importer.Control.Location = new Point(8, 10);
                        _importer.Control.Dock = DockStyle.Fill;
                        _importerControlPage.Controls.Add(_importer.Control);
                    }

                    return true;
                }

                if (CurrentPage == _importerControlPage)
                {
                    // This page is only present when an importer is selected, so _importer is set.
                    // Import runs only if IsValid passes.
                    return _importer.IsValid() && _importer.Import();
                }

                if (CurrentPage == _pricelistPage)
                {
                    string errorMessage;
                    bool result = _pricelistControl.Save(out errorMessage);
                    if (!result)
                    {
                        MessageBox.Show(errorMessage, Properties.Resources.NewProjectWizard_Pricelist_error_title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    return result;
                }

                // Custom pages carry their ICustomPage in Tag. Save writes to the project only
                // after IsValid passes.
                if (CurrentPage.Tag is ICustomPage)
                {
                    ICustomPage customPage = (ICustomPage)CurrentPage.Tag;
                    string errorMessage;
                    if (!customPage.IsValid(out errorMessage))
                    {
                        MessageBox.Show(errorMessage, System.Windows.Forms.Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                    else
                        customPage.Save(Project);
                }


				return true;
			}
			catch (Exception e)
			{
				new ErrorDialog(e, true).ShowDialog(this);
				return false;
			}
		}

		private bool selectTemplate()
		{
			return TemplateManager.SelectTemplateFromFile(this, out _templateFile);
		}

		private bool loadTemplate()
		{
			return TemplateManager.LoadFromTemplate(_project, _templateFile);
		}

		private IProjectStart getSelectedTemplate()
		{
			RadioButton rb = _startsRadioButtons.FirstOrDefault(r => r.Checked);
			if (rb != null)
				return _startsList[(int)rb.Tag];
			return null;
		}

        private IForestImporter getSelectedImporter()
        {
            RadioButton rb = _importerRadioButtons.FirstOrDefault(r => r.Checked);
            // Tag -1 marks the "don't import" button, which maps to no importer.
            if (rb != null && (int)rb.Tag != -1)
                return _importers[(int)rb.Tag];
            return null;
        }

		/// <summary>
		/// Returns false without a project when the input fails validation. Otherwise it creates
		/// the project, removes its existing price lists if the start asks for that, and adds the
		/// start's default price lists.
		/// </summary>
		private bool createProject()
		{
			if (_newProjectControl.ValidateInput())
			{
				Project = _newProjectControl.CreateProject();

                if (_start.OverwritePricelists)
                {
                    foreach (object pricelist in Project.GetItems(typeof(ValueModel.Pricelist)))
                    {
                        Project.RemoveItem((IProjectItem)pricelist);
                    }
                }

                foreach (ValueModel.Pricelist pricelist in _start.GetDefaultPricelists())
                {
                    Project.AddItem(pricelist);
                }

				return true;
			}
			return false;
		}

        private void removeOldPages()
        {
            // Removes pages from the end down to the first one that is kept. For example, with
            // five pages in new-project mode it removes indices 4, 3 and 2, leaving the start and
            // database pages.
            for (int i = _wizardControl1.WizardPages.Count - 1; i >= (_applyToExistingProject ? 1 : 2); --i)
                _wizardControl1.WizardPages.RemoveAt(i);
            // Cleared so that custom pages for the newly chosen start are built again.
            _customPagesAdded = false;
        }

		private void addPagesForSelectedTemplate()
		{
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

        /// <summary>
        /// Wraps each custom page from the start in a WizardPage, with the page object in Tag, and
        /// appends them in order. It runs at most once per start choice, because the flag is only
        /// cleared by removeOldPages.
        /// </summary>
        private void addCustomPagesForSelectedStart()
        {
            if (_customPagesAdded || !_start.HasCustomPages)
                return;

            foreach (ICustomPage customPage in _start.GetCustomPages(Project))
            {
                WizardPage page = new WizardPage(){ Tag = customPage };

                Control c = customPage.Control;
                if (c != null)
                {
                    page.Controls.Add(c);
                    c.Dock = DockStyle.Fill;
                }

                page.SubTitle = customPage.Subtitle;

                _wizardControl1.WizardPages.Add(page);
            }

            if (_wizardControl1.WizardPages.Contains(_customPagePlaceholder))
                _wizardControl1.WizardPages.Remove(_customPagePlaceholder);
            _customPagesAdded = true;
        }
		

		private void _wizardControl1_FinishClick(object sender, EventArgs e)
		{
			// The last page is committed like any other, so a failing check keeps the dialog open.
			if (commitPage())
			{
				DialogResult = DialogResult.OK;
				var service = BaseLayer.Services.Service<IProjectService>.Get();
                if (service != null)
                    service.ActiveProject = Project;
				Close();
			}
		}

		private void _wizardControl1_CancelClick(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

        private void prepareProjectStarts()
        {
            _startsRadioButtons = new List<RadioButton>();

            int y = 20;
            System.Drawing.Font tahoma;
            System.Drawing.Font arial;
            // Both fonts are created once per call and shared by all the start buttons and labels.
            tahoma = new Font("Tahoma", 12);
            arial = new Font("Arial", 9);

            for (int i = 0; i < _startsList.Count; i++)
            {
                IProjectStart ps = _startsList[i];

                // add the name part
                RadioButton rb = new RadioButton()
                {
                    Text = ps.Name,
                    TextAlign = ContentAlignment.TopLeft,
                    Image = ps.TemplateIcon,
                    ImageAlign = ContentAlignment.MiddleLeft,
                    TextImageRelation = TextImageRelation.ImageBeforeText,
                    Width = Width - 40,
                    Height = 78,
                    UseVisualStyleBackColor = true,
                    Location = new System.Drawing.Point(40, y),
                    Font = tahoma,
                    Tag = i,
                    Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right
                };

                if (!string.IsNullOrWhiteSpace(ps.Description))
                {
                    // add the desc part
                    Label lbl = new Label()
                    {
                        Text = "- " + ps.Description,
                        Width = Width - 40 - 120,
                        Height = 48,
                        AutoSize = false,
                        Font = arial,
                        Location = new System.Drawing.Point(130, y + 30),
                        Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right
                    };

                    _projectTypePage.Controls.Add(lbl);
                }

                // Each start takes 78 pixels of height from y 20. For example, the third start is
                // at y 176 and its description label at y 206, to the right of the icon.
                y += 78;

                _projectTypePage.Controls.Add(rb);

                _startsRadioButtons.Add(rb);
                // The first start is preselected, so a start can be taken without any click.
                if (i == 0)
                    rb.Checked = true;
            }
        }

        private void prepareImporters()
        {
            _importerRadioButtons = new List<RadioButton>();

            // Importer buttons start at y 40 and are 30 pixels apart. With two importers they sit
            // at 40 and 70, and "don't import" at 100.
            int y = 40;
            if (_importers != null)
            {
                for (int i = 0; i < _importers.Count; ++i)
                {
                    IForestImporter importer = _importers[i];

                    RadioButton rb = new RadioButton()
                    {
                        Location = new Point(50, y),
                        Text = importer.Name,
                        Tag = i,
                        AutoSize = true
                    };
                    y += 30;

                    _importForestPage.Controls.Add(rb);
                    _importerRadioButtons.Add(rb);
                }
            }

            RadioButton rb2 = new RadioButton()
                {
                    Location = new Point(50, y),
                    Text = Properties.Resources.NewProjectWizard_Dont_Import,
                    Tag = -1,
                    AutoSize = true
                };
            _importForestPage.Controls.Add(rb2);
            _importerRadioButtons.Add(rb2);

            foreach (RadioButton rb in _importerRadioButtons)
                rb.CheckedChanged += importerRadioButtonSelected;
			// The handlers are attached before this check, so it also fires
			// addOrRemoveImporterPage, which does nothing at load time because no start is chosen
			// yet. The default is the first importer, or "don't import" if there are none.
			_importerRadioButtons[0].Checked = true;
        }

        private void importerRadioButtonSelected(object sender, EventArgs e)
        {
            addOrRemoveImporterPage();
        }

        /// <summary>
        /// Adds the importer page right after the forest-import page when the start shows import
        /// pages and an importer is selected, and removes it otherwise.
        /// </summary>
        private void addOrRemoveImporterPage()
        {
            if (_start == null) return;

            IForestImporter selectedImporter = getSelectedImporter();
            bool contains = _wizardControl1.WizardPages.Contains(_importerControlPage);
            if (contains)
            {
                if (!_start.ShowImportForestPage || selectedImporter == null)
                    _wizardControl1.WizardPages.Remove(_importerControlPage);
            }
            else if (!contains && _start.ShowImportForestPage && selectedImporter != null)
            {
                int index = _wizardControl1.WizardPages.IndexOf(_importForestPage);
                if (index == _wizardControl1.WizardPages.Count - 1)
                    _wizardControl1.WizardPages.Add(_importerControlPage);
                else
                {
                    _wizardControl1.WizardPages.Insert(index + 1, _importerControlPage);
                }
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
			// Finish is enabled only on the last page in the current list.
			_wizardControl1.EnableFinishButton = (_wizardControl1.SelectedIndex == _wizardControl1.WizardPages.Count - 1) ? Crownwood.DotNetMagic.Controls.Status.True : Crownwood.DotNetMagic.Controls.Status.False;
		}

        /// <summary>
        /// Rebuilds the price-list editor for the current project whenever the page's visibility
        /// changes. Without a project the page stays empty.
        /// </summary>
        private void _pricelistPage_VisibleChanged(object sender, EventArgs e)
        {
            this._pricelistPage.Controls.Clear();
            if (_project != null)
            {
                _pricelistControl = new ProjectPricelistsEditorControl(this._project);
                _pricelistControl.Dock = System.Windows.Forms.DockStyle.Fill;
                this._pricelistPage.Controls.Add(_pricelistControl);
            }
        }

        private void _helpButton_Click(object sender, EventArgs e)
        {
            BaseLayer.HeurekaForms.HeurekaHelp.ShowHelp(this, Properties.Resources.NewProjectDialog_helpPage);
        }

    }
}
