using System;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelWizard
{
    /// <summary>
    /// Definition of a page in the treatmentprogram wizard.
    /// </summary>
    public interface IWizardPage
    {
        #region Properties

        /// <summary>
        /// Gets the type of the next page in the wizard.
        /// </summary>
        /// <remarks>
        /// The next page might depend on other information,
        /// such as entered data from this page.
        /// </remarks>
        Type NextPage();

        /// <summary>
        /// Gets or sets the type of the previous page in the wizard.
        /// </summary>
        Type PreviousPage { get; set; }

        #endregion
    }
}
