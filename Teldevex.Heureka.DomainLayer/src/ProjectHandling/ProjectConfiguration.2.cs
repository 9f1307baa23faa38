            /*
             * Holds per-project view state: the last result-property selections by key, the last
             * map property, the file layers with their projection and symbology scheme, the last
             * projection and the species groups to print to the log. All of this state is
             * persisted through ISerializable. Every mutator raises ItemChanged and sets the
             * changed flag, which SetSaved clears. Deserialization reads each key only when it is
             * present, so data written without a key still loads.
             */
            using Teldevex.Heureka.BaseLayer.Projects;
            using Teldevex.Heureka.BaseLayer.Utilities;
            using System;
            using System.Collections.Generic;
            using System.Collections.ObjectModel;
            using System.Runtime.Serialization;
            using Teldevex.Heureka.DomainLayer.Forest;
            using Teldevex.Heureka.DomainLayer.CommonForestModels;

            namespace Teldevex.Heureka.DomainLayer.ProjectHandling
            {
            /// <summary>
            /// Identified by a Guid that is created once per new instance and carried through
            /// serialization.
            /// </summary>
            [Serializable]
            public class ProjectConfiguration : IProjectItem, ISerializable
            {
            #region Fields
            /// <summary>
            /// _changed starts true for a new instance. The deserialization constructor never
            /// assigns it, so a loaded configuration reports unchanged until something is modified.
            /// </summary>
            private readonly IDictionary<string, ResultPropertyCollection> _lastPropertySelections; private bool _changed; private string _lastShowingMapProperty;
            private IList<FileLayerData> _fileLayerData; private DotSpatial.Projections.ProjectionInfo _lastProjection;
            private IList<SpeciesGroupCode> _selectedSpeciesToPrintInLog;
            #endregion
            #region Properties

            public Guid Guid { get; }
            #endregion
            #region Events

            public event EventHandler ItemChanged;

            #endregion
            /// <summary>
            /// Species groups default to every key of SpeciesCollectionBase except the unknown one.
            /// </summary>
            public ProjectConfiguration()
            {
                Guid = Guid.NewGuid();
                _lastPropertySelections = new Dictionary<string, ResultPropertyCollection>();
                _changed = true;
                _fileLayerData = new List<FileLayerData>();
                _selectedSpeciesToPrintInLog = new List<SpeciesGroupCode>(SpeciesCollectionBase<double>.KeysWithoutUnknown);
            }

            #region Serialization Functionality

            /// <summary>
            /// The Guid is rebuilt from the string form of the stored value. The dictionary and
            /// layer list get empty defaults before the optional keys are read.
            /// </summary>
            public ProjectConfiguration(SerializationInfo info, StreamingContext context)
            {
            this.Guid = new Guid(info.GetValue("Guid", typeof(Guid)).ToString());
            _lastPropertySelections = new Dictionary<string, ResultPropertyCollection>();
            _fileLayerData = new List<FileLayerData>();
            if (info.ContainsKey("LastSelection"))
            {
            _lastPropertySelections = info.GetDictionary<string, ResultPropertyCollection>("LastSelection");
            }
            if (info.ContainsKey("LastSelectedMapProperty"))
            {
            _lastShowingMapProperty = info.GetString("LastSelectedMapProperty");
            }
            if (info.ContainsKey("FileLayerData"))
            {
            _fileLayerData = info.GetCollection<FileLayerData>("FileLayerData");
            }
            // The projection is rebuilt from its ESRI string. Authority and AuthorityCode are then
            // overwritten from their own keys when those keys are present.
            if (info.ContainsKey("LastProjection"))
            {
                string proj = info.GetString("LastProjection");
                _lastProjection = DotSpatial.Projections.ProjectionInfo.FromEsriString(proj);
                if (info.ContainsKey("LastAuthority"))
                {
                    _lastProjection.Authority = info.GetString("LastAuthority");
                }

                if (info.ContainsKey("LastAuthCode"))
                {
                    _lastProjection.AuthorityCode = info.GetInt32("LastAuthCode");
                }
            }
            // Without this key the species list is not assigned here.
            if (info.ContainsKey("SpeciesGroups"))
            {
            _selectedSpeciesToPrintInLog = info.GetCollection<SpeciesGroupCode>("SpeciesGroups");
            }
            }

            /// <summary>
            /// The name is fixed, and assignments to it are ignored.
            /// </summary>
            public string Name
            {
            get { return "ProjectConfiguration"; }
            set { }
            }

            /// <summary>
            /// The projection keys are written only when a projection exists, matching the
            /// constructor's ContainsKey checks. LastSelectedMapProperty is written even when it is
            /// null.
            /// </summary>
            public void GetObjectData(SerializationInfo info, StreamingContext context)
            {
            info.AddValue("Guid", this.Guid);
            info.AddDictionary("LastSelection", _lastPropertySelections);
            info.AddValue("LastSelectedMapProperty", _lastShowingMapProperty);
            info.AddCollection("FileLayerData", _fileLayerData);
            if (_lastProjection != null)
            {
                info.AddValue("LastProjection",_lastProjection.ToEsriString());
                info.AddValue("LastAuthority",_lastProjection.Authority);
                info.AddValue("LastAuthCode",_lastProjection.AuthorityCode);
            }
            info.AddCollection("SpeciesGroups", _selectedSpeciesToPrintInLog);
            }

            #endregion
            #region Members

            /// <summary>
            /// Subscribers are notified before _changed is set, so a handler calling IsChanged may
            /// still see the old value.
            /// </summary>
            private void onItemChanged()
            {
            ItemChanged?.Invoke(this, EventArgs.Empty);
            _changed = true;
            }

            /// <summary>
            /// Returns null when nothing has been stored under the key.
            /// </summary>
            public ResultPropertyCollection GetLastPropertiesSelection(string key)
            {
            ResultPropertyCollection rpc;
            if (_lastPropertySelections.TryGetValue(key, out rpc))
            return rpc;
            return null;
            }

            /// <summary>
            /// Overwrites any earlier selection stored under the same key and marks the
            /// configuration changed.
            /// </summary>
            public void SetLastPropertiesSelection(string key, ResultPropertyCollection rpc)
            {
            _lastPropertySelections[key] = rpc;
            onItemChanged();
            }

            public string LastSelectedMapProperty
            {
            get { return _lastShowingMapProperty; }
            set
            {
            _lastShowingMapProperty = value;
            onItemChanged();
            }
            }

            public void ClearFileLayerData()
            {
            _fileLayerData.Clear();
            onItemChanged();
            }

            public void AddFileLayerData(FileLayerData data)
            {
            _fileLayerData.Add(data);
            onItemChanged();
            }

            public DotSpatial.Projections.ProjectionInfo LastProjection
            {
            get { return _lastProjection; }
            set
            {
                _lastProjection = value;
                onItemChanged();
            }
            }

            public IList<SpeciesGroupCode> SelectedSpeciesToPrintToLog
            {
            get { return _selectedSpeciesToPrintInLog; }
            set
            {
            _selectedSpeciesToPrintInLog = value;
            onItemChanged();
            }
            }

            /// <summary>
            /// The read-only wrapper views the live list, so later Add or Clear calls show through
            /// it. Callers cannot modify the list through the wrapper.
            /// </summary>
            public IEnumerable<FileLayerData> GetFileLayerData()
            {
            return new ReadOnlyCollection<FileLayerData>(_fileLayerData);
            }

            /// <summary>
            /// True after construction or any mutator call, until SetSaved is called.
            /// </summary>
            public bool IsChanged()
            {
            return _changed;
            }

            public void SetSaved()
            {
            _changed = false;
            }

            public void ProjectLoaded(IProject project)
            {
                
            }

            #endregion

            /// <summary>
            /// A file layer's name, projection and feature scheme, all fixed at construction. The
            /// scheme is persisted as DotSpatial XML.
            /// </summary>
            [Serializable]
            public class FileLayerData : ISerializable
            {
            public string Filename { get { return _filename; } }
            public DotSpatial.Projections.ProjectionInfo Projection { get { return _projection; } }
            public DotSpatial.Symbology.IFeatureScheme Scheme { get { return _scheme; } }

            public FileLayerData(string filename, DotSpatial.Projections.ProjectionInfo projInfo, DotSpatial.Symbology.IFeatureScheme scheme)
            {
                _filename = filename;
                _projection = projInfo;
                _scheme = scheme;
            }

            /// <summary>
            /// Each key is optional. A missing Filename or Projection leaves that field null, and a
            /// missing Scheme sets the scheme to null.
            /// </summary>
            public FileLayerData(SerializationInfo info, StreamingContext context)
            {
            if (info.ContainsKey("Filename"))
            {
                _filename = info.GetString("Filename");
            }
            if (info.ContainsKey("Projection"))
            {
                string proj = info.GetString("Projection");
                _projection = DotSpatial.Projections.ProjectionInfo.FromEsriString(proj);
                if (info.ContainsKey("Authority"))
                {
                    _projection.Authority = info.GetString("Authority");
                }

                if (info.ContainsKey("AuthCode"))
                {
                    _projection.AuthorityCode = info.GetInt32("AuthCode");
                }
            }
            if (info.ContainsKey("Scheme"))
            {
            string lp = info.GetString("Scheme");
            _scheme = loadFromSchemeString(lp);
            }
            else
            {
                _scheme = null;
            }
            }

            /// <summary>
            /// Scheme is written only when a scheme exists, which is why the constructor treats a
            /// missing key as null. Filename is always written.
            /// </summary>
            public void GetObjectData(SerializationInfo info, StreamingContext context)
            {
            info.AddValue("Filename", _filename);
            if (_projection != null)
            {
                info.AddValue("Projection", _projection.ToEsriString());
                info.AddValue("Authority", _projection.Authority);
                info.AddValue("AuthCode", _projection.AuthorityCode);
            }
            if(_scheme != null)
            info.AddValue("Scheme", createSchemeString());
            }

            /// <summary>
            /// Serializes the scheme to an XML string with DotSpatial's XmlSerializer. The string
            /// is restored by loadFromSchemeString.
            /// </summary>
            private string createSchemeString()
            {
            return (new DotSpatial.Serialization.XmlSerializer()).Serialize(_scheme);
            }

            /// <summary>
            /// Deserializes the XML written by createSchemeString back into a feature scheme.
            /// </summary>
            private DotSpatial.Symbology.IFeatureScheme loadFromSchemeString(string schemeString)
            {
            var deserializer = new DotSpatial.Serialization.XmlDeserializer();
            return deserializer.Deserialize<DotSpatial.Symbology.IFeatureScheme>(schemeString);
            }
            #region Fields

            private readonly string _filename;
            private readonly DotSpatial.Projections.ProjectionInfo _projection;
            private readonly DotSpatial.Symbology.IFeatureScheme _scheme;

            #endregion
            }
            }

            }
