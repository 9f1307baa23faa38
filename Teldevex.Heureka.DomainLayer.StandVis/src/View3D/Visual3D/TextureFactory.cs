/*
 * Loads Direct3D billboard textures from folders under the application's textures directory, one
 * set per species group and size class plus one set for dead trees, and hands one out per tree.
 * LoadTextures must run with a device before Texture or DeadTexture is called. The choice is
 * deterministic: species picks the folder, height picks the size class and the tree's id picks the
 * file, so a tree gets the same image every frame. DisposeTextures releases everything so that a
 * fresh load can follow.
 */
using System;
using System.Drawing;
using SlimDX;
using SlimDX.Direct3D9;
using System.Windows.Forms;
using System.IO;
using Teldevex.Heureka.DomainLayer;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace View3D.Visual3D
{
    /// <summary>
    /// Singleton class for loading required textures
    /// </summary>
    public class TextureFactory
    {
        //Textures for trees of small, medium and large size
        private Texture[,][] _texture = new Texture[speciesCount,3][];
        
        /// <summary>
        /// Folder names for size classes 0, 1 and 2, matching the height bands in Texture.
        /// </summary>
        private string[] _strDirSizes = new string[] { "small", "medium", "large" };
        /// <summary>
        /// Null when the dead folder holds no files; DeadTexture then falls back to living-tree
        /// textures.
        /// </summary>
        private Texture[] _textureDead;

        //The sizes of the textures
        private Vector2[,][] _textureSizes = new Vector2[speciesCount, 3][];
        private Vector2[] _textureDeadSizes;

        //Singleton texture factory instance
        private static TextureFactory _instance;

        private Random _rnd = new Random();

        /// <summary>
        /// Set only after a full LoadTextures completes; if loading throws partway, it stays false.
        /// </summary>
        public bool TexturesLoaded { get; private set; }

        /// <summary>
        /// Returns singleton instance of this class.
        /// </summary>
        /// <returns></returns>
        public static TextureFactory Instance()
        {
            return _instance ?? (_instance = new TextureFactory());
        }

        /// <summary>
        /// Private constructor for singleton.
        /// </summary>
        private TextureFactory()
        {
            TexturesLoaded = false;
        }

        /// <summary>
        /// Disposes_textures belonging to this instance.
        /// </summary>
        public void DisposeTextures()
        {
            if (_textureDead != null)
            {
                foreach (Texture t in _textureDead)
                    if (t != null)
                        t.Dispose();
                _textureDead = null;
            }

            for (int i = 0; i < speciesCount; i++)
                for (int j = 0; j < 3; j++)
                {
                    if (_texture[i, j] != null)
                    {
                        for (int k = 0; k < _texture[i, j].Length; k++)
                        {
                            if (_texture[i, j][k] != null)
                            {
                                _texture[i, j][k].Dispose();
                                _texture[i, j][k] = null;
                            }
                        }
                    }
                    _texture[i, j] = null;
                }
            _textureSizes = new Vector2[speciesCount, 3][];
            _textureDeadSizes = null;

            TexturesLoaded = false;
        }

        /// <summary>
        /// Loads textures for everything
        /// </summary>
        /// <param name="dev"></param>
        public void LoadTextures(Device dev)
        {
            // Once loaded, repeated calls do nothing; call DisposeTextures first to force a
            // reload.
            if (TexturesLoaded)
                return;
            // A missing fallback texture only produces a message; loading goes on regardless.
            if (!File.Exists(Application.StartupPath + "\\textures\\default.tga"))
                MessageBox.Show(MultiLang.ml.ml_string(137,"Default texture for the 3d-model is missing. The file ")
                    + Application.StartupPath 
                    + "\\textures\\default.tga" 
                    + MultiLang.ml.ml_string(138," is required for 3d view to be available"));

            // Clearing first matters because the loop below allocates a slot's arrays only when
            // they are null, so arrays left over from an earlier load would be reused.
            DisposeTextures();

            for (int j = 0; j < 3; ++j)
            {
                // counter is the species slot, the value's position in Enum.GetValues; Texture
                // reads that slot back with (int)SpeciesGroup, so the two agree when the enum
                // values run 0, 1, 2 and so on.
                int counter = 0;
                foreach (SpeciesGroupCode sr in Enum.GetValues(typeof(SpeciesGroupCode)))
                {
                    //Load all files in subdirectory
                    SpeciesGroupCode textureSpecies = getSpeciesForTexture(sr);
                    // The folder is textures\<mapped species>\<size>. Several species map to one
                    // folder, so that folder is loaded once for each slot that uses it.
                    DirectoryInfo d = new DirectoryInfo(Path.Combine(Path.Combine(Application.StartupPath + "\\textures",textureSpecies.ToString()),_strDirSizes[j]));
                    // Creating a missing folder lets GetFiles return an empty list instead of
                    // throwing, which sends the slot to the default texture below.
                    EnsureDirectory(d);
                    int texCount = 0;
                    for (int i = 0; i < d.GetFiles().Length; ++i)
                    {
                        if (_texture[counter, j] == null)
                            _texture[counter, j] = new Texture[d.GetFiles().Length];
                        if (_textureSizes[counter, j] == null)
                            _textureSizes[counter, j] = new Vector2[d.GetFiles().Length];
                        // Width and height 0 take the file's own size, and black is the color key,
                        // so black pixels load as fully transparent for the billboards' alpha
                        // blending.
                        Texture tmp = SlimDX.Direct3D9.Texture.FromFile(dev, d.GetFiles()[i].FullName, 0, 0, 1, Usage.None | Usage.AutoGenerateMipMap, Format.Unknown, Pool.Managed, Filter.Triangle, Filter.Triangle, Color.Black.ToArgb());
                       
                        // Sizes come from mip level 0; VisualTree3D uses them to limit a
                        // billboard's width to the image's aspect ratio.
                        _textureSizes[counter, j][i] = new Vector2(tmp.GetLevelDescription(0).Width, tmp.GetLevelDescription(0).Height);
                        _texture[counter, j][i] = tmp;
                        _texture[counter, j][i].AutoMipGenerationFilter = TextureFilter.Anisotropic;
                        _texture[counter, j][i].GenerateMipSublevels();
                        texCount++;
                    }
                    // With no files, the slot gets a one-element array holding default.tga, so
                    // Texture never takes a modulo by a zero length.
                    if (_texture[counter, j] == null || texCount == 0)  //No textures found, use the default one
                    {
                        if (_texture[counter, j] == null)
                            _texture[counter, j] = new Texture[1];
                        if (_textureSizes[counter, j] == null)
                            _textureSizes[counter, j] = new Vector2[1];
                        Texture tmp = SlimDX.Direct3D9.Texture.FromFile(dev, Application.StartupPath + "\\textures\\default.tga", 0, 0, 1, Usage.None | Usage.AutoGenerateMipMap, Format.Unknown, Pool.Managed, Filter.Triangle, Filter.Triangle, Color.Black.ToArgb());

                        _textureSizes[counter, j][0] = new Vector2(tmp.GetLevelDescription(0).Width, tmp.GetLevelDescription(0).Height);
                        _texture[counter, j][0] = tmp;
                        _texture[counter, j][0].AutoMipGenerationFilter = TextureFilter.Anisotropic;
                        _texture[counter, j][0].GenerateMipSublevels();
                    }
                    ++counter;
                }
            }
            loadDeadTextures(dev);
            TexturesLoaded = true;
        }

        /// <summary>
        /// Map a species to a species for texture
        /// </summary>
        /// <param name="species"></param>
        /// <returns></returns>
        private SpeciesGroupCode getSpeciesForTexture(SpeciesGroupCode species)
        {
            // Groups without their own folder borrow another group's: DecadiousTo_30 uses Birch,
            // ConiferousOver_30 uses Pine and the five listed groups use Others; all other values
            // use their own folder.
            switch (species)
            {
                case SpeciesGroupCode.Oak:
                case SpeciesGroupCode.ConiferousTo_30:
                case SpeciesGroupCode.Difficult:
                case SpeciesGroupCode.OtherBroadleafed:
                case SpeciesGroupCode.Fir:
                    return SpeciesGroupCode.Others;
                case SpeciesGroupCode.DecadiousTo_30:
                    return SpeciesGroupCode.Birch;
                case SpeciesGroupCode.ConiferousOver_30:
                    return SpeciesGroupCode.Pine;
                default:
                    return species;
            }
        }

        /// <summary>
        /// Returns a dead tree texture chosen by the id of the tree
        /// </summary>
        /// <param name="t">The tree</param>
        /// <param name="textureSize">The size of the returned texture</param>
        /// <returns>A texture suitable for use as a dead tree billboard</returns>
        public Texture DeadTexture(Tree t, out Vector2 textureSize)
        {
            // Falls back to the living-tree texture when no dead textures were loaded.
            // Math.Abs of int.MinValue also overflows.
            if (_textureDead == null)
                return this.Texture(t, out textureSize);
            // The id modulo the texture count picks the image, so id 10 with 4 dead textures gives
            // index 2, and the same index reads the matching size.
            textureSize = _textureDeadSizes[Math.Abs(t.OriginalId) % _textureDead.Length];
            return _textureDead[Math.Abs(t.OriginalId) % _textureDead.Length];
        }

        /// <summary>
        /// Returns a texture chosen by the species, height and id of the tree
        /// </summary>
        /// <param name="t">The tree</param>
        /// <param name="textureSize">The size of the returned texture</param>
        /// <returns>A texture suitable for use as a billboard</returns>
        public Texture Texture(Tree t, out Vector2 textureSize)
        {
            // The sign is dropped so the modulo below is never negative; -7 becomes 7.
            int tmptreeid = t.OriginalId;
            if (tmptreeid < 0)
                tmptreeid = -tmptreeid;

            // Height picks the size class: below 30 small, below 150 medium, otherwise large. A
            // height of 45 with 3 medium textures and id 7 gives medium texture 7 % 3 = 1.
            if (t.Height < 30f)
            {
                // Requires LoadTextures to have run; until then the slot arrays are null.
                int cnt = _texture[(int)t.SpeciesGroup, 0].Length;
                textureSize = _textureSizes[(int)t.SpeciesGroup, 0][tmptreeid % cnt];
                return _texture[(int)t.SpeciesGroup, 0][tmptreeid % cnt];
            }
            else if (t.Height < 150f)
            {
                int cnt = _texture[(int)t.SpeciesGroup, 1].Length;
                textureSize = _textureSizes[(int)t.SpeciesGroup, 1][tmptreeid % cnt];
                return _texture[(int)t.SpeciesGroup, 1][tmptreeid % cnt];
            }
            else
            {
                int cnt = _texture[(int)t.SpeciesGroup, 2].Length;
                textureSize = _textureSizes[(int)t.SpeciesGroup, 2][tmptreeid % cnt];
                return _texture[(int)t.SpeciesGroup, 2][tmptreeid % cnt];
            }
        }

        /// <summary>
        /// Recursively ensures that all directories up to this specific one exist by calling itself recursively. If the directory already exists, nothing is performed.
        /// </summary>
        /// <param name="oDirInfo"></param>
        public static void EnsureDirectory(DirectoryInfo oDirInfo)
        {
            // Parents are handled first, so creation runs from the root down to this folder;
            // folders that already exist are left alone.
            if (oDirInfo.Parent != null)
                EnsureDirectory(oDirInfo.Parent);

            if (!oDirInfo.Exists)
                oDirInfo.Create();
        }
        /// <summary>
        /// Number of species group values, which sizes the first dimension of both texture arrays.
        /// Being static, it is set before the instance field initializers above use it.
        /// </summary>
        static int speciesCount = Enum.GetValues(typeof(SpeciesGroupCode)).Length;


        private void loadDeadTextures(Device dev)
        {
            DirectoryInfo d = new DirectoryInfo(Path.Combine(Application.StartupPath, @"textures\dead"));
            EnsureDirectory(d);
            
            // An empty folder leaves _textureDead null after the message, so dead trees are drawn
            // with living-tree textures.
            if (d.GetFiles().Length == 0)
            {
                MessageBox.Show(MultiLang.ml.ml_string(139, "No textures for dead trees found. 3d view will not be available."));
                return;
            }

            _textureDead = new Texture[d.GetFiles().Length];
            _textureDeadSizes = new Vector2[d.GetFiles().Length];
            for (int i = 0; i < d.GetFiles().Length; ++i)
            {
                Texture tmp = SlimDX.Direct3D9.Texture.FromFile(dev, d.GetFiles()[i].FullName, 0, 0, 1, Usage.None | Usage.AutoGenerateMipMap , Format.Unknown, Pool.Managed, Filter.Triangle, Filter.Triangle, Color.Black.ToArgb());

                _textureDeadSizes[i] = new Vector2(tmp.GetLevelDescription(0).Width, tmp.GetLevelDescription(0).Height);
                _textureDead[i] = tmp;
                _textureDead[i].AutoMipGenerationFilter = TextureFilter.Anisotropic;
                _textureDead[i].GenerateMipSublevels();
            }
        }
    }
}
