/*
 * Reads a treatment proposal CSV into raw rows, then decodes the fields of one row at a time.
 * GetData returns each row as a string array indexed by TreatmentProposalFileFieldV1. Callers pass
 * a row to GetTreatmentsForRow or a field's text to ParseSpecialSpecies, and these static helpers
 * keep no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Import.StandRegister;

namespace Teldevex.Heureka.DomainLayer.Import;

public class TreatmentProposalReader
{
    public List<string[]> GetData(string filePath)
    {
        try
        {
            var reader = new CsvReader(filePath, typeof(TreatmentProposalFileFieldV1), CsvHeaderMode.FirstLineIsHeader);
            var data = reader.ReadLines().ToList();
            return data;
        }
        catch (Exception ex)
        {
            // Any read or parse failure reaches the caller as one model error that carries the
            // importer's help link, with the cause kept as the inner exception.
            throw new HeurekaModelErrorException("Error occurred. See inner exception for more details", ex)
            {
                HelpLink = TreatmentProposalImporter.HelpLink
            };
        }
    }

    public static List<TreatmentType> GetTreatmentsForRow(string[] data)
    {
        var treatmentTypesString = data[(int)TreatmentProposalFileFieldV1.Treatment].Split('+');
        var result = new List<TreatmentType>();
        //in order to support combined types like MalmoExtraction + SoilScarification (Dikning + Harkning)
        foreach (var treatType in treatmentTypesString)
        {
            // A trimmed code of 16383 is replaced by 16384 before conversion, and every other code
            // is passed on as written.
            var t = CommonFunctions.ConvertToTreatmentType(treatType.Trim() == "16383" ? "16384" : treatType);

            //add all the enum values for treatType
            foreach (TreatmentType currType in Enum.GetValues(typeof(TreatmentType)))
            {
                // Each enum member that shares a bit with the converted value is added once. For a
                // value with bits 1 and 2 set, every defined member overlapping those bits is
                // added, and a value with no bits set adds nothing.
                if ((currType & t) > 0)
                {
                    if (!result.Contains(currType))
                    {
                        result.Add(currType);
                    }   
                }
            }
        }

        // A row whose codes add no member still returns a one-item list holding None, never an
        // empty list.
        if (result.Count == 0)
        {
            result.Add(TreatmentType.None);
        }
        return result;
    }

    public static bool ParseSpecialSpecies(string species, out SpecialSpecies specialSpecies)
    {
        // Matching ignores case and surrounding spaces. Any other text, such as "manual", returns
        // false and sets Auto as the output.
        switch (species.Trim().ToLowerInvariant())
        {
            case "auto":
                specialSpecies = SpecialSpecies.Auto;
                break;
            case "siteindexspecies":
                specialSpecies = SpecialSpecies.SiteIndexSpecies;
                break;
            case "controltable":
                specialSpecies = SpecialSpecies.ControlTable;
                break;
            default:
                specialSpecies = SpecialSpecies.Auto;
                return false;
        }
        return true;
    }
}
