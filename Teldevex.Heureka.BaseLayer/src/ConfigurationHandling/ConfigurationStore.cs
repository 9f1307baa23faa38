/*
 * Keeps one named settings document as XML in a fixed folder under the user's Documents directory,
 * with each setting stored as a child element of the Settings root and named by its key. The
 * constructor loads the file, or starts a fresh document if the file is missing or is not
 * well-formed XML. Nothing reaches disk until Save is called. Typed getters parse the element text
 * and return the caller's default when the element is missing or its text does not parse. Setters
 * write either text or a CDATA section; only a real change to the stored text sets the dirty flag,
 * notifies the owning Configuration and raises ValueChanged. Objects go through XmlSerializer when
 * their type is generic and through Json.NET otherwise, so GetObject (which decides from T) and
 * SetObject (which decides from the runtime type) must agree on that choice for a key.
 */
using System;
using System.Text;
using System.IO;
using System.Xml;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.Collections;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Formatting = Newtonsoft.Json.Formatting;
using JsonSerializerSettings = Newtonsoft.Json.JsonSerializerSettings;
using TypeNameHandling = Newtonsoft.Json.TypeNameHandling;
using ConstructorHandling = Newtonsoft.Json.ConstructorHandling;
using JsonConvert = Newtonsoft.Json.JsonConvert;
using JsonSerializationException = Newtonsoft.Json.JsonSerializationException;
using PreserveReferencesHandling = Newtonsoft.Json.PreserveReferencesHandling;

namespace Teldevex.Heureka.BaseLayer.ConfigurationHandling
{
    public class ConfigurationStore
    {
        /// <summary>
        /// Owner that elementChanged notifies before any ValueChanged subscriber.
        /// </summary>
        private Configuration _configuration;
        private String _filename;
        /// <summary>
        /// Its root element must be named Settings, because every lookup uses the XPath
        /// "Settings/key".
        /// </summary>
        private XmlDocument _configurationDocument;
        /// <summary>
        /// Dirty flag: set by elementChanged and cleared by the constructor and by Save.
        /// </summary>
        private Boolean _isChanged;

        /// <summary>
        /// One instance is shared by SetObject and GetObject. Auto type names and preserved object
        /// references let derived types and shared references round-trip through JSON.
        /// SetSerializationBinder changes this same instance, so a binder affects every later JSON
        /// read and write.
        /// </summary>
        JsonSerializerSettings _jsonSettings = new JsonSerializerSettings()
        {
            TypeNameHandling = TypeNameHandling.Auto,
            Formatting = Formatting.Indented,
            PreserveReferencesHandling = PreserveReferencesHandling.Objects,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor
        };

        /// <summary>
        /// The value passed on is the one given to the setter, so a Single sent through Set arrives
        /// widened to Double.
        /// </summary>
        public event EventHandler<ConfigurationChangedEventArgs> ValueChanged;

        internal ConfigurationStore(String name, Configuration configuration)
        {
            _configuration = configuration;
            _configurationDocument = new XmlDocument();
            string settingsRootPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                Path.Combine(Path.Combine("Heureka3", "Common"), "General_Net8Settings"));
            // The folder is guaranteed to exist once construction ends; Save checks again in case
            // it has been removed since.
            if (!Directory.Exists(settingsRootPath))
            {
                Directory.CreateDirectory(settingsRootPath);
            }
            // The name becomes the file name with .xml appended, for example "General" gives
            // General.xml in that folder.
            _filename = Path.Combine(settingsRootPath, name + ".xml");
            bool exists = false;
            FileInfo info = new FileInfo(_filename);
            if (info.Exists)
            {
                using var stream = new FileStream(_filename, FileMode.Open, FileAccess.Read);
                try
                {
                    // Only an XmlException is caught. A malformed file is then replaced in memory
                    // by an empty document, and the next Save overwrites the file with only the
                    // settings set after that. I/O errors propagate to the caller.
                    _configurationDocument.Load(stream);
                    exists = true;
                }
                catch (XmlException)
                {
                    _configurationDocument = new XmlDocument();
                    exists = false;
                }

                stream.Close();
            }

            // Reached for a missing file or an unreadable one. The new document gets a UTF-8
            // standalone declaration and the Settings root that findElement depends on.
            if (!exists)
            {
                XmlDeclaration declaration = _configurationDocument.CreateXmlDeclaration("1.0", "UTF-8", "yes");
                _configurationDocument.AppendChild(declaration);
                XmlElement root = _configurationDocument.CreateElement("Settings");
                _configurationDocument.AppendChild(root);
            }

