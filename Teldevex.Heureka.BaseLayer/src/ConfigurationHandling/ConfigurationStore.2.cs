using System;
using System.Text;
using System.Xml;
using System.IO;
using System.Runtime.Serialization.Formatters.Soap;
using System.Runtime.Serialization;
using System.Reflection;
using System.Xml.Serialization;

namespace Teldevex.Heureka.BaseLayer.ConfigurationHandling
{
/// <summary>
/// Class representing a store for configuration entries.
/// </summary>
/// <remarks>Configuration storage is de-centralized, separate stores belonging to different program modules/plugins can't have the same name (ending with .xml)
/// Set up custom path to a separate folder if needed</remarks>
    public class ConfigurationStore
    {
        Configuration _configuration;
        string _filename;
        private XmlDocument _configurationDocument;
        bool _isChanged;

        /// <summary>
        /// Event fired when a configuration value has changed.
        /// </summary>
        public event EventHandler<ConfigurationChangedEventArgs> ValueChanged;
        
        /// <summary>
        /// Saves any changes in the configuration store to the disk.
        /// </summary>
        public void Save()
        {
            FileInfo configurationFile = new FileInfo(_filename);
            DirectoryInfo configurationFolder = configurationFile.Directory;
            if (!configurationFolder.Exists)
            {
                configurationFolder.Create();
            }
            using (FileStream stream = new FileStream(_filename, FileMode.OpenOrCreate))
            {
                stream.SetLength(0);
                XmlTextWriter writer = new XmlTextWriter(stream, null);
                writer.Formatting = Formatting.Indented;
                writer.Indentation = 4;
                _configurationDocument.Save(writer);
                stream.Close();
            }
            _isChanged = false;
        }

        /// <summary>
        /// Checks if the configuration store has changes not saved to disk.
        /// </summary>
        /// <returns>True if there are changes, false otherwise.</returns>
        public bool Changed()
        {
            return _isChanged;
        }

        /// <summary>
        /// Checks if a specified key exists in the configuration store.
        /// </summary>
        /// <param name="key">Name of the key to check.</param>
        /// <returns>True if key exists, false otherwise.</returns>
        public bool Exists(string key)
        {
            return (findElement(key) != null);
        }

        /// <summary>
        /// Gets a configuration value associated with a specific key.
        /// </summary>
        /// <param name="key">Name of the key to get the value for.</param>
        /// <param name="defaultValue">Value to return if the key does not exist.</param>
        /// <returns>Value associated with the specified key or defaultValue if key not found.</returns>
        public object Get(string key, object defaultValue)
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
            else  if (defaultValue is string)
            {
                return GetString(key, (string)defaultValue);
            }
            else
            {
                return GetObject(key, defaultValue);
            }

        }

        /// <summary>
        /// Sets (String, boolean, double, int or sterialized object) value for a specified key. If not using overload-methods for specific standard type values -
        /// values with the SAME key will not be the same in memory, when using set and get for different types with the same key!
        /// </summary>
        /// <param name="key">Name of key to set value for.</param>
        /// <param name="value">Value to set.</param>
        public void Set(string key, object value)
        {
            if (value is bool)
            {
                SetBoolean(key, (bool)value);
            }
            else if (value is int)
            {
                SetInt32(key, (int)value);
            }
            else if (value is double)
            {
                SetDouble(key, (double)value);
            }
            else if (value is float)
            {
                SetDouble(key, (float)value);
            }
            else if (value is string)
            {
                SetString(key, (string)value);
            }
            else
            {
                SetObject(key, value);
            }

        }

        /// <summary>
        /// Deletes a key from the configuration store.
        /// </summary>
        /// <param name="key">Key to delete.</param>
        public void Remove(string key)
        {
            if (Exists(key))
            {
                XmlNode node = _configurationDocument.SelectSingleNode("Settings/" + key);
                if (node != null && node.ParentNode != null)
                {
                    node.ParentNode.RemoveChild(node);
                    elementChanged(key, null);
                }
            }
        }

