using System;
using SlimDX.Direct3D9;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using SlimDX;
using System.IO;
using System.Windows.Forms;
using MultiLang;

namespace Teldevex.Heureka.DomainLayer.StandVis.Visual3D
{
    /// <summary>
    /// Provides a cached access to all texturs in the
    /// program. Will also load new textures.
    /// 
    /// Use the singleton Instance method.
    /// </summary>
    public class TextureFactory
    {
        /// <summary>
        /// This counts every species group code. The texture arrays are indexed by the code's
        /// position in the enum, which the Texture lookup casts straight to an int.
        /// </summary>
        static int speciesCount = Enum.GetValues(typeof(DomainLayer.CommonForestModels.SpeciesGroupCode)).Length;

        //ground
        Texture _textureGround;
        Vector2 _textureGroundSize;


        //dead tree
        Texture[] _textureDead;
        Vector2[] _textureDeadSizes;


        bool _texturesLoaded = false;
        static TextureFactory _instance;

        public bool TexturesLoaded
        {
            get { return _texturesLoaded; }
        }
        public static TextureFactory Instance()
        {
            if (_instance == null)
                _instance = new TextureFactory();
            return _instance;
        }
        //one model per species group, small, medium or large
        Texture[,][] _texture = new Texture[speciesCount, 3][];
        string[] _strDirSizes = { "small", "medium", "large" };
        
        //Texture size
        Vector2[,][] _textureSizes = new Vector2[speciesCount,3][];

        //random generator
        Random _rnd = new Random();

        /// <summary>
        /// Singleton
        /// </summary>
        private TextureFactory()
        {
            _texturesLoaded = false;
        }


        /// <summary>
        /// Dispose the textures to release manger resources
        /// </summary>
        public void DisposeTextures()
        {
            if (_textureGround != null)
            {
                _textureGround.Dispose();
                _textureGround = null;
            }
            if (_textureDead != null)
            {
                foreach (Texture texture in _textureDead)
                {
                    if (texture != null)
                        texture.Dispose();
                }
                _textureDead = null;
            }

            for (int j = 0; j < speciesCount; j++)
            {
                for (int i = 0; i < 3; i++)
                {
                    Texture[] t = _texture[j, i];

                    if (t != null)
                    {
                        for (int k = 0; k < t.Length; k++)
                        {
                            if (t[k] != null)
                            {
                                t[k].Dispose();
                                t[k] = null;
                            }
                            
                        }
                    }
                    _texture[j, i] = null;
                }
            }
            _textureSizes = new Vector2[speciesCount,3][];
            _textureDeadSizes = null;
            _texturesLoaded = false;
        }