            _isChanged = false;
        }

        public void Save()
        {
            FileInfo info = new FileInfo(_filename);
            DirectoryInfo pathInfo = info.Directory;
            if (!pathInfo.Exists)
            {
                pathInfo.Create();
            }

            using var stream = new FileStream(_filename, FileMode.OpenOrCreate);
            // OpenOrCreate keeps the old content, so the file is truncated first; otherwise a
            // shorter document would leave trailing bytes from the longer one.
            stream.SetLength(0);
            XmlTextWriter writer = new XmlTextWriter(stream, null);
            writer.Formatting = System.Xml.Formatting.Indented;
            writer.Indentation = 4;
            _configurationDocument.Save(writer);
            stream.Close();
            // The flag is cleared only after the write succeeds, so if Save throws, Changed still
            // reports true.
            _isChanged = false;
        }

        /// <summary>
        /// True when a setter has altered stored text since construction or since the last Save.
        /// Remove does not affect this flag.
        /// </summary>
        public Boolean Changed()
        {
            return _isChanged;
        }

        public Boolean Exists(String key)
        {
            return findElement(key) != null;
        }

        /// <summary>
        /// Dispatches on the runtime type. A Single is widened and stored as a double, so it reads
        /// back through GetDouble. Enums and every other type go to SetObject as serialized text. A
        /// null value also falls through to SetObject, where value.GetType() throws.
        /// </summary>
        public void Set(String key, object value)
        {
            if (value is Boolean)
            {
                SetBoolean(key, (Boolean)value);
            }
            else if (value is Int32)
            {
                SetInt32(key, (Int32)value);
            }
            else if (value is Double)
            {
                SetDouble(key, (Double)value);
            }
            else if (value is Single)
            {
                SetDouble(key, (Single)value);
            }
            else if (value is String)
            {
                SetString(key, (String)value);
            }
            else
            {
                SetObject(key, value);
            }
        }

        /// <summary>
        /// The counterpart of Set: reads the value stored under key as the type of defaultValue,
        /// or returns defaultValue when the key does not exist.
        /// </summary>
        public T Get<T>(string key, T defaultValue)
        {
            return (T)get(key, defaultValue);
        }

        private object get(string key, object defaultValue)
        {
            if (defaultValue is bool)
            {
                return GetBoolean(key, (bool)defaultValue);
            }
            else if (defaultValue is int)
            {
                return GetInt32(key, (int)defaultValue);
            }
            else if (defaultValue is double)
            {
                return GetDouble(key, (double)defaultValue);
            }
            else if (defaultValue is float)
            {
                return (float)GetDouble(key, (float)defaultValue);
            }
            else if (defaultValue is string)
            {
                return GetString(key, (string)defaultValue);
            }
            else if (defaultValue is Enum)
            {
                return GetEnum(key, (Enum)defaultValue);
            }
            else if (defaultValue != null)
            {
                // Read as the default's own type (a Color, a list), as SetObject wrote it from the
                // value's runtime type; read as object the stored text would come back as a string.
                return typeof(ConfigurationStore).GetMethod(nameof(GetObject)).MakeGenericMethod(defaultValue.GetType())
                    .Invoke(this, new[] { key, defaultValue });
            }
            else
            {
                return GetObject(key, defaultValue);
            }
        }

        /// <summary>
        /// Removes the first matching element, sets the dirty flag and raises ValueChanged with a
        /// null value.
        /// </summary>
        public void Remove(String key)
        {
            if (Exists(key))
            {
                XmlNode node = _configurationDocument.SelectSingleNode("Settings/" + key);
                if (node != null)
                {
                    node.ParentNode?.RemoveChild(node);
                    elementChanged(key, null);
                }
            }
        }

        public Boolean GetBoolean(String key, Boolean defaultValue)
        {
            XmlElement element = findElement(key);
            if (element != null)
            {
                // Matches "True" and "False" in any case, which is the form SetBoolean writes; any
                // other text yields the default.
                if (Boolean.TryParse(element.InnerText, out var value))
                {
                    return value;
                }
            }

            return defaultValue;
        }

