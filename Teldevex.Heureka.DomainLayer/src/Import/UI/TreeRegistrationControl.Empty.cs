using TeldevexHeureka = Teldevex.Heureka;

using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Import;
using TeldevexCommonForestModels = Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.BaseLayer.Database.ForestDb;

using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.Script;
using Teldevex.Heureka.BaseLayer;
using System.Data.SqlTypes;

namespace Teldevex.Heureka.DomainLayer.Import.UI {
    public partial class TreeRegistrationControl : UserControl {

    }
}
