using System;
using System.Globalization;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.Import
{
    /// <summary>
    /// The codes of the imported files.
    /// </summary>
    public static partial class CommonFunctions
    {
        /// <summary>
        /// The site index species as the stand registers write it: a letter (T pine, G spruce,
        /// B birch, C contorta) or its species group number. Anything else gives Unknown.
        /// </summary>
        public static SpeciesGroupCode ConvertToSiteIndexSpecies(string s)
        {
            switch ((s ?? string.Empty).Trim().ToUpperInvariant())
            {
                case "T": case "1": return SpeciesGroupCode.Pine;
                case "G": case "2": return SpeciesGroupCode.Spruce;
                case "B": case "3": return SpeciesGroupCode.Birch;
                case "C": case "8": return SpeciesGroupCode.Contorta;
                default: return SpeciesGroupCode.Unknown;
            }
        }

        /// <summary>
        /// A treatment code is the number of a TreatmentType (a sum of its flags) or a member's name;
        /// blank gives None.
        /// </summary>
        public static TreatmentType ConvertToTreatmentType(string s)
        {
            if (string.IsNullOrWhiteSpace(s))
            {
                return TreatmentType.None;
            }
            int code;
            if (int.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out code))
            {
                return (TreatmentType)code;
            }
            return (TreatmentType)Enum.Parse(typeof(TreatmentType), s.Trim(), true);
        }

        /// <summary>
        /// 1 low, 2 uniform, 3 high, or the name; null for anything else.
        /// </summary>
        public static ThinningFormType? ConvertToThinningFormType(string s)
        {
            ThinningFormType form;
            if (!string.IsNullOrWhiteSpace(s) && Enum.TryParse(s.Trim(), true, out form) && Enum.IsDefined(typeof(ThinningFormType), form))
            {
                return form;
            }
            return null;
        }
    }
}
