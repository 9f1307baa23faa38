using System;
using System.Linq;
using Teldevex.Heureka.DomainLayer;
using System.Drawing;
using SlimDX;
using SlimDX.Direct3D9;
using Teldevex.Heureka.DomainLayer.Forest;

namespace View3D.Visual3D
{
    /// <summary>
    /// Class for managing a tree in 3d
    /// </summary>
    public class VisualTree3D : IComparable<VisualTree3D>
    {
        private Tree _tree;
        private bool _dead;
        private Texture _texture;
        private Vector2 _textureSize;

        private Vector3 _position;
        private Color _stemColor;
        private float _height;
        private float _diameter;
        private float _crownDiameter;
        private bool _alive;
        /// <summary>
        /// Starts true so the first render snaps the tree onto the terrain.
        /// </summary>
        private bool _invalidHeight = true;

        //Distance from camera to tree squared. Used for sorting from back to front for alpha rendering
        private float _distanceToCameraSq;

        /// <summary>
        /// Constructor
        /// </summary>
        public VisualTree3D(Tree t)
        {
            _tree = t;
            _texture = null;
            _position = new Vector3(0f, 0f, 0f);
            _stemColor = Color.Brown;
            _height = 5f;
            _diameter = 0.2f;
            _crownDiameter = 2f;
            _alive = true;
        }

        /// <summary>
        /// Render the tree as a billboarded, transparent tree texture
        /// </summary>
        /// <param name="device">The Direct3d device to use</param>
        public void RenderAlpha(Device device, Camera camera)
        {
            //Bind texture
            if (Dead==true)
                _texture = TextureFactory.Instance().DeadTexture(_tree, out _textureSize);
            else
                _texture = TextureFactory.Instance().Texture(_tree,out _textureSize);
            
            // With a null texture, the previous texture stays bound and the tree is drawn with it.
            if (_texture!=null)
            {
                device.SetTexture(0, _texture);
                device.SetTextureStageState(0, TextureStage.AlphaOperation, TextureOperation.SelectArg1);
                device.SetTextureStageState(0, TextureStage.AlphaArg1, TextureArgument.Texture);
            }

            GroundGeometry ground = TheGeometryFactory.Instance().GroundGeometry;
            // The terrain lookup runs once per position change, not on every frame.
            if (_invalidHeight && ground!=null && ground.IsHeightDataAvailable)
            {
                _position.Y = ground.GetHeightAt((_position.X + ground.SizeX / 2), (_position.Z + ground.SizeY / 2));
                _invalidHeight = false;
            }
            

            //The width is limited by the crown diameter and by the width/height ratio of the texture

            float ratio = _textureSize.X / _textureSize.Y;
            // Width is capped by the crown diameter and by the texture aspect ratio. Example:
            // height 20 with a 256x512 texture gives ratio 0.5, so the width is min(crown, 10).
            float realRadius = Math.Min(_crownDiameter, (_height * ratio)) ;
            // Order matters: rotate to face the camera, then scale the unit quad, then move it
            // into place.
            Matrix worldMatrix = FaceTreeTowardsCamera(camera) * Matrix.Scaling(realRadius, _height, realRadius) * Matrix.Translation(_position);
            
            device.SetTransform(TransformState.World, worldMatrix);

            Geometry treeGeom = TheGeometryFactory.Instance().TreeGeometry;
            if (treeGeom != null)
                treeGeom.Render(device);
        }

