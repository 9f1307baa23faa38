/*
 * Loads FMPP import settings from a key=value text file, then builds the map projection, species
 * code map and soil texture code map from them. The constructor calls initFromConfigFile, which
 * reads the file by reflection, sets ProjectionInfo when CRS was given, and then builds both maps.
 * The order matters: reading the file sets _dir and SpeciesDef, and both map builders use them to
 * find their default files and to choose a branch. A missing file does not stop loading; built-in
 * defaults are used instead.
 */
using DotSpatial.Projections;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
namespace Teldevex.Heureka.DomainLayer.Import.FMPP
{
    public class FMPPImportConfigParameters
    {
        /// <summary>
        /// Codes 1 to 7 map to species, and codes 8 and 9 map to null. This one static instance is
        /// assigned to every object that falls back to it.
        /// </summary>
        private static readonly IDictionary<int, SpeciesCode?> _defaultSpeciesMap
            = new Dictionary<int, SpeciesCode?>()
            { { 1, SpeciesCode.PinusSylvestris }, { 2, SpeciesCode.PiceaAbies }, { 3, SpeciesCode.BetulaPendula },
                { 4, SpeciesCode.FagusSylvatica }, { 5, SpeciesCode.Querqus}, { 6, SpeciesCode.PopulusTremula},
                { 7, SpeciesCode.OtherBroadleafExcludingAspen}, { 8, null}, { 9, null},};

        private readonly string _fileConfig;
        /// <summary>
        /// Set only when the config file exists; setSpeciesMap and setSoilTextureMap look for their
        /// default files in this directory.
        /// </summary>
        private string _dir;

        public int Version { get; set; } = 1;

        public string CRS { get; set; } // CRS text e.g. EPSG:<epsg code>

        public int NumSoilMoistClasses { get; set; } = 4;

        /// <summary>
        /// Digit count of species codes; setSpeciesMap sets it to 2 for the Heureka definition, or
        /// raises it to the longest code in a map file.
        /// </summary>
        public int NumPosSpeciesCode { get; set; } = 1;

        public  FMPPSpeciesCodeDefinition SpeciesDef { get; set; }
        /// <summary>
        /// Stays null unless CRS is set when the constructor runs.
        /// </summary>
        public ProjectionInfo ProjectionInfo { get; private set; }


        public IDictionary<int, SpeciesCode?> SpeciesMap { get; set; }
        public IDictionary<int, TextureType> SoilTextureTypeMap { get; set; }

        /// <summary>
        /// fileConfig may name either the config file or the directory that holds IpakConfig.txt.
        /// </summary>
        public FMPPImportConfigParameters(string fileConfig = null, string speciesMapFile = null, string soilTextureFile = null)
        {
            initFromConfigFile(fileConfig, speciesMapFile, soilTextureFile);
        }

        private void initFromConfigFile(string fileConfig, string speciesMapFile = null, string soilTextureFile = null)
        {
            if ( !File.Exists(fileConfig) && Directory.Exists(fileConfig) )
            {
                fileConfig = Path.Combine(fileConfig, "IpakConfig.txt");
            }

            if (File.Exists(fileConfig))
            {
                _dir = Path.GetDirectoryName(fileConfig);
                readConfigFile(fileConfig);
            }
            if ( !string.IsNullOrEmpty(CRS) )
            {
                setMapProjection();
            }
            setSpeciesMap(speciesMapFile);
            setSoilTextureMap(soilTextureFile);
        } 

        private void setMapProjection()
        {
            if (!string.IsNullOrEmpty(CRS))
            {
                try
                {
                    // For "EPSG:3006", s[0] is "EPSG" and s[1] is "3006". Text without a colon
                    // throws on s[1].
                    string[] s = CRS.Split(':');
                    this.ProjectionInfo = ProjectionInfo.FromAuthorityCode(s[0], int.Parse(s[1]));
                }
                catch (Exception e)
                {
                    // Callers receive a plain Exception that carries only the original message.
                    throw new Exception(e.Message);
                }
            }

        }

