/*
 * Runs a stand neighbourhood computation with a given radius over the treatment units of an
 * analysis area, inside a modal progress dialog, and records whether it finished in Completed. Do
 * builds the StandNeighbourhood, reads its step count, and only opens the ProgressForm when there
 * is work. Aborts and exceptions are shown in an ErrorDialog instead of being thrown. Handlers on
 * ProgressChanged are passed on when Do creates the computation, so they must be added before Do
 * is called.
 */
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.DomainLayer.Forest;
using DotSpatial.Controls;
using DotSpatial.Data;
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.DomainLayer.GIS.SpatialRelations
{
    public class StandNeighbourhoodCommand : CommandBase
    {
        public StandNeighbourhoodCommand(DBInfo dbInfo, AnalysisArea analysisArea, int radius)
        {
            _radius = radius;
            _dbInfo = dbInfo;
            // Only the first entry of Areas is used; treatment units of any other area are
            // ignored.
            _trmtUnits = analysisArea.Areas[0].AllTreatmentUnits;
        }

        public bool Completed { get; private set; }

        public override void Do()
        {
            try
            {
                // With no treatment units there is nothing to relate, so the command counts as
                // completed without opening a dialog.
                if (_trmtUnits.Count > 0)
                {
                    StandNeighbourhood standNeighHood = new StandNeighbourhood(_dbInfo, _trmtUnits, _radius);
                    // Delegates are immutable, so this copies the handlers subscribed so far;
                    // handlers added to the command after this line never reach the computation.
                    standNeighHood.ProgressChanged += _progressChanged;

                    NumberOfPolygons = standNeighHood.NumberOfBigSteps;

                    // Zero big steps means no polygon work, which is treated as success rather
                    // than shown as an empty progress dialog.
                    if (NumberOfPolygons > 0)
                    {
                        using (ProgressForm progressForm = new ProgressForm(standNeighHood))
                        {
                            progressForm.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;

                            System.Windows.Forms.DialogResult res = progressForm.ShowDialog();

                            // Abort means the computation failed, and its error is shown; Abort
                            // and any other non-OK result such as Cancel then leave Completed
                            // false.
                            if (res == System.Windows.Forms.DialogResult.Abort)
                            {
                                ErrorDialog eDlg = new ErrorDialog(progressForm.Error, true);
                                eDlg.ShowDialog();
                            }
                            if (res != System.Windows.Forms.DialogResult.OK)
                                return;
                        }

                        // After OK, the command reports the computation's own Completed flag.
                        Completed = standNeighHood.Completed;
                    }
                    else
                    {
                        Completed = true;
                    }
                }
                else
                {
                    Completed = true;
                }
            }
            catch (Exception exc)
            {
                ErrorDialog eDlg = new ErrorDialog(exc, true);
                eDlg.ShowDialog();
            }
        }

        public int NumberOfPolygons { get; private set; }

        #region Event handling

        public event System.ComponentModel.CancelEventHandler ProgressChanged
        {
            add { _progressChanged += value; }
            remove { _progressChanged -= value; }
        }

        public event EventHandler<StatusEventArgs> StatusChanged
        {
            add { _statusChanged += value; }
            remove { _statusChanged -= value; }
        }

        public event System.ComponentModel.CancelEventHandler WorkChanged
        {
            add { _workChanged += value; }
            remove { _workChanged -= value; }
        }

        #endregion

        #region Event raising

        /// <summary>
        /// The event is raised only when at least one handler is attached.
        /// </summary>
        private void onStatusChanged(string newStatus, int steps)
        {
            if (_statusChanged != null)
            {
                StatusEventArgs e = new StatusEventArgs(newStatus, steps);
                _statusChanged(this, e);
            }
        }

        #endregion

        private void importPlants_ErrorOccured(object sender, System.IO.ErrorEventArgs e)
        {
            onImportError(sender, e);
        }

        private void importYtor_ErrorOccured(object sender, System.IO.ErrorEventArgs e)
        {
            onImportError(sender, e);
        }

        /// <summary>
        /// The original sender is passed on, so subscribers see which importer raised the error.
        /// </summary>
        private void onImportError(object sender, System.IO.ErrorEventArgs e)
        {
            if (_errorOccured != null)
            {
                _errorOccured(sender, e);
            }
        }

        private DBInfo _dbInfo;
        private int _radius;
        private readonly IDictionary<Guid, IFeature> _polygons;
        private TreatmentUnitCollection _trmtUnits;
        private event System.EventHandler<System.IO.ErrorEventArgs> _errorOccured;
        private event System.ComponentModel.CancelEventHandler _progressChanged;
        private event EventHandler<StatusEventArgs> _statusChanged;
        private event System.ComponentModel.CancelEventHandler _workChanged;
    }
}
