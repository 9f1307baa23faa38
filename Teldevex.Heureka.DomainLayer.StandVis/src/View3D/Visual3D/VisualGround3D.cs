/*
 * Draws the shared ground mesh untextured at the world origin, then places the compass arrow near
 * one corner of the ground area and draws it unlit.
 */
using Teldevex.Heureka.DomainLayer;
using SlimDX;
using SlimDX.Direct3D9;
using System.Drawing;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace View3D.Visual3D
{
    public class VisualGround3D
    {
        private GroundGeometry _geom;
        private Size _size;

        public VisualGround3D(Size size)
        {
            _geom = null;
            _size = size;
        }

        public Size Size
        {
            get
            {
                return _size;
            }
        }
        public void Render(Device device)
        {
            _geom = TheGeometryFactory.Instance().GroundGeometry;

            device.SetTexture(0, null);
            Matrix worldMatrix = Matrix.Translation(0, 0, 0);
            device.SetTransform(TransformState.World, worldMatrix);
            if (_geom!=null)
                _geom.Render(device);

            GroundGeometry ground = TheGeometryFactory.Instance().GroundGeometry;
            // The corner offsets use integer halves of Size: a width of 101 gives X = -50 + 2 =
            // -48, and Y starts one unit up.
            Vector3 position = new Vector3((-_size.Width / 2) + 2, 1, (_size.Height / 2) - 6);
            if (ground != null && ground.IsHeightDataAvailable)
            {
                // GetHeightAt takes coordinates shifted by half the ground size, the same shift
                // VisualTree3D uses for trees, so the arrow floats one unit above the terrain.
                position.Y = 1 + ground.GetHeightAt((position.X + ground.SizeX / 2), (position.Z + ground.SizeY / 2));
            }
            worldMatrix = Matrix.Translation(position);
            device.SetTransform(TransformState.World, worldMatrix);
            CompassArrow arrow = TheGeometryFactory.Instance().CompassArrowGeometry;
            device.SetRenderState(RenderState.Lighting, false);
            
            if (arrow != null)
                arrow.Render(device);
        }
    }
}
