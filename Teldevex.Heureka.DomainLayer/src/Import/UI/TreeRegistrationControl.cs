/*
 * Keeps the fields of a tree and site registration panel consistent with each other as the user
 * edits them. Typed east and north values are parsed, converted to SWEREF99 TM when the coordinate
 * check calls for it, and used to select climate and county codes and to fill in a rounded
 * latitude, both while typing and on validation. The peat checkbox and the texture combo box
 * update each other, and each handler detaches the other's handler while it writes, so the pair
 * does not re-trigger in a loop. A grid click handler undoes the breeding tick on rows whose
 * origin does not allow it. A radio handler swaps the maturity combo box between two enum types
 * and carries the selection across.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Microsoft.EntityFrameworkCore;
using Teldevex.Heureka.BaseLayer.Database.ForestDb;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Properties;
using Teldevex.Heureka.DomainLayer.Import;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.BaseLayer.Geometry2d;
using Teldevex.Heureka.BaseLayer.GIS;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.DomainLayer.GIS;

namespace Teldevex.Heureka.DomainLayer.Import.UI
{
    public partial class TreeRegistrationControl : UserControl
    {
        #region Main handling

        #region Various

        private void dataGridView1_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0)
            {
                //This is the header.
                return;
            }
            if (e.ColumnIndex == _breededColumn.Index) //checks if we are at the correct column
            {
                // A row with no origin yet counts as not allowed, so the tick is undone until an
                // allowed origin is chosen.
                if (dataGridView1[_treeOriginColumn.Index, e.RowIndex].Value == null ||
                    !TreeOriginHelper.BreededAllowed((TreeOrigin?)value(dataGridView1[_treeOriginColumn.Index, e.RowIndex])))
                {
                    dataGridView1[_breededColumn.Index, e.RowIndex].Value = false;
                    // EndEdit commits the forced false, so the cell's pending checkbox edit does
                    // not keep showing the tick.
                    dataGridView1.EndEdit();
                }
            }
        }
        #endregion

        private void _gpsEastNumEdit_TextChanged(object sender, EventArgs e)
        {
            updateCoordData();
        }

        private void _gpsNorthNumEdit_TextChanged(object sender, EventArgs e)
        {
            updateCoordData();
        }

        /// <summary>
        /// Runs on every keystroke and again on validation, and nothing changes unless both fields
        /// parse.
        /// </summary>
        private void updateCoordData()
        {
            double x, y;
            // AllowDecimalPoint alone rejects signs, exponents and group separators, so input such
            // as "-1" fails and the fields stay as they were; the decimal mark follows the current
            // culture.
            if (Double.TryParse(_gpsEastNumEdit.Text, NumberStyles.AllowDecimalPoint, NumberFormatInfo.CurrentInfo,
                    out x) &&
                Double.TryParse(_gpsNorthNumEdit.Text, NumberStyles.AllowDecimalPoint, NumberFormatInfo.CurrentInfo,
                    out y))
            {
                var cs = CoordinateTransformer.CheckCoordinateSystemRt90orSweref(new System.Drawing.PointF((float)x, (float)y));

                //conversion needed!
                if (CoordinateSystemType.Rt90.Equals(cs))
                {
                    // The lookups and the latitude formula below take SWEREF99 TM, so values
                    // judged to be in the other system are converted first.
                    var sweref = GISHelpers.Sweref99TMFromRT9025gonV(new System.Drawing.PointF((float)x, (float)y));
                    x = sweref.X;
                    y = sweref.Y;
                }
                //Fetches the climate and county code
                ClimateCode? cc = _coordinateConverter.GetClimateCode(x, y);
                CountyCode? coc = _coordinateConverter.GetCountyCode(x, y);

                // A point that gives no code yields null, and the previous selection is then left
                // in place.
                if (cc.HasValue)
                {
                    _climateCodeEnumComboBox.SelectedValue = cc.Value;
                }
                if (coc.HasValue)
                {
                    _countyEnumComboBox.SelectedValue = coc.Value;
                }

                // Rounded to one decimal and formatted with the current culture, so for example
                // 63.87 shows as 63.9.
                _latitudeNumEdit.Text = Math.Round(GISHelpers.LatitudeFromSweref99TMCoordinate(x, y), 1).ToString();
            }
        }

        #endregion

        #region Validation

        private void _gpsEastNumEdit_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            updateCoordData();
        }

        private void _gpsNorthNumEdit_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            updateCoordData();
        }

        private void _peatCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Detaching the texture handler stops the change below from writing back to the
            // checkbox; unchecking peat leaves the texture as it was.
            _textureCodeEnumComboBox.SelectedIndexChanged -=
                new EventHandler(_textureCodeEnumComboBox_SelectedIndexChanged);
            if (_peatCheckBox.Checked)
            {
                _textureCodeEnumComboBox.SelectedValue = TextureType.Peat;
            }
            _textureCodeEnumComboBox.SelectedIndexChanged +=
                new EventHandler(_textureCodeEnumComboBox_SelectedIndexChanged);
        }

        private void _textureCodeEnumComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            _peatCheckBox.CheckedChanged -= new EventHandler(_peatCheckBox_CheckedChanged);
            // Any texture other than peat clears the checkbox; the peat handler is detached
            // meanwhile, so setting Checked does not re-enter it.
            _peatCheckBox.Checked = ((TextureType)_textureCodeEnumComboBox.SelectedValue == TextureType.Peat);
            _peatCheckBox.CheckedChanged += new EventHandler(_peatCheckBox_CheckedChanged);
        }
        #endregion



        private void _maturityClassTypeSKS_CheckedChanged(object sender, EventArgs e)
        {
            updateMaturityClassEnumType();
        }

        private void updateMaturityClassEnumType()
        {
            // Taken before the enum type is swapped; the old position is then cast to the old enum
            // and converted to the matching class of the new system.
            int selectedIndex = _maturityClassEnumComboBox.SelectedIndex;
            // The type check makes a repeated call with no change of system do nothing.
            if (_maturityClassTypeNFI.Checked && _maturityClassEnumComboBox.EnumType != typeof(MaturityClassRISType))
            {
                _maturityClassEnumComboBox.EnumType = typeof(MaturityClassRISType);
                // An index of -1 means nothing was selected, so no value is carried over.
                if (selectedIndex >= 0)
                {
                    _maturityClassEnumComboBox.SelectedValue = MaturityClassConverter.GetMaturityClassRISType((MaturityClassSKSType)selectedIndex);
                }
            }
            else if (_maturityClassTypeSKS.Checked && _maturityClassEnumComboBox.EnumType != typeof(MaturityClassSKSType))
            {
                _maturityClassEnumComboBox.EnumType = typeof(MaturityClassSKSType);
                if (selectedIndex >= 0)
                {
                    _maturityClassEnumComboBox.SelectedValue = MaturityClassConverter.GetMaturityClassSKSType((MaturityClassRISType)selectedIndex);
                }
            }
        }

        #region Registration

        /// <summary>
        /// The analysis area of the project; its forest database holds the registered plots.
        /// </summary>
        private readonly AnalysisArea _analysisArea;
        /// <summary>
        /// Told the treatment unit whose plots were changed, so the project's views can refresh.
        /// </summary>
        private readonly Action<Guid?> _treatmentUnitChanged;
        private DBInfo _dbInfo;
        private CoordinateConverter _coordinateConverter;

        /// <summary>
        /// Registers plots and their trees by hand in the forest database of the project's
        /// analysis area, under area nodes of import source Manual.
        /// </summary>
        public TreeRegistrationControl(Project project, Action<Guid?> treatmentUnitChanged)
        {
            InitializeComponent();
            _analysisArea = project.GetItem<AnalysisArea>();
            _treatmentUnitChanged = treatmentUnitChanged;
            _dbInfo = _analysisArea.ForestDb;
            _coordinateConverter = new CoordinateConverter(_dbInfo);
            _analysisArea.ItemChanged += analysisArea_ItemChanged;
        }

        private Guid? selectedTreatmentUnit => _treatmentUnitComboBox.SelectedValue as Guid?;

        private Guid? selectedCell => _plotComboBox.SelectedValue as Guid?;

        private void stopListenForDbChanges()
        {
            if (_analysisArea != null)
            {
                _analysisArea.ItemChanged -= analysisArea_ItemChanged;
            }
        }

        /// <summary>
        /// Another forest database chosen for the analysis area: its area nodes are shown.
        /// </summary>
        private void analysisArea_ItemChanged(object sender, EventArgs e)
        {
            if (!ReferenceEquals(_dbInfo, _analysisArea.ForestDb))
            {
                _dbInfo = _analysisArea.ForestDb;
                _coordinateConverter = new CoordinateConverter(_dbInfo);
                loadAreaNodes(null);
            }
        }

        private void TreeRegistrationControl_Load(object sender, EventArgs e)
        {
            _plotTypeEnumComboBox.EnumType = typeof(PlotTypes);
            _countyEnumComboBox.EnumType = typeof(CountyCode);
            _climateCodeEnumComboBox.EnumType = typeof(ClimateCode);
            _textureCodeEnumComboBox.EnumType = typeof(TextureType);
            _vegetationTypeEnumComboBox.EnumType = typeof(VegetationType);
            _groundlayerCodeEnumComboBox.EnumType = typeof(GroundLayerType);
            _soilMoistCodeEnumComboBox.EnumType = typeof(SoilMoistureType);
            _groundwaterCodeEnumComboBox.EnumType = typeof(SoilWaterCode);
            _siteIndexSpeciesEnumComboBox.EnumType = typeof(SpeciesGroupCode);
            _soilDepthEnumComboBox.EnumType = typeof(SoilDepth);
            _slopeEnumComboBox.EnumType = typeof(SlopeType);
            _slopeDirectionEnumComboBox.EnumType = typeof(SlopeDirection);
            _ageTypeEnumComboBox.EnumType = typeof(AgeType);
            updateMaturityClassEnumType();
            setItems(SpeciesCodeColumn, Enum.GetValues(typeof(SpeciesCode)).Cast<object>());
            setItems(TypeCodeColumn, Enum.GetValues(typeof(TreeType)).Cast<object>());
            setItems(_treeOriginColumn, Enum.GetValues(typeof(TreeOrigin)).Cast<object>().Where(o => (TreeOrigin)o != TreeOrigin.Breeded));
            foreach (DataGridViewColumn column in new DataGridViewColumn[] { DiameterColumn, HeightColumn, StemsColumn, AgeColumn, GPSEastColumn, GPSNorthColumn })
            {
                column.ValueType = typeof(double);
            }
            loadAreaNodes(null);
        }

        private static void setItems(DataGridViewComboBoxColumn column, IEnumerable<object> values)
        {
            column.ValueType = values.First().GetType();
            column.Items.AddRange(values.Distinct().ToArray());
        }

        private void loadAreaNodes(Guid? select)
        {
            using (var context = _dbInfo.CreateForestContext())
            {
                _areaNodeComboBox.DisplayMember = nameof(AreaEntity.Description);
                _areaNodeComboBox.ValueMember = nameof(AreaEntity.AreaGuid);
                _areaNodeComboBox.DataSource = context.Areas.Where(a => a.ImportSource == (int)ImportSourceType.Manual).OrderBy(a => a.Description).ToList();
            }
            if (select.HasValue)
            {
                _areaNodeComboBox.SelectedValue = select.Value;
            }
            loadTreatmentUnits(null);
        }

        private void loadTreatmentUnits(Guid? select)
        {
            Guid? area = _areaNodeComboBox.SelectedValue as Guid?;
            using (var context = _dbInfo.CreateForestContext())
            {
                _treatmentUnitComboBox.DisplayMember = nameof(TreatmentUnitEntity.Description);
                _treatmentUnitComboBox.ValueMember = nameof(TreatmentUnitEntity.TreatmentUnitGuid);
                _treatmentUnitComboBox.DataSource = context.TreatmentUnits.Where(t => t.AreaGuid == area).OrderBy(t => t.Description).ToList();
            }
            if (select.HasValue)
            {
                _treatmentUnitComboBox.SelectedValue = select.Value;
            }
            bool unit = selectedTreatmentUnit.HasValue;
            _createTreatmentUnitButton.Enabled = area.HasValue;
            _copyTreatmentUnitButton.Enabled = _renameTreatmentUnitButton.Enabled = _deleteTreatmentUnitButton.Enabled = unit;
            _saveButton.Enabled = _correctionFactorsButton.Enabled = unit;
            loadPlots(null);
        }

        private void loadPlots(Guid? select)
        {
            Guid? unit = selectedTreatmentUnit;
            using (var context = _dbInfo.CreateForestContext())
            {
                _plotComboBox.DisplayMember = nameof(CellEntity.Description);
                _plotComboBox.ValueMember = nameof(CellEntity.CellGuid);
                _plotComboBox.DataSource = context.Cells.Where(c => c.TreatmentUnitGuid == unit).OrderBy(c => c.Description).ToList();
                _samplePlotNotificationLabel.Visible = context.TreatmentUnits.Any(t => t.TreatmentUnitGuid == unit && t.IsSamplePlot == true);
            }
            if (select.HasValue)
            {
                _plotComboBox.SelectedValue = select.Value;
            }
            loadPlot();
        }

        private void _areaNodeComboBox_SelectedValueChanged(object sender, EventArgs e)
        {
            loadTreatmentUnits(null);
        }

        private void _treatmentUnitComboBox_SelectedValueChanged(object sender, EventArgs e)
        {
            loadPlots(null);
        }

        private void _plotComboBox_SelectedValueChanged(object sender, EventArgs e)
        {
            loadPlot();
        }

        /// <summary>
        /// Shows the selected plot's site variables, treatment history and trees; with no plot
        /// selected the fields are emptied, and Save makes a new plot.
        /// </summary>
        private void loadPlot()
        {
            clearPlot();
            Guid? cellGuid = selectedCell;
            _deletePlotButton.Enabled = _copyButton.Enabled = cellGuid.HasValue;
            if (!cellGuid.HasValue)
            {
                return;
            }
            using (var context = _dbInfo.CreateForestContext())
            {
                CellEntity cell = context.Cells.Include(c => c.ReferenceUnit).ThenInclude(r => r.Trees)
                    .Include(c => c.ReferenceUnit).ThenInclude(r => r.TreatmentHistories).Single(c => c.CellGuid == cellGuid);
                ReferenceUnitEntity unit = cell.ReferenceUnit;
                _plotDescriptionTextBox.Text = cell.Description;
                setNum(_gpsEastNumEdit, cell.GPSEast);
                setNum(_gpsNorthNumEdit, cell.GpsNorth);
                setCode(_countyEnumComboBox, cell.DirectCountyCode);
                setNum(_areaNumEdit, unit.PlotArea);
                setNum(_latitudeNumEdit, unit.Latitude);
                setNum(_altitudeNumEdit, unit.Altitude);
                setNum(_siteIndexNumEdit, unit.SiteIndex);
                setNum(_sihNumEdit, unit.SiteIndexH);
                setCode(_siteIndexSpeciesEnumComboBox, unit.DominantSpeciesCode);
                radioButtonBreastHeight.Checked = unit.MeanAgeBreastHeight.HasValue;
                radioButtonTotal.Checked = !unit.MeanAgeBreastHeight.HasValue;
                setNum(_meanAgeNumEdit, unit.MeanAgeBreastHeight ?? unit.MeanAgeTotal);
                setCode(_ageTypeEnumComboBox, unit.EvenAgedCode);
                _maturityClassTypeSKS.Checked = true;
                setCode(_maturityClassEnumComboBox, unit.MaturityClassCode);
                setCode(_plotTypeEnumComboBox, unit.PlotTypeCode);
                setCode(_climateCodeEnumComboBox, unit.ClimateCode);
                setCode(_textureCodeEnumComboBox, unit.TextureCode);
                setCode(_vegetationTypeEnumComboBox, unit.VegetationTypeCode);
                setCode(_groundlayerCodeEnumComboBox, unit.GroundLayerCode);
                setCode(_soilMoistCodeEnumComboBox, unit.SoilMoistCode);
                setCode(_groundwaterCodeEnumComboBox, unit.GroundWaterCode);
                setCode(_soilDepthEnumComboBox, unit.SoilDepthCode);
                setCode(_slopeEnumComboBox, unit.SlopeTypeCode);
                setCode(_slopeDirectionEnumComboBox, unit.SlopeDirectionCode);
                _peatCheckBox.Checked = unit.Peat == true;
                _ditchCheckBox.Checked = unit.Ditch == true;
                _splitCheckBox.Checked = unit.Split == true;
                if (unit.Date.HasValue)
                {
                    _inventoryDatePicker.Value = unit.Date.Value.ToDateTime(TimeOnly.MinValue);
                }
                TreatmentHistoryEntity thinning = unit.TreatmentHistories.FirstOrDefault(t => t.TreatmentTypeCode == (int)TreatmentType.Thinning);
                TreatmentHistoryEntity fertilization = unit.TreatmentHistories.FirstOrDefault(t => t.TreatmentTypeCode == (int)TreatmentType.Fertilization);
                (thinning == null ? _noThinningRadioButton : thinning.YearsSinceTreatment <= 5 ? _thinning5RadioButton : _thinning0RadioButton).Checked = true;
                (fertilization == null ? _notFertilizedRadioButton : fertilization.YearsSinceTreatment <= 5 ? _fertilized5RadioButton : _fertilized0RadioButton).Checked = true;
                foreach (TreeEntity tree in unit.Trees.OrderBy(t => t.OriginalId))
                {
                    TreeOrigin origin = (TreeOrigin)(tree.TreeOrigin ?? 0);
                    dataGridView1.Rows.Add((SpeciesCode)tree.SpeciesCode, (TreeType)tree.TypeCode, origin & ~TreeOrigin.Breeded,
                        (origin & TreeOrigin.Breeded) != 0, tree.Diameter, tree.Height, tree.Stems, tree.Age, tree.GPSEast, tree.GPSNorth);
                }
            }
        }

        private void clearPlot()
        {
            foreach (Control control in _siteVariablesTabPage.Controls)
            {
                if (control is TextBox)
                {
                    control.Text = string.Empty;
                }
                else if (control is EnumComboBox combo)
                {
                    combo.SelectedValue = null;
                }
                else if (control is CheckBox check)
                {
                    check.Checked = false;
                }
            }
            radioButtonTotal.Checked = _noThinningRadioButton.Checked = _notFertilizedRadioButton.Checked = true;
            dataGridView1.Rows.Clear();
        }

        private static void setNum(NumEdit edit, double? value)
        {
            edit.Text = value.HasValue ? value.Value.ToString(CultureInfo.CurrentCulture) : string.Empty;
        }

        private static double? num(NumEdit edit)
        {
            return double.TryParse(edit.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out double value) ? value : (double?)null;
        }

        private static void setCode(EnumComboBox combo, int? code)
        {
            combo.SelectedValue = code.HasValue ? Enum.ToObject(combo.EnumType, code.Value) : null;
        }

        private static int? code(EnumComboBox combo)
        {
            return combo.SelectedValue == null ? (int?)null : Convert.ToInt32(combo.SelectedValue);
        }

        /// <summary>
        /// Asks for a name; null when the user cancels (the dialog takes no empty name).
        /// </summary>
        private string askName(string name)
        {
            using (var dialog = new TextInputDialog(Resources.TreeRegistrationControl_Enter_name_caption, Resources.TreeRegistrationControl_Enter_name_text, name, false, null))
            {
                return dialog.ShowDialog(this) == DialogResult.OK ? dialog.InputText.Trim() : null;
            }
        }

        private void _createAreaNodeButton_Click(object sender, EventArgs e)
        {
            using (var dialog = new AreaCreatorControl(_dbInfo))
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    loadAreaNodes(dialog.AreaGuid);
                }
            }
        }

        /// <summary>
        /// A new treatment unit of one hectare in the selected area node.
        /// </summary>
        private void _createTreatmentUnitButton_Click(object sender, EventArgs e)
        {
            string name = askName(string.Empty);
            if (name == null)
            {
                return;
            }
            var unit = new TreatmentUnitEntity
            {
                TreatmentUnitGuid = Guid.NewGuid(),
                AreaGuid = (Guid)_areaNodeComboBox.SelectedValue,
                Description = name,
                Area = 1,
                AreaFactor = 1,
                Date = DateOnly.FromDateTime(_inventoryDatePicker.Value),
                CreatedDate = DateTime.Now,
                CreatedBy = Environment.UserName
            };
            _dbInfo.UsingForestContext(context =>
            {
                context.TreatmentUnits.Add(unit);
                context.SaveChanges();
            });
            loadTreatmentUnits(unit.TreatmentUnitGuid);
            _treatmentUnitChanged?.Invoke(unit.TreatmentUnitGuid);
        }

        private void _renameTreatmentUnitButton_Click(object sender, EventArgs e)
        {
            Guid unit = selectedTreatmentUnit.Value;
            string name = askName(_treatmentUnitComboBox.Text);
            if (name == null)
            {
                return;
            }
            _dbInfo.UsingForestContext(context =>
            {
                context.TreatmentUnits.Single(t => t.TreatmentUnitGuid == unit).Description = name;
                context.SaveChanges();
            });
            loadTreatmentUnits(unit);
            _treatmentUnitChanged?.Invoke(unit);
        }

        private void _deleteTreatmentUnitButton_Click(object sender, EventArgs e)
        {
            Guid unit = selectedTreatmentUnit.Value;
            _dbInfo.UsingForestContext(context =>
            {
                foreach (CellEntity cell in context.Cells.Where(c => c.TreatmentUnitGuid == unit).ToList())
                {
                    deletePlot(context, cell.CellGuid);
                }
                context.CorrectionFactors.RemoveRange(context.CorrectionFactors.Where(c => c.TreatmentUnitGuid == unit));
                context.TreatmentUnits.Remove(context.TreatmentUnits.Single(t => t.TreatmentUnitGuid == unit));
                context.SaveChanges();
            });
            loadTreatmentUnits(null);
            _treatmentUnitChanged?.Invoke(unit);
        }

        /// <summary>
        /// Copies the treatment unit with its plots and trees, under the name and area node the
        /// user picks.
        /// </summary>
        private void _copyTreatmentUnitButton_Click(object sender, EventArgs e)
        {
            Guid unit = selectedTreatmentUnit.Value;
            using (var dialog = new CopyAreaDialog(_dbInfo, _treatmentUnitComboBox.Text, (Guid)_areaNodeComboBox.SelectedValue))
            {
                if (dialog.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                TreatmentUnitEntity copy = null;
                _dbInfo.UsingForestContext(context =>
                {
                    copy = context.TreatmentUnits.AsNoTracking().Single(t => t.TreatmentUnitGuid == unit);
                    copy.TreatmentUnitGuid = Guid.NewGuid();
                    copy.AreaGuid = dialog.SelectedAreaGuid;
                    copy.Description = dialog.TreatmentUnitName;
                    copy.CreatedDate = DateTime.Now;
                    copy.CreatedBy = Environment.UserName;
                    context.TreatmentUnits.Add(copy);
                    foreach (Guid cell in context.Cells.Where(c => c.TreatmentUnitGuid == unit).Select(c => c.CellGuid).ToList())
                    {
                        copyPlot(context, cell, copy.TreatmentUnitGuid, null);
                    }
                    context.SaveChanges();
                });
                loadAreaNodes(copy.AreaGuid);
                loadTreatmentUnits(copy.TreatmentUnitGuid);
                _treatmentUnitChanged?.Invoke(copy.TreatmentUnitGuid);
            }
        }

        /// <summary>
        /// Copies the selected plot, with its trees, to a new plot of the treatment unit.
        /// </summary>
        private void _copyButton_Click(object sender, EventArgs e)
        {
            using (var dialog = new CopyPlotDialog(_plotComboBox.Text))
            {
                if (dialog.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                CellEntity copy = null;
                _dbInfo.UsingForestContext(context =>
                {
                    copy = copyPlot(context, selectedCell.Value, selectedTreatmentUnit.Value, dialog.PlotName);
                    context.SaveChanges();
                });
                loadPlots(copy.CellGuid);
                _treatmentUnitChanged?.Invoke(selectedTreatmentUnit);
            }
        }

        /// <summary>
        /// Adds a copy of the plot (cell, reference unit, trees and treatment history) to the
        /// context, under the treatment unit and name given (the plot's own name when null).
        /// </summary>
        private static CellEntity copyPlot(ForestDbContext context, Guid cellGuid, Guid treatmentUnit, string name)
        {
            CellEntity cell = context.Cells.AsNoTracking().Include(c => c.ReferenceUnit).ThenInclude(r => r.Trees)
                .Include(c => c.ReferenceUnit).ThenInclude(r => r.TreatmentHistories).Single(c => c.CellGuid == cellGuid);
            ReferenceUnitEntity unit = cell.ReferenceUnit;
            unit.ReferenceUnitGuid = Guid.NewGuid();
            unit.CreatedDate = DateTime.Now;
            unit.CreatedBy = Environment.UserName;
            unit.Trees.ForEach(t => { t.TreeGuid = Guid.NewGuid(); t.ReferenceUnitGuid = unit.ReferenceUnitGuid; });
            unit.TreatmentHistories.ForEach(t => { t.TreatmentHistoryGuid = Guid.NewGuid(); t.ReferenceUnitGuid = unit.ReferenceUnitGuid; });
            cell.CellGuid = Guid.NewGuid();
            cell.ReferenceUnitGuid = unit.ReferenceUnitGuid;
            cell.TreatmentUnitGuid = treatmentUnit;
            cell.Description = name ?? cell.Description;
            context.Cells.Add(cell);
            return cell;
        }

        private static void deletePlot(ForestDbContext context, Guid cellGuid)
        {
            CellEntity cell = context.Cells.Include(c => c.ReferenceUnit).ThenInclude(r => r.Trees)
                .Include(c => c.ReferenceUnit).ThenInclude(r => r.TreatmentHistories).Single(c => c.CellGuid == cellGuid);
            context.Trees.RemoveRange(cell.ReferenceUnit.Trees);
            context.TreatmentHistories.RemoveRange(cell.ReferenceUnit.TreatmentHistories);
            context.Cells.Remove(cell);
            context.ReferenceUnits.Remove(cell.ReferenceUnit);
        }

        private void _deletePlotButton_Click(object sender, EventArgs e)
        {
            Guid cell = selectedCell.Value;
            _dbInfo.UsingForestContext(context =>
            {
                deletePlot(context, cell);
                context.SaveChanges();
            });
            loadPlots(null);
            _treatmentUnitChanged?.Invoke(selectedTreatmentUnit);
        }

        /// <summary>
        /// Empties the plot fields and the trees; the next Save makes a new plot.
        /// </summary>
        private void _clearButton_Click(object sender, EventArgs e)
        {
            _plotComboBox.SelectedIndex = -1;
            loadPlot();
        }

        /// <summary>
        /// Checks the plot and saves it: the selected plot, or a new one named by the plot
        /// description. A plot that fails the checks is not saved and the failures are listed.
        /// </summary>
        private void _saveButton_Click(object sender, EventArgs e)
        {
            Guid unit = selectedTreatmentUnit.Value;
            float unitArea = _dbInfo.UsingForestContext(context => context.TreatmentUnits.Single(t => t.TreatmentUnitGuid == unit).Area);
            ValidationCode valid = TreeRegistrationValidation.IsPlotValid(new ValidationData(num(_areaNumEdit) ?? 0, num(_latitudeNumEdit) ?? 0, num(_altitudeNumEdit) ?? 0,
                num(_siteIndexNumEdit) ?? 0, unitArea, num(_sihNumEdit), num(_gpsEastNumEdit), num(_gpsNorthNumEdit), (PlotTypes)(code(_plotTypeEnumComboBox) ?? 0)));
            if (valid != ValidationCode.ValidationPass)
            {
                TypeConverter converter = TypeDescriptor.GetConverter(typeof(ValidationCode));
                MessageBox.Show(this, string.Join(Environment.NewLine, Enum.GetValues(typeof(ValidationCode)).Cast<ValidationCode>()
                    .Where(c => c != ValidationCode.NoValidationMade && c != ValidationCode.ValidationPass && valid.HasFlag(c)).Select(c => converter.ConvertToString(c))),
                    groupBoxPlot.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (!dataGridView1.EndEdit())
            {
                return;
            }
            string name = _plotDescriptionTextBox.Text.Trim();
            if (name.Length == 0 && (name = askName(string.Empty)) == null)
            {
                return;
            }
            Guid? cellGuid = selectedCell;
            using (var context = _dbInfo.CreateForestContext())
            {
                CellEntity cell = cellGuid.HasValue
                    ? context.Cells.Include(c => c.ReferenceUnit).ThenInclude(r => r.Trees).Include(c => c.ReferenceUnit).ThenInclude(r => r.TreatmentHistories).Single(c => c.CellGuid == cellGuid)
                    : new CellEntity
                    {
                        CellGuid = Guid.NewGuid(),
                        TreatmentUnitGuid = unit,
                        CoordinateTypeCode = (int)CoordinateType.Other,
                        ReferenceUnit = new ReferenceUnitEntity { ReferenceUnitGuid = Guid.NewGuid(), CreatedDate = DateTime.Now, CreatedBy = Environment.UserName }
                    };
                if (!cellGuid.HasValue)
                {
                    cell.ReferenceUnitGuid = cell.ReferenceUnit.ReferenceUnitGuid;
                    context.Cells.Add(cell);
                }
                ReferenceUnitEntity plot = cell.ReferenceUnit;
                cell.Description = name;
                cell.GPSEast = num(_gpsEastNumEdit);
                cell.GpsNorth = num(_gpsNorthNumEdit);
                cell.DirectCountyCode = code(_countyEnumComboBox);
                plot.PlotArea = num(_areaNumEdit);
                plot.Latitude = (float?)num(_latitudeNumEdit);
                plot.Altitude = (float?)num(_altitudeNumEdit);
                plot.SiteIndex = (float?)num(_siteIndexNumEdit);
                plot.SiteIndexH = num(_sihNumEdit);
                plot.DominantSpeciesCode = code(_siteIndexSpeciesEnumComboBox);
                plot.MeanAgeBreastHeight = radioButtonBreastHeight.Checked ? (float?)num(_meanAgeNumEdit) : null;
                plot.MeanAgeTotal = radioButtonBreastHeight.Checked ? null : (float?)num(_meanAgeNumEdit);
                plot.EvenAgedCode = code(_ageTypeEnumComboBox);
                plot.MaturityClassCode = _maturityClassEnumComboBox.SelectedValue is MaturityClassRISType ris
                    ? (int)MaturityClassConverter.GetMaturityClassSKSType(ris) : code(_maturityClassEnumComboBox);
                plot.PlotTypeCode = code(_plotTypeEnumComboBox);
                plot.ClimateCode = code(_climateCodeEnumComboBox);
                plot.TextureCode = code(_textureCodeEnumComboBox);
                plot.VegetationTypeCode = code(_vegetationTypeEnumComboBox);
                plot.GroundLayerCode = code(_groundlayerCodeEnumComboBox);
                plot.SoilMoistCode = code(_soilMoistCodeEnumComboBox);
                plot.GroundWaterCode = code(_groundwaterCodeEnumComboBox);
                plot.SoilDepthCode = code(_soilDepthEnumComboBox);
                plot.SlopeTypeCode = code(_slopeEnumComboBox);
                plot.SlopeDirectionCode = code(_slopeDirectionEnumComboBox);
                plot.Peat = _peatCheckBox.Checked;
                plot.Ditch = _ditchCheckBox.Checked;
                plot.Split = _splitCheckBox.Checked;
                plot.Date = DateOnly.FromDateTime(_inventoryDatePicker.Value);
                context.TreatmentHistories.RemoveRange(plot.TreatmentHistories);
                addHistory(context, plot, TreatmentType.Thinning, _thinning5RadioButton.Checked ? 5 : _thinning0RadioButton.Checked ? 10 : (int?)null);
                addHistory(context, plot, TreatmentType.Fertilization, _fertilized5RadioButton.Checked ? 5 : _fertilized0RadioButton.Checked ? 10 : (int?)null);
                if (plot.Trees.Count == 0 || MessageBox.Show(this, Resources.TreeRegistrationControl_ConfirmTreeReplace, groupBoxTrees.Text,
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    context.Trees.RemoveRange(plot.Trees);
                    context.Trees.AddRange(dataGridView1.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => new TreeEntity
                    {
                        TreeGuid = Guid.NewGuid(),
                        ReferenceUnitGuid = plot.ReferenceUnitGuid,
                        OriginalId = r.Index + 1,
                        SpeciesCode = Convert.ToInt32(value(r.Cells[SpeciesCodeColumn.Index])),
                        TypeCode = Convert.ToInt32(value(r.Cells[TypeCodeColumn.Index])),
                        TreeOrigin = Convert.ToInt32(value(r.Cells[_treeOriginColumn.Index])) | (true.Equals(r.Cells[_breededColumn.Index].Value) ? (int)TreeOrigin.Breeded : 0),
                        Diameter = value(r.Cells[DiameterColumn.Index]) as double?,
                        Height = value(r.Cells[HeightColumn.Index]) as double?,
                        Stems = value(r.Cells[StemsColumn.Index]) as double?,
                        Age = value(r.Cells[AgeColumn.Index]) as double?,
                        GPSEast = value(r.Cells[GPSEastColumn.Index]) as double?,
                        GPSNorth = value(r.Cells[GPSNorthColumn.Index]) as double?
                    }));
                }
                context.SaveChanges();
                cellGuid = cell.CellGuid;
            }
            loadPlots(cellGuid);
            _treatmentUnitChanged?.Invoke(unit);
        }

        /// <summary>
        /// A treatment of the plot's history: within the last five years, or earlier (ten).
        /// </summary>
        private static void addHistory(ForestDbContext context, ReferenceUnitEntity plot, TreatmentType type, int? yearsSince)
        {
            if (yearsSince.HasValue)
            {
                context.TreatmentHistories.Add(new TreatmentHistoryEntity
                {
                    TreatmentHistoryGuid = Guid.NewGuid(),
                    ReferenceUnitGuid = plot.ReferenceUnitGuid,
                    TreatmentTypeCode = (int)type,
                    YearsSinceTreatment = yearsSince
                });
            }
        }

        private void _correctionFactorsButton_Click(object sender, EventArgs e)
        {
            using (var dialog = new CorrectionFactorsControl(_dbInfo, selectedTreatmentUnit.Value))
            {
                dialog.ShowDialog(this);
            }
        }

        /// <summary>
        /// Sets the site index from the mean age and the mean height of the plot's trees of the
        /// site index species.
        /// </summary>
        private void _checkSISButton_Click(object sender, EventArgs e)
        {
            SpeciesGroupCode species = (SpeciesGroupCode)(code(_siteIndexSpeciesEnumComboBox) ?? 0);
            var heights = dataGridView1.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow && value(r.Cells[SpeciesCodeColumn.Index]) is SpeciesCode s
                && s.GetSpeciesGroupCode() == species).Select(r => value(r.Cells[HeightColumn.Index]) as double?).Where(h => h.HasValue).ToList();
            double? age = num(_meanAgeNumEdit);
            if (heights.Count > 0 && age.HasValue)
            {
                setNum(_siteIndexNumEdit, Math.Round(StandObjectCalculator.CalculateSISFromAgeAndHeight(species, age.Value, heights.Average().Value), 1));
            }
        }

        private void _helpButton_Click(object sender, EventArgs e)
        {
            HeurekaHelp.ShowHelp(this, Resources.TreeRegistrationControl_helpButton_Click_HelpPage);
        }

        /// <summary>
        /// The files hold nothing of how a registered plot's tree list is simulated (the tree
        /// simulator, TreeSimulatorEngine, works on a stand register's stands), so the button does
        /// nothing yet.
        /// </summary>
        private void _simulateTreeListButton_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// A number column takes only a number (or nothing).
        /// </summary>
        private void dataGridView1_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            string text = Convert.ToString(e.FormattedValue);
            e.Cancel = dataGridView1.Columns[e.ColumnIndex].ValueType == typeof(double) && text.Length > 0
                && !double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out _);
            dataGridView1.Rows[e.RowIndex].ErrorText = e.Cancel ? dataGridView1.Columns[e.ColumnIndex].HeaderText : string.Empty;
        }

        /// <summary>
        /// A new origin that allows no breeding clears the breeding tick. Not through the tick's own
        /// click handler: its EndEdit commits the origin being committed again under Mono, which
        /// raises this event again without end.
        /// </summary>
        private void dataGridView1_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0 && e.ColumnIndex == _treeOriginColumn.Index
                && !TreeOriginHelper.BreededAllowed(value(dataGridView1[e.ColumnIndex, e.RowIndex]) as TreeOrigin?))
            {
                dataGridView1[_breededColumn.Index, e.RowIndex].Value = false;
            }
        }

        private void dataGridView1_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            dataGridView1.Rows[e.RowIndex].ErrorText = e.Exception.Message;
            e.ThrowException = false;
        }

        private void dataGridView1_DefaultValuesNeeded(object sender, DataGridViewRowEventArgs e)
        {
            e.Row.Cells[SpeciesCodeColumn.Index].Value = SpeciesCode.PinusSylvestris;
            e.Row.Cells[TypeCodeColumn.Index].Value = TreeType.Tree;
            e.Row.Cells[_treeOriginColumn.Index].Value = TreeOrigin.Natural;
            e.Row.Cells[_breededColumn.Index].Value = false;
            e.Row.Cells[StemsColumn.Index].Value = 1d;
        }

        private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
        {
            copyToolStripMenuItem.Enabled = dataGridView1.GetCellCount(DataGridViewElementStates.Selected) > 0;
            pasteToolStripMenuItem.Enabled = Clipboard.ContainsText();
        }

        private void copyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Clipboard.SetDataObject(dataGridView1.GetClipboardContent());
        }

        private void copyAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            dataGridView1.SelectAll();
            copyToolStripMenuItem_Click(sender, e);
        }

        /// <summary>
        /// Adds the clipboard's tab-separated rows as trees, columns in the grid's order; a header
        /// row, as Copy writes, is passed over.
        /// </summary>
        private void pasteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            foreach (string line in Clipboard.GetText().Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] cells = line.Split('\t');
                if (cells[0] == SpeciesCodeColumn.HeaderText)
                {
                    continue;
                }
                object[] values = dataGridView1.Columns.Cast<DataGridViewColumn>().Zip(cells, parse).ToArray();
                dataGridView1.Rows.Add(values);
            }
        }

        /// <summary>
        /// A cell's text as its column's type: an empty text is no value.
        /// </summary>
        private static object parse(DataGridViewColumn column, string text) => text.Length == 0 ? null
            : column.ValueType.IsEnum ? Enum.Parse(column.ValueType, text)
            : column.ValueType == typeof(bool) ? (object)bool.Parse(text) : double.Parse(text, CultureInfo.CurrentCulture);

        /// <summary>
        /// A tree cell's value as its column's type. Under Mono a cell picked or typed can hold its
        /// text instead (a combo cell takes the name of the item picked, a new row's cell the text
        /// typed), which is read as a paste reads it.
        /// </summary>
        private static object value(DataGridViewCell cell) => cell.Value is string text ? parse(cell.OwningColumn, text) : cell.Value;

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Runs whether or not disposing is true, so the database listener is stopped on every
            // disposal path.
            stopListenForDbChanges();
            base.Dispose(disposing);
        }
        #endregion
    }
}
