/*
 * Holds the path to an image file and loads the image lazily. It can copy the file into an Images
 * folder beside the active project's file and reload it from there. Setting OriginalPath clears
 * the cache state and tries to cache right away. The Image getter loads on first access,
 * preferring the cached copy and falling back to the original path. Cached copies keep the
 * original file name, with a numeric suffix when a file with that name but different content
 * already exists. MD5 hashes decide whether an existing file has the same content. Serialization
 * stores the path, the cached flag and the cached filename, and tries to cache before writing
 * them.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using System.Runtime.Serialization;
using System.Security.Cryptography;

namespace Teldevex.Heureka.DomainLayer.Mcda
{
    [Serializable]
    public class ImageValue : ISerializable, ICloneable
    {
        private string _path;
        private string _cachedName;
        private bool _cached;
        private Image _image;

        public bool CachingEnabled { get; set; }

        /// <summary>
        /// OriginalPath is assigned before CachingEnabled, which is still false at that point, so
        /// this constructor never caches; a null path leaves the setter doing nothing.
        /// </summary>
        public ImageValue(string path, bool enableCache = true)
        {
            OriginalPath = path;
            CachingEnabled = enableCache;
        }

        private void loadImage()
        {
            _image = null;
            if (_cached)
            {
                // see if can load from cache
                string cacheDir = getCachedImagesDirectory();
                if (cacheDir != null)
                {
                    string cachedPath = Path.Combine(cacheDir, _cachedName);
                    if (File.Exists(cachedPath))
                    {
                        try
                        {
                            // Only an IOException from this load falls back to the original path,
                            // and any other exception propagates.
                            _image = Image.FromFile(cachedPath);
                            return;
                        }
                        catch (IOException)
                        {
                        }
                    }
                }

                // cached image unavailable, load from original path and cache if enabled
                _cached = false;
                _cachedName = null;
            }

            // If the original file is missing as well, a plain Exception is thrown, so every Image
            // access fails until a loadable path exists.
            if (File.Exists(_path))
            {
                _image = Image.FromFile(_path);
                // After a successful load from the original path, it tries to copy the file into
                // the project's cache.
                cacheImage();
                return;
            }

            _image = null;
            throw new Exception("Image could not be loaded: " + OriginalPath);
        }

        private string getCachedImagesDirectory()
        {
            // Depends on the globally registered project service; it returns null when there is no
            // active project or no project file name, and creates the Images folder when it is
            // missing.
            IProject project = Service<IProjectService>.Get().ActiveProject;
            if (project != null && project.FileName != null)
            {
                string projDir = Path.GetDirectoryName(project.FileName);
                if (projDir != null && Directory.Exists(projDir))
                {
                    string cacheDir = Path.Combine(projDir, "Images");
                    if (!Directory.Exists(cacheDir)) Directory.CreateDirectory(cacheDir);
                    return cacheDir;
                }
            }

            // no active project
            return null;
        }

        private void cacheImage()
        {
            // Returns early when caching is off, or when a cached copy is already recorded and
            // still exists.
            if (!CachingEnabled || _cached && File.Exists(CachedPath)) return;
            string cachedDir = getCachedImagesDirectory();

            // We check cachedDir is null, and if true we will not copy file.
            if (_path != null && cachedDir != null && File.Exists(_path))
            {
                // Only an IOException is swallowed here, and any other failure propagates to the
                // caller.
                try
                {
                    string filenameWithoutExtension = Path.GetFileNameWithoutExtension(_path);
                    byte[] md5Hash = calculateMd5(_path);
                    string extension = Path.GetExtension(_path);
                    // For photo.png the candidates are photo.png, photo1.png, photo2.png and so
                    // on, and the loop stops at the first name that is free or whose content
                    // hashes to the same value as the source.
                    int i = 0;
                    string tryFilename;
                    do
                    {
                        if (i == 0)
                        {
                            tryFilename = filenameWithoutExtension + extension;
                            i++;
                        }
                        else
                        {
                            tryFilename = filenameWithoutExtension + (i++) + extension;
                        }
                    } while (File.Exists(Path.Combine(cachedDir, tryFilename)) &&
                             !hashesEqual(md5Hash, calculateMd5(Path.Combine(cachedDir, tryFilename))));
        
                    // A free name gets a copy, while a matching existing file is reused without
                    // copying.
                    if (!File.Exists(Path.Combine(cachedDir, tryFilename)))
                        File.Copy(_path, Path.Combine(cachedDir, tryFilename));
                    _cachedName = tryFilename;
                    _cached = true;
                } catch (IOException)
                {
                    /* not the end of the world if we can't cache the image, do nothing */
                }
            }
        }

        private byte[] calculateMd5(string path)
        {
            using (var md5 = MD5.Create())
            {
                using (var stream = File.OpenRead(path))
                {
                    return md5.ComputeHash(stream);
                }
            }
        }

        private bool hashesEqual(byte[] h1, byte[] h2)
        {
            if (h1.Length != h2.Length) return false;
            for (int i = 0; i < h1.Length; ++i)
            {
                if (h1[i] != h2[i]) return false;
            }
            return true;
        }

        public string CurrentPath
        {
            get
            {
                // Reading this resets the cache state when the cached copy has disappeared, and
                // then the original path is returned.
                if (_cached)
                {
                    if (!string.IsNullOrEmpty(_cachedName) && File.Exists(CachedPath))
                    {
                        return CachedPath;
                    }
                    _cached = false;
                    _cachedName = null;
                }

                return OriginalPath;
            }

            set { OriginalPath = value; }
        }

        public string OriginalFilename
        {
            get { return Path.GetFileName(_path); }
        }

        public string OriginalPath
        {
            get { return _path; }
            set
            {
                // Only a real change resets the state, so assigning the same path again keeps the
                // loaded image and the cached copy.
                if (_path != value)
                {
                    _path = value;
                    _cached = false;
                    _cachedName = null;
                    _image = null;
                    cacheImage();
                }
            }
        }

        private string CachedPath
        {
            get
            {
                // Resolves against the current active project on every call, so the result follows
                // whichever project is active.
                if (!_cached) return null;
                // Returns null if there is no active project, because the directory is then null.
                string cacheDir = getCachedImagesDirectory();
                if (cacheDir == null || _cachedName == null) return null;
                return Path.Combine(cacheDir, _cachedName);
            }
        }

        public Image Image
        {
            get
            {
                if (_image == null)
                {
                    loadImage();
                }

                return _image;
            }
        }

        #region ISerializable implementation
        /// <summary>
        /// No image is loaded here, because it loads on first Image access; CachingEnabled is
        /// always true after deserialization.
        /// </summary>
        public ImageValue(SerializationInfo info, StreamingContext context)
        {
            _path = info.GetString("Path");
            _cached = info.GetBoolean("Cached");
            _cachedName = info.GetString("CachedFilename");
            CachingEnabled = true;
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Tries caching first, so the stored cached name can point into the current project's
            // folder when possible.
            cacheImage();
            info.AddValue("Path", _path);
            info.AddValue("Cached", _cached);
            info.AddValue("CachedFilename", _cachedName);
        }
        #endregion

        public ImageValue Clone()
        {
            // Passing a null path skips the setter's work, then the fields are copied directly,
            // and the clone shares the same Image object as the source.
            return new ImageValue(null) { _cached = _cached, _cachedName = _cachedName, _image = _image, _path = _path, CachingEnabled = CachingEnabled };
        }


        #region ICloneable implementation
        object ICloneable.Clone()
        {
            return Clone();
        }
        #endregion
    }
}
