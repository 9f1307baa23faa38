/*
 * Chooses whether help opens a help page or a wiki page.
 */
namespace Teldevex.Heureka.BaseLayer.Utilities
{
    public enum HelpPageType
    {
        Help,
        Wiki,

        // Names that pages of other versions give a help page (a result page, a reference page, a
        // manual's dialog page): each opens the help page it names.
        Results = Help,
        Reference = Help,
        ManualDialog = Help,
        pHelp = Help
    }
}
