/*
 * The import habitat data dialog ImportHabitatDataCommand opens (new, written from the command):
 * the habitat data files to import (dBase tables, HabitatDataImporter's format), chosen or typed,
 * separated by ';'. Import closes it with DoImport set and the files as ImportItems.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.HabitatModel.UI
{
    public class ImportHabitatDialog : HeurekaForm
    {
        private readonly TextBox _filesTextBox = new TextBox { Dock = DockStyle.Top };

        public ImportHabitatDialog(ResultType resultType, HabitatDataImporter importer)
        {
            Text = "Import habitat data (" + resultType + ")";
            var browseButton = new Button { Text = "Browse...", Dock = DockStyle.Top };
            browseButton.Click += (s, e) =>
            {
                using var dialog = new OpenFileDialog { Filter = "dBase files (*.dbf)|*.dbf", Multiselect = true };
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    _filesTextBox.Text = string.Join(";", dialog.FileNames);
            };
            var importButton = new Button { Text = "Import", Dock = DockStyle.Bottom };
            importButton.Click += (s, e) =>
            {
                ImportItems = _filesTextBox.Text.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(f => f.Trim()).ToList();
                DoImport = ImportItems.Count > 0;
                Close();
            };
            Controls.Add(browseButton);
            Controls.Add(_filesTextBox);
            Controls.Add(importButton);
            Height = 140;
        }

        public bool DoImport { get; private set; }

        public IList<string> ImportItems { get; private set; } = new List<string>();
    }
}
