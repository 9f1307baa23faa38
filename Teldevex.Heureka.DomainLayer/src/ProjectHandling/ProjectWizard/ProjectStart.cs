/*
 * Project wizard contracts. An IProjectStart template describes itself and its icon, supplies
 * default price lists, custom pages and a custom initialization step, and flags which pages to
 * show. Each custom page and forest importer exposes a WinForms control with validation and a save
 * or import step.
 */
using System.Collections.Generic;
using System.Drawing;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.DomainLayer.ValueModel;

namespace Teldevex.Heureka.DomainLayer.ProjectHandling.ProjectWizard
{
    public interface ICustomPage
    {
        System.Windows.Forms.Control Control { get; }
        string Subtitle { get; }
        /// <summary>
        /// The error text comes back through the out parameter, which C# requires every
        /// implementation to assign before returning.
        /// </summary>
        bool IsValid(out string error);
        void Save(IProject project);
    }

    public interface IForestImporter
    {
        System.Windows.Forms.Control Control { get; }
        void SetProject(IProject project);
        string Name { get; }
        bool IsValid();
        bool Import();
    }

    public interface IProjectStart
    {
        IEnumerable<Pricelist> GetDefaultPricelists();
        ICollection<ICustomPage> GetCustomPages(IProject project);
        void DoCustomInitialization(IProject project);
        Image TemplateIcon { get; }
        string Name { get; }
        string Description { get; }
        bool OverwritePricelists { get; }
        bool HasCustomPages { get; }
        bool LoadFromTemplate { get; }
        bool ShowPricelistPage { get; }
        bool ShowImportForestPage { get; }
    }
}
