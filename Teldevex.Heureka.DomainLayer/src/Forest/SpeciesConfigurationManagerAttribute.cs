/*
 * Class-level attribute that records a species configuration name and, for Swedish, creates a
 * SwedishSpeciesConfig in Spc; GetAttribute reads the attribute back from a type through
 * reflection.
 */
using System;
using System.Reflection;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    public enum SpeciesConfigurationName
    {
        Swedish = 0,
        Custom = 1,
    };

    [AttributeUsage( AttributeTargets.Class )]
    [CLSCompliant(true)]
    public class SpeciesConfigurationttribute : Attribute
    {
        public SpeciesConfigurationName ConfigName { get; private set;}

        /// <summary>
        /// Left null for Custom, which has no case in the constructor's switch.
        /// </summary>
        public SpeciesConfigurationManager Spc;
        public SpeciesConfigurationttribute( SpeciesConfigurationName config )
        {
            ConfigName = config;
            switch ( config)
            {
             case SpeciesConfigurationName.Swedish:
             {
                  Spc = new SwedishSpeciesConfig();
                 break;
             }
            }
        }

        public static SpeciesConfigurationttribute GetAttribute( Type type )
        {
            // Yields null when the type carries no such attribute.
            return Attribute.GetCustomAttribute( type, typeof( SpeciesConfigurationttribute ) ) as SpeciesConfigurationttribute;
        }
    }

}
