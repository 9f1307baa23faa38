/*
 * Sums forest results per species class for one treatment unit and period. The constructor takes
 * the SpeciesData recorded before or after treatment and reads the species class table of the
 * unit's treatment setting for that period. It folds each species code into the class that its
 * Groups entry names. Volume, basal area and stem count are plain sums; age, height and diameter
 * are means weighted by basal area. Each array has one slot per class and is exposed with its
 * unit.
 */
using System;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;

namespace Teldevex.Heureka.DomainLayer.Forest.SpeciesClass
{
    [TreatmentUnitResult(false, false, "Data per Species Class")]
    public class SpeciesClassData: ICloneable
    {
        private double[] _classVolume;
        private double[] _classBioMass;
        private double[] _classBasalArea;
        private double[] _classNoOfStems;
        private double[] _classMeanAge;
        private double[] _classMeanHeight;
        private double[] _classMeanDiameter;
        /// <summary>
        /// The table used to build the result; nothing reads it after the constructor.
        /// </summary>
        private SpeciesClassControlTable _config;
        public SpeciesClassData(TreatmentUnit tUnit, int period, bool before)
        {
            // Takes the first SpeciesData result on the chosen side of the period.
            SpeciesData speciesData = before?
                (SpeciesData)tUnit.GetResult(period).Before(typeof(SpeciesData))[0]:
                (SpeciesData)tUnit.GetResult(period).After(typeof(SpeciesData))[0];

            IControlCategory cat = tUnit.GetTreatmentControlCategory(period);
            // If the unit's setting has no species class table, construction fails with
            // ArgumentException.
            _config = (SpeciesClassControlTable)cat.GetControlTable(typeof(SpeciesClassControlTable), true);
            if (_config == null)
                throw new ArgumentException("Species Class Configuration not provided in given setting");
            int[] groups = _config.Groups;
            int numGroups = _config.NumGroups;
            _classVolume = new double[numGroups];
            _classBioMass = new double[numGroups];
            _classBasalArea = new double[numGroups];
            _classNoOfStems = new double[numGroups];
            _classMeanAge = new double[numGroups];
            _classMeanDiameter = new double[numGroups];
            _classMeanHeight = new double[numGroups];
            // Example: if class 0 holds a species with basal area 2 and mean age 40 and one with
            // basal area 1 and mean age 70, ageSum is 2·40 + 1·70 = 150 and the class mean age is
            // 150 / 3 = 50. Species codes start at 1, so Groups slot 0 is ignored.
            for (int g = 0; g < numGroups; g++)
            {
                double ageSum = 0.0, heigthSum = 0.0, diaSum = 0.0;
                for (int sGroup = 1; sGroup < groups.Length; sGroup++)
                {
                    if (groups[sGroup] == g)
                    {
                        SpeciesGroupCode sCode = (SpeciesGroupCode)sGroup;
                        _classVolume[g] += speciesData.Volume[sCode];
                        _classBasalArea[g] += speciesData.BasalArea[sCode];
                        _classNoOfStems[g] += speciesData.NoOfStems[sCode];
                        ageSum += speciesData.MeanAge[sCode] * speciesData.BasalArea[sCode];
                        heigthSum += speciesData.MeanHeight[sCode] * speciesData.BasalArea[sCode];
                        diaSum += speciesData.MeanDiameter[sCode] * speciesData.BasalArea[sCode];
                    }
                }
                // A class whose basal area is no larger than double.Epsilon, such as one with no
                // species, gets means of 0. This avoids the NaN or infinity that dividing by its
                // basal area would give.
                if (_classBasalArea[g] > double.Epsilon)
                {
                    _classMeanAge[g] = ageSum / _classBasalArea[g];
                    _classMeanDiameter[g] = diaSum / _classBasalArea[g];
                    _classMeanHeight[g] = heigthSum / _classBasalArea[g];
                }
                else
                {
                    _classMeanAge[g] = 0;
                    _classMeanDiameter[g] = 0;
                    _classMeanHeight[g] = 0;
                }
            }
        }

        /// <summary>
        /// The setters replace whole arrays without checking their length against the class count.
        /// </summary>
        [Unit("m3sk/ha")]
        public double[] ClassVolume
        {
            get { return _classVolume; }
            set { _classVolume = value; }
        }

        [Unit("m2/ha")]
        public double[] ClassBasalArea
        {
            get { return _classBasalArea; }
            set { _classBasalArea = value; }
        }

        [Unit("years")]
        public double[] ClassMeanAge
        {
            get { return _classMeanAge; }
            set { _classMeanAge = value; }
        }

        [Unit("cm")]
        public double[] ClassMeanDiameter
        {
            get { return _classMeanDiameter; }
            set { _classMeanDiameter = value; }
        }

        [Unit("dm")]
        public double[] ClassMeanHeight
        {
            get { return _classMeanHeight; }
            set { _classMeanHeight = value; }
        }

        [Unit("no/ha")]
        public double[] ClassNoOfStems
        {
            get { return _classNoOfStems; }
            set { _classNoOfStems = value; }
        }

        /// <summary>
        /// Copy constructor used by Clone. Each array is cloned, so the copy's values can change
        /// without touching the original.
        /// </summary>
        private SpeciesClassData(SpeciesClassData original)
        {
            _classVolume = (double[])original._classVolume.Clone();
            _classBioMass = (double[])original._classBioMass.Clone();
            _classBasalArea = (double[])original._classBasalArea.Clone();
            _classNoOfStems = (double[])original._classNoOfStems.Clone();
            _classMeanAge = (double[])original._classMeanAge.Clone();
            _classMeanHeight = (double[])original._classMeanHeight.Clone();
            _classMeanDiameter = (double[])original._classMeanDiameter.Clone();
        }

        #region ICloneable Members

        object ICloneable.Clone()
        {
            return new SpeciesClassData(this);
        }

        #endregion
    }
}
