/*
 * Makes sure the template folder exists when the service is created, and saves forest domain
 * templates as binary files named after their file.
 */
using System;
using System.Data;
using System.IO;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.BaseLayer.Services;

namespace Teldevex.Heureka.DomainLayer.ForestDomainHandling
{
    [Service]
    public class ForestDomainTemplateManager : ServiceBase, IForestDomainTemplateManager
    {
        #region Constructors...

        public ForestDomainTemplateManager()
        {
            try
            {
                // Any exception while checking or creating the folder is caught and ignored, so
                // constructing the service does not throw from here.
                if (!Directory.Exists(DefaultPath))
                    Directory.CreateDirectory(DefaultPath);
            }
            catch (Exception) { }
        }

        #endregion Constructors...

        #region IForestDomainTemplateManager Members...

        public string FileExtension
        {
            get { return ".ForestDomainTemplate"; }
        }

        public override string Name
        {
            get { return "Forest Domain Templates"; }
        }

        public void Save(ForestDomainTemplate template, string path)
        {
            // Overwrites the caller's template name with the file name minus its extension before
            // serializing, e.g. a path ending in Spruce.ForestDomainTemplate stores the name
            // Spruce.
            template.Name = Path.GetFileNameWithoutExtension(path);
            SerializeManager<ForestDomainTemplate>.Save(template, path, SerializationFormat.Binary);
        }

        #endregion IForestDomainTemplateManager Members...
    }
}