        public TEnum GetEnum<TEnum>(string key, TEnum defaultValue) where TEnum : struct, Enum
        {
            XmlElement element = findElement(key);
            if (element == null)
                return defaultValue;

            string text = element.InnerText;
            if (string.IsNullOrEmpty(text))
                return defaultValue;

            // Member names are tried first, in any case; the integer branch runs only when that
            // parse fails.
            if (Enum.TryParse<TEnum>(text, ignoreCase: true, out var result))
                return result;

            if (int.TryParse(text, out int intValue) && Enum.IsDefined(typeof(TEnum), intValue))
                return (TEnum)Enum.ToObject(typeof(TEnum), intValue);

            return defaultValue;
        }

        /// <summary>
        /// The target enum type is the runtime type of defaultValue, so defaultValue must not be
        /// null. The result comes back boxed.
        /// </summary>
        public object GetEnum(string key, Enum defaultValue)
        {
            XmlElement element = findElement(key);
            if (element == null)
                return defaultValue;

            string text = element.InnerText;
            if (string.IsNullOrEmpty(text))
                return defaultValue;

            var idType = defaultValue.GetType();
            // Enum.TryParse(Type, string, bool, out object) is not in net48; Enum.Parse reads the
            // same texts and throws where TryParse returns false.
            try
            {
                return Enum.Parse(idType, text, ignoreCase: true);
            }
            catch (ArgumentException) { }
            catch (OverflowException) { }

            if (int.TryParse(text, out int intValue) && Enum.IsDefined(idType, intValue))
                return Enum.ToObject(idType, intValue);

            return defaultValue;
        }

        public Double GetDouble(String key, Double defaultValue)
        {
            XmlElement element = findElement(key);
            if (element != null)
            {
                // A new NumberFormatInfo is culture-independent ('.' as the decimal separator),
                // matching SetDouble, so "1.5" reads as 1.5 on any machine. NumberStyles.Any also
                // accepts exponents and thousands separators.
                if (Double.TryParse(element.InnerText, System.Globalization.NumberStyles.Any,
                    new System.Globalization.NumberFormatInfo(), out var value))
                {
                    return value;
                }
            }

            return defaultValue;
        }

        public Int32 GetInt32(String key, Int32 defaultValue)
        {
            XmlElement element = findElement(key);
            if (element != null)
            {
                // Parses with the current culture, which matches the way SetInt32 formats.
                if (Int32.TryParse(element.InnerText, out var value))
                {
                    return value;
                }
            }

            return defaultValue;
        }

        public T GetObject<T>(String key, T defaultValue)
        {
            XmlElement element = findElement(key);
            if (element != null)
            {
                // Only an element whose first child is a CDATA section, as SetObject writes it, is
                // deserialized; plain text yields the default.
                if (element.FirstChild is XmlCDataSection cdata)
                {
                    String json = cdata.Value;
                    try
                    {
                        // Generic types are read with XmlSerializer, so in that case the CDATA
                        // holds XML despite the variable name.
                        if(typeof(T).IsGenericType)
                        {
                            var byteArray = Encoding.UTF8.GetBytes(json);

                            var serializer = new global::System.Xml.Serialization.XmlSerializer(typeof(T));
                            using var stream = new MemoryStream(byteArray);
                            return (T)serializer.Deserialize(stream);
                        }
                        else
                        {
                            var settings = _jsonSettings;
                            return JsonConvert.DeserializeObject<T>(json, settings);
                        }
                    }
                    catch (JsonSerializationException) { }
                    catch (global::System.InvalidOperationException) { }
                    catch (global::System.Reflection.TargetInvocationException) { }
                    catch (global::System.MemberAccessException) { }
                    catch (global::System.Runtime.Serialization.SerializationException) { }
                    catch (global::System.TypeLoadException) { }
                }
            }

            return defaultValue;
        }

        public String GetString(String key, String defaultValue)
        {
            XmlElement element = findElement(key);
            if (element != null)
            {
                // An element that exists but is empty returns an empty string, not the default.
                // For CDATA-backed elements this returns the CDATA content.
                return element.InnerText;
            }

            return defaultValue;
        }

        public String GetCDataString(String key, String defaultValue)
        {
            XmlElement element = findElement(key);
            if (element != null)
            {
                // Plain text without a leading CDATA section yields the default.
                if (element.FirstChild is XmlCDataSection cdata)
                {
                    return cdata.Value;
                }
            }

            return defaultValue;
        }

        public void SetBoolean(string key, bool value)
        {
            if (setElement(key, value.ToString()))
            {
                elementChanged(key, value);
            }
        }

