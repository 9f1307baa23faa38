/*
 * Links a project to an optimization model file: only the name, Guid and file name are serialized,
 * and the Model is loaded again from that file when the item is deserialized. If the stored path
 * fails, loading retries once with the same file name in the default model directory before
 * raising an error. Changes to Filename and Name set a changed flag and raise ItemChanged, and
 * SetSaved clears the flag.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.ErrorHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.BaseLayer.Utilities;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling
{
  [Serializable]
  public class ProjectModel : UndoablePropertyChangedBase,
    IProjectItem,
    ISerializable
  {
    private string _filename;
    private Guid _guid;
    private string _name;
    private bool _isChanged;
    private IProject _project;
    private Model _model;

    private event EventHandler _itemChanged;

    /// <summary>
    /// A new item starts as changed, named "Default", with no model loaded.
    /// </summary>
    public ProjectModel(IProject project)
    {
      if (project == null)
        throw new ArgumentNullException(nameof (project));
      this._name = "Default";
      this._guid = Guid.NewGuid();
      this._isChanged = true;
      this._project = project;
    }

    /// <summary>
    /// The file name is copied from the model; nothing is loaded from disk.
    /// </summary>
    public ProjectModel(IProject project, Model model)
      : this(project)
    {
      this._model = model;
      this._filename = model.FileName;
    }

    /// <summary>
    /// Reads the fields in the order GetObjectData writes them. _project stays null until
    /// ProjectLoaded is called.
    /// </summary>
    private ProjectModel(SerializationInfo info, StreamingContext context)
    {
      using (SerializationReader reader = SerializationReader.GetReader(info))
      {
        this._name = reader.ReadString();
        this._guid = reader.ReadGuid();
        this._filename = reader.ReadString();
      }
      this._isChanged = false;
      this.loadModel();
    }

    public IProject Project => this._project;

    /// <summary>Gets the model.</summary>
    public Model Model => this._model;

    /// <summary>Gets/sets the filename.</summary>
    public string Filename
    {
      get => this._filename;
      set
      {
        // Marks the item changed only when ChangeProperty reports a new value.
        if (!this.ChangeProperty(ref this._filename, value, "Filename"))
          return;
        this.setChanged(true);
      }
    }

    /// <summary>Loads/replaces a model from file.</summary>
    /// <param name="filename">Name of file.</param>
    public void LoadModel(string filename)
    {
      this.Filename = filename;
      this.loadModel();
    }

    /// <summary>
    /// Tries at most twice. On the first pass a missing file or any exception falls through
    /// silently, and the path is switched to the default model directory with the same file name.
    /// On the second pass the same cases throw HeurekaIOErrorException. A model is opened read-only
    /// when the file has the ReadOnly attribute or is open elsewhere. A null file name leaves the
    /// model null.
    /// </summary>
    private void loadModel()
    {
      this._model = null;
      if (this._filename == null)
        return;
      bool includeRestricted = false;
      while (true)
      {
        try
        {
          if (File.Exists(this._filename))
          {
            bool readOnly = (File.GetAttributes(this._filename) & FileAttributes.ReadOnly) != 0 || PathValidator.IsFileOpen(this._filename);
            this._model = Model.Load(this._filename, readOnly);
            break;
          }
          if (includeRestricted)
            throw new HeurekaIOErrorException("Could not find model file '" + this._filename + "'");
        }
        catch (UnauthorizedAccessException ex)
        {
          if (includeRestricted)
            throw ErrorHelper.SetHelpLink(new HeurekaIOErrorException("Insufficient privileges to open model '" + this._filename + "'", ex), "Not authorized to open model");
        }
        catch (Exception ex)
        {
          if (includeRestricted)
            throw ErrorHelper.SetHelpLink(new HeurekaIOErrorException("Failed to load model '" + this._filename + "'", ex), "IO error when opening model");
        }
        includeRestricted = true;
        this._filename = this.tryConvertPathToLocal(this._filename);
      }
    }

    private string tryConvertPathToLocal(string path)
    {
      string modelDirectory = ProjectModel.GetDefaultModelDirectory();
      string fileName = Path.GetFileName(path);
      // Path.GetFileName gives null only for a null path, and then the path is returned as it is.
      return fileName == null ? path : Path.Combine(modelDirectory, fileName);
    }

    public static string GetDefaultModelDirectory() => new ModelManager().DefaultPath;

    /// <summary>
    /// Only ever sets the flag; SetSaved is what clears it. ItemChanged is raised only when changed
    /// is true.
    /// </summary>
    private void setChanged(bool changed)
    {
      if (!this._isChanged & changed)
        this._isChanged = true;
      if (!changed || this._itemChanged == null)
        return;
      this._itemChanged(this, EventArgs.Empty);
    }

    public event EventHandler ItemChanged
    {
      add => this._itemChanged += value;
      remove => this._itemChanged -= value;
    }

    public string Name
    {
      get => this._name;
      set => this.setChanged(this.ChangeProperty(ref this._name, value, "Name"));
    }

    public Guid Guid => this._guid;

    public bool IsChanged() => this._isChanged;

    public void SetSaved() => this._isChanged = false;

    /// <summary>
    /// Attaches the project after deserialization.
    /// </summary>
    public void ProjectLoaded(IProject project) => this._project = project;

    /// <summary>
    /// The write order must match the reads in the deserialization constructor.
    /// </summary>
    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      using (SerializationWriter writer = SerializationWriter.GetWriter())
      {
        writer.Write(this._name);
        writer.Write(this._guid);
        writer.Write(this._filename);
        writer.AddToInfo(info);
      }
    }
  }
}
