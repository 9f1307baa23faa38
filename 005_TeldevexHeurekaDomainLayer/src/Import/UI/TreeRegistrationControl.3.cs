using DotNetMagic = Teldevex.Heureka.DotNetMagic2008;
using TeldevexHeureka = Teldevex.Heureka;
using TeldevexDatabase = Teldevex.Heureka.Database;
using TeldevexHeurekaResult = Teldevex.Heureka.Result;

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
