/*
 * Shows an information message box with the product name, version and build timestamp. A separate
 * install line is added when the entry assembly file's creation time differs from the build
 * timestamp.
 */
using System.Reflection;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.CommandHandling;

namespace Teldevex.Heureka.BaseLayer.UICommands
{
public class AboutCommand : CommandBase
{
public override void Do()
{
MessageBox.Show(getAboutString(), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
}

private static string getAboutString()
{
// Falls back to this assembly when there is no entry assembly, for example when it is called from
// unmanaged code.
var assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
var fileInfo = new FileInfo(assembly.Location);

string versionStr = Application.ProductVersion;
string compileDate = getBuildString(assembly);
string installDate = fileInfo.CreationTime.ToShortDateString() + " " + fileInfo.CreationTime.ToShortTimeString();

string str = "Heureka" + Environment.NewLine +
Application.ProductName + Environment.NewLine +
"Version: " + versionStr + Environment.NewLine +
Resource1.AboutCommand_BuildDateLabel + compileDate;
// Both strings use the short date and time formats, so the install line appears only when the two
// times differ at the precision those formats show.
if (compileDate != installDate)
str += Environment.NewLine + Resource1.AboutCommand_IntallDataLabel + installDate;
return str;
}

private static string getBuildString(Assembly assembly)
{
var buildDate = BuildInfo.GetBuildTimestamp(assembly);
return buildDate.ToShortDateString() + " " + buildDate.ToShortTimeString();
}
}
}