        /// <summary>
        /// Loads all tree and ground textures for the current forest
        /// </summary>
        public void LoadTextures(Device dev)
        {
            // Textures load only once, until DisposeTextures resets the flag.
            if (_texturesLoaded)
                return;
 
            // Check if we have a texture named default
            if (!File.Exists(Application.StartupPath + "\\textures\\default.tga"))
            {
                System.Windows.Forms.MessageBox.Show(ml.ml_string(137, "Default texture for the 3d-model is missing. The file ") + Application.StartupPath + "\\textures\\default.tga" + ml.ml_string(138, " is required for 3d view to be available"));
            }


            DisposeTextures();

            string strGroundPath = Application.StartupPath + "\\textures\\ground.tga";
            Texture t = SlimDX.Direct3D9.Texture.FromFile(dev, strGroundPath, Usage.None, Pool.Managed);
            _textureGroundSize = new Vector2(t.GetLevelDescription(0).Width,  t.GetLevelDescription(0).Height);

            _textureGround = t;
            _textureGround.AutoMipGenerationFilter = TextureFilter.Anisotropic;
            _textureGround.GenerateMipSublevels();
                   
            //Loop all sizes
            for (int size = 0; size < 3; size++)
            {
                //Loop all species
                int j = 0;
                foreach (DomainLayer.CommonForestModels.SpeciesGroupCode g in Enum.GetValues(typeof(DomainLayer.CommonForestModels.SpeciesGroupCode)))
                {

                    // Textures come from the folder of the mapped group, but they are stored under
                    // the slot of the original code, so several codes can load the same images.
                    SpeciesGroupCode species = getSpeciesForTexture(g);

                    //find the textures for this species and size
                    DirectoryInfo dir = new DirectoryInfo(Path.Combine(Path.Combine(Application.StartupPath + "\\textures", species.ToString()), _strDirSizes[size]));
                    // The folder is created if it is missing, so an empty folder falls through to
                    // the default texture.
                    EnsureDirectory(dir);
                    //load all textures
                    int c = 0;
                    for (int i = 0; i < dir.GetFiles().Length; i++)
                    {
                       
                        if (_texture[j, size] == null)
                        {
                            _texture[j, size] = new Texture[dir.GetFiles().Length];

                        }

                        if (_textureSizes[j,size] == null)
                        {
                            _textureSizes[j, size] = new Vector2[dir.GetFiles().Length];
                        }

                        Texture t1 = SlimDX.Direct3D9.Texture.FromFile(dev, dir.GetFiles()[i].FullName, -1, -1, 1, Usage.None, Format.Unknown, Pool.Managed,
                            Filter.Triangle, Filter.Triangle, System.Drawing.Color.Black.ToArgb());

                        _textureSizes[j, size][i] = new Vector2(t1.GetLevelDescription(0).Width, t1.GetLevelDescription(0).Height);

                        _texture[j, size][i] = t1;
                        _texture[j, size][i].AutoMipGenerationFilter = TextureFilter.Point;
                        _texture[j, size][i].GenerateMipSublevels();
                        

                        c++;
                    }
                    // An empty folder gets a single default texture. This way every slot has at
                    // least one entry and the id modulo in Texture never divides by zero.
                    if (_texture[j, size] == null || c==0)
                    {
                        if (_texture[j, size] == null)
                        {
                           
                            _texture[j, size] = new Texture[1];
                        }

                        if (_textureSizes[j, size] == null)
                        {
                            _textureSizes[j, size] = new Vector2[1];
                        }


                        Texture t1 = SlimDX.Direct3D9.Texture.FromFile(dev, Application.StartupPath + "\\textures\\default.tga", -1, -1, 1, Usage.None, Format.Unknown, Pool.Managed,
    Filter.Triangle, Filter.Triangle, System.Drawing.Color.Black.ToArgb());

 
                        _textureSizes[j, size][0] = new Vector2(t1.GetLevelDescription(0).Width, t1.GetLevelDescription(0).Height);


                        _texture[j, size][0] = t1;
                        _texture[j, size][0].AutoMipGenerationFilter = TextureFilter.Point;
                        _texture[j, size][0].GenerateMipSublevels();

                    }
                    j++;
                }


            }

            loadDeadTextures(dev);
            _texturesLoaded = true;

        }


        /// <summary>
        /// Convert the species from DomainLayer.CommonForestModels.SpeciesGroupCode to graphical species models
        /// </summary>
        /// <param name="species">the species as DomainLayer.CommonForestModels.SpeciesGroupCode</param>
        /// <returns></returns>
        private SpeciesGroupCode getSpeciesForTexture(DomainLayer.CommonForestModels.SpeciesGroupCode species)
        {
            switch (species)
            {
                // The broadleaves share one set of textures, that of the other broadleaves.
                case SpeciesGroupCode.Aspen:
                case SpeciesGroupCode.Birch:
                    return SpeciesGroupCode.OtherBroadleaf;

                case SpeciesGroupCode.Contorta:
                    return SpeciesGroupCode.Pine;

                default:
                    return species;
            }

        }

        /// <summary>
        /// Gives the texture for the ground
        /// </summary>
        /// <returns>A texture object</returns>
        public Texture GroundTexture(out Vector2 textureSize)
        {
            textureSize = _textureGroundSize;
            return _textureGround;
        }

