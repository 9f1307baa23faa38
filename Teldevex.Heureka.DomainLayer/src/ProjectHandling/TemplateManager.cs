/*
 * Moves project items between an open project and either a template archive or another project
 * file. Saving writes each item of every registered type as a binary-serialized file named
 * "Name.TypeName" into one temp folder, then zips that folder to the target path. Loading either
 * unzips an archive into the same folder and deserializes the files by extension, or opens a
 * project file and copies its items across. The static _types list drives both directions in its
 * order, and AddType appends further types with optional callbacks that run after each type's
 * files are handled. Every save and archive load recreates and deletes that single folder, so two
 * such calls running at once would clear each other's files.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.AppSettings;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling;
using Teldevex.Heureka.DomainLayer.Properties;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.ValueModel;

namespace Teldevex.Heureka.DomainLayer.ProjectHandling
{
    /// <summary>
    /// Template manager
    /// </summary>
    public static class TemplateManager
    {
        /// <summary>
        /// Extension that is associated with Heureka templates 
        /// </summary>
        public static string TemplateExtension
        {
            get
            {
                // With a setting of "HeuPrj" this gives "PrjTmpl", and with no setting it gives
                // just "Tmpl". Replace is case-sensitive, so only "Heu" in that exact casing is
                // removed. The result has no leading dot.
                return (ConfigurationManager.AppSettings["ProjectFileExtension"] ?? string.Empty).Replace("Heu", string.Empty) + "Tmpl";
            }
        }

        /// <summary>
        /// Loads values from a template
        /// </summary>
        /// <param name="project"></param>
        /// <param name="templatePath"></param>
        /// <returns></returns>
        public static bool LoadFromTemplate(IProject project, string templatePath)
        {
            try
            {
                var extension = Path.GetExtension(templatePath);
                // GetExtension returns the extension with its dot, for example ".PrjTmpl", or an
                // empty string when there is none; it is reduced here to a lowercase name without
                // the dot.
                if (extension != null)
                    extension = extension.Replace(".", string.Empty).ToLower();

                var projectExtension = (ConfigurationManager.AppSettings["ProjectFileExtension"] ?? string.Empty).Replace(".", string.Empty);
                var loaded = false;
                // The two checks are independent. With no ProjectFileExtension setting,
                // projectExtension is empty, so a path without any extension matches the second
                // check.
                if (extension == TemplateExtension.ToLower())
                    loaded = loadTemplate(project, templatePath);
                if (extension == projectExtension.ToLower())
                    loaded = loadProject(project, templatePath);
                // This runs even when neither extension matched and nothing was loaded.
                if (project is Project)
                    (project as Project).ResolvePendingReferences();

                return loaded;
            }
            catch (IOException)
            {
                // Only IOException is turned into false; any other exception from loading
                // propagates to the caller.
                return false;
            }
        }

        /// <summary>
        /// Saves values to a template
        /// </summary>
        /// <param name="project"></param>
        /// <param name="filename"></param>
        /// <param name="includePricelists">property indicating if pricelists should included in template</param>
        /// <returns></returns>
        public static bool SaveToTemplate(IProject project, string filename, bool includePricelists)
        {
            // The folder is emptied first, so files left by an earlier call do not end up in the
            // archive.
            var path = createEmptyTempFolder();

            foreach (var t in _types)
            {
                // The continue also skips any SaveToTemplate callback registered for this type.
                if (t.Type == typeof(Pricelist) && !includePricelists) continue;
                foreach (var item in project.GetItems(t.Type))
                {
                    // The file name uses the item's runtime type name, while loading searches by
                    // the registered Extension. An instance of a subclass is therefore written
                    // under a name that the load pass for its base type does not match.
                    using (var fs = new FileStream(System.IO.Path.Combine(path, item.Name + "." + item.GetType().Name),
                                                   FileMode.OpenOrCreate))
                    {
                        var bf = new BinaryFormatter();
                        bf.Serialize(fs, item);
                    }
                }
                // The callback gets the temp folder path and can add its own files, which are
                // zipped together with the item files.
                if (t.SaveToTemplate != null) t.SaveToTemplate(project, path);
            }

            var zipper = new Zipper();
            // The check ignores case. ChangeExtension supplies the dot, so "plan.zip" becomes
            // "plan.PrjTmpl" with the example setting above.
            if (!filename.ToLower().EndsWith(TemplateExtension.ToLower()))
                filename = Path.ChangeExtension(filename, TemplateExtension);
            zipper.ZipDirectory(path, filename, true);

            // Nothing here catches exceptions, so a failed serialization leaves the folder behind
            // until the next call recreates it.
            Directory.Delete(path, true);
            // Always true; failures surface only as exceptions.
            return true;
        }

        /// <summary>
        /// Selects template from a file
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static bool SelectTemplateFromFile(Control parent, out string filename)
        {
            // filename stays null on every path that ends before the dialog returns OK.
            filename = null;
            try
            {
                var open = new OpenFileDialog();
                var projectExtension = ConfigurationManager.AppSettings["ProjectFileExtension"];
                if (string.IsNullOrWhiteSpace(projectExtension))
                {
                    open.Filter = string.Format(Resources.TemplateManager_Supported_file_types + "|*.{0}", TemplateExtension);
                    open.Title = Resources.TemplateManager_Select_template;
                }
                else
                {
                    // Both patterns go into one filter entry, separated by ";", so the dialog
                    // lists project files and templates together.
                    open.Filter = string.Format(Resources.TemplateManager_Supported_file_types + "|*.{0};*.{1}", projectExtension, TemplateExtension);
                    open.Title = Resources.TemplateManager_Select_template_or_project;
                }
                open.InitialDirectory = AppSettingsManager.Settings<DirectorySettings>().GetCommonSubDirectory("Templates");
                if (open.ShowDialog(parent) != DialogResult.OK)
                    return false;
                filename = open.FileName;
                // filename is set even when the file does not exist, in which case the method
                // returns false.
                return File.Exists(open.FileName);
            }
            catch (IOException)
            {
                return false;
            }
        }

        private static bool loadTemplate(IProject project, string templatePath)
        {
            var path = createEmptyTempFolder();
            var u = new Unzipper();
            u.Unzip(templatePath, path, false);

            // If loading throws, the delete below is skipped and the files remain until the next
            // createEmptyTempFolder call.
            var loaded = loadFromDirectory(project, path);

            Directory.Delete(path, true);

            return loaded;
        }

        private static string createEmptyTempFolder()
        {
            // The folder name is fixed under the user's temp path and is shared by saving and
            // loading.
            var path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "HeurekaTemplate");
            if (Directory.Exists(path))
                Directory.Delete(path, true);
            Directory.CreateDirectory(path);
            return path;
        }

        private static bool loadProject(IProject project, string projectPath)
        {
            var loadProj = Project.LoadProject(projectPath, true, true, null);
            try
            {
            // Unlike loadFromDirectory, this path never calls the registered LoadFromTemplate
            // callbacks or ProjectLoaded on the items.
            foreach (var t in _types)
            {
                if (t.Type == typeof(ForestDomainTemplate))
                {
                    foreach (var item in project.GetItems(typeof(ForestDomainTemplate)))
                        project.RemoveItem(item);
                    // Forest domain templates enter the target through their own method rather
                    // than AddItem; the existing ones are removed first.
                    foreach (var item in loadProj.GetItems(typeof(ForestDomainTemplate)))
                        if (item is ForestDomainTemplate)
                            (item as ForestDomainTemplate).AddToProjectWithoutDefaultCategories(project);
                }
                else if (t.Type == typeof(ResultConfiguration))
                {
                    var l = loadProj.GetItem<ResultConfiguration>();
                    // The target's result configuration is kept and only its last selected result
                    // properties are replaced, and only when the source has at least one. A
                    // missing configuration is created first.
                    if (l != null && l.LastSelectedResultProperties != null && l.LastSelectedResultProperties.Count > 0)
                    {
                        var resConfig = project.GetItem<ResultConfiguration>();
                        if (resConfig == null)
                        {
                            resConfig = new ResultConfiguration(project);
                            project.AddItem(resConfig);
                        }
                        resConfig.LastSelectedResultProperties =
                            new ResultPropertyCollection(l.LastSelectedResultProperties);
                    }
                }
                else
                {
                    //First remove items from project if exist
                    foreach (var item in project.GetItems(t.Type))
                        project.RemoveItem(item);
                    // This branch covers Pricelist, ControlCategory and any type added through
                    // AddType; the items taken from loadProj are added to the target project.
                    foreach (var item in loadProj.GetItems(t.Type))
                        project.AddItem(item);
                }
            }
            }
            finally
            {
                // Runs even when copying throws, so the source project's stream is always closed
                // and the project disposed.
                loadProj.CloseFileStream();
                loadProj.Dispose();
            }
            return true;
        }

        private static bool loadFromDirectory(IProject project, string dirPath)
        {
            // For each type, the existing items other than ResultConfiguration and Pricelist are
            // removed before its files are read. This happens even when the archive holds no files
            // of that type, so such a template clears those items from the project.
            foreach (var t in _types)
            {
                //First remove items from project if exist
                foreach (var item in project.GetItems(t.Type))
                    if (!(item is ResultConfiguration) && !(item is Pricelist))
                        project.RemoveItem(item);
                if (Directory.Exists(dirPath))
                {
                    var files = Directory.GetFiles(dirPath, "*." + t.Extension);
                    // The flag is reset for each type. Existing pricelists are removed only when
                    // the first pricelist file is read, so an archive saved without pricelists
                    // leaves the project's pricelists in place.
                    var priceAlreadyLoaded = false;
                    foreach (var f in files)
                        using (var fs = new FileStream(f, FileMode.Open))
                        {
                            var bf = new BinaryFormatter { Binder = new AllowedTypesBinder() };
                            // An object that is not an IProjectItem becomes null, passes every
                            // branch below and is skipped.
                            var item = bf.Deserialize(fs) as IProjectItem;
                            if (item is ForestDomainTemplate)
                                (item as ForestDomainTemplate).AddToProjectWithoutDefaultCategories(project);
                            else if (item is ResultConfiguration)
                            {
                                var resConfigItem = (item as ResultConfiguration);
                                // Only the property list is taken over, as a new collection; the
                                // serialized configuration object itself is not added.
                                if (resConfigItem.LastSelectedResultProperties != null &&
                                    resConfigItem.LastSelectedResultProperties.Count > 0)
                                {
                                    var resConfig = project.GetItem<ResultConfiguration>();
                                    if (resConfig == null)
                                    {
                                        resConfig = new ResultConfiguration(project);
                                        project.AddItem(resConfig);
                                    }
                                    resConfig.LastSelectedResultProperties =
                                        new ResultPropertyCollection(resConfigItem.LastSelectedResultProperties);
                                }
                            }
                            else if (item is Pricelist)
                            {
                                if (!priceAlreadyLoaded)
                                {
                                    //First remove items from project if exist
                                    foreach (var pricelistItem in project.GetItems(typeof(Pricelist)))
                                        project.RemoveItem(pricelistItem);
                                    priceAlreadyLoaded = true;
                                }
                                // ProjectLoaded runs before AddItem, so the item is linked to the
                                // project before it joins it.
                                item.ProjectLoaded(project);
                                project.AddItem(item);
                            }
                            else if (item != null)
                            {
                                item.ProjectLoaded(project);
                                project.AddItem(item);
                            }
                        }
                }
                // The callback runs after this type's files are read, whether or not the folder
                // exists.
                if (t.LoadFromTemplate != null)
                    t.LoadFromTemplate(project, dirPath);
            }
            return true;
        }

        /// <summary>
        /// The order sets the sequence of both saving and loading: items of earlier types are
        /// already in the project when later types load. Each extension equals the type name that
        /// SaveToTemplate writes, which is what lets the search pattern find the files.
        /// </summary>
        private static IList<ProjectFileType> _types = new List<ProjectFileType>
                                                         {
                                                            new ProjectFileType("Pricelist", typeof (Pricelist)),
                                                            new ProjectFileType("ControlCategory", typeof(ControlCategory)),
                                                            new ProjectFileType("ForestDomainTemplate", typeof
                                                                (ForestDomainTemplate)),
                                                            new ProjectFileType("ResultConfiguration", typeof 
                                                                (ResultConfiguration))
                                                        };

        /// <summary>
        /// Ties a file extension and an item type to optional callbacks that are run after that
        /// type's files are saved or loaded.
        /// </summary>
        private class ProjectFileType
        {
            /// <summary>
            /// Constructs a new instance of the <see cref="ProjectFileType"/> class
            /// </summary>
            /// <param name="extension"></param>
            /// <param name="type"></param>
            /// <param name="loadTemplateAction"></param>
            /// <param name="saveTemplateAction"></param>
            public ProjectFileType(string extension, Type type, Action<IProject, string> loadTemplateAction = null, Action<IProject, string> saveTemplateAction = null)
            {
                Extension = extension;
                Type = type;
                LoadFromTemplate = loadTemplateAction;
                SaveToTemplate = saveTemplateAction;
            }
            /// <summary>
            /// Action to invoke if binary file is to be loaded
            /// </summary>
            public Action<IProject, string> LoadFromTemplate;

            /// <summary>
            /// Action to invoke to make tmp file for template
            /// </summary>
            public Action<IProject, string> SaveToTemplate;

            /// <summary>
            /// File extension
            /// </summary>
            public string Extension { get; set; }

            /// <summary>
            /// Object type in file
            /// </summary>
            public Type Type { get; set; }
        }

        /// <summary>
        /// Adds a type for lading or storing templates
        /// </summary>
        /// <param name="type"></param>
        /// <param name="loadTemplateAction"></param>
        /// <param name="saveTemplateAction"></param>
        public static void AddType(Type type, Action<IProject, string> loadTemplateAction = null, Action<IProject, string> saveTemplateAction = null)
        {
            // The extension is the type's Name, matching the runtime type name used when saving.
            // The list is static and has no duplicate check, so registering a type twice runs its
            // save and load steps twice for every call.
            _types.Add(new ProjectFileType(type.Name, type, loadTemplateAction, saveTemplateAction));
        }
    }
    
}
