/*
 * Measures the border length of treatment unit polygons read through ForestManager, run as a long
 * operation inside a ProgressForm. Do opens the dialog with the command itself as the operation,
 * and the form subscribes to ProgressChanged, StatusChanged and WorkChanged and calls DoWork,
 * which runs insertData. The guid list fixed at construction is the state that work reads, and the
 * private on... helpers raise the events the form listens to.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.DomainLayer.Forest;



namespace Teldevex.Heureka.DomainLayer.GIS.SpatialRelations
{
    public partial class CircumferenceCommand : CommandBase, ILongRunningOperation, IBackgroundOperation
    {
        private IList<Guid> _selectedTreatmentUnits;
        private DBInfo _dbInfo;
        private bool _cancelled = false;
        private bool _completed = false;

        public CircumferenceCommand(DBInfo db, IEnumerable<Guid> treatmentUnitGuids)
            : base()
        {
            _dbInfo = db;
            if (treatmentUnitGuids == null)
                throw new ArgumentNullException(nameof(treatmentUnitGuids));
            // Copies the guids into a new list, so later changes to the caller's sequence don't
            // change what is measured.
            _selectedTreatmentUnits = new List<Guid>(treatmentUnitGuids);
            
        }

        public bool Completed
        {
            get
            {
                return _completed;
            }
        }

        /// <summary>
        /// Sums Length over every part of the unit's geometry; a NetTopologySuite polygon's length
        /// covers its outer ring and any holes, so two parts with a 400 m and a 250 m border give
        /// 650. Returns null when the unit has no polygon record or its Polygon is null, and
        /// narrows the double to float.
        /// </summary>
        private float? getCircumference(Guid tUnitGuid)
        {
            ForestManager mgr = new ForestManager(_dbInfo);
            TreatmentUnitPolygon tUnitPolygon = mgr.GetPolygon(tUnitGuid);
            if ((tUnitPolygon ==null) || (tUnitPolygon.Polygon==null))
            {
                return null;
            }
            int numGeomCollections = tUnitPolygon.Polygon.Geometry.NumGeometries;
            double borderLen=0;
            for (int i = 0; i < numGeomCollections; i++)
            {
                borderLen += tUnitPolygon.Polygon.Geometry.GetGeometryN(i).Length;
            }
            return (float)borderLen;
        }
        private event CancelEventHandler _progressChanged;
        private event EventHandler<StatusEventArgs> _statusChanged;
        private event CancelEventHandler _workChanged;
        public bool Cancelled { get { return _cancelled; } }

        public override void Do()
        {
            try
            {
                // Reset first so a previous run's value isn't reported for this one.
                _completed = false;
                using (ProgressForm frm = new ProgressForm(this))
                {
                    DialogResult res = frm.ShowDialog();
                    if (res == DialogResult.Abort)
                    {
                        using (ErrorDialog errDlg = new ErrorDialog(frm.Error, true))
                        {
                            DialogResult errRes = errDlg.ShowDialog();
                        }
                    }
                    else if (res == DialogResult.Cancel)
                        return;
                }

            }
            catch (Exception ex)
            {
                using (ErrorDialog dlg = new ErrorDialog(ex, true))
                {
                    dlg.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Returns Cancel as the subscribers leave it on the shared CancelEventArgs; with no
        /// subscribers it is false, so the work goes on.
        /// </summary>
        private bool onProgressChanged()
        {
            CancelEventArgs e = new CancelEventArgs();
            if (_progressChanged != null)
            {
                _progressChanged(this, e);
            }
            return e.Cancel;
        }
        private void onStatusChanged(string status, int steps)
        {
            if (_statusChanged != null)
            {
                _statusChanged(this, new StatusEventArgs(status, steps));
            }
        }
        /// <summary>
        /// Explicit accessors route subscriptions to the private field, which onProgressChanged
        /// invokes.
        /// </summary>
        public event CancelEventHandler ProgressChanged
        {
            add
            {
                _progressChanged += value;
            }
            remove
            {
                _progressChanged -= value;
            }
        }
        /// <summary>
        /// The progress form treats the whole measurement as a single step.
        /// </summary>
        public int NumberOfBigSteps
        {
            get
            {
                return 1;
            }
        }
        public event EventHandler<StatusEventArgs> StatusChanged
        {
            add
            {
                _statusChanged += value;
            }
            remove
            {
                _statusChanged -= value;
            }
        }
        public event CancelEventHandler WorkChanged
        {
            add
            {
                _workChanged += value;
            }
            remove
            {
                _workChanged -= value;
            }
        }
        public void DoWork()
        {
            insertData();
        }
    }
}
