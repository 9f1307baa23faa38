/*
 * Holds two helpers for model contents. Data is a named entry with a friendly name, a truncated
 * name and an owning model. Folder is a live view over a model's items filtered by type. Folder
 * stores no items of its own; each enumeration walks the whole model and yields the items whose
 * runtime type is its base type or derives from it.
 */
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System;


namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling {
    [Serializable]
    public class Data{
        private string _value;
        private string _truncatedName;
        private Model _model;
        private string _friendlyName;

        /// <summary>
        /// The default name matches the DefaultValue declared on Name.
        /// </summary>
        public Data() : this("DefaultName"){}

        /// <summary>
        /// The friendly name starts equal to the name and has no setter, so later changes to Name
        /// do not update it.
        /// </summary>
        public Data(string name) : this(name, name){}

        public Data(string name, string friendlyName){
            _value = name;
            _friendlyName = friendlyName;
        }
        #region Properties
        [Category("Identification"), ReadOnly(false), DefaultValue("DefaultName"), Description("The name.")]
        public string Name {
            get {
                return _value;
            }
            set {
                _value = value;
            }
        }
        [Category("Identification")]
        public string FriendlyName{
            get{
                return _friendlyName;
            }
        }
        [Category("Identification"), ReadOnly(false), Description("The truncated name. (if name is longer than 16 characters lp solver truncates the name) ")]
        public string TruncatedName {
            get {
                return _truncatedName;
            }
            set {
                _truncatedName = value;
            }
        }
        [Category("Identification"), ReadOnly(true), Description("The model this data belong to. "), Browsable(false), XmlIgnore]
        public Model Model {
            get {
                return _model;
            }
            set {
                _model = value;
            }
        }
        #endregion
    }
    /// <summary>
    /// A folder is used to group model items 
    /// </summary>   
    public class Folder : IEnumerable<ModelItem> {
        private string _name;
        private System.Type _type;
        private Model _model;        

        private Folder(){
        }

        public Folder(string name, Model model, Type baseType) {
            _name = name;
            _type = baseType;
            _model = model;
        }

        #region properties
        [ReadOnly(true)]
        public string Name {
            get { return _name; }
        }

        [ReadOnly(true)]
        public Type Type {
            get { return _type; }
        }

        internal Model Model {
            set { _model = value; }
        }
        #endregion
        #region methods
        /// <summary>
        /// IsSubclassOf follows only class inheritance, so a folder whose base type is an interface
        /// matches no item, because GetType always returns a concrete class.
        /// </summary>
        internal bool Contains(Type type) {
            return type.Equals(_type) || type.IsSubclassOf(_type);
        }
        #endregion
        #region IEnumerable<ModelItem> Members

        public IEnumerator<ModelItem> GetEnumerator() {
            // Enumeration is lazy and rereads the model each time, so items added to the model
            // later appear in the folder without any update.
            foreach (ModelItem item in _model) {
                if (Contains(item.GetType()))
                    yield return item;
            }
        }
        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }

        #endregion
    }

}
