/*
 * Asks the user to confirm, then drops a database on a background worker and keeps any failure
 * message for callers to read through ErrorMessage. PromptRemove shows the dialog and calls
 * RemoveDb only on OK. RemoveDb starts the worker and returns at once, so ErrorMessage can change
 * after it has returned.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace Teldevex.Heureka.BaseLayer.DbHandling {
    public class DatabaseRemover {
        /// <summary>
        /// Holds the message of the most recent failure; it is only ever assigned on failure and is
        /// never cleared here.
        /// </summary>
        private string _errorMsg;

        public string ErrorMessage {
            get { return _errorMsg; }
        }

        public bool PromptRemove(DBInfo info)
        {
            DialogResult result = MessageBox.Show(Resource1.DatabaseRemover_PromptRemove_Text, Resource1.DatabaseRemover_PromptRemove_Caption,
                MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
            // The && short-circuits, so Cancel returns false without touching the database.
            return (result == DialogResult.OK && RemoveDb(info));
        }

        public bool ErrorMessageExists() {
            return !String.IsNullOrEmpty(_errorMsg);
        }

        private bool RemoveDb(DBInfo info) {
            try {
                BackgroundWorker backgroundWorker = new BackgroundWorker();
				// The drop runs on a background thread; its exceptions go to RunWorkerCompleted,
				// which keeps their message for ErrorMessage; they never reach the catch below.
				backgroundWorker.DoWork += new DoWorkEventHandler(delegate(object o, DoWorkEventArgs args){
                    using (var db = DBFactory.GetDB(info)) {
						db.DropDatabase();
					}
				});
				backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(delegate(object o, RunWorkerCompletedEventArgs args){
					if (args.Error != null) {
						_errorMsg = args.Error.Message;
					}
				});
				backgroundWorker.RunWorkerAsync();
				// True means the drop was started, not that it finished; a later failure shows
				// only through ErrorMessage.
				return true;
            }
            catch (HeurekaDBErrorException ex) {
                _errorMsg = ex.Message;
                return false;
            }
            
        } 
    }
}
