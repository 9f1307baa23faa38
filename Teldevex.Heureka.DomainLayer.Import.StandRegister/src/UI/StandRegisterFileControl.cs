/*
 * Lets the user pick a stand register file and fills in a suggested description from its name.
 * Path, Description and Note read and write the text boxes directly, so the control keeps no copy
 * of them. Choosing a file sets the path, derives a description, and then raises FileSelected.
 * When database info was given, that description is made not to clash with those already stored.
 * ValidateInput checks the entered values and warns about the first problem it finds.
 */
using System;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.DbHandling;
using System.IO;
using MultiLang;

namespace Teldevex.Heureka.DomainLayer.Import.StandRegister.UI
{
    public partial class StandRegisterFileControl : UserControl
    {
        public string Path
        {
            get { return _standRegisterPathTextBox.Text; }
            set { _standRegisterPathTextBox.Text = value; }
        }

        public string Description
        {
            get { return _standRegisterDescriptionTextBox.Text; }
            set { _standRegisterDescriptionTextBox.Text = value; }
        }

        public string Note
        {
            get { return _standRegisterNoteTextBox.Text; }
            set { _standRegisterNoteTextBox.Text = value; }
        }

        public event EventHandler FileSelected;

        private readonly DBInfo _dbInfo;
        /// <summary>
        /// Without database info, the suggested description is the bare file name.
        /// </summary>
        public StandRegisterFileControl() : this(null){}

        public StandRegisterFileControl(DBInfo info)
        {
            InitializeComponent();
            _dbInfo = info;
        }

        private void _selectStandRegisterFileButton_Click(object sender, EventArgs e)
        {
            // Cancelling the file dialog leaves the path, the description and the event untouched.
            if (openFileDialog1.ShowDialog() != DialogResult.OK) return;
            _standRegisterPathTextBox.Text = openFileDialog1.FileName;
            var descriptionString = System.IO.Path.GetFileNameWithoutExtension(Path);
            if (descriptionString != null) Description = generateDescriptionText(descriptionString);
            onFileSelected();
        }

        private string generateDescriptionText(string filename)
        {
            // Finds the first description not yet in the StandRegister table by appending a
            // counter, then upper-cases its first letter. For example, with "stands" and "stands
            // 2" stored, the file name "stands" yields "Stands 3".
            if(_dbInfo == null) return filename;
            using (var db = DBFactory.GetDB(_dbInfo))
            {
                db.Open();
                var adapter = db.BuildDbAdapter("select * from StandRegister");
                var hmData = new Teldevex.Heureka.DomainLayer.Forest.DB.dsForest();
                adapter.Fill(hmData);
                var inc = 1;             
                var tmp = filename;
                // Single quotes are doubled because the value sits inside a quoted DataTable
                // filter expression. inc starts at 1, so the first suffix tried is 2.
                while (hmData.StandRegister.Select($"Description = '{tmp.Replace("'", "''")}'").Length != 0)
                {
                    tmp = $"{filename} {++inc}";
                }
                // The length check keeps tmp[0] from failing when the file name without extension
                // is empty.
                return tmp.Length == 0 ? tmp : $"{char.ToUpper(tmp[0])}{tmp.Substring(1)}";
            }
        }

        private void onFileSelected()
        {
            FileSelected?.Invoke(this, EventArgs.Empty);
        }


        /// <summary>
        /// Checks the path, the file's existence and the description's length in that order. It
        /// shows a warning for the first failure only and returns false; true means every check
        /// passed.
        /// </summary>
        public bool ValidateInput()
        {
            if (Path.Length == 0)
            {
                MessageBox.Show(LocalizedStrings.ml_string(90, "Path must be set"), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            if (!File.Exists(Path))
            {
                MessageBox.Show(LocalizedStrings.ml_string(91, "Selected file can not be found.\n\rCheck path and try again."), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            if (Description.Length == 0)
            {
                MessageBox.Show(LocalizedStrings.ml_string(92, "Description for standregister can not be empty."), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            if (Description.Length > 150)
            {
                MessageBox.Show("Description for standregister is too long. Maxlength is 150 characters.", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            return true;
        }
    }
}
