using System.Windows.Forms;

using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.Support;

namespace Teldevex.Heureka.DomainLayer.ValueModel.UI
{
    public class PricelistDefaultSaver
    {

        #region Methods

        /// <summary>
        /// Save the current pricelist at the default position.
        /// </summary>
        /// <param name="p">The current pricelist.</param>
        /// <param name="promptOverwrite">Ask the user to overwrite the default file if it already exists.</param>
        public static void SaveAsDefault(Pricelist p, bool promptOverwrite = true)
        {
            // Without a loaded price list service there is no default location, so the method
            // returns silently without prompting or saving.
            if (ServiceManager.Instance.IsServiceLoaded<IPriceListService>() == false) return;

            var priceListService = ServiceManager.Instance.GetService<IPriceListService>() as PricelistService;
            // Only the concrete PricelistService offers the default file calls used below; any
            // other implementation also ends the method with nothing saved.
            if (priceListService == null) return;

            bool doWrite;
            // With promptOverwrite false, or no default file yet, the write goes ahead without
            // asking.
            if (promptOverwrite && priceListService.DefaultPricelistExists())
            {
                // Answering No leaves the existing default file untouched and skips the
                // confirmation message.
                doWrite = MessageBox.Show(
                    Properties.Resources.PricelistDefaultSaver_Overwrite, "",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
            }
            else
            {
                doWrite = true;
            }

            if (doWrite)
            {
                var c = p.Clone();

                string path = priceListService.GetDefaultPricelistFileName();

                // Note! The clone operation does not set the SerializationPath -> we must do that to be able
                // to save the pricelist with the default path. Also note that we must clone the pricelist to
                // not add the SerializationPath-property to the current/main pricelist.
                c.SerializationPath = path;
                c.Save(path);

                // The confirmation appends the full default file path to the saved text.
                MessageBox.Show(
                    string.Format(Properties.Resources.PricelistDefaultSaver_Saved + " {0}", path),
                    Properties.Resources.PricelistDefaultSaver_Save_Complete,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
            }

        }

        #endregion

    }
}