        /// <summary>
        /// Cull the tree as a sphere
        /// </summary>
        /// <param name="camera"></param>
        /// <returns>True if culled</returns>
        public bool CullAsSphere(Camera camera)
        {
            // Sphere is centred at half the height with that same radius, so it encloses the trunk
            // height but may not cover a crown wider than the tree is tall.
            float radius = _height / 2f;
            float centerY = _height - radius;
            foreach(Plane p in camera.FrustumPlanes)
            {
                Plane pl = p;
                // Signed plane distance assumes the frustum plane normals point inward and are
                // normalised.
                float dist = pl.Normal.X * _position.X + pl.Normal.Y * (_position.Y + centerY) + pl.Normal.Z * _position.Z + pl.D;
                if (dist <= -radius) //Culled iff distance to plane is less than the negative radius of the sphere
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Cull the tree as an infinite upright cylinder placed at the trees position.
        /// </summary>
        /// <param name="camera"></param>
        /// <returns>True if culled</returns>
        public bool CullAsCylinder(Camera camera)
        {
            Vector3 endPointPos = new Vector3(0, _height, 0);
            Vector3 endPointPosSq = endPointPos;

            float endDistanceSq = Vector3.Dot(endPointPosSq, endPointPosSq);
            float radiusSq = _crownDiameter / 2f * (_crownDiameter / 2f);
            foreach (Plane p in camera.FrustumPlanes)
            {
                bool culled = false;
                Vector3 norm = p.Normal;
                // The cylinder axis runs from the base up by the height; it is culled only when
                // both ends are outside and the nearer end is at least one radius from the plane.
                float startInside = Vector3.Dot(norm, _position) + p.D;
                if (startInside < 0)
                {
                    float dirDotNorm = Vector3.Dot(norm, endPointPos);
                    float endInside = startInside + dirDotNorm;
                    if (endInside < 0)
                    {
                        if (startInside >= endInside)
                            culled = endDistanceSq * startInside * startInside >= radiusSq * (endDistanceSq - dirDotNorm * dirDotNorm);
                        else
                            culled = endDistanceSq * endInside * endInside >= radiusSq * (endDistanceSq - dirDotNorm * dirDotNorm);
                    }
                }
                if (culled)
                    return true;
            }
            return false;
        }

        public Tree Tree
        {
            get { return this._tree; }
        }

        public bool Dead
        {
            get { return this._dead; }
            set { this._dead = value; }
        }

        public Guid Guid
        {
            get { return _tree.TreeGuid; }
        }

        public Texture Texture
        {
            get { return _texture; }
            set { _texture = value; }
        }
        public Color StemColor
        {
            get { return _stemColor; }
            set { _stemColor = value; }
        }
        public float Height
        {
            get { return _height; }
            set { _height = value; }
        }
        public float Diameter
        {
            get { return _diameter; }
            set { _diameter = value; }
        }
        public float CrownDiameter
        {
            get { return _crownDiameter; }
            set { _crownDiameter = value; }
        }
        public bool Alive
        {
            get { return _alive; }
            set { _alive = value; }
        }
        public Vector3 Position
        {
            get { return _position; }
            // Moving a tree forces its terrain height to be recomputed on the next render.
            set { _position = value;_invalidHeight = true; }
        }

        public void RecalculateHeight()
        {
            _invalidHeight = true;
        }


        /// <summary>
        /// Distance from tree to camera
        /// </summary>
        public float DistanceToCameraSq
        {
            get { return _distanceToCameraSq; }
            set { _distanceToCameraSq = value; }
        }

        /// <summary>
        /// Returns a matrix for face towards camera
        /// </summary>
        /// <param name="camera">The camera</param>
        /// <returns>A matrix with correct world transform</returns>
        private Matrix FaceTreeTowardsCamera(Camera camera)
        {
            Vector3 vecLookAt = camera.Position - _position;
            // Y is flattened so billboards rotate only around the vertical axis and stay upright.
            vecLookAt.Y = 0;
            vecLookAt.Normalize();
            Vector3 vecUp = new Vector3(0, 1, 0);
            Vector3 vecRight = Vector3.Cross(vecUp, vecLookAt);
            Matrix worldMatrix = Matrix.Identity; 
            // When the camera is straight above the tree the vector is zero and the identity
            // matrix is used.
            if (vecLookAt.LengthSquared() > 0) //should only have 0 length for debug purposes
            {
                worldMatrix.M11 = vecRight.X;
                worldMatrix.M12 = vecRight.Y;
                worldMatrix.M13 = vecRight.Z;
                worldMatrix.M31 = vecLookAt.X;
                worldMatrix.M32 = vecLookAt.Y;
                worldMatrix.M33 = vecLookAt.Z;
            }
            return worldMatrix;
        }

        /// <summary>
        /// Compare this trees distance to camera with another 3d trees distance to camera.
        /// </summary>
        /// <param name="other">The other 3d tree</param>
        /// <returns>Negative if this tree is further from the camera than the other tree, so that farther trees sort first</returns>
        public int CompareTo(VisualTree3D other)
        {
            // Arguments are reversed so a larger distance sorts first, giving back-to-front order.
            return other._distanceToCameraSq.CompareTo(_distanceToCameraSq);
        }
   }
}