        private void readConfigFile(string fileConfig)
        {
            if (!File.Exists(fileConfig)) return;

            try
            {
                string[] lines = File.ReadAllLines(fileConfig);
                Type pType = typeof(FMPPImportConfigParameters);
                foreach (var line in lines)
                {
                    if (string.IsNullOrWhiteSpace(line)) continue;
                    // Only the key is trimmed. The value is whatever follows the first '=', so
                    // text after a second '=' is lost, and a line with no '=' throws on pair[1].
                    string[] pair = line.Split('=');
                    pair[0] = pair[0].Trim();
                    // Matches any public instance property, ignoring case, so "crs" and "CRS" both
                    // set CRS.
                    var pInfo = pType.GetProperty(pair[0],
                        BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase);

                    // The catch below rethrows this as a plain Exception with the same message.
                    if (pInfo == null) throw new HeurekaIOErrorException("Import config parameter " + 
                                                                         pair[0] + " does not exist. ");
                    
                    if (pInfo.PropertyType.IsEnum)
                    {
                        // If no enum name matches the value, ignoring case, the property keeps its
                        // current value.
                        foreach (var enumVal in Enum.GetValues(pInfo.PropertyType))
                        {
                            if (enumVal.ToString().Equals(pair[1], StringComparison.OrdinalIgnoreCase))
                            {
                                pInfo.SetValue(this, enumVal);
                            }
                        }
                        continue;
                    }
                    if (pInfo.PropertyType == typeof(int))
                    {
                        double v;
                        // The value is parsed as a double in the current culture and rounded by
                        // Convert.ToInt32, so "3.7" gives 4. Text that does not parse leaves the
                        // property unchanged.
                        if (double.TryParse(pair[1], out v))
                        {
                            pInfo.SetValue(this, Convert.ToInt32(v));
                        }
                    }
                    else if (pInfo.PropertyType == typeof(double))
                    {
                        double v;
                        if (double.TryParse(pair[1], out v))
                        {
                            pInfo.SetValue(this, v);
                        }
                    }
                    else
                    {
                        // Any property that is not an enum, int or double, such as CRS, receives
                        // the raw text.
                        pInfo.SetValue(this, pair[1]);
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        private void setSpeciesMap(string fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName) && !string.IsNullOrWhiteSpace(_dir) )
            {
                fileName = Path.Combine(_dir, "SpeciesDef.csv");
            }

            // The Ipak definition, or a missing map file outside the Heureka definition, uses the
            // shared default map and returns before the 0 and -1 fallbacks below.
            if ((!File.Exists(fileName) && SpeciesDef != FMPPSpeciesCodeDefinition.Heureka)
                || SpeciesDef == FMPPSpeciesCodeDefinition.Ipak)
            {
                SpeciesMap = _defaultSpeciesMap;
                return;
            }

            SpeciesMap = new Dictionary<int, SpeciesCode?>();
            // The Heureka definition does not need or read the map file. Codes
            // are the enum's own values.
            if (SpeciesDef == FMPPSpeciesCodeDefinition.Heureka)
            {
                // Each enum value maps to itself, so no file is needed.
                foreach (SpeciesCode sc in Enum.GetValues(typeof(SpeciesCode)))
                {
                    SpeciesMap.Add((int)sc, sc);
                }
                NumPosSpeciesCode = 2;
            }
            else
            {
                string[] lines = File.ReadAllLines(fileName);
                foreach (var line in lines)
                {
                    // A line such as "12;PiceaAbies" maps code 12 to PiceaAbies. Enum.TryParse
                    // also accepts a numeric name, so "12;3" maps 12 to enum value 3.
                    string[] pair = line.Split(new char[] { ';', '\t', ',' });
                    int code;
                    if (int.TryParse(pair [0], out code))
                    {
                        SpeciesCode spCode;
                        // A name that does not parse skips the entry, but its code still counts
                        // toward NumPosSpeciesCode. A duplicate code makes Add throw.
                        if (pair.Length > 1 && Enum.TryParse(pair [1], true, out spCode))
                        {
                            SpeciesMap.Add(code, spCode);
                        }
                        // The digit count comes from the printed code, so 105 counts 3 and -1
                        // counts 2 because of the minus sign.
                        if ( code.ToString().Length > NumPosSpeciesCode )
                        {
                            NumPosSpeciesCode = code.ToString().Length;
                        }
                    }
                }
            }
            // Codes 0 and -1 fall back to OtherBroadleafExcludingAspen unless the file defined them.
            if (!SpeciesMap.ContainsKey(0) )
            {
                SpeciesMap.Add(0, SpeciesCode.OtherBroadleafExcludingAspen);
            }
            if (!SpeciesMap.ContainsKey(-1))
            {
                SpeciesMap.Add(-1, SpeciesCode.OtherBroadleafExcludingAspen);
            }
        }

        private void setSoilTextureMap(string fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName) && !string.IsNullOrWhiteSpace(_dir))
            {
                fileName = Path.Combine(_dir, "SoilTextureDef.csv");
            }
            // Valid lines need a code and a TextureType name. A duplicate code makes Add throw.
            SoilTextureTypeMap = new Dictionary<int, TextureType>();
            if ( File.Exists(fileName) )
            {
                string[] lines = File.ReadAllLines(fileName);
                foreach (var line in lines)
                {
                    string[] pair = line.Split(new char[] { ';', '\t', ',' });
                    int code;
                    TextureType texType;
                    if (pair.Length > 1 && int.TryParse(pair[0], out code) && Enum.TryParse( pair[1], true, out texType ) )
                    {
                        SoilTextureTypeMap.Add(code, texType);
                    }
                }
            }
            // A missing file, or a file with no valid lines, leaves the map empty, and each enum
            // value then maps to itself.
            if (  SoilTextureTypeMap.Count == 0 )
            {
                foreach (TextureType texType in Enum.GetValues(typeof(TextureType)))
                {
                    SoilTextureTypeMap.Add((int)texType, texType);
                }
            }
        }
    }
}
