/*
 * Saves a copy of a price list as the default file through the loaded price list service, asks
 * before replacing an existing default, and then shows the saved file name.
 */
using System;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.Services;

namespace Teldevex.Heureka.DomainLayer.ValueModel.UI
{
    public class PricelistDefaultSaver
    {
        public static void SaveAsDefault(Pricelist p, bool promptOverwrite= true)
        {
            // Without a loaded price list service there is nowhere to save, so the call ends
            // silently.
            if (!ServiceLocator.GetServiceManager().IsServiceLoaded<IPriceListService>())
            {
                return;
            }

            PricelistService svc = ServiceLocator.GetServiceManager().GetService<IPriceListService>() as PricelistService;
            // The default-file methods are called on the concrete PricelistService, so any other
            // implementation ends the call without saving.
            if (svc == null)
            {
                return;
            }
            
            bool DoSave;
            if (promptOverwrite && svc.DefaultPricelistExists())
                DoSave = (MessageBox.Show(Properties.Resources.PricelistDefaultSaver_Overwrite, String.Empty, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes);
            else
                DoSave = true;
            //overwrite if file allready exists, or no file exists
            if (DoSave)
            {
                // The clone, not p, gets the new SerializationPath and is saved.
                Pricelist pl = p.Clone();
                string filename=svc.GetDefaultPricelistFileName();
                pl.SerializationPath = filename;
                pl.Save(filename);
                MessageBox.Show(String.Format(Properties.Resources.PricelistDefaultSaver_Saved + " {0}", filename), Properties.Resources.PricelistDefaultSaver_Save_Complete, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
    }
}
