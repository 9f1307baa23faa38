/*
 * Holds a right-handed perspective camera: it keeps position, target, up vector and lens settings,
 * and builds the view and projection matrices fresh on every property read.
 * UpdateViewFrustumPlanes turns these matrices into six world-space bounding planes, which
 * FrustumPlanes then exposes. Those planes only reflect the camera state at the time of the last
 * update call. Clone copies all settings into a new camera and computes its planes immediately.
 */
using System;
using SlimDX;
using SlimDX.Direct3D9;
using Teldevex.Heureka.DomainLayer.StandVis.Visual;

namespace Teldevex.Heureka.DomainLayer.StandVis.Visual3D
{
    public class Camera
    {
        private float _fieldOfView;
        private float _aspectRatio;
        private float _nearPlane;
        private float _farPlane;
        /// <summary>
        /// The default eye sits high and far along +z, so looking at a target near the origin it
        /// views the scene downward and toward -z.
        /// </summary>
        private Vector3 _position = new Vector3(4, 40, 125);
        private Vector3 _target = new Vector3(1.0f, 1.0f, 0.5f);
        private Vector3 _up = new Vector3(0.0f, 1, 0);
        /// <summary>
        /// Holds the world-space corners of the view volume, filled by UpdateViewFrustumPlanes;
        /// indices 0-3 lie on the near plane and 4-7 on the far plane.
        /// </summary>
        private Vector3[] _frustumPoints = new Vector3[8];
        private Plane[] _frustumPlanes = new Plane[6];
        
        public Camera() 
        {
            // A vertical field of view of pi/4 radians is 45 degrees; anything closer than 1 unit
            // or beyond 2000 units is clipped.
            _fieldOfView = (float)Math.PI/4.0f;
            _aspectRatio = 1;
            _nearPlane = 1.0f;
            _farPlane = 2000.0f;
        }





        /// <summary>
        /// This is viewport width over height and defaults to 1; Projection reads it on every
        /// access, so for example an 800x600 view would use 1.333.
        /// </summary>
        public float AspectRatio
        {
            set { _aspectRatio = value; }
            get { return _aspectRatio; }
        }
        
        public Matrix Projection
        {
            get
            {
                return Matrix.PerspectiveFovRH(_fieldOfView, _aspectRatio, _nearPlane,
                    _farPlane);
            }
        }
        
        public Matrix View
        {
            get
            {
                return Matrix.LookAtRH(_position, _target, _up);
            }
        }
        
        public Vector3 Position 
        {
            set { _position = value; }
            get { return _position; }
        }
        public Vector3 Target
        {
            set { _target = value; }
            get { return _target; }
        }

        public Vector3 Up
        {
            set { _up = value; }
            get { return _up  ; }
        }

        public void UpdateViewFrustumPlanes()
        {
            // The product maps world space to clip space, and its inverse maps normalized device
            // coordinates back to world space.
            Matrix viewProjection = View * Projection;
            viewProjection.Invert();
            
            // These are the corners of the Direct3D normalized device cube, where x and y span
            // -1..1 and z runs from 0 at the near plane to 1 at the far plane.
            _frustumPoints[0] = new Vector3(1, -1, 0);
            _frustumPoints[1] = new Vector3(-1, -1, 0);
            _frustumPoints[2] = new Vector3(1, 1, 0);
            _frustumPoints[3] = new Vector3(-1, 1, 0);
            _frustumPoints[4] = new Vector3(1, -1, 1);
            _frustumPoints[5] = new Vector3(-1, -1, 1);
            _frustumPoints[6] = new Vector3(1, 1, 1);
            _frustumPoints[7] = new Vector3(-1, 1, 1);

            for (int i = 0; i < _frustumPoints.Length; i++)
            {
                // TransformCoordinate divides by w, which yields the corner's actual world-space
                // position.
                _frustumPoints[i] = Vector3.TransformCoordinate(_frustumPoints[i], viewProjection);
                //transform frustum point
            }


            // Each plane is built from three corners: 0 is the near face (z=0), 1 the far face
            // (z=1), 2 and 3 the x=1 and x=-1 sides, and 4 and 5 the y=1 and y=-1 sides.
            _frustumPlanes[0] = new Plane(_frustumPoints[0], _frustumPoints[1], _frustumPoints[2]);
            _frustumPlanes[1] = new Plane(_frustumPoints[6], _frustumPoints[7], _frustumPoints[5]);
            _frustumPlanes[2] = new Plane(_frustumPoints[2], _frustumPoints[6], _frustumPoints[4]);
            _frustumPlanes[3] = new Plane(_frustumPoints[7], _frustumPoints[3], _frustumPoints[5]);
            _frustumPlanes[4] = new Plane(_frustumPoints[2], _frustumPoints[3], _frustumPoints[6]);
            _frustumPlanes[5] = new Plane(_frustumPoints[1], _frustumPoints[0], _frustumPoints[4]); 
        }

        /// <summary>
        /// Returns the internal array itself, holding the values from the last
        /// UpdateViewFrustumPlanes call; changing Position, Target, Up or AspectRatio does not
        /// recompute it.
        /// </summary>
        public Plane[] FrustumPlanes
        {
            get { return _frustumPlanes; }
        }

        public Camera Clone()
        {
            // The initializer can set private fields because it runs inside Camera; the clone gets
            // its own frustum arrays from its field initializers and then fills them so its planes
            // are current.
            Camera clone =  new Camera()
            {
                _up = _up,
                _position = _position,
                _target = _target,
                _fieldOfView = _fieldOfView, 
                _aspectRatio = _aspectRatio, 
                _farPlane = _farPlane, 
                _nearPlane = _nearPlane
            };
            clone.UpdateViewFrustumPlanes();
            return clone;
        }
    }
}
