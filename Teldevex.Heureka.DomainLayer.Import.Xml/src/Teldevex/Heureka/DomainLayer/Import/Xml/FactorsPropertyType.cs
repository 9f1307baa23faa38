using System.ComponentModel;
using System.Xml.Serialization;

namespace Teldevex.Heureka.DomainLayer.Import.Xml
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.sis.se/ss637009")]
    public class FactorsPropertyType
    {
        
        private FactorsType itemField;
        
        private bool ownsField;
        
        public FactorsPropertyType()
        {
            this.ownsField = false;
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Factors", typeof(FactorsType))]
        [System.Xml.Serialization.XmlElementAttribute("Factors_CulturalValues", typeof(Factors_CulturalValuesType))]
        [System.Xml.Serialization.XmlElementAttribute("Factors_NatureValues", typeof(Factors_NatureValuesType))]
        [System.Xml.Serialization.XmlElementAttribute("Factors_OtherFactors", typeof(Factors_OtherFactorsType))]
        [System.Xml.Serialization.XmlElementAttribute("Factors_ReindeerHerding", typeof(Factors_ReindeerHerdingType))]
        [System.Xml.Serialization.XmlElementAttribute("Factors_SocialValues", typeof(Factors_SocialValuesType))]
        [System.Xml.Serialization.XmlElementAttribute("Factors_WaterValues", typeof(Factors_WaterValuesType))]
        public FactorsType Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool owns {
            get {
                return this.ownsField;
            }
            set {
                this.ownsField = value;
            }
        }
    }
}
