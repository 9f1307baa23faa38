/*
 * Asks a database handle, built from the given connection info, whether its user holds one
 * permission.
 */
namespace Teldevex.Heureka.BaseLayer.DbHandling
{
    public static class PermissionChecker
    {
        public static bool HasPermission(DBInfo dbInfo, DBPermission permission)
        {
            // The using block disposes the handle once the answer is returned, even if the check
            // throws.
            using (var db = DBFactory.GetDB(dbInfo, null))
            {
                return db.UserHasPermission(permission);
            }
        }
    }
}
