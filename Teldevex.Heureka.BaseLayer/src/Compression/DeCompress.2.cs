using System;
using System.IO;
using System.IO.Compression;

namespace Teldevex.Heureka.BaseLayer.Compression
{
    /// <summary>
    /// This is the class that can read a file in a gzip mode and write is content in the uncompressed way in another file.
    /// </summary>
	public class DeCompress
	{

		string _fileName;

		/// <summary>
		/// This is the class constructor
		/// </summary>
		/// <param name="fileName">The file name to read in gzip format</param>
		public DeCompress(string fileName)
		{
			_fileName = fileName;
		}

		/// <summary>
		/// This method read the content of the input file and compress it, writing the content in another file.
		/// </summary>
		/// <param name="targetFileName">The target file that will be in gzip format</param>
		public void CompressFile(string targetFileName)
		{

				if(File.Exists(targetFileName))
				{
					File.Delete(targetFileName);
				}

                // The whole input is read into one buffer, so the file size must fit in an
                // int-sized array.
                FileStream _InputFileStream = new FileStream(_fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                FileStream _Output = null;
                GZipStream _Compress = null;
                try
                {
                byte[] _Buffer = new byte[_InputFileStream.Length];
                _InputFileStream.Read(_Buffer, 0, _Buffer.Length);

                _Output = new FileStream(targetFileName,FileMode.OpenOrCreate,FileAccess.Write);

                // The output stream is left open by the gzip stream, so both are closed
                // explicitly; the gzip stream must be closed first so that its trailer is flushed
                // before the file closes.
                _Compress = new GZipStream(_Output, CompressionMode.Compress, true);
                _Compress.Write(_Buffer, 0, _Buffer.Length);
                }
                finally
                {
                _InputFileStream.Close();
                try
                {
                    if (_Compress != null) _Compress.Close();
                }
                finally
                {
                    if (_Output != null) _Output.Close();
                }
                }

		}

		/// <summary>
		/// This method reads a compresses file and decompress it in another file.
		/// </summary>
		/// <param name="targetFileName">The target file name, that will be uncompressed</param>
		public void DeCompressFile(string targetFileName)
		{
			byte[] _Buffer;
			
            //Opening the compressed file
            FileStream _InputFileStream = new FileStream(_fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            GZipStream _DeCompress = null;
            FileStream _OutputFileStream = null;
            try
            {
            _DeCompress = new GZipStream(_InputFileStream, CompressionMode.Decompress, true);
            
            //Reading the original size.
            _Buffer = new byte[4];
            // The gzip trailer ends with the uncompressed length, little-endian, in its last four
            // bytes; for a 1,000-byte original the buffer becomes 1,100 bytes.
            _InputFileStream.Position = _InputFileStream.Length - 4;
            _InputFileStream.Read(_Buffer, 0, 4);

            //Input position back to zero
            _InputFileStream.Position = 0;
            // The extra 100 bytes leave room for the fixed 100-byte read request at the final
            // offset.
            byte[] _UnCompressedBuffer = new byte[BitConverter.ToInt32(_Buffer, 0) + 100];

            //Decompressing
            int offset = 0;
            int totalBytesRead = 0;

            while (true)
            {
                // Each read asks for up to 100 bytes; a return of zero marks the end of the
                // stream.
                int bytesRead = _DeCompress.Read(_UnCompressedBuffer, offset, 100);

                if (bytesRead == 0)
                {
                    break;
                }

                offset += bytesRead;
                totalBytesRead += bytesRead;
            }


            // FileMode.Create truncates any existing target.
            _OutputFileStream = new FileStream(targetFileName, FileMode.Create);
            _OutputFileStream.Write(_UnCompressedBuffer, 0, totalBytesRead);
            }
            finally
            {
            _InputFileStream.Close();
            if (_DeCompress != null) _DeCompress.Close();
            if (_OutputFileStream != null) _OutputFileStream.Close();
            }
		}
	}
}
