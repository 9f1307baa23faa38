/*
 * Reads the position type code from a site-position row, returning null when the column is null.
 */
namespace Teldevex.Heureka.DomainLayer.Inventory
{
    public class InventorySitePosition
    {
        private InventoryDataSet.InvSitePositionRow _row;

        public InventorySitePosition(InventoryDataSet.InvSitePositionRow row)
        {
            _row = row;
        }
        public int? PositionType
        {
            get
            {
                if (_row.IsPositionTypeCodeNull())
                {
                    return null;
                }
                else
                {
                    return _row.PositionTypeCode;
                }
            }

        }
    }
}
