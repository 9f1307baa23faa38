            /*
             * Copies the item types registered in _types (price lists, control categories, forest
             * domain templates, result configuration, and any added through AddType) between
             * projects and template archives. SaveToTemplate writes each item of those types with
             * BinaryFormatter into a scratch folder, runs each type's save action, and zips the
             * folder into a file with TemplateExtension. LoadFromTemplate chooses a path by file
             * extension: a template is unzipped into the same scratch folder and read back by
             * loadFromDirectory, while a project file is opened and its items are moved across by
             * loadProject. Types are handled in list order, and each save or load call empties the
             * one scratch folder.
             */
            using Teldevex.Heureka.BaseLayer.AppSettings;
            using Teldevex.Heureka.BaseLayer.Projects;
            using Teldevex.Heureka.BaseLayer.SerializationManagement;
            using Teldevex.Heureka.BaseLayer.Utilities;
            using Teldevex.Heureka.BaseLayer.UICommands;
            using Teldevex.Heureka.DomainLayer.Forest;
            using Teldevex.Heureka.DomainLayer.ForestDomainHandling;
            using Teldevex.Heureka.DomainLayer.Properties;
            using Teldevex.Heureka.DomainLayer.ResultHandling;
            using Teldevex.Heureka.DomainLayer.ValueModel;
            using System;
            using System.Collections.Generic;
            using System.Configuration;
            using System.IO;
            using System.Runtime.Serialization.Formatters.Binary;
            using System.Windows.Forms;

            namespace Teldevex.Heureka.DomainLayer.ProjectHandling
            {
            public static class TemplateManager
            {
            /// <summary>
            /// One registered item type: the file extension its serialized items use inside a
            /// template, and optional hooks run for that type when a template is read or written.
            /// </summary>
            private class ProjectFileType
            {
                /// <summary>
                /// Called with the project and the folder of unpacked template files; it runs only
                /// when a template archive is loaded, not when a project file is used.
                /// </summary>
                public System.Action<IProject, string> LoadFromTemplate;
                /// <summary>
                /// Called with the project and the scratch folder after this type's items are
                /// written, before the folder is zipped.
                /// </summary>
                public System.Action<IProject, string> SaveToTemplate;

                public ProjectFileType(string extension, Type type, Action<IProject, string> loadTemplateAction = null,
                    Action<IProject, string> saveTemplateAction = null)
                {
                    Extension = extension;
                    Type = type;
                    LoadFromTemplate = loadTemplateAction;
                    SaveToTemplate = saveTemplateAction;
                }

                public string Extension { get; set; }
                public Type Type { get; set; }

            }
            #region Properties
            /// <summary>
            /// Gets the extension for a heureka template
            /// </summary>
            public static string TemplateExtension
            {
            // The case-sensitive "Heu" is removed from the configured project extension and "Tmpl"
            // is appended: a setting of "HeuX" gives "XTmpl", and a missing setting gives "Tmpl".
            get { return (ConfigurationManager.AppSettings["ProjectFileExtension"] ?? string.Empty).Replace("Heu", string.Empty) + "Tmpl"; }
            }
            #endregion

            #region Methods
            
            /// <summary>
            /// Static and shared by all callers; AddType appends to it. An Extension must equal an
            /// item's runtime type name, because SaveToTemplate names each file after
            /// item.GetType().Name and loadFromDirectory searches by Extension.
            /// </summary>
            static IList<ProjectFileType> _types = new List<ProjectFileType>() {
                    new ProjectFileType("Pricelist", typeof(Pricelist)),
                    new ProjectFileType(typeof(ControlCategory).Name, typeof(ControlCategory)),
                    new ProjectFileType("ForestDomainTemplate", typeof(ForestDomainTemplate)),
                    new ProjectFileType("ResultConfiguration",typeof(ResultConfiguration)),
                };

            /// <summary>
            /// Loads a heureka project or heureka project template into a project
            /// </summary>
            /// <param name="project">The project</param>
            /// <param name="templatePath">The path to the *.heu(Prj|Tmpl) file</param>
            /// <returns>True if the file was loaded, false otherwise</returns>
            public static bool LoadFromTemplate(IProject project, string templatePath)
            {
            try
            {
                // The extension is compared without its dot and in lower case, so "a.XTMPL" and
                // "a.xtmpl" both match "XTmpl".
                var ext = Path.GetExtension(templatePath);
                if (ext != null)
                    ext = ext.Replace(".", string.Empty).ToLower();
                // Only the dot is removed here; the comparison below lowers both sides.
                var heuekaext = (ConfigurationManager.AppSettings["ProjectFileExtension"] ?? string.Empty).Replace(".", string.Empty);
                bool res = false;
                // The two checks are independent; when neither matches, nothing is loaded and the
                // result stays false.
                if (ext == TemplateExtension.ToLower())
                {
                    res = loadTemplate(project, templatePath);
                }
                if (ext == heuekaext.ToLower())
                {
                    res = loadProject(project, templatePath);
                }
                // Pending references are resolved for any Project, even when neither extension
                // matched and nothing was loaded.
                if(project is Project)
                {
                    var p = project as Project;
                    p.ResolvePendingReferences();
                }
                return res;

            }
            catch (IOException)
            {
                
            }
            // Reached only when an IOException was caught; other exceptions reach the caller.
            return false;
            }

            /// <summary>
            /// Saves a heureka project to a template
            /// </summary>
            /// <param name="project">The project</param>
            /// <param name="filename">The path to save the template to</param>
            /// <param name="includePricelists">Indicates if the pricelists should be included in the template</param>
            /// <returns>True if the project was saved, false otherwise</returns>
            public static bool SaveToTemplate(IProject project, string filename, bool includePricelists)
            {
                // Any earlier contents of the scratch folder are deleted first, so only this
                // project's items are zipped.
                var tempDir = createEmptyTempFolder();
                foreach (var pt in _types)
                {
                    // Price lists are left out on request; the other registered types are always
                    // written.
                    if (pt.Type == typeof(Pricelist) && !includePricelists)
                    {
                        continue;
                    }
                    foreach (var item in project.GetItems(pt.Type))
                    {
                        // Each file is named after the item and its runtime type, for example a
                        // Pricelist called "Spruce" becomes "Spruce.Pricelist".
                        using (var fs = new FileStream(Path.Combine(tempDir, item.Name + "." + item.GetType().Name), FileMode.OpenOrCreate))
                        {
                            var formatter = new BinaryFormatter();
                            formatter.Serialize(fs, item);
                        }
                    }
                    if (pt.SaveToTemplate != null)
                    {
                        pt.SaveToTemplate(project, tempDir);
                    }
                } 
                Zipper z = new Zipper();
                // The suffix check ignores case, and Path.ChangeExtension replaces an existing
                // extension: "my.zip" with an extension of "XTmpl" becomes "my.XTmpl".
                if (!filename.ToLower().EndsWith(TemplateExtension.ToLower()))
                    filename = Path.ChangeExtension(filename, TemplateExtension);
                z.ZipDirectory(tempDir, filename, true);
                // The scratch folder is removed only on this success path; if an earlier step
                // throws, it stays until the next call clears it.
                Directory.Delete(tempDir, true);
                return true;
            }

            /// <summary>
            /// Show a file selector dialog to pick a template file
            /// </summary>
            /// <param name="parent">A UI control used as parent for message boxes and the file dialog</param>
            /// <param name="filename">The path to the choosen template (or null if the file does not exist)</param>
            /// <returns>True if the file exists</returns>
            public static bool SelectTemplateFromFile(Control parent, out string filename)
            {
            // The caller receives null only when the dialog fails with an IOException; after OK it
            // receives the chosen path even when the method returns false.
            filename = null;
            try
            {
                var ofd = new OpenFileDialog();
                
                string heureka = ConfigurationManager.AppSettings["ProjectFileExtension"];
                // Without a configured project extension, only template files are offered;
                // otherwise, project files and templates share one filter entry.
                if (string.IsNullOrWhiteSpace(heureka))
                {
                  ofd.Filter = string.Format(Resources.TemplateManager_Supported_file_types + "|*.{0}",
                    TemplateExtension);
                  ofd.Title = Resources.TemplateManager_Select_template;
                }
                else
                {
                  ofd.Filter = $"{Resources.TemplateManager_Supported_file_types}|*.{heureka}" + ";" +  $"*.{TemplateExtension}";
                  ofd.Title = Resources.TemplateManager_Select_template_or_project;
                }
                // The dialog opens in the common "Templates" subdirectory from the directory
                // settings.
                ofd.InitialDirectory = AppSettingsManager.Settings<DirectorySettings>().GetCommonSubDirectory("Templates");
                if (ofd.ShowDialog(parent) != DialogResult.OK)
                  return false;
                filename = ofd.FileName;
                // True only when the dialog ended with OK and the chosen file exists.
                return System.IO.File.Exists(ofd.FileName);
            }            
            catch (IOException)
            {
                
            }
            return false;
            }


            #region Private stuffs
            /// <summary>
            /// Unpacks the archive into the scratch folder, reads it back, and deletes the folder;
            /// loadFromDirectory's result is passed through.
            /// </summary>
            private static bool loadTemplate(IProject project, string templatePath)
            {
                var tempDir = createEmptyTempFolder();
                Unzipper z = new Unzipper();

                z.Unzip(templatePath, tempDir, false);
                var res = loadFromDirectory(project, tempDir);
                Directory.Delete(tempDir, true);
                return res;
            }

            /// <summary>
            /// A fixed folder named "HeurekaTemplate" under the system temp path, deleted
            /// recursively and recreated on each call, so each save or load starts empty.
            /// </summary>
            private static string createEmptyTempFolder()
            {
                var path = Path.Combine(Path.GetTempPath(), "HeurekaTemplate");
                if(Directory.Exists(path))
                    Directory.Delete(path, true);
                Directory.CreateDirectory(path);
                return path;
                
            }

            /// <summary>
            /// Opens another project file and moves its registered items into the target; the hooks
            /// registered through AddType are not run on this path.
            /// </summary>
            private static bool loadProject(IProject project, string projectPath)
            {
                Project loaded = Project.LoadProject(projectPath, true, true);
                try
                {
                foreach (var pt in _types)
                {
                    // Forest domain templates in the target are all replaced, and each loaded one
                    // is added without its default categories.
                    if (pt.Type == typeof(ForestDomainTemplate) )
                    {
                        foreach (var item in project.GetItems(typeof(ForestDomainTemplate)))
                        {
                            project.RemoveItem(item);
                        }
                        foreach (var item in loaded.GetItems(typeof(ForestDomainTemplate)))
                        {
                            ForestDomainTemplate tmpl = item as ForestDomainTemplate;
                            if (tmpl != null)
                            {
                                tmpl.AddToProjectWithoutDefaultCategories(project);
                            }
                        }
                        continue;
                    }
                    // The result configuration is not replaced: only its last selected result
                    // properties are copied into the target's configuration, which is created if
                    // missing; an empty list leaves the target unchanged.
                    if (pt.Type == typeof(ResultConfiguration))
                    {
                        var rc = loaded.GetItem<ResultConfiguration>();
                        if (rc != null && rc.LastSelectedResultProperties != null && rc.LastSelectedResultProperties.Count > 0)
                        {
                            var target = project.GetItem<ResultConfiguration>();
                            if (target == null)
                            {
                                target = new ResultConfiguration(project);
                                project.AddItem(target);
                            }
                            target.LastSelectedResultProperties = new ResultPropertyCollection(rc.LastSelectedResultProperties);
                        }
                        continue;
                    }

                    // Every other type is replaced as a whole, so a source project with no price
                    // lists leaves the target with none; the loaded item objects themselves are
                    // added to the target.
                    foreach (var item in project.GetItems(pt.Type))
                    {
                        project.RemoveItem(item);
                    }
                    foreach (var item in loaded.GetItems(pt.Type))
                    {
                        project.AddItem(item);
                    }
                }
                }
                finally
                {
                    // The source project's file stream is closed and the project disposed even if
                    // copying throws, after its items were already handed to the target.
                    loaded.CloseFileStream();
                    loaded.Dispose();
                }
                return true;
            }

            /// <summary>
            /// Reads the unpacked template files type by type in _types order and always returns
            /// true.
            /// </summary>
            private static bool loadFromDirectory(IProject project, string dirPath)
            {
            foreach (var pt in _types)
            {
                
                // Existing items of the type are removed first, except result configurations,
                // which are merged, and price lists, which are replaced only if the template
                // brings some.
                foreach (var item in project.GetItems(pt.Type))
                {
                    if(!(item is ResultConfiguration) && !(item is Pricelist))
                    project.RemoveItem(item);
                }
                if (Directory.Exists(dirPath))
                {
                    // Only files whose extension equals this type's Extension are read.
                    string[] files = Directory.GetFiles(dirPath, ("*." + pt.Extension));
                    // Reset for each type, so the price list removal below happens once, on the
                    // first price list file.
                    bool doneRemove = false;

                    foreach (string file in files)
                    {
                        using (var fs = new FileStream(file, FileMode.Open))
                        {
                            // The binder limits which types deserialization may create; a result
                            // that is not an IProjectItem becomes null and is skipped below.
                            var formatter = new BinaryFormatter { Binder = new AllowedTypesBinder() };
                            IProjectItem item = formatter.Deserialize(fs) as IProjectItem;
                            if (item is ForestDomainTemplate)
                            {
                                ((ForestDomainTemplate)item).AddToProjectWithoutDefaultCategories(project);
                                continue;
                            }

                            // Merged as in loadProject: only a non-empty list of last selected
                            // result properties is copied into the project's configuration.
                            if (item is ResultConfiguration)
                            {
                                var rc = ((ResultConfiguration)item);
                                if (rc.LastSelectedResultProperties != null &&
                                    rc.LastSelectedResultProperties.Count > 0)
                                {
                                    var i = project.GetItem<ResultConfiguration>();
                                    if (i == null)
                                    {
                                        i = new ResultConfiguration(project);
                                        project.AddItem(i);
                                    }
                                    i.LastSelectedResultProperties = new ResultPropertyCollection(rc.LastSelectedResultProperties);
                                }
                                continue;
                            }

                            if (item is Pricelist)
                            {
                                // Removal waits for the first price list in the template, so a
                                // template without price lists keeps the project's own.
                                if (!doneRemove)
                                {
                                    foreach (var i in project.GetItems(typeof(Pricelist))) project.RemoveItem(i);
                                    doneRemove = true;
                                }
                                // The item is told about its new project before it is added to it.
                                item.ProjectLoaded(project);
                                project.AddItem(item);
                                continue;
                            }


                            if (item != null)
                            {
                                item.ProjectLoaded(project);
                                project.AddItem(item);
                            }
                        }
                    }
                }

                // The type's load hook runs even when the folder is missing or holds no files of
                // the type.
                if (pt.LoadFromTemplate != null)
                {
                    pt.LoadFromTemplate(project, dirPath);
                }
            }

                return true;
            }
            #endregion
            #endregion

            /// <summary>
            /// Registers an extra type whose extension is the type name; it is handled after the
            /// built-in types on every later save and load.
            /// </summary>
            public static void AddType(Type type, Action<IProject, string> loadTemplateAction = null,
                    Action<IProject, string> saveTemplateAction = null
            )
            {
                _types.Add(new ProjectFileType(type.Name, type, loadTemplateAction, saveTemplateAction));
            }
            }
            }
