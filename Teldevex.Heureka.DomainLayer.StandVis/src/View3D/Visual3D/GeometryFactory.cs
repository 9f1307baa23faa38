/*
 * Keeps one tree, one ground and one compass arrow geometry. BuildGeometries disposes any existing
 * set and then creates new ones for the given device, forest manager and project. The three
 * properties return null before the first build and after DisposeGeometries.
 */
using Teldevex.Heureka.DomainLayer.StandVis;

namespace View3D.Visual3D
{
    /// <summary>
    /// Provide geometries per device resource
    /// </summary>
    public class GeometryFactory
    {
        TreeGeometry _treeGeom;
        
        GroundGeometry _groundGeom;

        CompassArrow _arrow;

        #region Constructor

        public GeometryFactory()
        {
            _treeGeom = null;
            _groundGeom = null;
            _arrow = null;
        }

        #endregion
        

        /// <summary>
        /// Each geometry is disposed and cleared separately, so a partly built set or a repeated
        /// call is handled.
        /// </summary>
        public void DisposeGeometries()
        {
            if (_treeGeom != null)
            {
                _treeGeom.Dispose();
                _treeGeom = null;
            }

            if (_groundGeom != null)
            {
                _groundGeom.Dispose();
                _groundGeom = null;
            }

            if (_arrow != null)
            {
                _arrow.Dispose();
                _arrow = null;
            }

        }

        public void BuildGeometries(SlimDX.Direct3D9.Device dev, VisualForestManager vfmanager, Teldevex.Heureka.BaseLayer.Projects.IProject project)
        {
            // The previous set is disposed before the new one is created, even when the device is
            // unchanged.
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
}
