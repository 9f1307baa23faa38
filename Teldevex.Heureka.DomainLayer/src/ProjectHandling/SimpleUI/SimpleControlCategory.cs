/*
 * Wraps a ControlCategory and narrows which control-table properties a property grid shows. It
 * keeps a per-type list of chosen properties, loaded from an XML file and saved back to it. The
 * file used is the category's own Guid file or a shared per-mode default file; if neither exists,
 * a built-in default selection is used. VisibleProperties reloads on every read, but the load is
 * skipped when the file's last write time matches the one recorded at the last read or save.
 * GetProperties merges each table's descriptors, keeping chosen ones, Pricelist-typed ones, and
 * ones whose value differs from their DefaultValue.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using Teldevex.Heureka.BaseLayer;
using System.Xml;
using Teldevex.Heureka.BaseLayer.AppSettings;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.DomainLayer.Applications;

namespace Teldevex.Heureka.DomainLayer.ProjectHandling.SimpleUI {
  [TypeConverter(typeof(PropertySorter))]
  public class SimpleControlCategory : UndoablePropertyChangedBase, ICustomTypeDescriptor, IControlCategory {
    #region Fields
    /// <summary>
    /// Chosen properties per control-table type; a list never holds the same PropertyInfo twice.
    /// </summary>
    private IDictionary<Type, List<PropertyInfo>> _propertiesPerType;
    private ControlCategory _cc;
    public string Filename { get; private set; }
    /// <summary>
    /// Write time of the file last read or written. DateTime.MinValue marks that the built-in
    /// default XML was loaded. A load is skipped when this matches, so reset it whenever the source
    /// file changes.
    /// </summary>
    public DateTime? _lastChangeWhenRead = null;
    private bool _propertiesLoaded = false;
    #endregion
    private bool _useServices = true;
    /// <summary>
    /// Forwards change notifications from the wrapped category so listeners on this wrapper see
    /// them too.
    /// </summary>
    public SimpleControlCategory(ControlCategory cc) {
      _propertiesPerType = new Dictionary<Type, List<PropertyInfo>>();
      _cc = cc;
      var undoable = cc as UndoablePropertyChangedBase;
      if (undoable != null)
        undoable.PropertyChanged += UndoableOnPropertyChanged;
      Filename = null;
    }
    void UndoableOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs) {
      NotifyPropertyChanged(sender, propertyChangedEventArgs);
    }
    public ControlCategory ControlCategory {
      get { return _cc; }
    }
    public IDictionary<Type, List<PropertyInfo>> VisibleProperties {
      get {
        LoadPropertiesToShow();
        return _propertiesPerType;
      }
    }
    /// <summary>
    /// Creates the type's list on first use and ignores a PropertyInfo already present.
    /// </summary>
    public void AddPropertyToShow(Type t, PropertyInfo pi) {
      List<PropertyInfo> pisOfType;
      if (!_propertiesPerType.ContainsKey(t))
        _propertiesPerType[t] = pisOfType = new List<PropertyInfo>();
      else
        pisOfType = _propertiesPerType[t];
      if (!pisOfType.Contains(pi))
        pisOfType.Add(pi);
    }
    /// <summary>
    /// Only public instance properties are matched by exact name; an unknown name is ignored.
    /// </summary>
    public void AddPropertyToShow(Type t, string name) {
      PropertyInfo pi;
      if ((pi = t.GetProperties(BindingFlags.Public|BindingFlags.Instance).FirstOrDefault(p => p.Name == name)) != null) {
        AddPropertyToShow(t, pi);
      }
    }
    public void AddPropertiesToShow(Dictionary<Type, IList<PropertyInfo>> properties) {
      foreach (var keyValuePair in properties)
        foreach (var value in keyValuePair.Value)
          AddPropertyToShow(keyValuePair.Key, value);
    }
    public void RemovePropertyToShow(Type t, PropertyInfo pi) {
      RemovePropertyToShow(t, pi.Name);
    }
    /// <summary>
    /// Matches by name only, scans from the end and removes at most one entry; an unknown type does
    /// nothing.
    /// </summary>
    public void RemovePropertyToShow(Type t, string name) {
      if (_propertiesPerType.ContainsKey(t)) {
        var pis = _propertiesPerType[t];
        for (var i = pis.Count - 1; i >= 0; i--)
          if (pis[i].Name == name) {
            pis.RemoveAt(i);
            break;
          }
      }
    }
    public void RemoveAllProperties() {
      _propertiesPerType.Clear();
    }
    public void LoadDefaultPropertiesToShow() {
      string defaultPath = getDefaultPath();
      // Clearing the recorded write time on a path change stops the load below from being skipped
      // because of a time from the previous file.
      if (Filename != defaultPath) {
        Filename = defaultPath;
        _lastChangeWhenRead = null;
      }
      LoadPropertiesToShow();
    }
    /// <summary>
    /// With the shared default file gone, a load that finds no category file falls back to the
    /// built-in selection.
    /// </summary>
    public void LoadPropertiesFromSystemDefault() {
      File.Delete(getDefaultPath());
      Filename = null;
      LoadPropertiesToShow();
    }
    public void LoadPropertiesToShow(string file = null) {
      var has_file = file != null;
      // Resolution order is the explicit argument, then the current Filename, then "<Guid>.xml"
      // beside the collection file, all passed through getFullPath.
      file = getFullPath(file ?? Filename ?? getControlCategoryFilename());
      if (!File.Exists(file)) {
        // Only an explicitly given file must exist; otherwise the shared default path is tried
        // instead.
        if (has_file)
          throw new Exception("File not found " + file);
        file = getDefaultPath();
        if (Filename == null) Filename = file;
      } else
        Filename = file;
      var doc = new XmlDocument();
      if (!File.Exists(file)) {
        // The built-in default has already been loaded, so there is nothing to refresh.
        if (_lastChangeWhenRead.HasValue && _lastChangeWhenRead == DateTime.MinValue)
          return;
      
        // Clearing first is needed because AddPropertyToShow only adds, so stale selections would
        // otherwise survive a reload.
        RemoveAllProperties();
        _lastChangeWhenRead = DateTime.MinValue;
        doc.LoadXml(ProgramBase.IsRegionalApplication() ? DefaultSimpleSelection.RegWiseDefault : ProgramBase.IsStandWise() ? DefaultSimpleSelection.StandWiseDefault : DefaultSimpleSelection.PlanWiseDefault);
      }
      else {
        // An unchanged write time means the dictionary already reflects this file, which keeps the
        // reload done on each VisibleProperties read cheap.
        var wt = File.GetLastWriteTime(file);
        if (_lastChangeWhenRead.HasValue && _lastChangeWhenRead == wt)
          return;
        RemoveAllProperties();
        _lastChangeWhenRead = wt;
        doc.Load(file);
      }
      loadPropertiesFromXmlDoc(doc);
      _propertiesLoaded = true;
    }
    /// <summary>
    /// Expects a root whose "Type" children carry a "name" equal to a registered control-table
    /// type's ToString(), with property names as child inner text. Types that are not registered
    /// and property names that are not found are skipped.
    /// </summary>
    void loadPropertiesFromXmlDoc(XmlDocument doc) {
      if (doc.DocumentElement == null)
        return;
      var ccTypes = ControlTableManager.GetControlTables().Keys;
      foreach (XmlNode inode in doc.DocumentElement.ChildNodes) {
        if (!inode.Name.Equals("Type", StringComparison.OrdinalIgnoreCase)) continue;
        var name = inode.Attributes == null ? string.Empty : inode.Attributes["name"].Value;
        var t = ccTypes.FirstOrDefault(ct => ct.ToString() == name);
        if (t == null) continue;
        foreach (XmlNode jnode in inode.ChildNodes) {
          if (inode.Name.Equals("Property", StringComparison.OrdinalIgnoreCase)) continue;
          var pi = t.GetProperty(jnode.InnerText);
          if (pi != null)
            AddPropertyToShow(t, pi);
        }
      }
    }
    public void SaveProperties(string file = null) {
      // Nothing is written until some load has filled the dictionary, so an empty selection cannot
      // overwrite a file.
      if (!_propertiesLoaded)
        return;
      file = getFullPath(file);
      var defaultFileName = getFullPath(getControlCategoryFilename());
      // Saving to the shared default removes this category's own file so that later loads fall
      // back to the default.
      if (file == getDefaultPath() && File.Exists(defaultFileName))
        File.Delete(defaultFileName);
      Filename = file;
      var path = Path.GetDirectoryName(Filename);
      // Only the last directory level is created; if its parent does not exist, nothing is saved.
      if (path == null || !Directory.GetParent(path).Exists)
        return;
      if (!Directory.Exists(path))
        Directory.CreateDirectory(path);
      var settings = new XmlWriterSettings {Indent = true, IndentChars = "\t"};
      using (var writer = XmlWriter.Create(file, settings)) {
        writer.WriteStartElement("Types");
        foreach (var keyValuePair in _propertiesPerType) {
          writer.WriteStartElement("Type");
          writer.WriteAttributeString("name", keyValuePair.Key.ToString());
          foreach (var pi in keyValuePair.Value)
            writer.WriteElementString("Property", pi.Name);
          writer.WriteEndElement();
        }
        writer.WriteEndElement();
        writer.Flush();
      }
      // Recording the new write time makes the next load see the file as already read.
      _lastChangeWhenRead = File.GetLastWriteTime(file);
    }
    string getControlCategoryFilename() {
      return _cc.Guid + ".xml";
    }

    /// <summary>
    /// A rooted name is returned unchanged. A relative name goes into "Simple Category Settings"
    /// beside the collection file, so "abc.xml" with the collection in &lt;dir&gt; becomes
    /// &lt;dir&gt;/Simple Category Settings/abc.xml. A null name gives the shared default path, and
    /// a collection file without a directory gives null.
    /// </summary>
    string getFullPath(string name = null) {
      if (name != null && Path.IsPathRooted(name))
          return name;
      var dir = Path.GetDirectoryName(_cc.Collection.FileName);
      if (dir == null) return null;
      if (name != null)
          return Path.Combine(dir, @"Simple Category Settings", name);
      return getDefaultPath();
    }
    /// <summary>
    /// The file name depends on the application mode; the regional check wins over the stand check.
    /// </summary>
    string getDefaultPath() {
      var file = ProgramBase.IsRegionalApplication() ? "RegWiseDefault.xml" : ProgramBase.IsStandWise() ? "StandWiseDefault.xml" : "PlanWiseDefault.xml";
      return Path.Combine(AppSettingsManager.Settings<DirectorySettings>().GetCommonSubDirectory(@"Simple Category Settings"), file);
    }

    #region ICustomTypeDescriptor interface implementation
    public string GetComponentName() { return TypeDescriptor.GetComponentName(this, true); }
    public EventDescriptor GetDefaultEvent() { return TypeDescriptor.GetDefaultEvent(this, true); }
    public string GetClassName() { return TypeDescriptor.GetClassName(this, true); }
    public EventDescriptorCollection GetEvents(Attribute[] attributes) { return TypeDescriptor.GetEvents(this, attributes, true); }
    EventDescriptorCollection ICustomTypeDescriptor.GetEvents() { return TypeDescriptor.GetEvents(this, true); }
    public TypeConverter GetConverter() { return TypeDescriptor.GetConverter(this, true); }
    /// <summary>
    /// A null descriptor is owned by this wrapper. Otherwise the owner is the category's control
    /// table for the descriptor's component type, but only if that table's runtime type has a
    /// property with the descriptor's name; otherwise the result is null.
    /// </summary>
    public object GetPropertyOwner(PropertyDescriptor pd) {
      if (pd == null)
        return this;
      var sccttList = _cc.GetControlTableInThisCategoryCheckInheritance(pd.ComponentType);
      return sccttList != null && sccttList.GetType().GetProperty(pd.Name) != null ? sccttList : null;
    }
    public AttributeCollection GetAttributes() { return TypeDescriptor.GetAttributes(this, true); }
    public object GetEditor(Type editorBaseType) { return TypeDescriptor.GetEditor(this, editorBaseType, true); }
    public PropertyDescriptor GetDefaultProperty() { return TypeDescriptor.GetDefaultProperty(this, true); }
    PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties() {
      return GetProperties(new Attribute[] { });
    }
    #endregion

    #region IControlCategory interface implementation
    /// <summary>
    /// Species-class tables are left out, and the remaining tables' filtered descriptors are joined
    /// in table order.
    /// </summary>
    public override PropertyDescriptorCollection GetProperties(System.Attribute[] attributes) {
      var props = new List<List<PropertyDescriptor>>(_cc.ControlTables.Count);
      var sccttList =
        _cc.ControlTables.Where(table => !(table is Forest.SpeciesClass.SpeciesClassControlTable)).Select(table => getTableProperties(table, attributes));
      props.AddRange(sccttList);
      return new PropertyDescriptorCollection(props.SelectMany(x => x).ToArray());
    }
    /// <summary>
    /// Each descriptor is recreated with its own attributes, and those marked Browsable(false) are
    /// dropped. A descriptor is kept if its type is named Pricelist or if it is chosen for the
    /// first visible type the table is an instance of. Any other descriptor is kept only when it
    /// has a non-null DefaultValue that differs from the current value: default 10 and value 12 is
    /// shown, value 10 is hidden, and no DefaultValue is hidden. A null table falls back to this
    /// object's base descriptors.
    /// </summary>
    List<PropertyDescriptor> getTableProperties(ControlTable table, Attribute[] attributes) {
      var browsable = new BrowsableAttribute(false);
      var ccProps = table == null ? base.GetProperties(attributes) : ((ICustomTypeDescriptor)table).GetProperties(attributes);
      var sccProps = ccProps.Cast<PropertyDescriptor>().Select(pd => TypeDescriptor.CreateProperty(pd.ComponentType, pd, pd.Attributes.Cast<Attribute>().ToArray()));
      var simpleProps = new List<PropertyDescriptor>(ccProps.Count);
      foreach (var pd in sccProps) {
        if (pd.Attributes.Matches(browsable))
          continue;
        var tableType = VisibleProperties.Keys.FirstOrDefault(t => t.IsInstanceOfType(table));
        if (pd.PropertyType.Name == "Pricelist" || ((tableType != null && VisibleProperties[tableType].Any(vp => vp.Name == pd.Name)))) {
          simpleProps.Add(pd);
          continue;
        }
        var value = pd.GetValue(table);
        var defValue = (DefaultValueAttribute)pd.Attributes[typeof(DefaultValueAttribute)];
        if (defValue != null && defValue.Value != null && !defValue.Value.Equals(value))
          simpleProps.Add(pd);
      }
      return simpleProps;
    }
    public ControlTable GetControlTable(Type t, bool getFromDefaultControlCategoryIfMissing = true) {
      return _cc.GetControlTable(t, getFromDefaultControlCategoryIfMissing);
    }
    public T GetControlTable<T>() where T : ControlTable {
      return _cc.GetControlTable<T>();
    }
    public IEnumerable<ControlTable> AllControlTables {
      get { return _cc.AllControlTables; }
    }
    /// <summary>
    /// The clone shares the wrapped category but gets copied lists, so edits to its selection leave
    /// this one untouched. Its loaded flag and recorded write time start fresh, so it will not save
    /// until it has loaded.
    /// </summary>
    public IControlCategory Clone() {
      var cc = new SimpleControlCategory(_cc) {Filename = Filename};
      foreach (var keyValuePair in _propertiesPerType)
        cc._propertiesPerType[keyValuePair.Key] = new List<PropertyInfo>(keyValuePair.Value);
      return cc;
    }
    public Guid Guid {
      get { return _cc.Guid; }
    }
    public ControlCategoryType CategoryType {
      get { return _cc.CategoryType; }
    }
    public string Name {
      get { return _cc.Name; }
      set { _cc.Name = value; }
    }
    public bool Default {
      get { return _cc.Default; }
    }
    /// <summary>
    /// Hidden from the property grid.
    /// </summary>
    [Browsable(false)]
    public bool UseServices { get { return _useServices; } set { _useServices = value; } }
    #endregion
  }
}
