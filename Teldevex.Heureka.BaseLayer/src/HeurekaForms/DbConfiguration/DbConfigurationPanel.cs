/*
 * Defines an abstract Windows Forms panel for choosing and checking a database connection.
 * Subclasses supply the connection string, provider and database type. The base class turns these
 * into a provider-specific validator and into keys for the "Recent Databases" configuration store.
 * The file also holds a combo box that raises OnExpand when it receives a particular window
 * message.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.Database.Common;
using Teldevex.Heureka.BaseLayer.Database.ConnectionValidation;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms.DbConfiguration
{
    [DesignTimeVisible(false)]
    public abstract class DbConfigurationPanel : UserControl {
        #region *** Events ***
        public abstract event EventHandler DatabaseStatusChanged;
        public abstract event EventHandler<int> ValidationProgressChanged;
        #endregion

        #region *** Properties ***
        public abstract DbConfigurationMode DbConfigurationMode { get; set; }
        public abstract DbProvider ConnectionProvider { get; }
        public abstract string ConnectionString { get; }
        public abstract DatabaseType DatabaseType { get; set; }
        public abstract string LastDbValidationError { get; protected set; }
        public abstract DbHandling.DBInfo SelectedDb { get; }
        public abstract bool DatabaseIsValid { get; }
        #endregion

        #region *** Enums ***
        public enum ConnectionStatus
        {
            Unvalidated,
            Invalid,
            NameError,
            ValidButNotFound,
            Valid
        }
        #endregion

        #region *** Methods ***
        public abstract void SetConnection(string connectionString, DatabaseType databaseType);
        public abstract void SetConnection(string connectionString);
        public abstract void SetRequiredTables(bool canBeEmpty, params string[] requiredTables);
        public abstract void UpdatePanel();

        public abstract bool ConnectionIsValid();
        public bool DbExists()
        {
            ConnectionValidator validator = GetValidator(ConnectionString);
            // The && short-circuits, so Exists is only queried once the connection itself has
            // passed validation.
            return validator.IsConnectionValid(false) && validator.Exists();
        }
        public abstract bool CanCreateDb();

        /// <summary>
        /// The validator is chosen from the subclass's ConnectionProvider, while the connection
        /// string passed in may differ from the panel's current ConnectionString.
        /// </summary>
        protected ConnectionValidator GetValidator(string connectionString)
        {
            switch (ConnectionProvider)
            {
                case DbProvider.MsSql:
                    return new SqlServerConnectionValidator(connectionString);

                case DbProvider.PostgreSQL:
                    return new PostgresConnectionValidator(connectionString);

                case DbProvider.SQLite:
                    return new SqliteConnectionValidator(connectionString);

                default:
                    // Any provider other than the three handled here throws instead of returning a
                    // validator.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// The key joins a fixed prefix, the database type name, the provider name and the index.
        /// For example, provider SQLite and i = 2 give "RecentDb" + type name + "SQLite2", so
        /// recent lists stay separate per type and provider.
        /// </summary>
        protected string GetDatabaseStoreId(int i)
        {
            StringBuilder storeId = new StringBuilder("RecentDb");
            storeId.Append(DatabaseType.ToString());
            storeId.Append(ConnectionProvider.ToString());
            storeId.Append(i.ToString());
            return storeId.ToString();
        }

        protected string GetDatabaseFromStore(int i)
        {
            // Reads slot i of the recent-database list, with an empty string passed as the
            // fallback value.
            return Teldevex.Heureka.BaseLayer.ConfigurationHandling.Configuration.Instance.GetStore("Recent Databases").GetString(GetDatabaseStoreId(i), "");
        }
        #endregion

        #region *** Controls ***
        public class ExpandoComboBox : ComboBox
        {
            #region *** Constants ***
            const int MSG = 513;
            const int WParam = 1;
            #endregion

            #region *** Events ***
            public event EventHandler<EventArgs>? OnExpand;
            #endregion

            #region *** Methods ***
            /// <summary>
            /// Three conditions must all hold: the message id equals MSG, WParam equals 1, and the
            /// top bit of LParam is clear. OnExpand fires before base.WndProc, so subscribers run
            /// before the combo box handles the message itself.
            /// </summary>
            protected override void WndProc(ref Message m)
            {
                bool isMessage1 = m.Msg == MSG;
                bool isWParam1  = m.WParam.ToInt32() == WParam;

                // long.MinValue has only the sign bit set, so this is true exactly when LParam is
                // non-negative. For example, LParam 0x10 gives true, and any value with the top
                // bit set gives false.
                bool mouseNotDown = (m.LParam.ToInt64() & long.MinValue) == 0;

                if(isMessage1 && isWParam1 && mouseNotDown)
                    OnExpand?.Invoke(this, EventArgs.Empty);
            
                base.WndProc(ref m);
            }
            #endregion
        }
        #endregion
    }
}
