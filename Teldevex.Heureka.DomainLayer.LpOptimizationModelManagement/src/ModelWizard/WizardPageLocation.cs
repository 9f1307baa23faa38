/*
 * Flags for where a wizard page sits; the powers of two let Start and End combine on one page.
 */
using System;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelWizard
{
    [Flags()]
    public enum WizardPageLocation
    {
        None = 0,
        Start = 1,
        Middle = 2,
        End = 4
    }
}