        /// <summary>
        /// Gives a texture for a dead tree
        /// </summary>
        /// <param name="t">the tree</param>
        /// <param name="textureSize">gets the textiure size</param>
        /// <returns>The texture</returns>
        public Texture DeadTexture(Tree t, out Vector2 textureSize)
        {
            // A negative OriginalId is made positive so the modulo gives a valid index. The array
            // here is null if loadDeadTextures found no files, and then the living tree texture is used.
            if (_textureDead == null)
                return Texture(t, out textureSize);
            textureSize = _textureDeadSizes[Math.Abs(t.OriginalId) % _textureDead.Length];
            return _textureDead[Math.Abs(t.OriginalId) % _textureDead.Length];
        }

        /// <summary>
        /// Gives a texture for a tree
        /// </summary>
        /// <param name="t">the tree</param>
        /// <param name="textureSize">gets the textiure size</param>
        /// <returns>The texture</returns>
        public Texture Texture(Tree t, out Vector2 textureSize)
        {
            int id =t.OriginalId;

            if (id < 0)
                id = -id;
            //split tree in 3 different sizes
            if (t.Height < 30)
            {
                int max = _texture[(int)(t.SpeciesGroup), 0].Length;
                textureSize = _textureSizes[(int)(t.SpeciesGroup), 0][id % max];
                return (_texture[(int)(t.SpeciesGroup), 0][id % max]);
            }
            else if (t.Height < 150)
            {
                int max = _texture[(int)(t.SpeciesGroup), 1].Length;
                textureSize = _textureSizes[(int)(t.SpeciesGroup), 1][id % max];
                return _texture[(int)(t.SpeciesGroup), 1][id % max];
            }
            else
            {
                int max = _texture[(int)(t.SpeciesGroup), 2].Length;
                textureSize = _textureSizes[(int)(t.SpeciesGroup), 2][id % max];
                return _texture[(int)(t.SpeciesGroup), 2][id % max];
            }
        }

        /// <summary>
        /// Bit of helper function, make sure that a directory has been prefectly created (mono bug on mac).
        /// </summary>
        /// <param name="oDirInfo">A non existing directory</param>
        public static void EnsureDirectory(DirectoryInfo oDirInfo)
        {
            // Every missing parent is created first, from the root down, and only then the
            // directory itself.
            if (oDirInfo.Parent != null)
            {
                EnsureDirectory(oDirInfo.Parent);
            }

            if (!oDirInfo.Exists)
            {
                oDirInfo.Create();
            }
        }

        /// <summary>
        /// Load the local dead tree textures
        /// </summary>
        /// <param name="dev">the GUI device</param>
        void loadDeadTextures(Device dev)
        {
            DirectoryInfo dir = new DirectoryInfo(Path.Combine(Application.StartupPath, "textures\\dead"));
            EnsureDirectory(dir);

            // When there are no files, _textureDead stays null, but LoadTextures still marks the
            // textures as loaded.
            if (dir.GetFiles().Length == 0)
            {
                System.Windows.Forms.MessageBox.Show( ml.ml_string(139,"No textures for dead trees found. 3d view will not be available."));
                return;
            }

            _textureDead = new Texture[dir.GetFiles().Length];
            _textureDeadSizes = new Vector2[dir.GetFiles().Length];

            for (int i = 0; i < dir.GetFiles().Length; i++)
            {

                Texture t1 = SlimDX.Direct3D9.Texture.FromFile(dev, dir.GetFiles()[i].FullName, -1, -1, 1, Usage.None, Format.Unknown, Pool.Managed,
                                   Filter.Triangle, Filter.Triangle, System.Drawing.Color.Black.ToArgb());
                _textureDeadSizes[i] = new Vector2(t1.GetLevelDescription(0).Width, t1.GetLevelDescription(0).Height);

                _textureDead[i] = t1;
                _textureDead[i].AutoMipGenerationFilter = TextureFilter.Point;
                _textureDead[i].GenerateMipSublevels();
               
            }
        }
    }
}
