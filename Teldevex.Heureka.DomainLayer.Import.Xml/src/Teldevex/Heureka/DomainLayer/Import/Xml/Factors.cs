namespace Teldevex.Heureka.DomainLayer.Import.Xml {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.sis.se/ss637009")]
    [System.Xml.Serialization.XmlRootAttribute("Factors", Namespace="http://www.sis.se/ss637009", IsNullable=false)]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Factors_OtherFactorsType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Factors_ReindeerHerdingType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Factors_SocialValuesType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Factors_CulturalValuesType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Factors_WaterValuesType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Factors_NatureValuesType))]
    public abstract class FactorsType {
        
        private LangString[] descriptionField;
        
        private object[] cuttingRestrictionField;
        
        private LangString[] otherRestrictionField;
        
        private object[] protectionField;
        
        private LangString[] managementField;
        
        private bool consultationField;
        
        private bool consultationFieldSpecified;
        
        private object consultationStatusField;
        
        private bool valuableHardwoodField;
        
        private bool valuableHardwoodFieldSpecified;
        
        private bool mountainForestField;
        
        private bool mountainForestFieldSpecified;
        
        private ConsiderationPropertyType considerationField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("description")]
        public LangString[] description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("cuttingRestriction", typeof(Code_Restrict))]
        [System.Xml.Serialization.XmlElementAttribute("cuttingRestriction_ref", typeof(RemoteCodePropertyType))]
        public object[] CuttingRestriction {
            get {
                return this.cuttingRestrictionField;
            }
            set {
                this.cuttingRestrictionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("otherRestriction")]
        public LangString[] otherRestriction {
            get {
                return this.otherRestrictionField;
            }
            set {
                this.otherRestrictionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("protection", typeof(Code_Protect))]
        [System.Xml.Serialization.XmlElementAttribute("protection_ref", typeof(RemoteCodePropertyType))]
        public object[] Protection {
            get {
                return this.protectionField;
            }
            set {
                this.protectionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("management")]
        public LangString[] management {
            get {
                return this.managementField;
            }
            set {
                this.managementField = value;
            }
        }
        
        /// <remarks/>
        public bool consultation {
            get {
                return this.consultationField;
            }
            set {
                this.consultationField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool consultationSpecified {
            get {
                return this.consultationFieldSpecified;
            }
            set {
                this.consultationFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("consultationStatus", typeof(Code_Consultation))]
        [System.Xml.Serialization.XmlElementAttribute("consultationStatus_ref", typeof(RemoteCodePropertyType))]
        public object ConsultationStatus {
            get {
                return this.consultationStatusField;
            }
            set {
                this.consultationStatusField = value;
            }
        }
        
        /// <remarks/>
        public bool valuableHardwood {
            get {
                return this.valuableHardwoodField;
            }
            set {
                this.valuableHardwoodField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool valuableHardwoodSpecified {
            get {
                return this.valuableHardwoodFieldSpecified;
            }
            set {
                this.valuableHardwoodFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public bool mountainForest {
            get {
                return this.mountainForestField;
            }
            set {
                this.mountainForestField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool mountainForestSpecified {
            get {
                return this.mountainForestFieldSpecified;
            }
            set {
                this.mountainForestFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public ConsiderationPropertyType consideration {
            get {
                return this.considerationField;
            }
            set {
                this.considerationField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.sis.se/ss637009")]
    [System.Xml.Serialization.XmlRootAttribute("Factors_OtherFactors", Namespace="http://www.sis.se/ss637009", IsNullable=false)]
    public class Factors_OtherFactorsType : FactorsType {
        
        private object typeField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("type", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("type_ref", typeof(RemoteCodePropertyType))]
        public object Type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.sis.se/ss637009")]
    [System.Xml.Serialization.XmlRootAttribute("Factors_ReindeerHerding", Namespace="http://www.sis.se/ss637009", IsNullable=false)]
    public class Factors_ReindeerHerdingType : FactorsType {
        
        private object typeField;
        
        private object reindeerHerdingAreaField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("type", typeof(Code_ReindeerHerding))]
        [System.Xml.Serialization.XmlElementAttribute("type_ref", typeof(RemoteCodePropertyType))]
        public object Type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("reindeerHerdingArea", typeof(Code_ReindeerHerdingArea))]
        [System.Xml.Serialization.XmlElementAttribute("reindeerHerdingArea_ref", typeof(RemoteCodePropertyType))]
        public object ReindeerHerdingArea {
            get {
                return this.reindeerHerdingAreaField;
            }
            set {
                this.reindeerHerdingAreaField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.sis.se/ss637009")]
    [System.Xml.Serialization.XmlRootAttribute("Factors_SocialValues", Namespace="http://www.sis.se/ss637009", IsNullable=false)]
    public class Factors_SocialValuesType : FactorsType {
        
        private object typeField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("type", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("type_ref", typeof(RemoteCodePropertyType))]
        public object Type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
    }
}
