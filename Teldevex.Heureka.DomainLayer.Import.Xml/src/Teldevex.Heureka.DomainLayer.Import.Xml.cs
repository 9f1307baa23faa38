using System.Xml.Serialization;

namespace Teldevex.Heureka.DomainLayer.Import.Xml {

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.sis.se/ss637009")]
[System.Xml.Serialization.XmlRootAttribute("DecimalPair", Namespace="http://www.sis.se/ss637009", IsNullable=false)]
public partial class DecimalPairType {
    
    private decimal cField;
    
    private decimal vField;
    
    /// <remarks/>
    public decimal c {
        get {
            return this.cField;
        }
        set {
            this.cField = value;
        }
    }
    
    /// <remarks/>
    public decimal v {
        get {
            return this.vField;
        }
        set {
            this.vField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.sis.se/ss637009")]
public partial class SeedPropertyType {
    
    private SeedType seedField;
    
    private bool ownsField;
    
    public SeedPropertyType() {
        this.ownsField = false;
    }
    
    /// <remarks/>
    public SeedType Seed {
        get {
            return this.seedField;
        }
        set {
            this.seedField = value;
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

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.sis.se/ss637009")]
[System.Xml.Serialization.XmlRootAttribute("Seed", Namespace="http://www.sis.se/ss637009", IsNullable=false)]
public partial class SeedType {
    
    private Code_Species speciesField;
    
    private Quantity densityField;
    
    private string lineageIdField;
    
    private LangString[] lineageField;
    
    /// <remarks/>
    public Code_Species species {
        get {
            return this.speciesField;
        }
        set {
            this.speciesField = value;
        }
    }
    
    /// <remarks/>
    public Quantity density {
        get {
            return this.densityField;
        }
        set {
            this.densityField = value;
        }
    }
    
    /// <remarks/>
    public string lineageId {
        get {
            return this.lineageIdField;
        }
        set {
            this.lineageIdField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("lineage")]
    public LangString[] lineage {
        get {
            return this.lineageField;
        }
        set {
            this.lineageField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.sis.se/ss637009")]
public partial class LangString {
    
    private string langField;
    
    private string indexField;
    
    private string noteKeyField;
    
    private string valueField;
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string lang {
        get {
            return this.langField;
        }
        set {
            this.langField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute(DataType="integer")]
    public string index {
        get {
            return this.indexField;
        }
        set {
            this.indexField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string noteKey {
        get {
            return this.noteKeyField;
        }
        set {
            this.noteKeyField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTextAttribute()]
    public string Value {
        get {
            return this.valueField;
        }
        set {
            this.valueField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.sis.se/ss637009")]
public partial class PlantPropertyType {
    
    private PlantType plantField;
    
    private bool ownsField;
    
    public PlantPropertyType() {
        this.ownsField = false;
    }
    
    /// <remarks/>
    public PlantType Plant {
        get {
            return this.plantField;
        }
        set {
            this.plantField = value;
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

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.sis.se/ss637009")]
[System.Xml.Serialization.XmlRootAttribute("Plant", Namespace="http://www.sis.se/ss637009", IsNullable=false)]
public partial class PlantType {
    
    private Code_Species speciesField;
    
    private Quantity densityField;
    
    private object methodField;
    
    private Quantity ageField;
    
    private object protectionField;
    
    private object nurseryField;
    
    private LangString[] batchField;
    
    private string lineageIdField;
    
    private LangString[] lineageField;
    
    /// <remarks/>
    public Code_Species species {
        get {
            return this.speciesField;
        }
        set {
            this.speciesField = value;
        }
    }
    
    /// <remarks/>
    public Quantity density {
        get {
            return this.densityField;
        }
        set {
            this.densityField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("method", typeof(string))]
    [System.Xml.Serialization.XmlElementAttribute("method_ref", typeof(RemoteCodePropertyType))]
    public object Method {
        get {
            return this.methodField;
        }
        set {
            this.methodField = value;
        }
    }
    
    /// <remarks/>
    public Quantity age {
        get {
            return this.ageField;
        }
        set {
            this.ageField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("protection", typeof(string))]
    [System.Xml.Serialization.XmlElementAttribute("protection_ref", typeof(RemoteCodePropertyType))]
    public object Protection {
        get {
            return this.protectionField;
        }
        set {
            this.protectionField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("nursery", typeof(string))]
    [System.Xml.Serialization.XmlElementAttribute("nursery_ref", typeof(RemoteCodePropertyType))]
    public object Nursery {
        get {
            return this.nurseryField;
        }
        set {
            this.nurseryField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("batch")]
    public LangString[] batch {
        get {
            return this.batchField;
        }
        set {
            this.batchField = value;
        }
    }
    
    /// <remarks/>
    public string lineageId {
        get {
            return this.lineageIdField;
        }
        set {
            this.lineageIdField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("lineage")]
    public LangString[] lineage {
        get {
            return this.lineageField;
        }
        set {
            this.lineageField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.sis.se/ss637009")]
public partial class HarvestPropertyType {
    
    private HarvestType harvestField;
    
    /// <remarks/>
    public HarvestType Harvest {
        get {
            return this.harvestField;
        }
        set {
            this.harvestField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.sis.se/ss637009")]
[System.Xml.Serialization.XmlRootAttribute("Harvest", Namespace="http://www.sis.se/ss637009", IsNullable=false)]
public partial class HarvestType {
    
    private object[] speciesField;
    
    private decimal shareStemsField;
    
    private bool shareStemsFieldSpecified;
    
    private decimal shareAreaField;
    
    private bool shareAreaFieldSpecified;
    
    private decimal shareVolumeField;
    
    private bool shareVolumeFieldSpecified;
    
    private decimal shareDiameterField;
    
    private bool shareDiameterFieldSpecified;
    
    private Quantity totalVolumeField;
    
    private bool ownsField;
    
    public HarvestType() {
        this.ownsField = false;
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("species", typeof(Code_Species))]
    [System.Xml.Serialization.XmlElementAttribute("species_ref", typeof(RemoteCodePropertyType))]
    public object[] Species {
        get {
            return this.speciesField;
        }
        set {
            this.speciesField = value;
        }
    }
    
    /// <remarks/>
    public decimal shareStems {
        get {
            return this.shareStemsField;
        }
        set {
            this.shareStemsField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool shareStemsSpecified {
        get {
            return this.shareStemsFieldSpecified;
        }
        set {
            this.shareStemsFieldSpecified = value;
        }
    }
    
    /// <remarks/>
    public decimal shareArea {
        get {
            return this.shareAreaField;
        }
        set {
            this.shareAreaField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool shareAreaSpecified {
        get {
            return this.shareAreaFieldSpecified;
        }
        set {
            this.shareAreaFieldSpecified = value;
        }
    }
    
    /// <remarks/>
    public decimal shareVolume {
        get {
            return this.shareVolumeField;
        }
        set {
            this.shareVolumeField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool shareVolumeSpecified {
        get {
            return this.shareVolumeFieldSpecified;
        }
        set {
            this.shareVolumeFieldSpecified = value;
        }
    }
    
    /// <remarks/>
    public decimal shareDiameter {
        get {
            return this.shareDiameterField;
        }
        set {
            this.shareDiameterField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool shareDiameterSpecified {
        get {
            return this.shareDiameterFieldSpecified;
        }
        set {
            this.shareDiameterFieldSpecified = value;
        }
    }
    
    /// <remarks/>
    public Quantity totalVolume {
        get {
            return this.totalVolumeField;
        }
        set {
            this.totalVolumeField = value;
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

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.sis.se/ss637009")]
public partial class ActivityPropertyType {
    
    private ActivityType itemField;

    private ItemChoiceType itemElementNameField;
    
    private bool ownsField;
    
    public ActivityPropertyType() {
        this.ownsField = false;
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("Activity", typeof(ActivityType))]
    [System.Xml.Serialization.XmlElementAttribute("Activity_AZ", typeof(Activity_Z_Type))]
    [System.Xml.Serialization.XmlElementAttribute("Activity_BZ", typeof(Activity_Z_Type))]
    [System.Xml.Serialization.XmlElementAttribute("Activity_Burning_GA", typeof(Activity_Burning_GAType))]
    [System.Xml.Serialization.XmlElementAttribute("Activity_CZ", typeof(Activity_Z_Type))]
    [System.Xml.Serialization.XmlElementAttribute("Activity_Cleaning_BA", typeof(Activity_Cleaning_BAType))]
    [System.Xml.Serialization.XmlElementAttribute("Activity_DZ", typeof(Activity_Z_Type))]
    [System.Xml.Serialization.XmlElementAttribute("Activity_Drainage_DA", typeof(Activity_Drainage_DAType))]
    [System.Xml.Serialization.XmlElementAttribute("Activity_EZ", typeof(Activity_Z_Type))]
    [System.Xml.Serialization.XmlElementAttribute("Activity_FZ", typeof(Activity_Z_Type))]
    [System.Xml.Serialization.XmlElementAttribute("Activity_Felling_AA", typeof(Activity_Felling_AAType))]
    [System.Xml.Serialization.XmlElementAttribute("Activity_Fertilisation_FA", typeof(Activity_Fertilisation_FAType))]
    [System.Xml.Serialization.XmlElementAttribute("Activity_GZ", typeof(Activity_Z_Type))]
    [System.Xml.Serialization.XmlElementAttribute("Activity_HZ", typeof(Activity_Z_Type))]
    [System.Xml.Serialization.XmlElementAttribute("Activity_Inventory", typeof(Activity_InventoryType))]
    [System.Xml.Serialization.XmlElementAttribute("Activity_Natural_CC", typeof(Activity_Natural_CCType))]
    [System.Xml.Serialization.XmlElementAttribute("Activity_OtherCutting_AC", typeof(Activity_OtherCutting_ACType))]
    [System.Xml.Serialization.XmlElementAttribute("Activity_Planting_CA", typeof(Activity_Planting_CAType))]
    [System.Xml.Serialization.XmlElementAttribute("Activity_Protection_EA", typeof(Activity_Protection_EAType))]
    [System.Xml.Serialization.XmlElementAttribute("Activity_Pruning_HC", typeof(Activity_Pruning_HCType))]
    [System.Xml.Serialization.XmlElementAttribute("Activity_RemoveResidue_HA", typeof(Activity_RemoveResidue_HAType))]
    [System.Xml.Serialization.XmlElementAttribute("Activity_RemoveStump_HB", typeof(Activity_RemoveStump_HBType))]
    [System.Xml.Serialization.XmlElementAttribute("Activity_SoilPreparation_CD", typeof(Activity_SoilPreparation_CDType))]
    [System.Xml.Serialization.XmlElementAttribute("Activity_Sowing_CB", typeof(Activity_Sowing_CBType))]
    [System.Xml.Serialization.XmlElementAttribute("Activity_Thinning_AB", typeof(Activity_Thinning_ABType))]
    [System.Xml.Serialization.XmlElementAttribute("Activity_UnderCleaning_BB", typeof(Activity_UnderCleaning_BBType))]
    [System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemElementName")]
    public ActivityType Item {
        get {
            return this.itemField;
        }
        set {
            this.itemField = value;
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public ItemChoiceType ItemElementName {
        get {
            return this.itemElementNameField;
        }
        set {
            this.itemElementNameField = value;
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

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
[System.SerializableAttribute()]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(Place_ShapeType))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(Place_AdministrativeType))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(Place_PlanType))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(Place_ParcelType))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(Place_CompartmentType))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(Place_TransectType))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(Place_CircleType))]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.sis.se/ss637009")]
[System.Xml.Serialization.XmlRootAttribute("Place", Namespace="http://www.sis.se/ss637009", IsNullable=false)]
public abstract partial class PlaceType : AbstractFeatureType {
    
    private string placeNameField;
    
    private string placeIdField;
    
    private Quantity areaField;
    
    private LangString[] noteField;
    
    private PositionQualityPropertyType posQualityField;
    
    private InventoryPropertyType[] inventoryField;
    
    private FactorsPropertyType[] factorsField;
    
    private PlacePropertyType[] nearField;
    
    private PlacePropertyType[] enclosesField;
    
    private ObjectPropertyType[] objectField;

    private OccasionPropertyType[] occasionField;

    /// <remarks/>
    public string placeName {
        get {
            return this.placeNameField;
        }
        set {
            this.placeNameField = value;
        }
    }
    
    /// <remarks/>
    public string placeId {
        get {
            return this.placeIdField;
        }
        set {
            this.placeIdField = value;
        }
    }
    
    /// <remarks/>
    public Quantity area {
        get {
            return this.areaField;
        }
        set {
            this.areaField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("note")]
    public LangString[] note {
        get {
            return this.noteField;
        }
        set {
            this.noteField = value;
        }
    }
    
    /// <remarks/>
    public PositionQualityPropertyType posQuality {
        get {
            return this.posQualityField;
        }
        set {
            this.posQualityField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("inventory")]
    public InventoryPropertyType[] inventory {
        get {
            return this.inventoryField;
        }
        set {
            this.inventoryField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("factors")]
    public FactorsPropertyType[] factors {
        get {
            return this.factorsField;
        }
        set {
            this.factorsField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("near")]
    public PlacePropertyType[] near {
        get {
            return this.nearField;
        }
        set {
            this.nearField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("encloses")]
    public PlacePropertyType[] encloses {
        get {
            return this.enclosesField;
        }
        set {
            this.enclosesField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("object")]
    public ObjectPropertyType[] @object {
        get {
            return this.objectField;
        }
        set {
            this.objectField = value;
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("occasion")]
    public OccasionPropertyType[] occasion {
        get {
            return this.occasionField;
        }
        set {
            this.occasionField = value;
        }
    }
}
}
