/*
 * Decompresses a packed data file to a fresh temporary .dat file, reads a DataSet from it with
 * BinaryFormatter, and deletes the file once its stream is closed. DoWork clears and activates the
 * General output pane and posts a status message before deserializing through GetFileStream.
 * DataSet is null before that, or when the content is of another type.
 */
using System;
using System.Data;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Teldevex.Heureka.BaseLayer.Compression;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
  public class Decompresser : LongRunningOperationBase
  {
    /// <summary>
    /// Raises CloseEvent only after base.Close, so handlers see a released file handle.
    /// </summary>
    class CloseEventFileStream : FileStream
    {
      public event EventHandler CloseEvent;

      public CloseEventFileStream(string path, FileMode filemode) : base(path, filemode) { }

      public override void Close()
      {
        base.Close();
        CloseEvent(this, null);
      }
    }

    private DataSet _dataSet;
    private string _pathDataFile;

    public Decompresser(string pathDataFile)
    {
      _pathDataFile = pathDataFile;
    }

    public DataSet DataSet
    {
      get { return _dataSet; }
    }

    /// <summary>
    /// The GUID name keeps extractions apart; closing the returned stream deletes the file, so
    /// callers must close it.
    /// </summary>
    public FileStream GetFileStream()
    {
      string tempPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".dat");
      CloseEventFileStream fileStream;
      try
      {
        DeCompress decompresser = new DeCompress(_pathDataFile);
        decompresser.DeCompressFile(tempPath);
        fileStream = new CloseEventFileStream(tempPath, FileMode.Open);
      }
      catch
      {
        // A failed unpack or open leaves no file behind, and the rethrow keeps the original error.
        File.Delete(tempPath);
        throw;
      }
      fileStream.CloseEvent += onClose;

      return fileStream;
    }

    private void onClose(object sender, EventArgs e)
    {
      CloseEventFileStream fileStream = sender as CloseEventFileStream;
      if (fileStream != null)
      {   
        new FileInfo(fileStream.Name).Delete();
      }
    }

    public override void DoWork()
    {
      string extractingString = MultiLang.ml.ml_string(78, "Extracting datafile...");

      OutputWindowPane outputWindowPane = OutputWindow.Instance.GetPane("General");
      outputWindowPane.Clear();
      outputWindowPane.Activate();
      outputWindowPane.OutputString(extractingString);
      OnStatusChanged(extractingString, 1);

      FileStream fileStream = GetFileStream();

      try
      {
        BinaryFormatter formatter = new BinaryFormatter();
        _dataSet = formatter.Deserialize(fileStream) as DataSet;
      }
      finally
      {
        // This Close triggers onClose and so removes the temporary file, also after a failed
        // deserialization.
        fileStream.Close();
      }
    }

    public override int NumberOfBigSteps
    {
      get { return 1; }
    }
  }
}
