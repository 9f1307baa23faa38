/*
 * Chooses whether help opens a help page or a wiki page.
 */
namespace Teldevex.Heureka.BaseLayer.Utilities
{
    public enum HelpPageType { Help, Wiki }
}
