using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Teldevex.Heureka.BaseLayer.DbHandling;

namespace Teldevex.Heureka.DomainLayer.Imputation
{
    /// <summary>
    /// Nearest neighbour imputation: each stand object gets the reference unit (a measured plot of
    /// the reference database) that lies nearest to it in mean age, basal area, mean height and site
    /// index. Each variable is divided by its standard deviation over the reference units, so none
    /// weighs more for its unit; a variable the stand object lacks is left out of its distance.
    /// </summary>
    public class StandObjectImputer
    {
        private static readonly string[] StandObjectColumns = { "MeanAge", "BasalArea", "MeanHeightTotal", "SiteIndex" };
        private const string ReferenceUnitQuery =
            "SELECT ReferenceUnitGuid, MeanAgeTotal, TotalBasalArea, MeanHeightArithmetic, SiteIndex FROM ReferenceUnit";

        private readonly List<KeyValuePair<Guid, double[]>> _referenceUnits = new List<KeyValuePair<Guid, double[]>>();
        private readonly double[] _scale = new double[StandObjectColumns.Length];

        /// <summary>
        /// Reads the reference units that have all four values.
        /// </summary>
        public StandObjectImputer(DBInfo referenceDb)
        {
            var table = new DataTable();
            using (DBBase db = DBFactory.GetDB(referenceDb))
            {
                db.Open();
                db.BuildDbAdapter(ReferenceUnitQuery).Fill(table);
                db.Close();
            }

            foreach (DataRow row in table.Rows)
            {
                if (Enumerable.Range(1, StandObjectColumns.Length).Any(i => row.IsNull(i)))
                {
                    continue;
                }
                var values = Enumerable.Range(1, StandObjectColumns.Length).Select(i => Convert.ToDouble(row[i])).ToArray();
                // SQLite hands a guid column back as text.
                _referenceUnits.Add(new KeyValuePair<Guid, double[]>(Guid.Parse(row[0].ToString()), values));
            }

            for (int i = 0; i < _scale.Length; i++)
            {
                var values = _referenceUnits.Select(r => r.Value[i]).ToList();
                double mean = values.Count > 0 ? values.Average() : 0.0;
                double sd = values.Count > 1 ? Math.Sqrt(values.Sum(v => (v - mean) * (v - mean)) / (values.Count - 1)) : 0.0;
                _scale[i] = sd > 0.0 ? sd : 1.0;
            }
        }

        public int NumberOfReferenceUnits
        {
            get { return _referenceUnits.Count; }
        }

        /// <summary>
        /// One result row a stand object that has at least one of the variables; empty when there are
        /// no reference units.
        /// </summary>
        public ImputationDataSet.StandObjectCellDataTable Impute(ImputationDataSet.StandObjectDataTable standObjects)
        {
            var result = new ImputationDataSet.StandObjectCellDataTable();
            if (_referenceUnits.Count == 0)
            {
                return result;
            }

            foreach (ImputationDataSet.StandObjectRow standObject in standObjects)
            {
                var present = Enumerable.Range(0, StandObjectColumns.Length).Where(i => !standObject.IsNull(StandObjectColumns[i])).ToList();
                if (present.Count == 0)
                {
                    continue;
                }
                var values = StandObjectColumns.Select(c => standObject.IsNull(c) ? 0.0 : Convert.ToDouble(standObject[c])).ToArray();

                Guid nearest = Guid.Empty;
                double nearestDistance = double.MaxValue;
                foreach (var referenceUnit in _referenceUnits)
                {
                    double distance = present.Sum(i => Math.Pow((values[i] - referenceUnit.Value[i]) / _scale[i], 2));
                    if (distance < nearestDistance)
                    {
                        nearestDistance = distance;
                        nearest = referenceUnit.Key;
                    }
                }

                result.AddStandObjectCellRow(Guid.NewGuid(), standObject.StandObjectGuid, nearest);
            }
            return result;
        }
    }
}
