/*
 * Keeps a right-handed perspective camera for Direct3D 9. Position, target and up vector give the
 * view matrix, and field of view, aspect ratio and the near and far distances give the projection;
 * both matrices are rebuilt on every read. UpdateViewFrustumPlanes combines them into six
 * world-space planes, so it has to run again after any camera change before FrustumPlanes is read.
 * Clone copies every setting and computes the copy's planes at once.
 */
using System;
using SlimDX;
using SlimDX.Direct3D9;

namespace View3D.Visual3D
{
    public class Camera
    {
        float  _fieldOfView;
        float  _aspectRatio;
        float  _nearPlane;
        float _farPlane;

        /// <summary>
        /// Default eye point 40 units up and 125 along +Z, looking back toward a point near the
        /// origin.
        /// </summary>
        SlimDX.Vector3 _position = new SlimDX.Vector3(4.0f, 40.0f, 125.0f);
        SlimDX.Vector3 _target   = new SlimDX.Vector3(1.0f, 1.0f, .5f);
        SlimDX.Vector3 _up       = new SlimDX.Vector3(0.0f, 1.0f, 0.0f);

        // frustum culling
        SlimDX.Vector3[] _frustumPoints = new SlimDX.Vector3[8];
        /// <summary>
        /// Filled by UpdateViewFrustumPlanes in the order near, back, right, left, top, bottom;
        /// before its first call the entries hold default values.
        /// </summary>
        SlimDX.Plane[] _frustumPlanes = new SlimDX.Plane[6];

        public Camera()
        {
            // A vertical field of view of pi/4 radians, that is 45 degrees.
            _fieldOfView = (float)Math.PI / 4.0f;
            _aspectRatio = 1.0f;
            _nearPlane   = 1.0f;
            _farPlane    = 2000.0f;
        }

        public float AspectRatio
        {
            get { return _aspectRatio; }
            set { _aspectRatio = value; }
        }

        public Matrix Projection
        {
            get
            {
                // Recomputed on every get, so a new AspectRatio takes effect at once, but
                // FrustumPlanes stays as it was until UpdateViewFrustumPlanes runs.
                return Matrix.PerspectiveFovRH(_fieldOfView, _aspectRatio, _nearPlane, _farPlane);
            }
        }

        public Matrix View
        {
            get
            {
                return Matrix.LookAtRH( _position, _target, _up);
            }
        }

        public SlimDX.Vector3 Position
        {
            get { return _position; }
            set { _position = value; }
        }

        public SlimDX.Vector3 Target
        {
            get { return _target; }
            set { _target = value; }
        }

        public SlimDX.Vector3 Up
        {
            get { return _up; }
            set { _up = value; }
        }

        #region Picking

        /// <summary>
        /// Calculate view frustum planes for frustum culling with sphere tests
        /// </summary>
        public void UpdateViewFrustumPlanes()
        {
            // The inverse maps Direct3D clip space back to world space: x and y from -1 to 1, and
            // depth from 0 at the near plane to 1 at the far plane. The eight corners below are
            // that box.
            Matrix m = View * Projection;

            m.Invert();

            // Create the frustum in homogeneous space.
            _frustumPoints[0] = new Vector3(1, -1, 0);   // near
            _frustumPoints[1] = new Vector3(-1, -1, 0);
            _frustumPoints[2] = new Vector3(1, 1, 0);
            _frustumPoints[3] = new Vector3(-1, 1, 0);

            // back face
            _frustumPoints[4] = new Vector3(1, -1, 1);
            _frustumPoints[5] = new Vector3(-1, -1, 1);
            _frustumPoints[6] = new Vector3(1, 1, 1);
            _frustumPoints[7] = new Vector3(-1, 1, 1);

            for (int i = 0; i < _frustumPoints.Length; i++)// transform to world
                _frustumPoints[i] = Vector3.TransformCoordinate(_frustumPoints[i], m);

            //Planes
            _frustumPlanes[0] = new SlimDX.Plane(_frustumPoints[0], _frustumPoints[1], _frustumPoints[2]); //near
            // Each plane runs through three world-space corners, and their order fixes which side
            // the normal faces, so keep the order when editing.
            _frustumPlanes[1] = new SlimDX.Plane(_frustumPoints[6], _frustumPoints[7], _frustumPoints[5]); // back
            _frustumPlanes[2] = new SlimDX.Plane(_frustumPoints[2], _frustumPoints[6], _frustumPoints[4]); // right
            _frustumPlanes[3] = new SlimDX.Plane(_frustumPoints[7], _frustumPoints[3], _frustumPoints[5]); // left
            _frustumPlanes[4] = new SlimDX.Plane(_frustumPoints[2], _frustumPoints[3], _frustumPoints[6]); // top
            _frustumPlanes[5] = new SlimDX.Plane(_frustumPoints[1], _frustumPoints[0], _frustumPoints[4]); // bottom

        }

        /// <summary>
        /// Returns the camera's own array rather than a copy, so its contents change on the next
        /// UpdateViewFrustumPlanes.
        /// </summary>
        public SlimDX.Plane[] FrustumPlanes
        {
            get { return _frustumPlanes; }
        }

        #endregion

        public Camera Clone()
        {
            Camera c = new Camera();

            c._up = _up;
            c._position = _position;
            c._target = _target;
            c._fieldOfView = _fieldOfView;
            c._aspectRatio = _aspectRatio;
            c._farPlane = _farPlane;
            c._nearPlane = _nearPlane;

            c.UpdateViewFrustumPlanes();

            return c;
        }
    }
}
