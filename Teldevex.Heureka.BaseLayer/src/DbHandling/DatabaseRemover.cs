/*
 * Asks the user to confirm that a database should be removed, then deletes it through a context
 * created from its DBInfo on a background worker. A caught HeurekaDBErrorException leaves its
 * message in ErrorMessage, which callers can test with ErrorMessageExists.
 */
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using System.ComponentModel;

namespace Teldevex.Heureka.BaseLayer.DbHandling
{
    public class DatabaseRemover
    {
        /// <summary>
        /// Null until RemoveDb catches an exception or the background deletion fails.
        /// </summary>
        private string _errorMsg;
        public string ErrorMessage => _errorMsg;
        public bool PromptRemove(DBInfo info)
        {
            DialogResult result = MessageBox.Show(Resource1.DatabaseRemover_PromptRemove_Text, Resource1.DatabaseRemover_PromptRemove_Caption,
                                                  MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

            // The && short-circuit means RemoveDb runs only when the user answers Yes.
            return result == DialogResult.Yes && RemoveDb(info);
        }

        public bool ErrorMessageExists()
        {
            return !string.IsNullOrEmpty(_errorMsg);
        }

        /// <summary>
        /// Returns true as soon as the worker is started, before the deletion has finished.
        /// </summary>
        bool RemoveDb(DBInfo info)
        {
            try
            {
                BackgroundWorker removeWorker = new BackgroundWorker();
                removeWorker.DoWork += (a, b) =>
                {
                    using (var db = info.CreateContext())
                    {
                        // EnsureDeleted drops the database if it exists and does nothing
                        // otherwise; the using block disposes the context afterwards.
                        db.Database.EnsureDeleted();
                    }
                };
                // An error of the deletion itself comes here, and its message is kept for ErrorMessage.
                removeWorker.RunWorkerCompleted += (a, b) =>
                {
                    if (b.Error != null)
                    {
                        _errorMsg = b.Error.Message;
                    }
                };

                removeWorker.RunWorkerAsync();
                return true;
            }
            catch (HeurekaDBErrorException ex)
            {
                _errorMsg = ex.Message;
                return false;
            }
        }
    }
}
