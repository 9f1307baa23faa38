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
using System.Globalization;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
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
                    !TreeOriginHelper.BreededAllowed((TreeOrigin?)dataGridView1[_treeOriginColumn.Index, e.RowIndex].Value))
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
                    var tmp = GISHelpers.Sweref99TMFromRT9025gonV(new System.Drawing.PointF((float)x, (float)y));
                    x = tmp.X;
                    y = tmp.Y;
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
