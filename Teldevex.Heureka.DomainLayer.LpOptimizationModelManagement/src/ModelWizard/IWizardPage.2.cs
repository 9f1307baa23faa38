/*
 * Contract for one wizard page: it exposes its control and raises UpdateHost, saves and loads its
 * selection, adds items to a Model for a ModelingLanguage, and gives the next and previous page
 * types.
 */
using System;
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelWizard
{
    interface IWizardPage
    {
        UserControl Content { get; }
        event EventHandler UpdateHost;
        bool CanFinish();
        void SaveSelection();
        void LoadSelection();
        void AddModelItems(Model model, ModelingLanguage language);
        Type NextPage();
        Type PreviousPage { get; set; }
        string Title { get;  }
    }
}
