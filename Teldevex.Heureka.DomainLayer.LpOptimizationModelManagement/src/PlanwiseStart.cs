/*
 * Registers a project-wizard template for optimization projects. It supplies no default
 * pricelists, does no extra initialization, keeps the pricelist and forest import pages, and adds
 * one custom page for importing an optimization model. IsValid rejects that page when import is
 * chosen but no model is loaded. Save then writes the loaded model into the project as a
 * ProjectModel item, and writes nothing when import is not chosen.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.DomainLayer.ProjectHandling.ProjectWizard;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.UI;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement
{
    public class PlanwiseStart : IProjectStart
    {
        public IEnumerable<Teldevex.Heureka.DomainLayer.ValueModel.Pricelist> GetDefaultPricelists()
        {
            return Enumerable.Empty<Teldevex.Heureka.DomainLayer.ValueModel.Pricelist>();
        }

        public void DoCustomInitialization(Teldevex.Heureka.BaseLayer.Projects.IProject project)
        {
            
        }



        public Image TemplateIcon
        {
            get { return Properties.Resources.opt; }
        }

        public string Name
        {
            get { return Properties.Resources.PlanwiseStart_Name; }
        }

        public string Description
        {
            get { return Properties.Resources.PlanwiseStart_Description; }
        }

        public bool OverwritePricelists
        {
            get { return false; }
        }

        public bool HasCustomPages
        {
            get { return true; }
        }

        public bool LoadFromTemplate
        {
            get { return false; }
        }

        public bool ShowPricelistPage
        {
            get { return true; }
        }

        public bool ShowImportForestPage
        {
            get { return true; }
        }

        public ICollection<ICustomPage> GetCustomPages(Teldevex.Heureka.BaseLayer.Projects.IProject project)
        {
            // Each call builds a new page with a fresh control, so entries made on an earlier page
            // object are not carried over.
            return new ICustomPage[] { new OptimizationPage() };
        }

        private class OptimizationPage : ICustomPage
        {
            private OptimizationPageControl _control;

            public Control Control
            {
                get { return _control; }
            }

            public string Subtitle
            {
                get { return "Import optimization model"; }
            }

            public OptimizationPage()
            {
                _control = new OptimizationPageControl();
            }

            public bool IsValid(out string error)
            {
                // Any exception thrown while reading the control's state becomes a failed check
                // carrying the exception's message instead of propagating to the caller.
                try
                {
                    if (_control.DoImport && _control.OptimizationModel == null)
                    {
                        error = "Couldn't load model";
                        return false;
                    }

                    error = string.Empty;
                    return true;
                }
                catch (Exception e)
                {
                    error = e.Message;
                    return false;
                }
            }

            public void Save(Teldevex.Heureka.BaseLayer.Projects.IProject project)
            {
                // Without an import the project is left as it is, including any ProjectModel it
                // already holds.
                if (!_control.DoImport)
                    return;

                // An existing ProjectModel is removed before the new one is added, so an import
                // replaces the current model.
                var pModel = project.GetItem<ProjectModel>();

                if (pModel != null)
                    project.RemoveItem(pModel);

                // Save does not check for a null model itself; it depends on IsValid having passed
                // while import was chosen.
                var model = _control.OptimizationModel;

                pModel = new ProjectModel(project, model);

                project.AddItem(pModel);
            }
        }
    }
}
