/*
 * Keeps one tree, one ground and one compass-arrow geometry for a Direct3D device. BuildGeometries
 * discards the current set and creates a new one; until then, or after DisposeGeometries, the
 * getters return null. TheGeometryFactory gives a single shared factory instance.
 */
using SlimDX.Direct3D9;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.DomainLayer.StandVis.Visual;

namespace Teldevex.Heureka.DomainLayer.StandVis.Visual3D
{
    public class GeometryFactory
    {
        private TreeGeometry _treeGeom;
        private GroundGeometry _groundGeom;
        private CompassArrow _arrow;


        public GeometryFactory()
        {
            _treeGeom = null;
            _groundGeom = null ;
            _arrow = null;
        }

        /// <summary>
        /// Each geometry is disposed and reset to null, so the getters return null until
        /// BuildGeometries runs again.
        /// </summary>
        public void DisposeGeometries()
        {
            if (_treeGeom != null) { _treeGeom.Dispose(); _treeGeom = null; }
            if (_groundGeom != null) { _groundGeom.Dispose(); _groundGeom = null; }
            if (_arrow != null) { _arrow.Dispose(); _arrow = null; }
        }

        public void BuildGeometries(SlimDX.Direct3D9.Device dev, VisualForestManager vfmanager, IProject project)
        {
            // Rebuilding first releases the previous device resources, so calling this again, for
            // example on a new device, replaces the old buffers instead of abandoning them
            // undisposed.
            DisposeGeometries();
            _treeGeom = new TreeGeometry(dev);
            _groundGeom = new GroundGeometry(dev, vfmanager, project);
            _arrow = new CompassArrow(dev);
        }
          

        public TreeGeometry TreeGeometry
        {
            get { return _treeGeom; }
        }

        public GroundGeometry GroundGeometry
        {
            get { return _groundGeom; }
        }

        public CompassArrow CompassArrowGeometry
        {
            get { return _arrow; }
        }
 
    }

    public class TheGeometryFactory
    {
        static GeometryFactory _instance = null;
        /// <summary>
        /// Creates one shared factory on the first call and returns that same instance on every
        /// later call.
        /// </summary>
        public static GeometryFactory Instance()
        {
            if (_instance == null)
            {
                _instance = new GeometryFactory();
            }
            return _instance;
        }
    }
}
