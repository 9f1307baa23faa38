/*
 * Declares an internal class with no members and no interface, so it has no behaviour.
 */
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.UICommands;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.Projects;

namespace Teldevex.Heureka.DomainLayer.Mcda.UI
{
    class OpenResultProjectFromDatabaseCommand
    {
    }
}
