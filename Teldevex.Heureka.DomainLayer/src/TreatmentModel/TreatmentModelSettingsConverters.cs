/*
 * Display names of the treatment enums of TreatmentModelSettings.cs, read from the domain layer's
 * resources (EnumType_Member keys; the member name where a key is missing), as
 * TreatmentSystemTypeConverter does for TreatmentSystemType.
 */
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.DomainLayer.Properties;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel
{
    /// <summary>
    /// Each class here binds one enum type to the domain layer's resource manager through the base
    /// constructor and adds nothing else; the classes have no access modifier, so they are internal
    /// to this assembly.
    /// </summary>
    class TreatmentManagementConverter : ResourceEnumConverter
    {
        /// <summary>
        /// The constructor takes no arguments, so the converter can be created from its type alone.
        /// </summary>
        public TreatmentManagementConverter()
            : base(typeof(TreatmentManagement), Resources.ResourceManager)
        {
        }
    }

    /// <summary>
    /// The enum bound here is TypeOfFinalFelling, whose name does not match the converter's.
    /// </summary>
    class FinalFellingTypeConverter : ResourceEnumConverter
    {
        public FinalFellingTypeConverter()
            : base(typeof(TypeOfFinalFelling), Resources.ResourceManager)
        {
        }
    }

    class ThinningGuideTypeConverter : ResourceEnumConverter
    {
        public ThinningGuideTypeConverter()
            : base(typeof(ThinningGuideType), Resources.ResourceManager)
        {
        }
    }

    /// <summary>
    /// The enum bound here is SoilPreparationTreatmentCode.
    /// </summary>
    class SoilPreparationCodeConverter : ResourceEnumConverter
    {
        public SoilPreparationCodeConverter()
            : base(typeof(SoilPreparationTreatmentCode), Resources.ResourceManager)
        {
        }
    }

    class RegenerationMethodCodeConverter : ResourceEnumConverter
    {
        public RegenerationMethodCodeConverter()
            : base(typeof(RegenerationMethodCode), Resources.ResourceManager)
        {
        }
    }

    /// <summary>
    /// The enum bound here is TreeRetentionCondition.
    /// </summary>
    class TreeRetentionConditionTypeConverter : ResourceEnumConverter
    {
        public TreeRetentionConditionTypeConverter()
            : base(typeof(TreeRetentionCondition), Resources.ResourceManager)
        {
        }
    }
}
