using System;
using System.ComponentModel;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.BaseLayer.HeurekaMath;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    /// <summary>
    /// Predicion model independent tree representation. 
    /// </summary>
    /// <remarks>
    ///<para> 
    /// The TreeAlias is a tree representation that can be used by any prdiction model. It can be converted to tree in a specific 
    /// specific forest state by calling CreateTree.
    /// </para>
    /// <para> 
    /// The TreeAlias contains no age reference which means that all age must be handled by the consumer of a TreeAlias, e.g. 
    /// a StandData collection
    /// </para>
    /// </remarks>
    public class TreeAlias: ICloneable
    {
        /// <summary>
        /// Private fields are read directly so the second constructor can skip the NaN and infinity
        /// checks.
        /// </summary>
        private float _diameter;
        private float _stems;
        /// <summary>
        /// True only when the height constructor got an explicit species code; it chooses which
        /// CreateSapling overload runs.
        /// </summary>
        private readonly bool _speciesCodeSet;

        /// <summary>
        /// Diameter (DBH) of the tree
        /// </summary>
        public float Diameter
        {
            get => _diameter;
            set
            {
                if (float.IsNaN(value) || float.IsInfinity(value))
                {
                    throw new Exception("TreeAlias: Invalid tree diameter");
                }
                _diameter = value;
            }
        }
        /// <summary>
        /// Height of the tree
        /// </summary>
        public float Height { get; set; }

        /// <summary>
        /// Species of this tree
        /// </summary>
        public SpeciesGroupCode SpeciesGroupCode { get; }

        /// <summary>
        /// Is it a tree, ingrown or containercoplanting tree, sapling etc.
        /// </summary>
        public TreeType TreeType { get; set; }
        
        /// <summary>
        /// Number of stems
        /// </summary>
        public float Stems
        {
            get => _stems;
            set
            {
                if (float.IsNaN(value) || float.IsInfinity(value))
                {
                    throw new Exception("TreeAlias: Invalid stems");
                }
                _stems = value;
            }
        }

        public TreeCategoryType TreeCategoryType { get; }

        public SpeciesCode SpeciesCode { get; }
        public TreeOrigin? TreeOrigin { get; set; }

        public bool Breeded
        {
            get
            {
                if (TreeOrigin.HasValue)
                {
                    // TreeOrigin is a flag set, so Breeded is true whenever the Breeded bit is
                    // set, whatever other bits are set.
                    return (TreeOrigin & DomainLayer.CommonForestModels.TreeOrigin.Breeded) > DomainLayer.CommonForestModels.TreeOrigin.Unknown;
                }

                return false;
            }
        }

        [Browsable(false)]
        public Guid? LayerId { get; set; }

        /// <summary>
        /// Create a new TreeAlias instance
        /// </summary>
        /// <param name="species">Tree species</param>
        /// <param name="treeCateogry">Tree or sapling</param>
        /// <param name="treeType">Normal tree, sproutTree, containercoplanting or something else</param>
        /// <param name="diameter">DBH in [cm]</param>
        /// <param name="stems">Number of stems</param>
        /// <param name="type">Tree species code</param>
        /// <param name="origin">Tree origin, sown or planted</param>
        public TreeAlias(SpeciesGroupCode species, TreeCategoryType treeCateogry, TreeType treeType, float diameter,
            float stems, SpeciesCode? type = null, TreeOrigin? origin = null)
        {
            // Goes through the setters, so a NaN or infinite diameter or stem count throws here.
            Diameter = diameter;
            SpeciesGroupCode = species;
            TreeType = treeType;
            TreeCategoryType = treeCateogry;
            Stems = stems;
            SpeciesCode = type ?? SpeciesCodeConverter.GetSpeciesCode(species);
            TreeOrigin = origin;
        }

        /// <summary>
        /// Create a new TreeAlias instance for a tree, containercoplanting, ingrowntree or sapling
        /// </summary>
        /// <param name="species">Species enum type, no specific model specific information available</param>
        /// <param name="height">Height of the tree</param>
        /// <param name="treeCateogry">Tree or sapling category</param>
        /// <param name="treeType">TreeType</param>
        /// <param name="treeOrigin">Sown or planted</param>
        /// <param name="stems">Number of stems</param>
        /// <param name="type">Tree species code</param>
        public TreeAlias(SpeciesGroupCode species, float height, TreeCategoryType treeCateogry, TreeType treeType, TreeOrigin? treeOrigin, float stems, SpeciesCode? type = null)
        {
            Height = height;
            SpeciesGroupCode = species;
            TreeType = treeType;
            TreeCategoryType = treeCateogry;
            TreeOrigin = treeOrigin;
            // Set directly without validation, and Diameter stays 0, so such a tree becomes a
            // sapling in CreateTree whenever 0 < Height < 100.
            _stems = stems;
            SpeciesCode = type ?? SpeciesCodeConverter.GetSpeciesCode(species);
            if (type != null)
            {
                _speciesCodeSet = true;
            }
        }

        public Tree CreateTree(PredictionUnit p)
        {
            // Either sapling flag or a short tree with no diameter becomes a sapling; e.g. Height
            // 50 and diameter 0 gives a sapling, Height 150 and diameter 0 gives a tree.
            if ((TreeType & TreeType.Sapling) > 0 || (TreeCategoryType & TreeCategoryType.Sapling) > 0 || (Height > 0 && Height < 100 && _diameter < Double.Epsilon))
            {
                //If Tree Height specified and diameter is 0 we create a sapling
                return createSapling(p);
            }
            //otherwise create a tree
            return createTree(p);
        }

        /// <summary>
        /// Split the tree into two partial trees with different number of stems
        /// </summary>
        /// <param name="stems">Number of stems in the new tree</param>
        /// <returns>Reference to the new tree</returns>
        /// <remarks>
        /// <para>
        /// Obtains a reference to another tree with the same diameter and a specified number of stems (which should be
        /// in the range (0.0,original number of stems)
        /// </para>
        /// <para>
        /// There is a small problem with this method. It modifies the state of the original object even though it returns
        /// a new object and is called on a tree. 
        /// </para>
        /// </remarks>
        public TreeAlias SplitTree(float stems)
        {
            // Clamped to [0, _stems]: with 10 stems, SplitTree(15) moves all 10 and leaves this
            // tree at 0, and SplitTree(-1) moves none.
            stems = HMath.MinMax(0.0f, stems, _stems);
            // Uses the diameter constructor, so a tree split from a height-built sapling keeps
            // diameter 0 and still becomes a sapling.
            var t = new TreeAlias(SpeciesGroupCode, TreeCategoryType, TreeType, _diameter, stems, SpeciesCode, TreeOrigin);
            t.Height = Height;
            _stems -= stems;
            return t;
        }

        private Tree createTree(PredictionUnit p)
        {
            var tree = Tree.CreateTree(p, SpeciesCode, _diameter, _stems, TreeType, TreeCategoryType);
            if (TreeOrigin != null)
            {
                tree.TreeOrigin = (TreeOrigin)TreeOrigin;
            }

            if (LayerId != null)
            {
                tree.LayerId = (Guid)LayerId;
            }

            return tree;
        }

        private Tree createSapling(PredictionUnit p)
        {
            if (_speciesCodeSet)
            {
                // An explicit species code selects the overload taking SpeciesCode; otherwise the
                // species group is passed.
                var sapling = Tree.CreateSapling(p, SpeciesCode, Height, _stems, TreeType, TreeCategoryType, TreeOrigin ?? DomainLayer.CommonForestModels.TreeOrigin.Unknown);
                if (LayerId != null)
                {
                    sapling.LayerId = (Guid)LayerId;
                }
                return sapling;
            }
            else
            {
                var sapling = Tree.CreateSapling(p, SpeciesGroupCode, Height, _stems, TreeType, TreeCategoryType, TreeOrigin ?? DomainLayer.CommonForestModels.TreeOrigin.Unknown);
                if (LayerId != null)
                {
                    sapling.LayerId = (Guid) LayerId;
                }
                return sapling;
            }
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public TreeAlias Clone()
        {
            // A shallow copy; LayerId and TreeOrigin are value types, so the copy does not share
            // them.
            return (TreeAlias) MemberwiseClone();
        }

    }
}
