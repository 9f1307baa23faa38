/*
 * Holds the living and dead tree lists and the ground of one 3D forest, and draws them each frame.
 * Render lights and draws the ground, then culls every tree against the camera frustum. In the
 * Normal view state it sorts the remaining trees from far to near and draws them as alpha-blended
 * billboards with depth writes off.
 */
namespace Teldevex.Heureka.DomainLayer.StandVis.Visual3D
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using SlimDX;
    using SlimDX.Direct3D9;
    using Teldevex.Heureka.DomainLayer.Forest;


    public class VisualForest3D
    {
        // Member Variables
        private List<VisualTree3D> _treeList;
        /// <summary>
        /// Dead trees are kept apart from the living ones but are culled and drawn in the same
        /// pass.
        /// </summary>
        private List<VisualTree3D> _deadTreeList;
        private VisualGround3D _ground;
        private ViewState _viewState;


        // Properties
        #region Properties
        public VisualGround3D Ground
        { get { return _ground; } }

        public IList<VisualTree3D> VisualTrees
        { get { return _treeList; } }

        public IList<VisualTree3D> DeadTrees
        { get { return _deadTreeList; } }


        #endregion

        // Methods
        #region Methods
        public VisualForest3D(Size size)
        {
            _treeList = new List<VisualTree3D>();
            _deadTreeList = new List<VisualTree3D>();
            _ground = new VisualGround3D(size);
        }



        /// <summary>
        /// One directional light in slot 0; material colours are taken from the vertex colour, so
        /// the empty Material sets no colour itself.
        /// </summary>
        void SetupLights(Device device, Camera camera)
        {
            device.Material = new Material();

            Light l = new Light();
            l.Type = LightType.Directional;
            l.Diffuse = Color.FromArgb(128, 128, 128);
            l.Specular = Color.FromArgb(35, 35, 35);
            l.Ambient = Color.FromArgb(80, 80, 80);
            l.Position = new Vector3(0, 30, 0);
            Vector3 dir = new Vector3(50F, -28F, 50F);
            dir.Normalize();
            l.Direction = dir;
            device.SetLight(0, l);
            device.EnableLight(0, true);

            device.SetRenderState(RenderState.DiffuseMaterialSource, ColorSource.Color1);
            device.SetRenderState(RenderState.SpecularMaterialSource, ColorSource.Color1);
            device.SetRenderState(RenderState.AmbientMaterialSource, ColorSource.Color1);
        }


        public void Render(Device device, Camera camera)
        {
            device.SetRenderState(RenderState.Lighting, true);
            SetupLights(device, camera);
            _ground.Render(device);

            // Trees are drawn unlit and coloured only by their textures.
            device.SetRenderState(RenderState.Lighting, false);
            List<VisualTree3D> rendList = new List<VisualTree3D>();
            foreach (VisualTree3D tree in _treeList)
            {
                if (!tree.CullAsSphere(camera))
                {
                    // The squared distance is stored on the tree so the sort below can order by
                    // it.
                    Vector3 temp = camera.Position - tree.Position;
                    tree.DistanceToCameraSq = temp.LengthSquared();
                    rendList.Add(tree);
                }
            }
            foreach (VisualTree3D tree in _deadTreeList)
            {
                if (!tree.CullAsSphere(camera))
                {
                    Vector3 temp = camera.Position - tree.Position;
                    tree.DistanceToCameraSq = temp.LengthSquared();
                    rendList.Add(tree);
                }
            }

            // In any other state, such as StemOnly, only the ground and compass arrow appear,
            // although the culling above still runs.
            if (_viewState == ViewState.Normal)
            {
                // CompareTo sorts by descending distance, so the farthest tree draws first and
                // nearer translucent billboards blend over it.
                rendList.Sort();
                device.SetRenderState(RenderState.AlphaBlendEnable, true);
                device.SetRenderState(RenderState.SourceBlend, Blend.SourceAlpha);
                device.SetRenderState(RenderState.DestinationBlend, Blend.InverseSourceAlpha);
                // With depth writes off, the transparent edges of a billboard do not hide trees
                // drawn after it.
                device.SetRenderState(RenderState.ZWriteEnable, false);
                foreach (VisualTree3D tree in rendList)
                {
                    tree.RenderAlpha(device, camera);
                }
                // Restores depth writes and disables blending so the next frame's ground draws
                // opaque.
                device.SetRenderState(RenderState.ZWriteEnable, true);
                device.SetRenderState(RenderState.AlphaBlendEnable, false);
            }
        }

        #endregion



        /// <summary>
        /// Read by Render on every frame, so a change takes effect at the next draw.
        /// </summary>
        public ViewState ViewState
        {
            get
            {
                return _viewState;
            }

            set
            {
                _viewState = value;   
            }
        }
    }
}
