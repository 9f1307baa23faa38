using Teldevex.Heureka.BaseLayer.Utilities;
using System.Data.Common;

namespace Teldevex.Heureka.BaseLayer.DbHandling
{
    /// <summary>
    /// Permissions checked against a database login; ServerSettings and CreateDatabase apply to the
    /// server.
    /// </summary>
    public enum DBPermission
    {
        Select,
        Update,
        Insert,
        Delete,
        Execute,
        Alter,
        ServerSettings,
        CreateDatabase
    }

    public enum DBType
    {
        Undefined,
        SqlServer
    }   

    /// <summary>
    /// Tells forest data databases apart from result databases.
    /// </summary>
    public enum HeurekaDBType
    {
        NotSpecified,
        ForestDatabase,
        ResultDatabase
    }
}
