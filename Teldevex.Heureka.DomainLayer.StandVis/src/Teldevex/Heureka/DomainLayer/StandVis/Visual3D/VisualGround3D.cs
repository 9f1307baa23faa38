/*
 * Draws the ground mesh with its texture, then a compass arrow near one corner of the ground. Both
 * meshes are fetched from the shared geometry factory on each call, so rebuilt geometry is picked
 * up on the next frame.
 */
namespace Teldevex.Heureka.DomainLayer.StandVis.Visual3D
{
    using System.Drawing;
    using SlimDX;
    using SlimDX.Direct3D9;
    using Teldevex.Heureka.DomainLayer.Forest;

    public class VisualGround3D
    {
        private GroundGeometry _geom;
        private Size _size;

        #region Properties
        public Size Size
        { get { return _size; } }
        #endregion

        #region Methods
        public VisualGround3D(Size size)
        {
            _geom = null;
            _size = size;
        }

        public void Render(Device device)
        {
            // Fetched on every frame; null until the factory has built geometries, and then the
            // ground is skipped.
            _geom = TheGeometryFactory.Instance().GroundGeometry;
            Vector2 size;
            Texture tex = TextureFactory.Instance().GroundTexture(out size);
            device.SetTexture(0, tex);
            // Colour comes only from the texture, with alpha disabled, so the ground is opaque.
            device.SetTextureStageState(0, TextureStage.ColorOperation, TextureOperation.SelectArg1);
            device.SetTextureStageState(0, TextureStage.ColorArg1, TextureArgument.Texture);
            device.SetTextureStageState(0, TextureStage.AlphaOperation, TextureOperation.Disable);

            Matrix transGround = Matrix.Translation(0, 0, 0);
            device.SetTransform(TransformState.World, transGround);

            if (_geom != null) _geom.Render(device);

            GroundGeometry gGeom = TheGeometryFactory.Instance().GroundGeometry;
            // For a 100x80 ground this gives X = -48, Z = 34 and a base Y of 1.
            Vector3 arrowPosition = new Vector3(-_size.Width / 2 + 2, 1, _size.Height / 2 - 6);
            if (gGeom != null && gGeom.IsHeightDataAvailable)
            {
                // Height lookup takes corner-based coordinates, so half the ground size is added;
                // the arrow floats one unit above the terrain.
                arrowPosition.Y = 1 + gGeom.GetHeightAt(arrowPosition.X + gGeom.SizeX / 2f, arrowPosition.Z + gGeom.SizeY / 2f);
            }
            transGround = Matrix.Translation(arrowPosition);
            device.SetTransform(TransformState.World, transGround);
            CompassArrow cArrow = TheGeometryFactory.Instance().CompassArrowGeometry;

            // The arrow draws untextured and unlit, and lighting stays off for the tree pass that
            // follows.
            device.SetRenderState(RenderState.Lighting, false);
            device.SetTexture(0, null);
            if (cArrow != null) cArrow.Render(device);

        } // End, Render
        #endregion
    }
}
