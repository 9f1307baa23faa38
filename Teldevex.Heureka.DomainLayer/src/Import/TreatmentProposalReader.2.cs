/*
 * Reads treatment proposal rows from a CSV file and interprets two of their fields. GetData loads
 * all lines with the V1 field layout and wraps any failure in a HeurekaModelErrorException
 * carrying the importer's help link. GetTreatmentsForRow and ParseSpecialSpecies are stateless
 * static helpers applied to values from those rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.Import
{
    public class TreatmentProposalReader
    {
        public List<string[]> GetData(string filePath)
        {
            try
            {
                var reader = new CsvReader(filePath, typeof(TreatmentProposalFileFieldV1));
                // ToList enumerates the lines inside the try, so errors raised while reading are
                // wrapped too.
                return reader.ReadLines().ToList();
            }
            catch (Exception e)
            {
                throw new HeurekaModelErrorException("Error occurred. See inner exception for more details", e) {HelpLink = TreatmentProposalImporter.HelpLink};
            }
        }

        public static List<TreatmentType> GetTreatmentsForRow(string[] data)
        {
            // The fourth column holds '+'-separated codes; a row with fewer than four fields
            // throws IndexOutOfRangeException.
            var treatmentPart = data[3].Split('+');
            var treatmentTypes = new List<TreatmentType>();
            foreach (var t in treatmentPart)
            {
                var treatmentType = CommonFunctions.ConvertToTreatmentType(t.Trim() == "16383" ? 16384.ToString() : t); //16383 means "all treatmenttypes", so replace it by "all treatmenttypes" so that seeding split works
                foreach (TreatmentType tt in Enum.GetValues(typeof(TreatmentType)))
                {
                    // Every enum member sharing a bit with the converted code is added once; a
                    // zero-valued member can never pass this test.
                    if (((int)tt & (int)treatmentType) > 0 && !treatmentTypes.Contains(tt))
                    {
                        treatmentTypes.Add(tt);
                    }
                }
            }
            // Rows whose codes match no flag still yield one entry, None.
            if (treatmentTypes.Count == 0)
                treatmentTypes.Add(TreatmentType.None);
            return treatmentTypes;
        }

        /// <summary>
        /// Matching ignores case and surrounding spaces; a null species throws. Unknown text
        /// returns false while still setting Auto, so check the return value, not the out value.
        /// </summary>
        public static bool ParseSpecialSpecies(string species, out SpecialSpecies specialSpecies)
        {
            switch (species.Trim().ToLowerInvariant())
            {
                case "auto":
                {
                    specialSpecies = SpecialSpecies.Auto;
                    break;
                }

                case "siteindexspecies":
                {
                    specialSpecies = SpecialSpecies.SiteIndexSpecies;

                    break;
                }

                case "controltable":
                {
                    specialSpecies = SpecialSpecies.ControlTable;

                    break;
                }

                default:
                {
                    specialSpecies = SpecialSpecies.Auto;
                    return false;
                }
            }

            return true;
        }       
    }
}
