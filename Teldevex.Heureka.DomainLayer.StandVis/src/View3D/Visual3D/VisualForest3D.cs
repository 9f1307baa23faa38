/*
 * Holds the living and dead tree billboards and the ground, and draws a frame. The ground is drawn
 * first with lighting on. Then, in the Normal view state, each tree whose bounding sphere lies
 * inside the camera frustum is drawn, from farthest to nearest, with alpha blending. Trees are
 * added and removed through the list properties, which return the live lists.
 */
using System;
using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer;
using SlimDX;
using SlimDX.Direct3D9;
using System.Drawing;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace View3D.Visual3D
{
    public class VisualForest3D
    {
        private ViewState _viewState;
        private List<VisualTree3D> _treeList;
        private List<VisualTree3D> _deadTreeList;
        private VisualGround3D _ground;

        public VisualForest3D(Size size)
        {
            _treeList = new List<VisualTree3D>();
            _deadTreeList = new List<VisualTree3D>();
            _ground = new VisualGround3D(size);
        }

        public VisualGround3D Ground
        {
            get { return _ground; }
        }

        public IList<VisualTree3D> VisualTrees
        {
            get
            {
                return _treeList;
            }
        }

        public IList<VisualTree3D> DeadTrees
        {
            get
            {
                return _deadTreeList;
            }
        }
        
        /// <summary>
        /// Sets up one directional light shining down and sideways; for a directional light only
        /// the direction counts, so the Position set here has no effect.
        /// </summary>
        private void SetupLights(Device device,Camera camera)
        {
            device.Material = new Material();

            

            Light light = new Light();
            light.Type = LightType.Directional;
            light.Diffuse = Color.FromArgb(128, 128, 128);
            light.Specular = Color.FromArgb(35, 35, 35);
            light.Ambient = Color.FromArgb(80, 80, 80);
            light.Position = new Vector3(0, 30, 0);
            Vector3 tmp = new Vector3(50f, -28f, 50f);
            tmp.Normalize();
            light.Direction = tmp;
            device.SetLight(0, light);
            device.EnableLight(0, true);

            // Color1 makes the material take its diffuse, specular and ambient color from the
            // vertex diffuse color rather than from the empty Material set above.
            device.SetRenderState(RenderState.DiffuseMaterialSource, ColorSource.Color1);
            device.SetRenderState(RenderState.SpecularMaterialSource, ColorSource.Color1);
            device.SetRenderState(RenderState.AmbientMaterialSource, ColorSource.Color1);
        }

        public void Render(Device device,Camera camera)
        {
            
            // Lighting is on only for the ground; billboards are drawn unlit, so their texture
            // colors show as loaded.
            device.SetRenderState(RenderState.Lighting, true);
            SetupLights(device,camera);
            _ground.Render(device);
            device.SetRenderState(RenderState.Lighting, false);

            // Living and dead trees go into one list so that both are sorted and blended together;
            // each visible tree's squared camera distance is stored for the sort.
            List<VisualTree3D> trees = new List<VisualTree3D>();
            foreach (VisualTree3D t in _treeList)
            {
                if (!t.CullAsSphere(camera))
                {
                    Vector3 diff = camera.Position - t.Position;
                    t.DistanceToCameraSq = diff.LengthSquared();
                    trees.Add(t);
                }
            }
            foreach (VisualTree3D t in _deadTreeList)
            {
                if (!t.CullAsSphere(camera))
                {
                    Vector3 diff = camera.Position - t.Position;
                    t.DistanceToCameraSq = diff.LengthSquared();
                    trees.Add(t);
                }
            }

            // Trees are drawn only in the Normal state; in any other state just the ground is
            // rendered.
            if (_viewState == ViewState.Normal)
            {
                //Alpha
                trees.Sort();
                // Sort orders trees farthest first through VisualTree3D.CompareTo, so nearer
                // semi-transparent billboards blend over farther ones. Depth writes are off for
                // this pass, so overlap between billboards is settled by draw order alone, and
                // both states are restored afterwards.
                device.SetRenderState(RenderState.AlphaBlendEnable, true);
                device.SetRenderState(RenderState.SourceBlend, Blend.SourceAlpha);
                device.SetRenderState(RenderState.DestinationBlend, Blend.InverseSourceAlpha);
                device.SetRenderState(RenderState.ZWriteEnable, false);
                foreach (VisualTree3D t in trees)
                    t.RenderAlpha(device, camera);

                device.SetRenderState(RenderState.ZWriteEnable, true);
                device.SetRenderState(RenderState.AlphaBlendEnable, false);
            }
        }

        public ViewState ViewState
        {
            get { return _viewState; }
            set { _viewState = value; }
        }
    }
}
