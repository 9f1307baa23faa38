/*
 * Works out which text encoding an import file uses. GetEncoding first checks the file's opening
 * bytes for a byte-order mark. Without one, it reads the file as ISO-8859-1 line by line, and at
 * the first line holding a character at or above 128 it shows this dialog. The user can then pick
 * an entry from the fixed table, keep the default or cancel. On load the combo box is bound to
 * that table, and its selection handler stores the chosen encoding in a field that openInUiThread
 * reads back once ShowDialog returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.DomainLayer.Import.StandRegister.UI;

namespace Teldevex.Heureka.DomainLayer.Import.StandRegister.UI
{
    public partial class SelectEncodingControl : HeurekaForm
    {
        /// <summary>
        /// Holds the encoding last chosen in the combo box; openInUiThread reads it after the
        /// dialog closes.
        /// </summary>
        private Encoding _encoding;
        private const string DefaultEncodingKey = "ISO-8859-1";

        /// <summary>
        /// Lists every encoding the dialog offers, keyed by the name shown in the combo box. The
        /// byte-order-mark checks also look up their results here by key, so renaming a key means
        /// changing those lookups too.
        /// </summary>
        static readonly Dictionary<string, Encoding> EncodingTypesDict = new Dictionary<string, Encoding> {
            { DefaultEncodingKey, Encoding.GetEncoding("iso-8859-1") },
            { "UTF-7",  Encoding.UTF7},
            { "UTF-8", Encoding.UTF8},
            { "UTF-16LE", Encoding.Unicode},
            { "UTF-16BE", Encoding.BigEndianUnicode},
            { "UTF-32LE", Encoding.UTF32},
            { "UTF-32BE", new UTF32Encoding(true, true)},
            { "MS-DOS", Encoding.GetEncoding(850)}
        };

        public SelectEncodingControl()
        {
            InitializeComponent();
        }

        public static Encoding DefaultEncoding => EncodingTypesDict[DefaultEncodingKey];

        /// <summary>
        /// Returns the encoding from the byte-order mark if there is one, else the encoding the
        /// user picks in this dialog, else ISO-8859-1. Null only when the user cancels. The dialog
        /// is made only to be shown, on the thread of the window it shows over: an import reads its
        /// file on a worker thread, and a form made there measures its text beside the window
        /// thread, which libgdiplus does not survive.
        /// </summary>
        public static Encoding GetEncoding(string filePath)
        {
            //first try to read with bom
            var encodingFromBom = getEncodingFromBom(filePath);
            if (encodingFromBom != null) return encodingFromBom;
            // Decoding as ISO-8859-1 maps each byte to the character of the same value, so a
            // character at or above 128 marks exactly where the file holds a non-ASCII byte.
            using (var defaultEncoding = new StreamReader(filePath, EncodingTypesDict[DefaultEncodingKey]))
            {
                while (!defaultEncoding.EndOfStream)
                {
                    var line = defaultEncoding.ReadLine();
                    if (line == null) continue;
                    // Plain ASCII lines never raise the dialog, so a file made only of them falls
                    // through to the default at the end.
                    if (!line.Any(c => c >= 128)) continue;
                    var disaplayResult = openInUiThread(out var picked);
                    if (disaplayResult == DialogResult.OK)
                    {
                        // The dialog's _encoding is set by the combo box selection handler.
                        return picked;
                    }
                    else if (disaplayResult == DialogResult.Yes)
                    {
                        return EncodingTypesDict[DefaultEncodingKey];
                    }
                    else if (disaplayResult == DialogResult.Cancel)
                    {
                        // Cancel returns null rather than any encoding, so callers must test for
                        // it.
                        return null;
                    }
                }
            }
            return EncodingTypesDict[DefaultEncodingKey];
        }

        /// <summary>
        /// When any form is open, Invoke runs the lambda on that form's thread and blocks until
        /// ShowDialog returns, so dialog is assigned before it is read below. With no open form,
        /// the dialog is shown on the calling thread.
        /// </summary>
        private static DialogResult openInUiThread(out Encoding picked)
        {
            SelectEncodingControl dialog = null;
            Func<DialogResult> showDialog = () => (dialog = new SelectEncodingControl()).ShowDialog();
            var firstForm = Application.OpenForms.Cast<Form>().FirstOrDefault();
            var result = firstForm != null ? (DialogResult)firstForm.Invoke(showDialog) : showDialog();
            picked = dialog._encoding;
            return result;
        } 

        /// <summary>
        /// Reads up to the first four bytes and compares them with known byte-order marks,
        /// returning null when none match.
        /// </summary>
        private static Encoding getEncodingFromBom(string filePath)
        {
            var bomBuffer = new byte[4];
            using (var file = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                file.Read(bomBuffer, 0, 4);

            // The four-byte UTF-32LE mark is tested before the two-byte UTF-16LE one because both
            // start with FF FE. In the other order, a UTF-32LE file would be taken as UTF-16LE.
            if (bomBuffer[0] == 0xff && bomBuffer[1] == 0xfe && bomBuffer[2] == 0 && bomBuffer[3] == 0) //UTF-32LE
                return EncodingTypesDict["UTF-32LE"];
            if (bomBuffer[0] == 0 && bomBuffer[1] == 0 && bomBuffer[2] == 0xfe && bomBuffer[3] == 0xff) //UTF-32BE
                return EncodingTypesDict["UTF-32BE"];
            if (bomBuffer[0] == 0x2b && bomBuffer[1] == 0x2f && bomBuffer[2] == 0x76) //UTF-7                                                                                                    
                return EncodingTypesDict["UTF-7"];
            if (bomBuffer[0] == 0xef && bomBuffer[1] == 0xbb && bomBuffer[2] == 0xbf) //UTF-8                                                                                            
                return EncodingTypesDict["UTF-8"];
            if (bomBuffer[0] == 0xff && bomBuffer[1] == 0xfe) //UTF-16LE                                                                                                                 
                return EncodingTypesDict["UTF-16LE"];
            if (bomBuffer[0] == 0xfe && bomBuffer[1] == 0xff) //UTF-16BE                                                                                                                 
                return EncodingTypesDict["UTF-16BE"];
            return null;
        }       

        private void _encoderComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Binding the dictionary through a BindingSource makes each item a KeyValuePair, so
            // this cast holds while EncodingTypesDict is the data source.
            _encoding = ((KeyValuePair<string, Encoding>)_encoderComboBox.SelectedItem).Value;
        }

        private void SelectEncodingControl_Load(object sender, EventArgs e)
        {
            Text = Application.ProductName;
            _encoderComboBox.DataSource = new BindingSource(EncodingTypesDict, null);
            _encoderComboBox.DisplayMember = "Key";
            _encoderComboBox.ValueMember = "Value";
        }
    }
}
