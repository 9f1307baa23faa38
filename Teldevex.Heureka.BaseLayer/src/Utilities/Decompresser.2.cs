/*
 * Unpacks a compressed data file into a uniquely named temporary file and reads a DataSet from it
 * with BinaryFormatter. GetFileStream returns a stream over the unpacked copy that deletes the
 * file when closed. DoWork reports its status in the General output pane, deserializes through
 * that stream and then closes it. DataSet stays null until DoWork has run, or when the content is
 * not a DataSet.
 */
using System.Data;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using MultiLang;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.Compression;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
	public class Decompresser : LongRunningOperationBase
	{
		private DataSet _dataSet;
		private string _pathDataFile;

		public Decompresser(string pathDataFile)
		{
			this._pathDataFile = pathDataFile;
		}

		public DataSet DataSet
		{
			get { return _dataSet; }
		}

		public override int NumberOfBigSteps
		{
			get { return 1; }
		}

		/// <summary>
		/// The caller owns the returned stream and must close it, since closing is what deletes the
		/// unpacked file.
		/// </summary>
		public FileStream GetFileStream()
		{            // Decompress the file to a temporary location
			string pathTemporaryUnpackedFile = Path.Combine(Path.GetTempPath(), System.Guid.NewGuid().ToString() + ".dat");
			CloseEventFileStream fs;
			try
			{
				DeCompress deCompressor = new DeCompress(_pathDataFile);
				deCompressor.DeCompressFile(pathTemporaryUnpackedFile);
				fs = new CloseEventFileStream(pathTemporaryUnpackedFile, FileMode.Open);
			}
			catch
			{
				// Removes a partly written file if unpacking or opening fails; the bare throw
				// keeps the original exception.
				File.Delete(pathTemporaryUnpackedFile);
				throw;
			}
			fs.CloseEvent += new System.EventHandler(onClose);
			return fs;
		}

		/// <summary>
		/// Runs after the base Close has released the handle, so the file can be deleted.
		/// </summary>
		void onClose(object sender, System.EventArgs e)
		{
            CloseEventFileStream fs = sender as CloseEventFileStream;
			if (fs != null)
			{
				new FileInfo(fs.Name).Delete();
			}
		}

		public override void DoWork()
		{            // Decompress the file to a temporary location
			string message = ml.ml_string(78, "Extracting datafile...");
			var outputPane = OutputWindow.Instance.GetPane("General");
			outputPane.Clear();
			outputPane.Activate();
			outputPane.OutputString(message);
			OnStatusChanged(message, 1);

			FileStream fs = GetFileStream();
			try
			{
				BinaryFormatter formatter = new BinaryFormatter();
				_dataSet = formatter.Deserialize(fs) as DataSet;
			}
			finally
			{
				// Closing here fires onClose, which deletes the temporary file even when
				// deserialization throws.
				fs.Close();
			}
		}

		private class CloseEventFileStream : FileStream
		{
			public event System.EventHandler CloseEvent;

			public CloseEventFileStream(string path, FileMode filemode) :base(path, filemode)
			{
				
			}

			public override void Close()
			{
				base.Close();
				CloseEvent(this, null);
			}
		}
	}
}
