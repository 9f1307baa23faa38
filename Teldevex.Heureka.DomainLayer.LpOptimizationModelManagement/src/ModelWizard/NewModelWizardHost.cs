/*
 * Hosts an ordered set of wizard pages in a Windows Forms dialog and builds an optimization model
 * from them. A WizardPageCollection tracks the current page, and its location-changed event swaps
 * that page's Content into the content panel and refreshes Back, Next and Finish from the page
 * location and the page's CanFinish answer. Pages are added with Add, and LoadWizard then moves to
 * the first one. On Finish, if WizardCompleted has a subscriber, the host builds a base Model for
 * the selected modelling language and lets each page add its items. It then stores the model in a
 * static field read by GetModel, sets DialogResult to OK and raises WizardCompleted.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelWizard
{
    internal class NewModelWizardHost : HeurekaForm
    {
        #region Designer code

        private System.ComponentModel.IContainer components;
        private Panel _bottomPanel;
        private Panel _headerPanel;
        private Panel _contentPanel;
        private Label borderLabel2;
        private Label borderLabel;
        private Button _cancelButton;
        private Button _backButton;
        private Button _nextButton;
        private Button _finishButton;
        private Label label3;
        private Label _panelTitleLabel;

        /// <summary>
        /// Releases the designer container only on explicit disposal, when disposing is true, and
        /// then lets the base form release the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager c = new System.ComponentModel.ComponentResourceManager(typeof(NewModelWizardHost));
            _bottomPanel = new System.Windows.Forms.Panel();
            _cancelButton = new System.Windows.Forms.Button();
            _backButton = new System.Windows.Forms.Button();
            _nextButton = new System.Windows.Forms.Button();
            _finishButton = new System.Windows.Forms.Button();
            borderLabel2 = new System.Windows.Forms.Label();
            _headerPanel = new System.Windows.Forms.Panel();
            _panelTitleLabel = new System.Windows.Forms.Label();
            label3 = new System.Windows.Forms.Label();
            borderLabel = new System.Windows.Forms.Label();
            _contentPanel = new System.Windows.Forms.Panel();
            _bottomPanel.SuspendLayout();
            _headerPanel.SuspendLayout();
            SuspendLayout();
            // 
            // _bottomPanel
            // 
            c.ApplyResources(_bottomPanel, "_bottomPanel");
            _bottomPanel.Controls.Add(_cancelButton);
            _bottomPanel.Controls.Add(_backButton);
            _bottomPanel.Controls.Add(_nextButton);
            _bottomPanel.Controls.Add(_finishButton);
            _bottomPanel.Controls.Add(borderLabel2);
            _bottomPanel.Name = "_bottomPanel";
            // 
            // _cancelButton
            // 
            c.ApplyResources(_cancelButton, "_cancelButton");
            _cancelButton.Name = "_cancelButton";
            _cancelButton.UseVisualStyleBackColor = true;
            _cancelButton.Click += _cancelButton_Click;
            // 
            // _backButton
            // 
            c.ApplyResources(_backButton, "_backButton");
            _backButton.Name = "_backButton";
            _backButton.UseVisualStyleBackColor = true;
            _backButton.Click += _backButton_Click;
            // 
            // _nextButton
            // 
            c.ApplyResources(_nextButton, "_nextButton");
            _nextButton.Name = "_nextButton";
            _nextButton.UseVisualStyleBackColor = true;
            _nextButton.Click += _nextButton_Click;
            // 
            // _finishButton
            // 
            c.ApplyResources(_finishButton, "_finishButton");
            _finishButton.Name = "_finishButton";
            _finishButton.UseVisualStyleBackColor = true;
            _finishButton.Click += _finishButton_Click;
            // 
            // borderLabel2
            // 
            c.ApplyResources(borderLabel2, "borderLabel2");
            borderLabel2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            borderLabel2.Name = "borderLabel2";
            // 
            // _headerPanel
            // 
            c.ApplyResources(_headerPanel, "_headerPanel");
            _headerPanel.BackColor = System.Drawing.Color.White;
            _headerPanel.Controls.Add(_panelTitleLabel);
            _headerPanel.Controls.Add(label3);
            _headerPanel.Controls.Add(borderLabel);
            _headerPanel.Name = "_headerPanel";
            // 
            // _panelTitleLabel
            // 
            c.ApplyResources(_panelTitleLabel, "_panelTitleLabel");
            _panelTitleLabel.Name = "_panelTitleLabel";
            // 
            // label3
            // 
            c.ApplyResources(label3, "label3");
            label3.Name = "label3";
            // 
            // borderLabel
            // 
            c.ApplyResources(borderLabel, "borderLabel");
            borderLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            borderLabel.Name = "borderLabel";
            // 
            // _contentPanel
            // 
            c.ApplyResources(_contentPanel, "_contentPanel");
            _contentPanel.Name = "_contentPanel";
            // 
            // NewModelWizardHost
            // 
            c.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(_bottomPanel);
            Controls.Add(_headerPanel);
            Controls.Add(_contentPanel);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "NewModelWizardHost";
            Style = Crownwood.DotNetMagic.Common.VisualStyle.IDE2005;
            _bottomPanel.ResumeLayout(false);
            _headerPanel.ResumeLayout(false);
            _headerPanel.PerformLayout();
            ResumeLayout(false);
        }

        #endregion

        public NewModelWizardHost()
        {
            // Creates the panels and buttons that LoadNextPage and UpdateNavigation later work on.
            InitializeComponent();

            WizardPages = new WizardPageCollection();
            // This handler shows the content of whichever page the collection moves to, so the
            // first MovePageFirst displays page 0.
            WizardPages.WizardPageLocationChanged += WizardPages_WizardPageLocationChanged;
        }

        /// <summary>
        /// Holds the pages in order and tracks the current one; Back and Next move only this
        /// collection, and the screen follows through its location-changed event.
        /// </summary>
        private WizardPageCollection WizardPages { get; set; }

        /// <summary>
        /// Passing true makes the page being left save its selection before the new page loads its
        /// own.
        /// </summary>
        private void WizardPages_WizardPageLocationChanged(WizardPageCollection.WizardPageLocationChangedEventArgs e)
        {
            LoadNextPage(e.PageIndex, e.PreviousPageIndex, true);
        }

        /// <summary>
        /// Raised at the end of OnWizardCompleted; whether it has a subscriber also decides if
        /// Finish does anything.
        /// </summary>
        public event WizardCompletedEventHandler WizardCompleted;

        public void Add(IWizardPage wizardPage)
        {
            // The first page added gets the modelling-language selector, placed inside its first
            // Panel. OnWizardCompleted later looks it up on page 0 the same way. That page's
            // Content must contain a Panel, or First throws InvalidOperationException.
            if (WizardPages.Count == 0)
            {
                var panel = wizardPage.Content.Controls.OfType<Panel>().First();
                var c = new ModelingLanguageSelectorControl();
                panel.Controls.Add(c);
                c.Location = new System.Drawing.Point(50, 300);
            }

            WizardPages.Add(wizardPage);
            // Lets a page ask for the buttons and title to be recomputed without navigating.
            wizardPage.UpdateHost += updateNavigationOnDemand;
        }

        public void LoadWizard()
        {
            WizardPages.MovePageFirst();
        }

        /// <summary>
        /// An index of -1 means there is no page, and nothing changes. The previous page saves its
        /// selection before the new page loads its own.
        /// </summary>
        public void LoadNextPage(int pageIndex, int previousPageIndex, bool savePreviousPage)
        {
            if (pageIndex != -1)
            {
                // Only one page's Content is shown at a time; clearing first keeps the previous
                // page's controls from staying in the panel.
                _contentPanel.Controls.Clear();
                _contentPanel.Controls.Add(WizardPages[pageIndex].Content);
                if (savePreviousPage && previousPageIndex != -1)
                {
                    WizardPages[previousPageIndex].SaveSelection();
                }
                WizardPages[pageIndex].LoadSelection();
                // Runs after the page has loaded, so the buttons and title match the page now
                // shown.
                UpdateNavigation();
            }
        }

        public void UpdateNavigation()
        {
            // All three buttons start enabled and the branches below only disable them, so a
            // location with none of the three flags leaves every button enabled.
            _nextButton.Enabled = true;
            _backButton.Enabled = true;
            _finishButton.Enabled = true;

            WizardPageLocation location = WizardPages.PageLocation;
            // Location is a flag value tested one flag at a time, and the first match wins: a
            // value that carries both Start and End is handled as Start, so Back and Finish are
            // disabled unless the CanFinish check below re-enables Finish.
            if ((location & WizardPageLocation.Start) == WizardPageLocation.Start)
            {
                _finishButton.Enabled = false;
                _backButton.Enabled = false;
                _nextButton.Select();
            }
            else if ((location & WizardPageLocation.Middle) ==
                     WizardPageLocation.Middle)
            {
                _finishButton.Enabled = false;
                _nextButton.Select();
            }
            else if ((location & WizardPageLocation.End) == WizardPageLocation.End)
            {
                _nextButton.Enabled = false;
                _finishButton.Select();
            }

            // This check runs after the location checks so it overrides them. A page that can
            // finish always gets Finish enabled and Next disabled, whatever its position.
            if (WizardPages.CurrentPage.CanFinish())
            {
                _nextButton.Enabled = false;
                _finishButton.Enabled = true;
                _finishButton.Select();
            }

            // Taken from the current page on every refresh.
            _panelTitleLabel.Text = WizardPages.CurrentPage.Title;
        }

        /// <summary>
        /// Set only in OnWizardCompleted and never cleared here, so once this host finishes from a
        /// page that can finish, it stays true for that instance.
        /// </summary>
        private bool prematureExit;
        /// <summary>
        /// Static, so it is shared by all hosts. GetModel returns the model most recently built by
        /// any instance, or null before the first finish.
        /// </summary>
        private static Model _model;

        public Model GetModel()
        {
            return _model;
        }

        /// <summary>
        /// Builds the base model. It removes three default items, then adds p1, numberOfPeriods and
        /// an AreaPerTrmtUnit constraint, whose definitions depend on the chosen language.
        /// </summary>
        private Model createModel(ModelingLanguage modelingLanguage)
        {
            var model = new Model(false);
            model.ModelingLanguage = modelingLanguage;
            // The removals come before the AddOrReplaceItem calls below, so the AreaPerTrmtUnit
            // constraint in the returned model is the language-specific one added here.
            model.RemoveItem(model.FindItem("SumNPV"));
            model.RemoveItem(model.FindItem("ObjFunc"));
            model.RemoveItem(model.FindItem("AreaPerTrmtUnit"));

            var periodMidPoint = ResultProperty.CreateResultProperty(typeof(Simulation), "PeriodMidPoint");
            var newParameter = new HeurekaParameter(model, periodMidPoint, "MidPointUsed", "",
                "1 if period midpoint was used", false, 0, false, 0);
            // The definition lookup keys are "p1", "numberofperiods" and "areapertrmtunit", while
            // the Name set on each item keeps its own casing.
            FormulaParameter pStart = new FormulaParameter(model) { Name = "p1", Description = "First harvest period (set to 1 if period midpoint is used, otherwise set to 0)", 
                Definition = { Definition = WizardModelItemDefinitions.GetDefinition("p1",modelingLanguage) } };
            model.AddOrReplaceItem(pStart);

            FormulaParameter numberofPeriods = new FormulaParameter(model) { Name = "numberOfPeriods", Description = "Number of periods with harvest", 
                Definition = { Definition = WizardModelItemDefinitions.GetDefinition("numberofperiods",modelingLanguage) } };
            model.AddOrReplaceItem(numberofPeriods);

            var areaConstrainPerTrmtUnit = new ConstraintHeureka() { Name = "AreaPerTrmtUnit", Description = "Maximum proportion area that can be assigned to a treatment unit.", 
                Definition = { Definition = WizardModelItemDefinitions.GetDefinition("areapertrmtunit",modelingLanguage) } };
            model.AddOrReplaceItem(areaConstrainPerTrmtUnit);

            return model;
        }

        /// <summary>
        /// Handler for each page's UpdateHost, subscribed in Add.
        /// </summary>
        private void updateNavigationOnDemand(object sender, EventArgs e)
        {
            UpdateNavigation();
        }

        private void notifyWizardCompleted()
        {
            // With no subscriber, no model is built and DialogResult is left unchanged, so Finish
            // has no effect.
            if (WizardCompleted != null)
            {
                OnWizardCompleted();
            }
        }

        private void OnWizardCompleted()
        {
            // The template path finishes from a page that can finish. The event args report this
            // as WizardModel = false.
            if (WizardPages.CurrentPage.CanFinish())
            {
                prematureExit = true;
            }

            // Repeats the lookup from Add: the first Panel of page 0, then a selector inside it.
            // First still throws if page 0 has no Panel, and only a missing selector leads to the
            // fallback.
            ModelingLanguageSelectorControl modelingLanguageSelectorControl =
                WizardPages[0].Content.Controls.OfType<Panel>().First()
                    .Controls.OfType<ModelingLanguageSelectorControl>().FirstOrDefault();
            ModelingLanguage modelingLanguage;
            // Falls back to Zimpl when page 0 has no selector.
            if (modelingLanguageSelectorControl == null)
            {
                modelingLanguage = ModelingLanguage.Zimpl;
            }
            else
            {
                modelingLanguage = modelingLanguageSelectorControl.ModelingLanguage;

            }
            // Assigning the static field means GetModel on any host returns this model from here
            // on, even before WizardCompleted is raised.
            _model = createModel(modelingLanguage);
            _model.ModelingLanguage = modelingLanguage;

            // Every page adds its items, in collection order, including pages the user never
            // opened.
            foreach (var page in WizardPages)
            {
                page.AddModelItems(_model, modelingLanguage);
            }

            // Setting DialogResult on a modal form closes it. WizardCompleted is raised
            // afterwards, with the finished model.
            DialogResult = DialogResult.OK;

            if (WizardCompleted != null)
            {
                // The args carry the same instance that GetModel now returns.
                WizardCompleted(new WizardCompletedEventHandlerArgs(_model, prematureExit));
            }
        }

        /// <summary>
        /// Adds a p1 formula whose definition is fixed text that indexes MidPointUsed at 0, rather
        /// than the per-language definition createModel takes from WizardModelItemDefinitions.
        /// </summary>
        private static void addPeriodMidPointParameters(Model model)
        {
            var periodMidPoint = ResultProperty.CreateResultProperty(typeof(Simulation), "PeriodMidPoint");
            HeurekaParameter midPointUsed = new HeurekaParameter(model, periodMidPoint, "MidPointUsed", "",
                "1 if period midpoint was used", false, 0, false, 0);

            FormulaParameter pStart = new FormulaParameter(model) { Name = "p1", Description = "First harvest period (set to 1 if period midpoint is used, otherwise set to 0)", Definition = { Definition = "MidPointUsed[0];" } };
            model.AddOrReplaceItem(pStart);
        }

        //Below is eventhandling for buttons on the host
        private void _finishButton_Click(object sender, EventArgs e)
        {
            notifyWizardCompleted();
        }

        private void _nextButton_Click(object sender, EventArgs e)
        {
            // Next and Back move only the collection; the content and buttons change through
            // WizardPageLocationChanged, which also saves the page being left.
            WizardPages.MovePageNext();
        }

        private void _backButton_Click(object sender, EventArgs e)
        {
            WizardPages.MovePagePrevious();
        }

        private void _cancelButton_Click(object sender, EventArgs e)
        {
            // Closing with Cancel builds no model and raises no WizardCompleted.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Takes a single args object rather than the usual sender and EventArgs pair.
        /// </summary>
        public delegate void WizardCompletedEventHandler(WizardCompletedEventHandlerArgs e);

        /// <summary>
        /// Created only in OnWizardCompleted, once per finish.
        /// </summary>
        public class WizardCompletedEventHandlerArgs
        {
            public WizardCompletedEventHandlerArgs(Model constructedModel, bool prematureExit)
            {
                ConstructedModel = constructedModel;
                // True only when the guided path was finished.
                WizardModel = !prematureExit;
            }

            /// <summary>
            /// The model built by the finish, with every page's items already added.
            /// </summary>
            public Model ConstructedModel;
            public bool WizardModel;
        }
    }
}
