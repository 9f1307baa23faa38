/*
 * Gzip-compresses or decompresses one file whose path is fixed at construction, with the target
 * path passed to each call. Both methods hold the whole payload in a single byte array, so memory
 * use grows with file size.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace Teldevex.Heureka.BaseLayer.Compression
{
    public class DeCompress
    {
        private string _fileName;

        public DeCompress(string fileName)
        {
            _fileName = fileName;
        }

        public void CompressFile(string targetFileName)
        {
            if (System.IO.File.Exists(targetFileName))
            {
                System.IO.File.Delete(targetFileName);
            }
            byte[] buffer;
            System.IO.FileStream sourceFile = new System.IO.FileStream(_fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, FileShare.Read);
            System.IO.FileStream targetFile = null;
            GZipStream gsCompress = null;
            try
            {
                buffer = new byte[sourceFile.Length];
                sourceFile.Read(buffer, 0, buffer.Length);
                targetFile = new System.IO.FileStream(targetFileName, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write);
                // leaveOpen is true, so targetFile needs its own Close; gsCompress is closed first so
                // the gzip trailer is written into the still-open file.
                gsCompress = new GZipStream(targetFile, CompressionMode.Compress, true);
                gsCompress.Write(buffer, 0, buffer.Length);
            }
            finally
            {
                sourceFile.Close();
                if (gsCompress != null) gsCompress.Close();
                if (targetFile != null) targetFile.Close();
            }
        }

        public void DeCompressFile(string targetFileName)
        {
            byte[] decompressedData;
            byte[] extraBytes;

            FileStream sourceFile = new FileStream(_fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            GZipStream decompressingStream = null;
            FileStream targetFile = null;
            try
            {
                decompressingStream = new GZipStream(sourceFile, CompressionMode.Decompress, true);

                extraBytes = new byte[4];
                // The last four bytes of a gzip member store the uncompressed length modulo 2^32, and
                // that value sizes the buffer. The position is then reset to 0 so decompression starts
                // at the header.
                sourceFile.Position = sourceFile.Length - 4;
                sourceFile.Read(extraBytes, 0, 4);
                sourceFile.Position = 0;
                // The extra 100 bytes leave room for the last 100-byte Read. For example, a 250-byte
                // payload gets a 350-byte buffer, with reads at offsets 0, 100 and 200, then a
                // zero-byte read at 250.
                decompressedData = new byte[BitConverter.ToInt32(extraBytes, 0) + 100];

                int offset = 0;
                int totalRead = 0;

                while (true)
                {
                    int read = decompressingStream.Read(decompressedData, offset, 100);
                    if (read == 0) break;

                    offset += read;
                    totalRead += read;
                }

                // FileMode.Create truncates any existing target, and only totalRead bytes are written,
                // not the padded buffer.
                targetFile = new FileStream(targetFileName, FileMode.Create);

                targetFile.Write(decompressedData, 0, totalRead);
            }
            finally
            {
                sourceFile.Close();
                if (decompressingStream != null) decompressingStream.Close();
                if (targetFile != null) targetFile.Close();
            }
        }
    }
}
