/*
 * Edits a breeding specification through one combo box and one grid. Setting BreedingSpecification
 * picks the breeding type from the first distribution entry and binds the grid to that
 * specification's increased-production list. Getting it builds a new specification from the combo
 * choice and that same bound list. The getter reads the list the setter bound, so the setter has
 * to run first.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.ProductionModel;
using Teldevex.Heureka.DomainLayer.ProductionModel.YoungStand;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration;
using BreedingDistribution = Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration.BreedingDistribution;
using Teldevex.Heureka.DomainLayer.ValueModel;
using Teldevex.Heureka.BaseLayer;

namespace Teldevex.Heureka.DomainLayer.StandVis.TreatmentHandling.UI
{
  public partial class BreedingSettingsDialog : BaseLayer.HeurekaForms.HeurekaForm
  {
    [TypeConverter(typeof(BreedingTypeConverter))]
    private enum BreedingType { ProvenanceGain, HighGeneticGain }

    private class BreedingTypeConverter : ResourceEnumConverter
    {
      public BreedingTypeConverter()
        : base(typeof(BreedingType), Properties.Resources.ResourceManager)
        { }
    }

    public BreedingSpecification BreedingSpecification
    {
      get { return getSpecification(); }
      set { updateControls(value); }
    }

    public BreedingSettingsDialog()
    {
      InitializeComponent();

      // The cast in getSpecification expects SelectedValue to hold a BreedingType, so the combo
      // box must be filled with the enum's values here.
      EnumNameValueItem<BreedingType>.SetupComboBoxColumnWithType(_breedingTypeComboBox); 
    }

    private void updateControls(BreedingSpecification specification)
    {
      // Only the first distribution entry is read, so the list needs at least one entry. A tie
      // (for example 50/50) selects ProvenanceGain because the test is >=.
      bool provenanceBreeding = specification.BreedingDistribution[0].ProvenanceGain >= specification.BreedingDistribution[0].HighGeneticGain;
      _breedingTypeComboBox.SelectedValue = provenanceBreeding ? BreedingType.ProvenanceGain : BreedingType.HighGeneticGain;
      
      bindIncreasedProduction(specification);

    }

    private System.ComponentModel.BindingList<BreedingIncreasedProduction> _increase; //se till att den inte försvinner bort med GCn!!
    private void bindIncreasedProduction(BreedingSpecification specification)
    {
      // Without this the grid would also add generated columns beside the single Increase column.
      // Clearing first stops columns from piling up when the property is set again.
      _increaseDataGridView.AutoGenerateColumns = false;
      _increaseDataGridView.Columns.Clear();
      
      // The field keeps the bound list, so grid edits land in it, and getSpecification copies from
      // it.
      _increase = specification.IncreasedProductionAsBindingList();
      _increaseDataGridView.DataSource = _increase;

      _increaseDataGridView.TopLeftHeaderCell.Value = Properties.Resources.BreedingSettingsDialog_Years;

      var increaseColumn = new DataGridViewTextBoxColumn();
      increaseColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
      increaseColumn.DataPropertyName = "Increase";
      increaseColumn.HeaderText = "";
      increaseColumn.ReadOnly = false;
      _increaseDataGridView.Columns.Add(increaseColumn);
    }

    private BreedingSpecification getSpecification()
    {
      //this implementation omits all other settings such as mixtures since there is not UI support for it (and bt intelligence)

      BreedingSpecification bs = new BreedingSpecification(SpeciesGroupCode.Unknown);
      // The choice is all-or-nothing: the selected type gets 100 and the other gets 0, whatever
      // shares the original specification had.
      BreedingDistribution bd = new BreedingDistribution();
      bd.ProvenanceGain = 0; bd.HighGeneticGain = 0;
      if ((BreedingType)_breedingTypeComboBox.SelectedValue == BreedingType.ProvenanceGain)
      {
        bd.ProvenanceGain = 100;
      }
      else
      {
        bd.HighGeneticGain = 100;
      }
      bs.BreedingDistribution.Clear(); bs.BreedingDistribution.Add(bd);

      bs.BreedingIncreasedProduction.Clear();
      foreach (BreedingIncreasedProduction bip in _increase)
      {
        // Each returned entry is a new object built from the bound row, so the returned
        // specification does not hold the grid's own instances.
        bs.BreedingIncreasedProduction.Add(new BreedingIncreasedProduction(bip));
      }

      return bs;
    }

    /// <summary>
    /// Row headers label ten-year bands from the row index: row 0 gets "0-9" and row 2 gets
    /// "20-29". Every row is relabelled on each add because the label depends only on position.
    /// </summary>
    private void _increaseDataGridView_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
    {
      for (int i=0; i < _increaseDataGridView.Rows.Count; i++)
      {
        int age1 = i * 10;
        int age2 = age1 + 9;
        _increaseDataGridView.Rows[i].HeaderCell.Value = age1 + "-" + age2;
      }
    }
  }
}
