/*
 * The part of the forest database reader that the database dialogs use before any forest is read:
 * the tables a forest database must hold, and the check that a database has them.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Teldevex.Heureka.BaseLayer.Database.ForestDb;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    public partial class ForestManager
    {
        /// <summary>
        /// The tables a database must hold to be used as a forest database.
        /// </summary>
        public static readonly string[] RequiredTables =
            { "Area", "TreatmentUnit", "StandObject", "StandRegister", "ReferenceUnit", "Cell", "Tree" };

        /// <summary>
        /// True when the database can be opened and has every table of RequiredTables.
        /// </summary>
        public static bool IsValidForestDb(DBInfo db)
        {
            try
            {
                using var context = db.CreateForestContext();
                var connection = context.Database.GetDbConnection();
                context.Database.OpenConnection();
                try
                {
                    foreach (var table in RequiredTables)
                    {
                        using var command = connection.CreateCommand();
                        command.CommandText = "SELECT COUNT(*) FROM " + table + " WHERE 1 = 0";
                        command.ExecuteScalar();
                    }
                }
                finally
                {
                    context.Database.CloseConnection();
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
