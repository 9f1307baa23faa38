/*
 * Reads, writes, renames, copies and deletes diagram definitions kept as SOAP-serialized files in
 * the service's default folder, one file per diagram named after the diagram's Name plus a fixed
 * extension. Save is the single write path: Copy and Rename change the passed diagram and then
 * call it. ExistingReports loads every matching file through a private binder that only lets
 * diagram types, Column, Column arrays, Guid, string and primitives be created. Files that fail to
 * load are reported to the "General" output pane and left out, so one bad file does not stop the
 * others from loading.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Soap;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.Properties;
using Teldevex.Heureka.DomainLayer.ReportHandling;

namespace Teldevex.Heureka.DomainLayer.Diagram
{
    /// <summary>
    /// Manages the diagrams
    /// </summary>
    [Service()]
    public class DiagramManager : ServiceBase, IDiagramManager
    {
        /// <summary>
        /// The file name is the diagram Name plus this suffix, so two diagrams with the same Name
        /// share one file and the later Save replaces the earlier.
        /// </summary>
        private const string FileExtension = ".HeuDia";

        /// <summary>
        /// the name of the diagram service
        /// </summary>
        public override string Name => "Graphs";

        /// <summary>
        /// Returns a list of all existing diagrams
        /// </summary>
        public virtual List<IDiagram> ExistingReports()
        {
            List<IDiagram> diagrams = new List<IDiagram>();

            // A folder that does not exist yet yields an empty list rather than an exception.
            if (!Directory.Exists(base.DefaultPath))
            {
                return diagrams;
            }

            // Subfolders are not searched; only files directly in the default folder with this
            // extension are loaded.
            string[] diagramFiles = Directory.GetFiles(base.DefaultPath, "*" + FileExtension, SearchOption.TopDirectoryOnly);
            foreach (string diagramFile in diagramFiles)
            {
                FileStream lFileStream = new FileStream(diagramFile, FileMode.Open);
                SoapFormatter lSoapFormatter = new SoapFormatter();
                // The binder turns any unexpected type into a SerializationException, which the
                // catch below handles like a corrupt file.
                lSoapFormatter.Binder = new DiagramBinder();
                try
                {
                    // Only TargetInvocationException and SerializationException are caught and
                    // logged; any other exception propagates to the caller after the finally block
                    // has closed the file.
                    IDiagram lDynDiagram = (IDiagram)lSoapFormatter.Deserialize(lFileStream);
                    diagrams.Add(lDynDiagram);
                }
                catch (Exception e) when (e is TargetInvocationException || e is SerializationException)
                {
                    OutputWindow.Instance.GetPane("General").OutputString(string.Format(Resources.DiagramManager_SerializationFail, diagramFile));
                }
                finally
                {
                    lFileStream.Close();
                }
            }
            return diagrams;
        }

        /// <summary>
        /// Saves a diagram on file
        /// </summary>
        /// <param name="diagram"></param>
        public void Save(IDiagram diagram)
        {
            // The path comes only from diagram.Name, so changing Name before calling Save writes
            // to a different file.
            string lFilename = diagram.Name + FileExtension;
            string lPath = System.IO.Path.Combine(base.DefaultPath, lFilename);
            if (!Directory.Exists(lPath))
            {
                Directory.CreateDirectory(base.DefaultPath);
            }
            SoapFormatter lSoapFormatter = new SoapFormatter();
            MemoryStream lBuffer = new MemoryStream();
            // Serializing into memory first means a failure here throws before the target file is
            // opened, leaving any existing file untouched.
            lSoapFormatter.Serialize(lBuffer, diagram);
            FileStream lFileStream = new FileStream(lPath, FileMode.OpenOrCreate);
            try
            {
                // OpenOrCreate keeps old content, so truncating first stops a shorter new diagram
                // from leaving trailing bytes of a longer old one.
                lFileStream.SetLength(0);
                lBuffer.WriteTo(lFileStream);
            }
            finally
            {
                lFileStream.Close();
            }
        }

        /// <summary>
        /// Deletes a diagram file
        /// </summary>
        /// <param name="diagram"></param>
        public void Delete(IDiagram diagram)
        {
            string diagramFile = diagram.Name + FileExtension;
            string diagramPath = System.IO.Path.Combine(base.DefaultPath, diagramFile);
            try
            {
                // Any failure here is passed on to the caller.
                File.Delete(diagramPath);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Creates a copy of an existing diagram with a new name
        /// </summary>
        public void Copy(IDiagram diagram, string newName, string newDescription)
        {
            // The passed object itself is changed, so the caller's instance becomes the copy; the
            // file under the old name is kept as it was.
            diagram.Id = Guid.NewGuid();
            diagram.Name = newName;
            diagram.Description = newDescription;
            this.Save(diagram);
        }

        /// <summary>
        /// Renames a diagram file on file
        /// </summary>
        public void Rename(IDiagram diagram, string oldName, string newName)
        {
            string lOldFilename = oldName + FileExtension;
            FileInfo lFileInfo = new FileInfo(System.IO.Path.Combine(DefaultPath, lOldFilename));
            string lNewPath = System.IO.Path.Combine(DefaultPath, newName + FileExtension);
            // FileInfo.MoveTo throws if the old file is missing or the new name already exists,
            // and in that case the diagram's Name is not changed.
            lFileInfo.MoveTo(lNewPath);
            diagram.Name = newName;
            // An empty description is set to the new name.
            if (string.IsNullOrEmpty(diagram.Description))
            {
                diagram.Description = newName;
            }
            // Save writes to the moved file under the new name and replaces its content with the
            // renamed diagram.
            Save(diagram);
        }

        /// <summary>
        /// Gets if diagram file exists
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool Exists(string name)
        {
            string lFilename = name + FileExtension;
            return File.Exists(System.IO.Path.Combine(DefaultPath, lFilename));
        }

        /// <summary>
        /// Limits the types read from diagram files to diagrams, their columns and simple values
        /// </summary>
        private sealed class DiagramBinder : SerializationBinder
        {
            /// <summary>
            /// Called by the SoapFormatter for every type named in a diagram file, before any
            /// object of that type is created.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                // Only the simple assembly name is compared, so a file written by another build of
                // the same assembly still binds.
                string lAssemblyName = new AssemblyName(assemblyName).Name;
                Assembly lAssembly;
                if (lAssemblyName == typeof(Column).Assembly.GetName().Name) { lAssembly = typeof(Column).Assembly; }
                else if (lAssemblyName == typeof(object).Assembly.GetName().Name) { lAssembly = typeof(object).Assembly; }
                else { throw new SerializationException(string.Format("Type {0} is not expected in a diagram file.", typeName)); }

                Type lType = lAssembly.GetType(typeName, false);
                // For example, DynamicDiagram, its Column[] of Y axis columns, its Guid Id and its
                // string labels all pass, while any other class from the domain assembly is
                // rejected.
                if (lType != null && (typeof(IDiagram).IsAssignableFrom(lType) || lType == typeof(Column) || lType == typeof(Column[]) || lType == typeof(Guid) || lType == typeof(string) || lType.IsPrimitive))
                {
                    return lType;
                }
                throw new SerializationException(string.Format("Type {0} is not expected in a diagram file.", typeName));
            }
        }
    }
}