        /// <summary>
        /// Gets a configuration value, associated with the specified key.
        /// </summary>
        /// <param name="key">Name of key to get value for.</param>
        /// <param name="defaultValue">Value to return if the key does not exist.</param>
        /// <returns>Value associated with the specified key or defaultValue if key not found.</returns>
        public bool GetBoolean(string key, bool defaultValue)
        {
            XmlElement element = findElement(key);
            bool value;
            if (element != null && bool.TryParse(element.InnerText, out value))
            {
                return value;
            }
            else
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Gets a configuration value, associated with the specified key.
        /// </summary>
        /// <param name="key">Name of key to get value for.</param>
        /// <param name="defaultValue">Value to return if the key does not exist.</param>
        /// <returns>Value associated with the specified key or defaultValue if key not found.</returns>
        public double GetDouble(string key, double defaultValue)
        {
            XmlElement element = findElement(key);
            double value;
            if (element != null && double.TryParse(element.InnerText, System.Globalization.NumberStyles.Any, new System.Globalization.NumberFormatInfo(), out value))
            {
                return value;
            }
            else
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Gets a configuration value, associated with the specified key.
        /// </summary>
        /// <param name="key">Name of key to get value for.</param>
        /// <param name="defaultValue">Value to return if the key does not exist.</param>
        /// <returns>Value associated with the specified key or defaultValue if key not found.</returns>
        public int GetInt32(string key, int defaultValue)
        {
            XmlElement element = findElement(key);
            int value;
            if (element != null && int.TryParse(element.InnerText, out value))
            {
                return value;
            }
            else
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Gets a configuration value, associated with the specified key.
        /// </summary>
        /// <param name="key">Name of key to get value for.</param>
        /// <param name="defaultValue">Value to return if the key does not exist.</param>
        /// <returns>Value associated with the specified key or defaultValue if key not found.</returns>
        public object GetObject(string key, object defaultValue)
        {
            try 
            {
                XmlElement element = findElement(key);
                if (element != null)
                {
                    XmlCDataSection cdataSection = element.FirstChild as XmlCDataSection;
                    if (cdataSection != null)
                    {
                        byte[] bytes = Encoding.UTF8.GetBytes(cdataSection.Value);
                        if (defaultValue != null && defaultValue.GetType().IsGenericType)
                        {
                            var serializerGeneric = new XmlSerializer(defaultValue.GetType());
                            return serializerGeneric.Deserialize(new MemoryStream(bytes));
                        }
                        else
                        {
                            var formatter = new SoapFormatter();
                            return formatter.Deserialize(new MemoryStream(bytes));
                        }
                    }
                }
                return defaultValue;
            }
            catch (InvalidOperationException)
            {
            }
            catch (TargetInvocationException)
            {
            }
            catch (MemberAccessException)
            {
            }
            catch (SerializationException)
            {
            }
            catch (TypeLoadException)
            {
            }
            return defaultValue;
        }

        /// <summary>
        /// Gets a configuration value, associated with the specified key.
        /// </summary>
        /// <param name="key">Name of key to get value for.</param>
        /// <param name="defaultValue">Value to return if the key does not exist.</param>
        /// <returns>Value associated with the specified key or defaultValue if key not found.</returns>
        public string GetString(string key, string defaultValue)
        {
            XmlElement element = findElement(key);
            if (element != null)
            {
                return element.InnerText;
            }
            else
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Gets a configuration value, associated with the specified key.
        /// </summary>
        /// <param name="key">Name of key to get value for.</param>
        /// <param name="defaultValue">Value to return if the key does not exist.</param>
        /// <returns>Value associated with the specified key or defaultValue if key not found.</returns>
        public string GetCDataString(string key, string defaultValue)
        {
            XmlElement element = findElement(key);
            if (element != null)
            {
                XmlCDataSection cdataSection = element.FirstChild as XmlCDataSection;
                if (cdataSection != null)
                {
                    return cdataSection.Value;
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// Sets a configuration value and associates it with the specified key.
        /// </summary>
        /// <param name="key">Name of key to set value for.</param>
        /// <param name="value">Value to set.</param>
        public void SetBoolean(string key, bool value)
        {
            if (setElement(key, value.ToString()))
            {
                elementChanged(key, value);
            }
        }

        /// <summary>
        /// Sets a configuration value and associates it with the specified key.
        /// </summary>
        /// <param name="key">Name of key to set value for.</param>
        /// <param name="value">Value to set.</param>
        public void SetDouble(string key, double value)
        {
            if (setElement(key, value.ToString(new System.Globalization.NumberFormatInfo())))
            {
                elementChanged(key, value);
            }
        }

        /// <summary>
        /// Sets a configuration value and associates it with the specified key.
        /// </summary>
        /// <param name="key">Name of key to set value for.</param>
        /// <param name="value">Value to set.</param>
        public void SetInt32(string key, int value)
        {
            if (setElement(key, value.ToString()))
            {
                elementChanged(key, value);
            }
        }

        /// <summary>
        /// Sets a configuration value and associates it with the specified key.
        /// </summary>
        /// <param name="key">Name of key to set value for.</param>
        /// <param name="value">Value to set.</param>
        public void SetObject(string key, object value)
        {
            MemoryStream memoryStream = new MemoryStream();
            if (value.GetType().IsGenericType)
            {
                var serializer = new XmlSerializer(value.GetType());
                serializer.Serialize(memoryStream, value);
            }
            else
            {
                var formatter = new SoapFormatter();
                formatter.Serialize(memoryStream, value);
            }

            string formatterOutput = Encoding.UTF8.GetString(memoryStream.ToArray());

            XmlElement element = findElement(key);
            if (element == null)
            {
                element = _configurationDocument.CreateElement(key);
                _configurationDocument.DocumentElement.AppendChild(element);
            }
            XmlCDataSection cdataSection = element.FirstChild as XmlCDataSection;
            if (cdataSection == null)
            {
                cdataSection = _configurationDocument.CreateCDataSection(formatterOutput);
                element.AppendChild(cdataSection);
                elementChanged(key, value);
            }
            else if (!cdataSection.Value.Equals(formatterOutput))
            {
                cdataSection.Value = formatterOutput;
                elementChanged(key, value);
            }
        }

        /// <summary>
        /// Sets a configuration value and associates it with the specified key.
        /// </summary>
        /// <param name="key">Name of key to set value for.</param>
        /// <param name="value">Value to set.</param>
        public void SetString(string key, string value)
        {
            if (setElement(key, value))
            {
                elementChanged(key, value);
            }
        }

        public void SetCdataString(string key, string value)
        {
            XmlElement element = findElement(key);
            if (element == null)
            {
                element = _configurationDocument.CreateElement(key);
                _configurationDocument.DocumentElement.AppendChild(element);
            }

            XmlCDataSection cdataSection = element.FirstChild as XmlCDataSection;
            if (cdataSection == null)
            {
                cdataSection = _configurationDocument.CreateCDataSection(value);
                element.AppendChild(cdataSection);
                elementChanged(key, value);
            }
            else if (!cdataSection.Value.Equals(value))
            {
                cdataSection.Value = value;
                elementChanged(key, value);
            }

        }

        internal ConfigurationStore(string name, Configuration configuration) : 
            this(name, configuration, 
                        configuration.CustomPath ?? 
                        System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), 
                                                        System.IO.Path.Combine(
                                                                    System.IO.Path.Combine("Heureka", "Common"), "General")))
        {}

        internal ConfigurationStore(string name, Configuration configuration, string path)
        {
            _configuration = configuration;
            _configurationDocument = new XmlDocument();
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            _filename = Path.Combine(path, name + ".xml");
            bool loadOk = false;
            if (new FileInfo(_filename).Exists)
            {
                using (FileStream stream = new FileStream(_filename, FileMode.Open, FileAccess.Read))
                {
                    try
                    {
                        _configurationDocument.Load(stream);
                        loadOk = true;
                    }
                    catch (XmlException)
                    {
                        _configurationDocument = new XmlDocument();
                        loadOk = false;
                    }
                    stream.Close();
                }
            }
            if (!loadOk)
            {
                XmlDeclaration xmldecl;
                xmldecl = _configurationDocument.CreateXmlDeclaration("1.0", "UTF-8", "yes");
                _configurationDocument.AppendChild(xmldecl);
                XmlElement root = _configurationDocument.CreateElement("Settings");
                _configurationDocument.AppendChild(root);
            }
            _isChanged = false;
        }


        private XmlElement findElement(string key)
        {
            return _configurationDocument.SelectSingleNode("Settings/" + key) as XmlElement;
        }

        private bool setElement(string key, string value)
        {
            bool isChanged = false;

            XmlElement element = findElement(key);
            if (element == null)
            {
                element = _configurationDocument.CreateElement(key);
                _configurationDocument.DocumentElement.AppendChild(element);
                isChanged = true;
            }
            if (!value.Equals(element.InnerText))
            {
                isChanged = true;
            }
            element.InnerText = value;
            return isChanged;
        }

        private void elementChanged(string key, object value)
        {
            _isChanged = true;
            _configuration.OnConfigurationChanged();
            if (ValueChanged != null)
            {
                ValueChanged(this, new ConfigurationChangedEventArgs(key, value));
            }
        }
    }
}