        public void SetDouble(String key, Double value)
        {
            // Uses the same culture-independent format as GetDouble, so 1.5 is stored as "1.5".
            if (setElement(key, value.ToString(new System.Globalization.NumberFormatInfo())))
            {
                elementChanged(key, value);
            }
        }

        public void SetInt32(String key, Int32 value)
        {
            if (setElement(key, value.ToString()))
            {
                elementChanged(key, value);
            }
        }

        /// <summary>
        /// Change detection compares the serialized text, so setting an equal object that
        /// serializes identically raises no event. Listeners receive the object itself, not the
        /// text.
        /// </summary>
        public void SetObject(String key, object value)
        {
            string json;
            if(value.GetType().IsGenericType)
            {
                using var stream = new MemoryStream();
                var serializer = new global::System.Xml.Serialization.XmlSerializer(value.GetType());
                serializer.Serialize(stream, value);
                stream.Position = 0;
                // The serializer's bytes are decoded as UTF-8, and GetObject re-encodes them the
                // same way before deserializing.
                json = Encoding.UTF8.GetString(stream.ToArray());
            }
            else
            {
                var settings = _jsonSettings;
                json = JsonConvert.SerializeObject(value, settings);
            }
            XmlElement element = findElement(key);
            if (element == null)
            {
                element = _configurationDocument.CreateElement(key);
                _configurationDocument.DocumentElement!.AppendChild(element);
            }

            // Without a leading CDATA section, a new section is appended and a change is always
            // reported.
            if (!(element.FirstChild is XmlCDataSection cdata))
            {
                cdata = _configurationDocument.CreateCDataSection(json);
                element.AppendChild(cdata);
                elementChanged(key, value);
            }
            else
            {
                if (!cdata.Value!.Equals(json))
                {
                    cdata.Value = json;
                    elementChanged(key, value);
                }
            }
        }

        public void SetString(String key, String value)
        {
            if (setElement(key, value))
            {
                elementChanged(key, value);
            }
        }

        /// <summary>
        /// Works like SetObject but stores the caller's string as is; read it back with
        /// GetCDataString.
        /// </summary>
        public void SetCdataString(String key, String value)
        {
            XmlElement? element = findElement(key);
            if (element == null)
            {
                element = _configurationDocument.CreateElement(key);
                _configurationDocument.DocumentElement!.AppendChild(element);
            }

            if (!(element.FirstChild is XmlCDataSection cdata))
            {
                cdata = _configurationDocument.CreateCDataSection(value);
                element.AppendChild(cdata);
                elementChanged(key, value);
            }
            else
            {
                if (!cdata.Value!.Equals(value))
                {
                    cdata.Value = value;
                    elementChanged(key, value);
                }
            }
        }

        public void SetSerializationBinder(Newtonsoft.Json.Serialization.ISerializationBinder binder)
        {
            // Applies only to JSON reads and writes; generic types go through XmlSerializer and
            // ignore it.
            _jsonSettings.SerializationBinder = binder;
        }

        /// <summary>
        /// The key is concatenated into an XPath step, so it must be a plain XML element name, for
        /// example "WindowWidth" selects Settings/WindowWidth. Returns the first match, or null
        /// when there is none.
        /// </summary>
        private XmlElement? findElement(String key)
        {
            return _configurationDocument.SelectSingleNode("Settings/" + key) as XmlElement;
        }

        /// <summary>
        /// Always creates the element if needed and assigns the text, but reports a change only
        /// when the text differs. A new element starts with an empty InnerText, so setting "" on a
        /// new key creates it without reporting a change.
        /// </summary>
        private Boolean setElement(String key, String value)
        {
            Boolean changed = false;

            XmlElement? element = findElement(key);
            if (element == null)
            {
                element = _configurationDocument.CreateElement(key);
                _configurationDocument.DocumentElement!.AppendChild(element);
            }

            String previousValue = element.InnerText;
            element.InnerText = value;
            if (!String.Equals(value, previousValue))
            {
                changed = true;
            }

            return changed;
        }

        /// <summary>
        /// Order matters: the dirty flag is set first, then the owning Configuration is told, and
        /// only then do ValueChanged subscribers run.
        /// </summary>
        private void elementChanged(String key, object value)
        {
            _isChanged = true;
            _configuration.OnConfigurationChanged();
            if (ValueChanged != null)
            {
                ValueChanged.Invoke(this, new ConfigurationChangedEventArgs(key, value));
            }
        }
    }
}
