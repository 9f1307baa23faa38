/*
 * Per-period result columns that the user names (UserResultDefinition): ten values, UserResult01
 * to UserResult10. The two digits at the end of a property's name are its one-based definition
 * index (ResultControl and SimulationReader read them so).
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.UserDefined
{
    [TreatmentUnitResult(false, "User results")]
    public class UserResultData : ICloneable
    {
        private const string UserResultCategory = "User Results";

        private static UserResultDefinition _definition = UserResultDefinition.Empty();

        /// <summary>
        /// The definition whose descriptions name the columns of this project.
        /// </summary>
        public static UserResultDefinition Definition => _definition;

        public static void SetDefinition(UserResultDefinition definition)
        {
            _definition = definition ?? UserResultDefinition.Empty();
        }

        /// <summary>
        /// The one-based index of a user result property, read from the two last digits of its
        /// name (UserResult07 gives 7); 0 for any other property.
        /// </summary>
        public static int PropertyIndex(PropertyInfo property)
        {
            string name = property.Name;
            return name.StartsWith("UserResult") && int.TryParse(name.Substring(name.Length - 2), out int index) ? index : 0;
        }

        public UserResultData()
        {
        }

        /// <summary>
        /// A period's row as a simulation makes it. No model of the program computes the user's
        /// results: the values stay empty until they are set.
        /// </summary>
        public UserResultData(TreatmentUnit treatmentUnit, int period, bool before)
        {
        }

        [Description("User result 1"), DisplayName("User Result 01"), Category(UserResultCategory)]
        public double? UserResult01 { get; set; }

        [Description("User result 2"), DisplayName("User Result 02"), Category(UserResultCategory)]
        public double? UserResult02 { get; set; }

        [Description("User result 3"), DisplayName("User Result 03"), Category(UserResultCategory)]
        public double? UserResult03 { get; set; }

        [Description("User result 4"), DisplayName("User Result 04"), Category(UserResultCategory)]
        public double? UserResult04 { get; set; }

        [Description("User result 5"), DisplayName("User Result 05"), Category(UserResultCategory)]
        public double? UserResult05 { get; set; }

        [Description("User result 6"), DisplayName("User Result 06"), Category(UserResultCategory)]
        public double? UserResult06 { get; set; }

        [Description("User result 7"), DisplayName("User Result 07"), Category(UserResultCategory)]
        public double? UserResult07 { get; set; }

        [Description("User result 8"), DisplayName("User Result 08"), Category(UserResultCategory)]
        public double? UserResult08 { get; set; }

        [Description("User result 9"), DisplayName("User Result 09"), Category(UserResultCategory)]
        public double? UserResult09 { get; set; }

        [Description("User result 10"), DisplayName("User Result 10"), Category(UserResultCategory)]
        public double? UserResult10 { get; set; }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
