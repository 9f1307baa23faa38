/*
 * Shows one species' thinning guide coefficients in up to four coefficient panels and writes the
 * edited numbers back. There are panels for before and after thinning, each with a first function
 * and an optional second one. The constructor fills the panels from the species configuration and
 * stores each source coefficient object in its panel's Tag. GetBefore and GetAfter later copy the
 * panel values into those same objects and return them, so the configuration's own coefficient
 * objects are changed in place. Second-function panels are shown and read only when the matching
 * array has exactly two entries.
 */
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning.UI
{
    public partial class HuginThinningGuideSpeciesControl : UserControl
    {
        /// <summary>
        /// Source of the coefficient arrays; the array lengths decide how many panels are used,
        /// both when loading and when reading back.
        /// </summary>
        private readonly HuginThinningGuideSpeciesConfiguration _spConfig;

        public HuginThinningGuideSpeciesControl(HuginThinningGuideSpeciesConfiguration spConfig)
        {
            InitializeComponent();

            _spConfig = spConfig;

            // Must run after InitializeComponent, because it writes into the panels that call
            // creates.
            loadControls();
        }

        #region public methods
        /// <summary>
        /// Any length other than two, including one or zero, yields only function 1. With zero
        /// entries nothing was loaded, so function 1 is the one entered in its panel.
        /// </summary>
        public HuginThinningGuideCoefficients[] GetBefore()
        {
            if (_spConfig.CoefficientsBefore.Length != 2)
            {
                return new HuginThinningGuideCoefficients[] { getFunction1Before() };
            }
            return new HuginThinningGuideCoefficients[] { getFunction1Before(), getFunction2Before() };
        }

        /// <summary>
        /// Uses the same length rule as GetBefore, applied to the after-thinning arrays and panels.
        /// </summary>
        public HuginThinningGuideCoefficients[] GetAfter()
        {
            if (_spConfig.CoefficientsAfter.Length != 2)
            {
                return new HuginThinningGuideCoefficients[] { getFunction1After() };
            }
            return new HuginThinningGuideCoefficients[] { getFunction1After(), getFunction2After() };
        }
        #endregion

        #region private methods
        private void loadControls()
        {
            for (int i = 0; i < _spConfig.CoefficientsBefore.Length; i++)
            {
                // Only two panels exist per state, so entries past index 1 are neither shown nor
                // returned.
                if (i > 1)
                {
                    break;
                }

                // Index 0 goes to the function 1 panel and index 1 to the function 2 panel.
                loadCoefficientControl(_spConfig.CoefficientsBefore[i], (i == 0), true);
            }

            for (int i = 0; i < _spConfig.CoefficientsAfter.Length; i++)
            {
                if (i > 1)
                {
                    break;
                }

                loadCoefficientControl(_spConfig.CoefficientsAfter[i], (i == 0), false);
            }

            // Visibility follows the same exactly-two rule as GetBefore and GetAfter, so a hidden
            // panel is never read back.
            _beforeFunc2CoefficientsControl.Visible = _spConfig.CoefficientsBefore.Length == 2;
            _afterFunc2CoefficientsControl.Visible = _spConfig.CoefficientsAfter.Length == 2;
        }

        private void loadCoefficientControl(HuginThinningGuideCoefficients c, bool function1, bool before)
        {
            HuginThinningGuideCoefficientsControl control = getCoefficientControl(function1, before);
            control.Constant = c.Constant;
            control.SiteIndexCoefficient = c.CSiteIndex;
            control.DominantHeightCoefficient = c.CDominantHeight;
            // Keeping the source object in Tag lets the getters update it in place instead of
            // building new coefficient objects.
            control.Tag = c;
        }

        private HuginThinningGuideCoefficientsControl getCoefficientControl(bool function1, bool before)
        {
            if (function1)
            {
                return (before ? _beforeFunc1CoefficientsControl : _afterFunc1CoefficientsControl);
            }
            return (before ? _beforeFunc2CoefficientsControl : _afterFunc2CoefficientsControl);
        }

        private HuginThinningGuideCoefficients getFunction1Before()
        {
            // Writes the panel's three values into the object stored by loadCoefficientControl and
            // returns that same object; a species without functions gets the one entered here.
            HuginThinningGuideCoefficients c = _beforeFunc1CoefficientsControl.Tag as HuginThinningGuideCoefficients;
            if (c == null)
            {
                c = new HuginThinningGuideCoefficients(0, 0, 0);
            }
            c.Constant = _beforeFunc1CoefficientsControl.Constant;
            c.CSiteIndex = _beforeFunc1CoefficientsControl.SiteIndexCoefficient;
            c.CDominantHeight = _beforeFunc1CoefficientsControl.DominantHeightCoefficient;

            return c;
        }
        private HuginThinningGuideCoefficients getFunction1After()
        {
            // Same pattern as getFunction1Before, reading the after-thinning function 1 panel.
            HuginThinningGuideCoefficients c = _afterFunc1CoefficientsControl.Tag as HuginThinningGuideCoefficients;
            if (c == null)
            {
                c = new HuginThinningGuideCoefficients(0, 0, 0);
            }
            c.Constant = _afterFunc1CoefficientsControl.Constant;
            c.CSiteIndex = _afterFunc1CoefficientsControl.SiteIndexCoefficient;
            c.CDominantHeight = _afterFunc1CoefficientsControl.DominantHeightCoefficient;

            return c;
        }

        private HuginThinningGuideCoefficients getFunction2Before()
        {
            // Reached only when CoefficientsBefore has exactly two entries, so the Tag was set by
            // loadControls.
            HuginThinningGuideCoefficients c = _beforeFunc2CoefficientsControl.Tag as HuginThinningGuideCoefficients;
            if (c == null)
            {
                return null;
            }
            c.Constant = _beforeFunc2CoefficientsControl.Constant;
            c.CSiteIndex = _beforeFunc2CoefficientsControl.SiteIndexCoefficient;
            c.CDominantHeight = _beforeFunc2CoefficientsControl.DominantHeightCoefficient;

            return c;
        }

        private HuginThinningGuideCoefficients getFunction2After()
        {
            // Reached only when CoefficientsAfter has exactly two entries, so the Tag was set by
            // loadControls.
            HuginThinningGuideCoefficients c = _afterFunc2CoefficientsControl.Tag as HuginThinningGuideCoefficients;
            if (c == null)
            {
                return null;
            }
            c.Constant = _afterFunc2CoefficientsControl.Constant;
            c.CSiteIndex = _afterFunc2CoefficientsControl.SiteIndexCoefficient;
            c.CDominantHeight = _afterFunc2CoefficientsControl.DominantHeightCoefficient;

            return c;
        }
        #endregion
    }
}
