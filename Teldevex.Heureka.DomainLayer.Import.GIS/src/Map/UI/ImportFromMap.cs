/*
 * Drives a two-step map dialog: first it builds pyramids from a folder of TIF tiles and their TFW
 * world files, then it imports a finished pyramid folder into the forest database of the active
 * project's analysis area. The constructor fixes that database. Each folder-picker handler checks
 * its folder, guesses the map type from the cell size on the first line of a world file, and
 * enables the button for its step. okButton hands both paths to GisMapCreatePyramid and leaves the
 * dialog open. button1 runs GisMapImportPyramid and closes with DialogResult.OK. _mapFile and the
 * two path boxes together decide when the create button is enabled.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Import.GIS.Map;

namespace Teldevex.Heureka.DomainLayer.Import.GIS.Map.UI
{
    public partial class ImportFromMap : Form
    {
        /// <summary>
        /// The forest database taken from the analysis area in the constructor; both the create
        /// step and the import step receive it.
        /// </summary>
        private DBInfo _dbInfo = null;
        /// <summary>
        /// Becomes true only after the chosen map folder passes every check in btnSelectPath_Click,
        /// and is cleared at the start of each new pick; btnSelectPathPyramid_Click needs it to
        /// enable OK.
        /// </summary>
        private Boolean _mapFile = false;

        public ImportFromMap()
        {
            InitializeComponent();

            // The form cannot be built without a usable forest database: a missing analysis area,
            // a null ForestDb or a provider of Unknown throws before any control is used.
            IProject proj = Service<IProjectService>.Get().ActiveProject;
            AnalysisArea area = (AnalysisArea)proj.GetItem(typeof(AnalysisArea));
            if ((area == null) || (area.ForestDb == null) || (area.ForestDb.Provider == BaseLayer.Database.Common.DbProvider.Unknown))
                throw new HeurekaConfigurationErrorException("Forest database not set");

            _dbInfo = area.ForestDb;
        }

        private void btnSelectPath_Click(object sender, EventArgs e)
        {
            _mapFile = false;
            System.Windows.Forms.DialogResult result = this.folderBrowserDialog1.ShowDialog();
            this.textBoxNumberOfGraphicalFiles.Text = "";
            this.cbxMapType.Enabled = false;
            this.okButton.Enabled = false;

            if (result == DialogResult.OK)
            {
                this.textboxMapPath.Text = this.folderBrowserDialog1.SelectedPath;

                System.IO.DirectoryInfo d = new System.IO.DirectoryInfo(this.textboxMapPath.Text.ToString());
                // The folder is scanned without recursion, so tiles in subfolders are ignored.
                System.IO.FileInfo[] Files = d.GetFiles("*.*");

                List<string> worldFileList = new List<string>();
                Dictionary<string, string> graphicalFileList = new Dictionary<string, string>();

                foreach (System.IO.FileInfo file in Files)
                {
                    switch (file.Extension.ToLower())
                    {
                        case ".tfw":
                            worldFileList.Add(file.FullName);
                            break;
                        case ".tif":
                            // Keys are lower-cased full paths, so the world-file match below
                            // ignores case; extensions such as .tiff are not collected.
                            graphicalFileList.Add(file.FullName.ToLower(), file.FullName.ToLower());
                            break;
                    }
                }
                // This exit leaves the map type box and OK disabled and _mapFile false, although
                // the text box already shows the new path.
                if (worldFileList.Count == 0)
                {
                    System.Windows.Forms.MessageBox.Show("There area no worldfiles in selected directory!", "Information",
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    this.okButton.Enabled = false;
                    return;
                }

                // Bilder är i TIF och världsfilerna i TFW
                List<string> missingGraphicalFileList = new List<string>();
                foreach (var item in worldFileList)
                {
                    // Swaps the world file's extension for .tif, e.g. C:\Maps\A12.TFW becomes
                    // C:\Maps\A12.tif, which is lower-cased before the dictionary lookup.
                    string worldFile = item.Substring(0, item.LastIndexOf(".")) + ".tif";
                    if (!graphicalFileList.ContainsKey(worldFile.ToLower()))
                    {
                        missingGraphicalFileList.Add(worldFile.ToLower());
                    }
                }
                // A single TFW without a matching TIF rejects the whole folder; a TIF without a
                // TFW is allowed and is not counted.
                if (missingGraphicalFileList.Count > 0)
                {
                    System.Windows.Forms.MessageBox.Show("One or more graphical files are missing!", "Information",
                        System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    this.okButton.Enabled = false;
                    return;
                }

                if (worldFileList.Count > 0)
                {
                    string content = string.Empty;
                    // Only the first world file's first line is read; per the world file format
                    // that line is the pixel size in X.
                    using (System.IO.StreamReader sr = new System.IO.StreamReader(worldFileList[0], Encoding.GetEncoding("ISO-8859-1")))
                    {
                        // The break limits this to one line; an empty file leaves content empty,
                        // so TryParse fails and size becomes 0.
                        while (sr.Peek() >= 0)
                        {
                            content = sr.ReadLine();
                            break;
                        }
                    }
                    int dot = content.IndexOf(".");
                    int size;
                    // Keeps only the whole part before the first dot, e.g. "5.0000000000" gives 5;
                    // "0.5" gives 0 and text that cannot be parsed also gives 0. With 0 no case
                    // below matches, and SelectedIndex stays at -1 after Clear.
                    int.TryParse(dot >= 0 ? content.Substring(0, dot) : content, out size);

                    // Item order matters because the switch picks by index: 0 is Road, 1 is
                    // Terrain, 2 is Orto.
                    this.cbxMapType.Items.Clear();
                    this.cbxMapType.Items.Add("Road");
                    this.cbxMapType.Items.Add("Terrain");
                    this.cbxMapType.Items.Add("Orto");
                    switch (size)
                    {
                        case 5:
                            this.cbxMapType.SelectedIndex = 1;
                            break;
                        case 1:
                            this.cbxMapType.SelectedIndex = 2;
                            break;
                        case 10:
                            this.cbxMapType.SelectedIndex = 0;
                            break;
                    }
                }

                this.textBoxNumberOfGraphicalFiles.Text = worldFileList.Count.ToString();
                this.textBoxNumberOfGraphicalFiles.Enabled = false;
                this._mapFile = true;
                this.cbxMapType.Enabled = true;
                // OK also needs a pyramid output folder; btnSelectPathPyramid_Click applies the
                // same rule, so the two folders can be picked in either order.
                if (this.textboxPyramidMapPath.Text.Length > 0)
                {
                    this.okButton.Enabled = true;
                }
                else
                {
                    this.okButton.Enabled = false;
                }
            }
        }

        private void ImportFromMap_Load(object sender, EventArgs e)
        {
            // Every action button starts disabled; only a folder pick that passes its checks turns
            // them on.
            this.cbxMapType.Enabled = false;
            this.okButton.Enabled = false;
            this.button1.Enabled = false;
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Close();
        }

        // Start skapa pyramider
        private void okButton_Click(object sender, EventArgs e)
        {
            // The cursor is reset in both branches, so an error in creation does not leave the
            // wait cursor on.
            this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            string mapFilePath = this.textboxMapPath.Text.ToString();
            string pyramidFilePath = this.textboxPyramidMapPath.Text.ToString();

            try
            {
                // Only the two folder paths and the database are passed; the dialog stays open
                // afterwards so the import step can follow.
                GisMapCreatePyramid _GisMapCreatePyramid = new GisMapCreatePyramid(mapFilePath, pyramidFilePath, _dbInfo);
                _GisMapCreatePyramid.Create();
                _GisMapCreatePyramid = null;

                this.Cursor = System.Windows.Forms.Cursors.Default;
                System.Windows.Forms.MessageBox.Show("Pyramides created!", "Information",
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                this.Cursor = System.Windows.Forms.Cursors.Default;
                ErrorDialog ed = new ErrorDialog(ex);
                ed.ShowDialog();
            }
        }

        private void btnSelectPathPyramid_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.DialogResult result = this.folderBrowserDialog1.ShowDialog();

            if (result == DialogResult.OK)
            {
                this.textboxPyramidMapPath.Text = this.folderBrowserDialog1.SelectedPath;
                // The pyramid output path alone is not enough; the map folder must already have
                // passed its checks.
                if (this.textboxMapPath.Text.Length > 0 && this._mapFile == true)
                {
                    this.okButton.Enabled = true;
                }
                else
                {
                    this.okButton.Enabled = false;
                }
            }
        }

        // Start importera pyramider
        private void button1_Click(object sender, EventArgs e)
        {
            this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            string MapType = string.Empty;
            // Converts the combo text into the map type name given to the import; any other text
            // leaves MapType empty and it is passed on as is.
            switch (this.cbxPyramidType.Text.ToString())
            {
                case "Road":
                    MapType = "GIS_MAP_ROAD";
                    break;
                case "Terrain":
                    MapType = "GIS_MAP_TERRAIN";
                    break;
                case "Orto":
                    MapType = "GIS_MAP_ORTO";
                    break;
                default:
                    break;
            }
            try
            {
                GisMapImportPyramid _GisMapImportPyramid = new GisMapImportPyramid(this.textboxPyramidPath.Text.ToString(), _dbInfo);
                // PreloadData runs before InsertIntoDatabase, in that order, on one importer
                // instance.
                _GisMapImportPyramid.PreloadData();
                _GisMapImportPyramid.InsertIntoDatabase(MapType);

                this.Cursor = System.Windows.Forms.Cursors.Default;
                System.Windows.Forms.MessageBox.Show("Import succeeded", "Import map", 
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                // Only a successful import closes the dialog with OK; on failure the error is
                // shown and the form stays open.
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            catch (Exception ex)
            {
                ErrorDialog ed = new ErrorDialog(ex);
                ed.ShowDialog();
            }
            this.Cursor = System.Windows.Forms.Cursors.Default;
        }

        private void buttonSelectPyramidPath_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.DialogResult result = this.folderBrowserDialog1.ShowDialog();

            if (result == DialogResult.OK)
            {
                this.textboxPyramidPath.Text = this.folderBrowserDialog1.SelectedPath;
                // Import stays disabled unless the checks below succeed.
                this.button1.Enabled = false;

                System.IO.DirectoryInfo d = new System.IO.DirectoryInfo(this.textboxPyramidPath.Text.ToString());
                System.IO.DirectoryInfo[] level = d.GetDirectories();

                foreach (System.IO.DirectoryInfo dirName in level)
                {
                    // Only an immediate subfolder named exactly "001" is inspected; all other
                    // subfolders are skipped.
                    if (dirName.Name == "001")
                    {
                        System.IO.DirectoryInfo worldFileDirectory = new System.IO.DirectoryInfo(this.textboxPyramidPath.Text.ToString() + System.IO.Path.DirectorySeparatorChar + dirName.Name);
                        // On Windows a three-letter pattern such as *.tfw can also match longer
                        // extensions, and the switch below keeps only a true .tfw.
                        System.IO.FileInfo[] Files = worldFileDirectory.GetFiles("*.tfw");
                        List<string> worldFileList = new List<string>();
                        foreach (System.IO.FileInfo file in Files)
                        {
                            switch (file.Extension.ToLower())
                            {
                                case ".tfw":
                                    worldFileList.Add(file.FullName);
                                    break;
                            }
                        }
                        // With no world file, import stays disabled and the type box keeps its
                        // earlier contents.
                        if (worldFileList.Count == 0)
                        {
                            return;
                        }
                        //Cell size
                        string content = string.Empty;
                        using (System.IO.StreamReader sr = new System.IO.StreamReader(worldFileList[0], Encoding.GetEncoding("ISO-8859-1")))
                        {
                            while (sr.Peek() >= 0)
                            {
                                content = sr.ReadLine();
                                break;
                            }
                        }
                        // Unlike the TryParse path in btnSelectPath_Click, this needs the whole
                        // line to be an integer, so text such as "5.0" raises FormatException out
                        // of the handler.
                        int size = Convert.ToInt32(content);

                        this.cbxPyramidType.Items.Clear();
                        this.cbxPyramidType.Items.Add("Road");
                        this.cbxPyramidType.Items.Add("Terrain");
                        this.cbxPyramidType.Items.Add("Orto");

                        switch (size)
                        {
                            case 5:
                                this.cbxPyramidType.SelectedIndex = 1;
                                break;
                            case 1:
                                this.cbxPyramidType.SelectedIndex = 2;
                                break;
                            case 10:
                                this.cbxPyramidType.SelectedIndex = 0;
                                break;
                        }

                        // The type is fixed by the cell size and cannot be changed; import is
                        // enabled only when the size is 5, 1 or 10 and one of the three items was
                        // selected.
                        this.cbxPyramidType.Enabled = false;
                        this.button1.Enabled = this.cbxPyramidType.SelectedIndex >= 0;
                    }
                }
            }
        }
    }
}
