/*
 * Shows one species' before and after thinning guide coefficient sets in editor controls and
 * writes edited values back into those same coefficient objects. The constructor builds the
 * controls, then loadControls copies up to two sets per side into the matching controls and keeps
 * each object in the control's Tag. GetBefore and GetAfter later read back through those Tags. The
 * second-function control on a side is visible only when that side has exactly two sets.
 */
using System;
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning.UI
{
    public partial class HuginThinningGuideSpeciesControl : UserControl
    {
        /// <summary>
        /// Its CoefficientsBefore and CoefficientsAfter lengths decide how many sets are loaded and
        /// returned.
        /// </summary>
        private readonly HuginThinningGuideSpeciesConfiguration _spConfig;

        public HuginThinningGuideSpeciesControl(HuginThinningGuideSpeciesConfiguration spConfig)
        {
            // InitializeComponent has to run first, since it creates the controls that
            // loadControls fills.
            InitializeComponent();
            _spConfig = spConfig;
            loadControls();
        }

        /// <summary>
        /// Gives two entries only for exactly two before sets, otherwise one; with no sets that
        /// entry is null because the control was never loaded.
        /// </summary>
        public HuginThinningGuideCoefficients[] GetBefore()
        {
            if (_spConfig.CoefficientsBefore.Length == 2)
                return new[] { readCoefficients(_beforeFunc1CoefficientsControl), readCoefficients(_beforeFunc2CoefficientsControl) };
            return new[] { readCoefficients(_beforeFunc1CoefficientsControl) };
        }

        public HuginThinningGuideCoefficients[] GetAfter()
        {
            if (_spConfig.CoefficientsAfter.Length == 2)
                return new[] { readCoefficients(_afterFunc1CoefficientsControl), readCoefficients(_afterFunc2CoefficientsControl) };
            return new[] { readCoefficients(_afterFunc1CoefficientsControl) };
        }

        private void loadControls()
        {
            // Capped at two because each side has two controls; extra sets are neither shown nor
            // returned.
            int beforeCount = Math.Min(_spConfig.CoefficientsBefore.Length, 2);
            for (int i = 0; i < beforeCount; i++)
                loadCoefficientControl(_spConfig.CoefficientsBefore[i], i == 0, true);

            int afterCount = Math.Min(_spConfig.CoefficientsAfter.Length, 2);
            for (int i = 0; i < afterCount; i++)
                loadCoefficientControl(_spConfig.CoefficientsAfter[i], i == 0, false);

            _beforeFunc2CoefficientsControl.Visible = _spConfig.CoefficientsBefore.Length == 2;
            _afterFunc2CoefficientsControl.Visible = _spConfig.CoefficientsAfter.Length == 2;
        }

        /// <summary>
        /// function1 picks the first or second control and before picks the side; the Tag keeps the
        /// source object for readCoefficients.
        /// </summary>
        private void loadCoefficientControl(HuginThinningGuideCoefficients coefficients, bool function1, bool before)
        {
            HuginThinningGuideCoefficientsControl control = getCoefficientControl(function1, before);
            control.Constant = coefficients.Constant;
            control.SiteIndexCoefficient = coefficients.CSiteIndex;
            control.DominantHeightCoefficient = coefficients.CDominantHeight;
            control.Tag = coefficients;
        }

        private HuginThinningGuideCoefficientsControl getCoefficientControl(bool function1, bool before)
        {
            if (function1)
                return before ? _beforeFunc1CoefficientsControl : _afterFunc1CoefficientsControl;
            return before ? _beforeFunc2CoefficientsControl : _afterFunc2CoefficientsControl;
        }

        /// <summary>
        /// Updates the object held in Tag in place and returns that same object, or null if the
        /// control was never loaded.
        /// </summary>
        private static HuginThinningGuideCoefficients readCoefficients(HuginThinningGuideCoefficientsControl control)
        {
            var coefficients = control.Tag as HuginThinningGuideCoefficients;
            if (coefficients == null)
                return null;
            coefficients.Constant = control.Constant;
            coefficients.CSiteIndex = control.SiteIndexCoefficient;
            coefficients.CDominantHeight = control.DominantHeightCoefficient;
            return coefficients;
        }
    }
}
