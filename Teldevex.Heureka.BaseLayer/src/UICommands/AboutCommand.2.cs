/*
 * Shows a message box with the product name, version, build time and, in some cases, install time.
 * The version comes from the network deployment when there is one and otherwise from the product
 * version. The build time is read from the linker timestamp in the entry assembly's PE header. The
 * install time is the file's creation time.
 */
using Teldevex.Heureka.BaseLayer.CommandHandling;
using System.Deployment.Application;
using System;
using System.Windows.Forms;
using System.IO;
using System.Reflection;

namespace Teldevex.Heureka.BaseLayer.UICommands {
    public class AboutCommand : CommandBase {
        public override void Do() {
            string filePath = Assembly.GetEntryAssembly().Location;

            FileInfo fileInfo = new FileInfo(filePath);
            string versionNumberString = "";
            // Network-deployed apps report the deployment version here instead of the assembly's
            // product version.
            if (ApplicationDeployment.IsNetworkDeployed) {
                versionNumberString = ApplicationDeployment.CurrentDeployment.CurrentVersion.ToString();
            }
            else {
                versionNumberString = Application.ProductVersion;
            }
            DateTime buildDateTime = RetrieveLinkerTimestamp(filePath);
            string buildDateString = buildDateTime.ToShortDateString() + " " + buildDateTime.ToShortTimeString();
            string installDateString = fileInfo.CreationTime.ToShortDateString() + " " + fileInfo.CreationTime.ToShortTimeString();
            string messge = "Heureka" +Environment.NewLine+ Application.ProductName + Environment.NewLine + "Version: " + versionNumberString + Environment.NewLine + Resource1.AboutCommand_BuildDateLabel + buildDateString;
            // Both strings are formatted to minute precision, so the install line only appears
            // when creation and build differ at that precision.
            if (buildDateString != installDateString) { messge = messge + Environment.NewLine + Resource1.AboutCommand_IntallDataLabel + installDateString; }
            MessageBox.Show(messge, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Reads the first 2048 bytes of the file, so the PE header must start early enough for the
        /// timestamp to fall inside that buffer.
        /// </summary>
        private DateTime RetrieveLinkerTimestamp(string filePath) {
            int c_PeHeaderOffset = 60;
            int c_LinkerTimestampOffset = 8;

            byte[] b = new byte[2048];
            using (System.IO.Stream s = new System.IO.FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read)) {
                s.Read(b, 0, 2048);
                s.Close();
            }

            // Offset 60 in the DOS header holds the file offset of the PE signature.
            int i = System.BitConverter.ToInt32(b, c_PeHeaderOffset);
            // The timestamp sits 8 bytes past the signature, after the 4-byte signature, 2-byte
            // machine field and 2-byte section count, and counts seconds since 1970 UTC.
            int secondsSince1970 = System.BitConverter.ToInt32(b, i + c_LinkerTimestampOffset);
            DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0);
            dt = dt.AddSeconds(secondsSince1970);
            // Shifts the time to local time by the current UTC offset.
            dt = dt.Add(TimeZone.CurrentTimeZone.GetUtcOffset(dt));
            return dt;
        }
    }
}
