/*
 * Dialog that creates one new root forest area from a typed description and a chosen sampling
 * type, and saves it to the forest database. The load handler fills the sampling list. The OK
 * handler builds the entity and saves it in its own context. The caller reads AreaGuid after the
 * dialog returns OK.
 */
#pragma warning disable CS1591
#pragma warning disable SA1601

using System;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.Database.ForestDb;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.Import.UI;

public partial class AreaCreatorControl : HeurekaForm
{
    public AreaCreatorControl()
    {
        InitializeComponent();
    }

    /// <summary>
    /// OK saves through this connection info, and the parameterless constructor leaves it unset.
    /// </summary>
    public AreaCreatorControl(DBInfo dbInfo)
    {
        this._dbInfo = dbInfo;
        this.InitializeComponent();
    }

    /// <summary>
    /// The forest database connection info
    /// </summary>
    DBInfo _dbInfo;

    /// <summary>
    /// The newly created area guid
    /// </summary>
    Guid _areaGuid;

    /// <summary>
    /// Gets the newly created area guid
    /// </summary>
    public Guid AreaGuid => this._areaGuid;

    private void AreaCreatorControl_Load(object sender, EventArgs e)
    {
        samplingTypeComboBox.Items.Clear();

        // The list holds SamplingType names rather than values and leaves out Undefined. The OK
        // handler parses the chosen name back into the enum.
        foreach (string iut in Enum.GetNames(typeof(SamplingType)))
        {
            if (iut != "Undefined")
            {
                samplingTypeComboBox.Items.Add(iut);
            }
        }

        // Preselects the second remaining name, so at least two names other than Undefined must
        // exist.
        samplingTypeComboBox.SelectedIndex = 1;
    }
    /// <summary>
    /// Handles data saving to database
    /// </summary>
    private void okButton_Click(object sender, System.EventArgs e)
    {
        using (ForestDbContext context = _dbInfo.CreateForestContext())
        {
            try
            {
                // The area has no parent, and its sampling type is stored as the integer value of
                // the parsed enum name.
                AreaEntity newArea = createArea(descriptionTextBox.Text, null, Convert.ToInt32(Enum.Parse(typeof(SamplingType), samplingTypeComboBox.SelectedItem.ToString())));
                // The guid is kept before saving, so after a failed save AreaGuid holds a guid
                // that was never stored.
                _areaGuid = newArea.AreaGuid;
                context.Areas.Add(newArea);
                context.SaveChanges();
                this.DialogResult = DialogResult.OK;
                Close();
                return;
            }
            catch (Exception ex)
            {
                // After a failure the dialog stays open, and the user can retry or cancel.
                MessageBox.Show("Area could not be saved to database. Reason: " + ex.Message, "Insert area failed", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
    }

    /// <summary>
    /// Creates the area entity.
    /// </summary>
    /// <param name="description">The description.</param>
    /// <param name="parentAreaGuid">The parent area guid.</param>
    /// <param name="selectedSamplingType">Type of the selected sampling.</param>
    /// <returns>Returns the created area entry</returns>
    private static AreaEntity createArea(string description, Guid? parentAreaGuid, int selectedSamplingType)
    {
        try
        {
            // Marks the area as a root created by the plan treatment proposals import, which is
            // the same source CopyAreaDialog filters on. It also records the local creation time
            // and the Windows user name.
            return new AreaEntity()
            {
                AreaGuid = Guid.NewGuid(),
                Description = description,
                ParentAreaGuid = parentAreaGuid,
                ImportSource = (int)ImportSourceType.Manual,
                HasInventoryYears = false,
                IsRoot = true,
                SamplingType = selectedSamplingType,
                CreatedDate = DateTime.Now,
                CreatedBy = Environment.UserName
            };
        }
        catch (Exception ex)
        {
            throw new InvalidOperationException("Error inserting data into table Area", ex);
        }
    }

    private void cancelButton_Click(object sender, System.EventArgs e)
    {
        this.DialogResult = DialogResult.Cancel;
        this.Close();
    }
}
