/*
 * Defines Swedish species codes, species group codes, a SwedishSpeciesConfig that fills the
 * inherited map and list for those groups, and static converters between the two enums. Initialize
 * runs from the base constructor. It sets an identity SpeciesMap, adds four SpeciesItem entries
 * and derives the conifer and deciduous group lists from them. GetSweSpeciesCode picks one species
 * per group, and GetSweSpeciesGroupCode folds each species code back into a group.
 */
using System.Linq;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    /// <summary>
    /// Codes sit in numeric bands that GetSweSpeciesGroupCode mostly folds into one group each,
    /// e.g. 10–14 into Pine, except LarixSibirica (13), which goes to Larch.
    /// </summary>
    public enum SweSpeciesCode
    {
        Unknown = 9,
        Pinus = 10,
        PinusSylvestris = 11,
        PinusMugo = 12,
        LarixSibirica = 13,
        PinusOther = 14,

        Picea = 20,
        PiceaAbies = 21,
        PiceaOther = 22,

        Abies = 23,
        OtherConifer = 24,
        Betula = 30,
        BetulaPendula = 31,
        BetulaPubescens = 32,
        OtherBroadleafIncludingAspen = 40,
        PopulusTremula = 41,
        Querqus = 51,
        FagusSylvatica = 61,
        SouthernBroadleaf = 70,
        FraxinusExcelsior = 71,
        UlmusGlabra = 72,
        TiliaCordata =73,
        AcerPlatanoides = 74,
        CarpinusBetulus = 75,
        PrunusAvium = 76,
        PinusContorta = 81,
        OtherBroadleafExcludingAspen = 90,
        AlnusGlutinosa = 91,
        AlnusIncana = 92,
        AcerPseudoplatanus = 93,
        SalixCaprea = 94,
        SorbusAucuparia = 95,
        OtherBroadleaf = 96,
        SorbusAria = 97

    }


    /// <summary>
    /// Values equal the int constants of SwedishSpeciesConfig one for one, so casting between them
    /// keeps the meaning.
    /// </summary>
    public enum SweSpeciesGroupCode
    {
        Unknown = 0,
        Pine = 1,
        Spruce = 2,
        Birch = 3,
        Aspen = 4,
        Oak = 5,
        Beech = 6,
        SouthernBroadleaf = 7,
        Contorta = 8,
        OtherBroadleaf = 9,
        Larch = 10
    }

    public class SwedishSpeciesConfig : SpeciesConfigurationManager
    {
        /// <summary>
        /// Used both as SpeciesMap keys and values and as SpeciesItem group codes; they must stay
        /// in step with SweSpeciesGroupCode.
        /// </summary>
        public const int Unknown = 0;
        public const int Pine = 1;
        public const int Spruce = 2;
        public const int Birch = 3;
        public const int Aspen = 4;
        public const int Oak = 5;
        public const int Beech = 6;
        public const int SouthernBroadleaf = 7;
        public const int Contorta = 8;
        public const int OtherBroadleaf = 9;
        public const int Larch = 10;

        /// <summary>
        /// Empty because the base constructor has already created the collections and called the
        /// overridden Initialize.
        /// </summary>
        public SwedishSpeciesConfig()
        {
        }

        /// <summary>
        /// Does not call base.Initialize: the base entries use keys 0 and 1, which this method adds
        /// again, so Dictionary.Add would throw ArgumentException.
        /// </summary>
        public override void Initialize()
        {
            // Each group maps to itself, giving 11 keys from 0 to 10; GetSpeciesGroup(5) returns
            // 5, and any other key such as 11 throws.
            SpeciesMap.Add( Pine, Pine );
            SpeciesMap.Add( Spruce, Spruce );
            SpeciesMap.Add( Birch, Birch );
            SpeciesMap.Add( Aspen, Aspen );
            SpeciesMap.Add( Beech, Beech );
            SpeciesMap.Add( Oak, Oak );
            SpeciesMap.Add( OtherBroadleaf, OtherBroadleaf );
            SpeciesMap.Add( SouthernBroadleaf, SouthernBroadleaf );
            SpeciesMap.Add( Larch, Larch );
            SpeciesMap.Add( Contorta, Contorta );
            SpeciesMap.Add( 0, Unknown );

            // Only four groups get SpeciesItem entries; each pairs a group constant with one
            // SweSpeciesCode and a conifer flag.
            SpeciesList.Add( new SpeciesItem(Pine, (int)SweSpeciesCode.PinusSylvestris,true ));
            SpeciesList.Add( new SpeciesItem(Spruce, (int)SweSpeciesCode.PiceaAbies,true) );
            SpeciesList.Add( new SpeciesItem(Birch, (int)SweSpeciesCode.Betula,false));
            SpeciesList.Add( new SpeciesItem(Aspen, (int)SweSpeciesCode.PopulusTremula,false));

            // Must follow the SpeciesList adds; ToList takes a snapshot, so here ConiferSpecies is
            // [1, 2] and DeciduousSpecies is [3, 4], and later SpeciesList changes do not reach
            // them.
            ConiferSpecies = SpeciesList.Where(s => s.IsConifer).Select(s => s.SweSpeciesGroupCode ).ToList();
            DeciduousSpecies = SpeciesList.Where(s => !s.IsConifer).Select(s => s.SweSpeciesGroupCode).ToList();
        }

        /// <summary>
        /// Return the SweSpeciesCode for a group
        /// </summary>
        public static SweSpeciesCode GetSweSpeciesCode( SweSpeciesGroupCode species )
        {
            // Unknown and any value outside the enum fall to the default SweSpeciesCode.Unknown
            // (9). Passing the result to GetSweSpeciesGroupCode gives back the same group for
            // every named group except Unknown, which comes back as OtherBroadleaf because code 9
            // hits that method's default.
            switch ( species )
            {
                case SweSpeciesGroupCode.Aspen: return SweSpeciesCode.PopulusTremula;
                case SweSpeciesGroupCode.Beech: return SweSpeciesCode.FagusSylvatica;
                case SweSpeciesGroupCode.Birch: return SweSpeciesCode.Betula;
                case SweSpeciesGroupCode.OtherBroadleaf: return SweSpeciesCode.OtherBroadleafExcludingAspen;
                case SweSpeciesGroupCode.Contorta: return SweSpeciesCode.PinusContorta;
                case SweSpeciesGroupCode.SouthernBroadleaf: return SweSpeciesCode.SouthernBroadleaf;
                case SweSpeciesGroupCode.Oak: return SweSpeciesCode.Querqus;
                case SweSpeciesGroupCode.Pine: return SweSpeciesCode.PinusSylvestris;
                case SweSpeciesGroupCode.Spruce: return SweSpeciesCode.PiceaAbies;
                case SweSpeciesGroupCode.Larch: return SweSpeciesCode.LarixSibirica;
                default: return SweSpeciesCode.Unknown;
             }
        }

        /// <summary>
        /// Return the SweSpeciesGroupCode	 for a SweSpeciesCode
        /// </summary>
        public static SweSpeciesGroupCode GetSweSpeciesGroupCode(SweSpeciesCode species )
        {
            // No branch returns SweSpeciesGroupCode.Unknown; Unknown (9), codes 90 to 97 and any
            // undefined value all reach the default and become OtherBroadleaf.
            switch ( species )
            {
                case SweSpeciesCode.Pinus:
                case SweSpeciesCode.PinusSylvestris:
                case SweSpeciesCode.PinusMugo:
                case SweSpeciesCode.PinusOther:

                    return SweSpeciesGroupCode.Pine;

                case SweSpeciesCode.LarixSibirica:
                    return SweSpeciesGroupCode.Larch;

                case SweSpeciesCode.PinusContorta:
                    return SweSpeciesGroupCode.Contorta;

                // Abies and OtherConifer count as Spruce even though they are not Picea codes.
                case SweSpeciesCode.Picea:
                case SweSpeciesCode.PiceaAbies:
                case SweSpeciesCode.PiceaOther:
                case SweSpeciesCode.Abies:
                case SweSpeciesCode.OtherConifer:
                    return SweSpeciesGroupCode.Spruce;

                case SweSpeciesCode.Betula:
                case SweSpeciesCode.BetulaPendula:
                case SweSpeciesCode.BetulaPubescens:
                    return SweSpeciesGroupCode.Birch;

                case SweSpeciesCode.PopulusTremula:
                    return SweSpeciesGroupCode.Aspen;

                case SweSpeciesCode.Querqus:
                    return SweSpeciesGroupCode.Oak;

                case SweSpeciesCode.FagusSylvatica:
                    return SweSpeciesGroupCode.Beech;

                case SweSpeciesCode.SouthernBroadleaf:
                case SweSpeciesCode.FraxinusExcelsior:
                case SweSpeciesCode.UlmusGlabra:
                case SweSpeciesCode.TiliaCordata:
                case SweSpeciesCode.AcerPlatanoides:
                case SweSpeciesCode.CarpinusBetulus:
                case SweSpeciesCode.PrunusAvium:
                    return SweSpeciesGroupCode.SouthernBroadleaf;

                case SweSpeciesCode.OtherBroadleafIncludingAspen:
                    return SweSpeciesGroupCode.OtherBroadleaf;

                default:
                    return SweSpeciesGroupCode.OtherBroadleaf;
            }
        }


       

    }

    /// <summary>
    /// Pairs a group code with a species code and a conifer flag; SwedishSpeciesConfig filters its
    /// list on IsConifer.
    /// </summary>
    public class SpeciesItem
    {
        public SpeciesItem(int SweSpeciesGroupCode, int SweSpeciesCode, bool isConifer)
        {
            this.SweSpeciesGroupCode = SweSpeciesGroupCode;
            this.SweSpeciesCode = SweSpeciesCode;
            IsConifer = isConifer;
        }

        public int SweSpeciesGroupCode { get; set; }
        public int SweSpeciesCode { get; set; }
        public bool IsConifer { get; set; }

    }

}
