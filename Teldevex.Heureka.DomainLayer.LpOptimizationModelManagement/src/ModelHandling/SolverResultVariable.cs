/*
 * Holds a named solver result variable for XML and binary serialization: an objective value as
 * text, rows of string values, and the sets it is defined over. Binary serialization writes only
 * the fields that are not null. The serialization constructor restores only the keys it finds, so
 * absent fields keep their initial values. Clone relies on that pair, writing the object through a
 * BinaryFormatter and reading it back to get a deep copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using System.IO;
using System.Data;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using System.Xml.Serialization;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling
{
    [Serializable]
    public class SolverResultVariable : ICloneable, ISerializable {
        private string _name;
        private string _objectiveValue;

        private List<List<string>> _valueRow = new List<List<string>>();
        /// <summary>
        /// Has no public accessor but is still written and restored by the custom serialization, so
        /// its content survives cloning.
        /// </summary>
        private List<string> _values = new List<string>();
        private List<Set> _sets = new List<Set>();

        private SolverResultVariable(){
            
        }

        public SolverResultVariable(string name){
            _name = name;
        }

        public string Name {
            get {
                return _name;
            }
            set {
                _name = value;
            }
        }

        public string ObjectiveValue {
            get {
                return _objectiveValue;
            }
            set {
                _objectiveValue = value;
            }
        }

        /// <summary>
        /// In XML, each inner list is written as one StringValueRow element inside a ValueRow
        /// element.
        /// </summary>
        [XmlArray("ValueRow"), XmlArrayItem("StringValueRow", typeof(List<string>))]
        public List<List<string>> ValueRows {
            get {
                return _valueRow;
            }
            set {
                _valueRow=value;
            }
        }
        /// <summary>
        /// Declares ResVarSetsItem as the element name for DatabaseSet entries in the list.
        /// </summary>
        [XmlArray("ResVarSets"), XmlArrayItem("ResVarSetsItem", typeof(DatabaseSet))]
        public List<Set> Sets {
            get {
                return _sets;
            }
            set {
                _sets=value;
            }
        }
        #region ICloneable Members


        /// <summary>
        /// Clone using deep copy
        /// </summary>
        public object Clone(){
            // The round trip goes through GetObjectData and the serialization constructor, so
            // every list, row and set is newly built and changing the clone leaves this object
            // untouched.
            BinaryFormatter bf = new BinaryFormatter();            
            MemoryStream ms = new MemoryStream();
            bf.Serialize(ms, this);
            ms.Seek(0, SeekOrigin.Begin);
            return (SolverResultVariable)bf.Deserialize(ms);
        }

        #endregion

        #region ISerializable Members

        /// <summary>
        /// Must be implemented for serialization
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context){
            if (_name != null)
                info.AddValue("Name", _name);                
            if (_objectiveValue != null)
                info.AddValue("ObjectiveValue", _objectiveValue);                
            // A null list is skipped here, and field initializers also run for the deserializing
            // constructor, so cloning an object whose Sets is null yields an empty list, not null.
            if (_sets != null)
                info.AddValue("Sets", _sets);
            if (_valueRow != null)                
                    info.AddValue("ValueRow", _valueRow);
            if (_values != null)                
                    info.AddValue("Values", _values);                
        }

        /// <summary>
        /// Creates a solver result variable from a previously serialized one
        /// </summary>
        private SolverResultVariable(SerializationInfo info, StreamingContext context){
            SerializationInfoEnumerator enumer = info.GetEnumerator();
            // Keys are gathered first because GetString and GetValue throw for a key that was
            // never written.
            List<string> items = new List<string>();
            while (enumer.MoveNext()){
                items.Add(enumer.Name);
            }
            if (items.Contains("Name")) 
                _name = info.GetString("Name");             
            if (items.Contains("ObjectiveValue")) 
                _objectiveValue = info.GetString("ObjectiveValue");            
            if (items.Contains("Sets")) 
                _sets = (List<Set>)info.GetValue("Sets",typeof(List<Set>));
            if (items.Contains("Values")) 
                _values = (List<string>)info.GetValue("Values",typeof(List<string>));
            if (items.Contains("ValueRow")) 
                    _valueRow = (List<List<string>>)info.GetValue("ValueRow", typeof(List<List<string>>));
        }
    }
    #endregion
 

}
