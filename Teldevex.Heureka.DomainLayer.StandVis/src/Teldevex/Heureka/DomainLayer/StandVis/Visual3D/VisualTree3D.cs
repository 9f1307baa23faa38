namespace Teldevex.Heureka.DomainLayer.StandVis.Visual3D
{
    using System;
    using System.Drawing;
    using SlimDX;
    using SlimDX.Direct3D9;
    using Teldevex.Heureka.DomainLayer.Forest;

    /// <summary>
    /// Camera-facing textured quad for one tree. Sorting orders instances farthest first.
    /// </summary>
    public class VisualTree3D : IComparable<VisualTree3D>
    {
        Tree _tree;
        bool _dead = false;
        Texture _texture;
        Vector2 _textureSize;
        Vector3 _position;
        Color _stemColor;
        float _height;
        float _diameter;
        float _crownDiameter;
        bool _alive;
        /// <summary>
        /// Starts invalid so the first render snaps Y to the terrain.
        /// </summary>
        bool _invalidHeight = true;
        float _distanceToCameraSq;

        // Properties
        #region Properties

        public Tree Tree
        { get { return _tree; } }

        public bool Dead
        { get { return _dead; } set { _dead = value; } }

        public Guid Guid
        { get { return _tree.TreeGuid; } }

        public Texture Texture
        { get { return _texture; } set { _texture = value; } }

        public Color StemColor
        { get { return _stemColor; } set { _stemColor = value; } }

        public float Height
        { get { return _height; } set { _height = value; } }

        public float Diameter
        { get { return _diameter; } set { _diameter = value; } }

        public float CrownDiameter
        { get { return _crownDiameter; } set { _crownDiameter = value; } }

        public bool Alive
        { get { return _alive; } set { _alive = value; } }

        /// <summary>
        /// A new position invalidates the terrain height. The given Y is replaced on the next
        /// render when height data exists.
        /// </summary>
        public Vector3 Position
        { get { return _position; } set { _position = value; _invalidHeight = true; } }

        public void RecalculateHeight()
        { _invalidHeight = true; }

        public float DistanceToCameraSq
        { get { return _distanceToCameraSq; } set { _distanceToCameraSq = value; } }
        #endregion

        #region Methods
        public VisualTree3D(Tree t) 
        {
            _tree = t;
            _texture = null;
            _position = new Vector3(0, 0, 0);
            _stemColor = Color.Brown;
            _height = 5;
            _diameter = 0.2F;
            _crownDiameter = 2F;
            _alive = true;

        }

        public void RenderAlpha(Device device, Camera camera)
        {
            // Chosen on every render by Dead, so a value assigned through Texture is overwritten.
            // The call also fills _textureSize.
            if (Dead)
            { _texture = TextureFactory.Instance().DeadTexture(_tree, out _textureSize); }
            else
            { _texture = TextureFactory.Instance().Texture(_tree, out _textureSize); }

            if (_texture != null)
            {
                device.SetTexture(0, _texture);
                device.SetTextureStageState(0, TextureStage.ColorOperation, TextureOperation.SelectArg1);
                device.SetTextureStageState(0, TextureStage.ColorArg1, TextureArgument.Texture);
                device.SetTextureStageState(0, TextureStage.ColorArg2, TextureArgument.Diffuse);
                device.SetTextureStageState(0, TextureStage.AlphaOperation, TextureOperation.SelectArg1);
                device.SetTextureStageState(0, TextureStage.AlphaArg1, TextureArgument.Texture);
            }

            GroundGeometry gGeom = TheGeometryFactory.Instance().GroundGeometry;
            // The height is looked up once and cached until Position is set or RecalculateHeight
            // is called.
            if (_invalidHeight && gGeom != null && gGeom.IsHeightDataAvailable)
            {
                _position.Y = gGeom.GetHeightAt(_position.X + gGeom.SizeX / 2f, _position.Z + gGeom.SizeY / 2f);
                _invalidHeight = false;
            }
          
            // A texture of 256x512 gives aspect 0.5. With height 10 and crown 8, the quad is
            // min(8, 5) = 5 wide, keeping the image proportions.
            float aspectRatio = _textureSize.X / _textureSize.Y;
            float crown = (float) Math.Min(_crownDiameter, _height * aspectRatio);

            // Applied in order: face the camera, then scale in model space, then move to the
            // tree's base.
            Matrix world = FaceTreeTowardsCamera(camera) *
                           Matrix.Scaling(crown, _height, crown) *
                           Matrix.Translation(_position);

            device.SetTransform(TransformState.World, world);
            Geometry geom = TheGeometryFactory.Instance().TreeGeometry;
            if (geom != null) geom.Render(device);
        }  // End, RenderAlpha
        
        /// <summary>
        /// Sphere of radius height/2 centred at mid-height, e.g. height 20 gives radius 10 centred
        /// 10 above the base. Returns true (cull) when the sphere lies wholly on the negative side
        /// of any frustum plane.
        /// </summary>
        public bool CullAsSphere(Camera camera)
        {
            float radius = _height / 2;
            float zPos = _height - radius;
            foreach (Plane plane in camera.FrustumPlanes)
            {
                if (plane.Normal.X * _position.X +
                    plane.Normal.Y * (_position.Y + zPos) +
                    plane.Normal.Z * _position.Z + plane.D <= -radius)
                {
                    return true;
                }
            }
            return false;
        } // End, CullAsSphere

        /// <summary>
        /// Vertical cylinder from the base up to the tree height, with radius CrownDiameter/2.
        /// Returns true when it lies entirely outside some frustum plane.
        /// </summary>
        public bool CullAsCylinder(Camera camera)
        {
            // "Fast Cylinder-Frustum Intersection Testing"
            // Gribb & Hartmann's fast frustum extraction + second best solution from the paper
            // No support for infinite planes, yet.
            // Project axis onto the planes normal, take the abs for (b - a)^2 term, calculate rest of eqn where needed

            Vector3 axis = new Vector3(0, 1, 0) * _height;   // cylinder axis (y - length of tree height)
            float axisLengthSqr = Vector3.Dot(axis, axis);  // LengthSquared
            float radiusSqr = (_crownDiameter / 2) * (_crownDiameter / 2);

            // Test frustum planes
            foreach (Plane plane in camera.FrustumPlanes)
            {
                bool sphereVsPlane = false;

                Vector3 normal = plane.Normal;
                float dist = Vector3.Dot(normal, _position) + plane.D; // = d - cylPos(semi expanded)

                if (dist < 0) // is cylinder on negative side of plane (may be partialy)
                {
                    float dp = Vector3.Dot(normal, axis);  // projection of cylinders axis onto planes normal
                    float m = dist + dp; // cylPos + cylHeight(semi expanded) of opp. cap along: a + dot(n, b - a), b - a = a

                    // Cylinder intersects with plane
                    if (m < 0)
                    {
                        if (dist >= m)
                        {
                            sphereVsPlane = axisLengthSqr * dist * dist >= radiusSqr * (axisLengthSqr - dp * dp);
                        }
                        // Ray which is inside the lines making an acute angle with the plane, between 0 and atan(Radius/Height), so it intersects the infinitely long cylinder on the negative side of the plane
                        else
                        {
                            sphereVsPlane = axisLengthSqr * m * m >= radiusSqr * (axisLengthSqr - dp * dp);
                        }
                    }
                }
                if (sphereVsPlane) return true; // cylinder does not intersects with frustum
            }

            return false;
        } // End, CullAsCylinder

        /// <summary>
        /// Rotates about Y only, so trees stay upright while turning towards the camera. With the
        /// camera straight above, the view is zero and identity is used.
        /// </summary>
        Matrix FaceTreeTowardsCamera(Camera camera)
        {
            Vector3 view = camera.Position - _position;
            view.Y = 0f;
            view.Normalize();
            Vector3 right = Vector3.Cross(new Vector3(0, 1, 0), view);
            Matrix world = Matrix.Identity;
            if (view.LengthSquared() > 0)
            {
                world.M11 = right.X;
                world.M12 = right.Y;
                world.M13 = right.Z;
                world.M31 = view.X;
                world.M32 = view.Y;
                world.M33 = view.Z;
            }
            return world;
        } // End, FaceTreeTowardsCamera

        public int CompareTo(VisualTree3D other)
        {
            // Reversed comparison, so List.Sort puts the largest distance first.
            return other._distanceToCameraSq.CompareTo(this._distanceToCameraSq);
        } // End, CompareTo
        #endregion
    }
}
