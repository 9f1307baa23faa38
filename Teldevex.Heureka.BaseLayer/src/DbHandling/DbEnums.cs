/*
 * Lists database permissions, database engine kinds, and whether a database holds forest data or
 * results. The last two enums begin with an unset member at zero, so a default value reads as
 * unset.
 */
using Teldevex.Heureka.BaseLayer.Utilities;
using System.Data.Common;

namespace Teldevex.Heureka.BaseLayer.DbHandling
{
    public enum DBPermission
    {
        SELECT,
        UPDATE,
        INSERT,
        DELETE,
        EXECUTE,
        ALTER,
        ALTER_SETTINGS,
        CREATE_DATABASE,
        DROP
    }

    public enum DBType
    {
        Undefined,
        SqlServer
    }   

    public enum HeurekaDBType
    {
        NotSpecified,
        ForestDatabase,
        ResultDatabase
    }
}
