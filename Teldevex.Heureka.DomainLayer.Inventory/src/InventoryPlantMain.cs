/*
 * Wraps a typed InvPlantMainRow and reads the plant's id, height and stem count directly from it.
 * The species code is cast between the row's integer column and the SpeciesCode enum, and the
 * setter writes the change through to the row.
 */
#region Using directives


using Teldevex.Heureka.DomainLayer.CommonForestModels;

#endregion

namespace Teldevex.Heureka.DomainLayer.Inventory
{
    public class InventoryPlantMain
    {
        private InventoryDataSet.InvPlantMainRow _row;

        public InventoryPlantMain(InventoryDataSet.InvPlantMainRow row)
        {
            _row = row;
        }

        public SpeciesCode SpeciesCode
        {
            get { return (SpeciesCode)_row.SpeciesCode; }
            set { _row.SpeciesCode = (int)value; }
        }

        public int PlantId
        {
            get { return _row.PlantId; }
        }

        public float? Height
        {
            get
            {
                // Reading a null typed column throws, so the row's null flag is checked first and
                // turned into a null height.
                if (_row.IsHeightNull())
                    return null;
                return _row.Height;
            }
        }

        public float Stems
        {
            get { return _row.Stems; }
        }
    }
}
