/*
 * Holds a fixed table of county settings, each pairing a county code with a site index and the
 * species group that index refers to. The static constructor builds one shared instance per listed
 * code into a dictionary when the class is first used, and GetDefaultCountyData looks instances up
 * by code. Instances cannot be changed after construction, so the same objects can be handed to
 * every caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    /// <summary>
    /// Information for each county, at the moment contains site-index and site-index species for each county
    /// </summary>
    public class CountyData
    {
        public CountyCode CountyCode { get; }

        /// <summary>
        /// Site Index Setting for the specific county
        /// </summary>
        public int SiteIndex { get; }

        /// <summary>
        /// Site index species
        /// </summary>
        public SpeciesGroupCode SiteIndexSpecies { get; }
        /// <summary>
        /// Filled once by the static constructor and only read afterwards; keyed by CountyCode,
        /// with one entry per code listed there.
        /// </summary>
        private static IDictionary<CountyCode, CountyData> _countyDict;

        /// <summary>
        /// Private, so the table in the static constructor is the only source of instances.
        /// </summary>
        private CountyData(CountyCode code, int sis, SpeciesGroupCode species)
        {
            CountyCode = code;
            SiteIndex = sis;
            SiteIndexSpecies = species;
        }

        static CountyData()
        {
            // The query selects each entry unchanged, so the dictionary holds exactly the listed
            // objects keyed by their own CountyCode. ToDictionary throws on a repeated key, so
            // listing a code twice makes the type fail to initialize and every later use of
            // CountyData throws.
            _countyDict = (from cd in new List<CountyData>()
                {
                    new CountyData(CountyCode.BDLappmark, 14, SpeciesGroupCode.Spruce), 
                    new CountyData(CountyCode.BDKust, 18, SpeciesGroupCode.Pine), 

                    new CountyData(CountyCode.ACLappmark, 17, SpeciesGroupCode.Spruce), 
                    new CountyData(CountyCode.ACKust, 20, SpeciesGroupCode.Spruce), 
                    
                    new CountyData(CountyCode.ZJamtland, 20, SpeciesGroupCode.Spruce), 
                    new CountyData(CountyCode.ZHarjedalen, 20, SpeciesGroupCode.Spruce), 
                    
                    new CountyData(CountyCode.YAngermanland, 22, SpeciesGroupCode.Spruce), 
                    new CountyData(CountyCode.YMedelpad, 23, SpeciesGroupCode.Spruce), 
                    
                    new CountyData(CountyCode.XHalsingland, 25, SpeciesGroupCode.Spruce), 
                    new CountyData(CountyCode.XGavleborg, 27, SpeciesGroupCode.Spruce), 
                    
                    new CountyData(CountyCode.WSalenIdre, 14, SpeciesGroupCode.Pine), 
                    new CountyData(CountyCode.W, 25, SpeciesGroupCode.Spruce), 
                    
                    new CountyData(CountyCode.S, 28, SpeciesGroupCode.Spruce), 
                    new CountyData(CountyCode.T, 29, SpeciesGroupCode.Spruce), 

                    new CountyData(CountyCode.U, 28, SpeciesGroupCode.Spruce), 
                    new CountyData(CountyCode.C, 27, SpeciesGroupCode.Spruce), 
                    new CountyData(CountyCode.AB, 27, SpeciesGroupCode.Spruce), 
                    new CountyData(CountyCode.D, 29, SpeciesGroupCode.Spruce), 
                    new CountyData(CountyCode.E, 30, SpeciesGroupCode.Spruce),

                    new CountyData(CountyCode.R, 29, SpeciesGroupCode.Spruce), 
                    
                    new CountyData(CountyCode.PDalsland, 30, SpeciesGroupCode.Spruce), 
                    new CountyData(CountyCode.PVastergotland, 30, SpeciesGroupCode.Spruce), 
                    new CountyData(CountyCode.F, 30, SpeciesGroupCode.Spruce), 
                    new CountyData(CountyCode.G, 30, SpeciesGroupCode.Spruce), 
                    new CountyData(CountyCode.H, 30, SpeciesGroupCode.Spruce), 
                    new CountyData(CountyCode.O, 30, SpeciesGroupCode.Spruce), 
                    
                    new CountyData(CountyCode.N, 32, SpeciesGroupCode.Spruce), 
                    new CountyData(CountyCode.L, 32, SpeciesGroupCode.Spruce), 
                    
                    new CountyData(CountyCode.M, 33, SpeciesGroupCode.Spruce), 
                    new CountyData(CountyCode.K, 32, SpeciesGroupCode.Spruce), 
                    new CountyData(CountyCode.I, 19, SpeciesGroupCode.Pine), 
                }
                select cd).ToDictionary(cd => cd.CountyCode, cd => cd);
        }
    
        /// <summary>
        /// Returns the shared instance for the code, so every call with the same code yields the
        /// same object.
        /// </summary>
        public static CountyData GetDefaultCountyData(CountyCode c)
        {
            // The dictionary indexer throws KeyNotFoundException for a code the table does not
            // list; there is no fallback value.
            return _countyDict[c];
        }
    }
}
