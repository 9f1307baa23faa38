/*
 * Holds a pair of treatment units with a CommonBorder value, and runs a neighbourhood computation
 * over an analysis area's treatment units behind a modal progress dialog. The pair type compares,
 * equates and hashes by its two ids regardless of their order and ignores CommonBorder, so it can
 * serve as a set or sort key for unordered neighbour pairs. The command passes its units and
 * radius to StandNeighbourhood, forwards progress handlers to it, shows the dialog and records
 * whether the run finished.
 */
using DotSpatial.Data;
using NetTopologySuite.Geometries;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.GenericTerms;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Forest.Import;
using Teldevex.Heureka.DomainLayer.RegionAndCompanyInfo;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Teldevex.Heureka.DomainLayer.GIS.SpatialRelations
{
    /// <summary>
    /// Two instances are equal when they name the same two units in either order, and CommonBorder
    /// plays no part, so (A, B, 10) equals (B, A, 25).
    /// </summary>
    public class ShapeNeighbourCommonBorder : IComparable<ShapeNeighbourCommonBorder>, IEquatable<ShapeNeighbourCommonBorder>, IEqualityComparer<ShapeNeighbourCommonBorder>
    {

        public ShapeNeighbourCommonBorder(Guid tUnit, Guid other, double border)
        {
            TreatmentUnit = tUnit;
            TreatmentUnitNeighbour = other;
            CommonBorder = border;

        }
        public Guid TreatmentUnit;
        public Guid TreatmentUnitNeighbour;
        public double CommonBorder;

        /// <summary>
        /// Pairs are ordered by their smaller id, then by their larger one, using Guid's own
        /// ordering.
        /// </summary>
        public int CompareTo(ShapeNeighbourCommonBorder other)
        {
            int guidCompare = FirstGuid.CompareTo(other.FirstGuid);
            if (guidCompare != 0) return guidCompare;
            guidCompare = SecondGuid.CompareTo(other.SecondGuid);
            if (guidCompare != 0) return guidCompare;

            return 0;
        }


        public bool Equals(ShapeNeighbourCommonBorder other)
        {
            


            return CompareTo(other) == 0;
        }

        public override int GetHashCode()
        {
            // Hashing the ordered ids gives reversed pairs the same hash, which keeps GetHashCode
            // consistent with Equals.
            return (FirstGuid.ToString() + SecondGuid.ToString()).GetHashCode();
        }

        /// <summary>
        /// These normalise the pair, so both orderings of the same two ids give the same first and
        /// second id.
        /// </summary>
        Guid FirstGuid => (TreatmentUnit.CompareTo(TreatmentUnitNeighbour) < 0) ? TreatmentUnit : TreatmentUnitNeighbour;
        Guid SecondGuid => (TreatmentUnit.CompareTo(TreatmentUnitNeighbour) < 0) ? TreatmentUnitNeighbour : TreatmentUnit;


        /// <summary>
        /// Lets the type itself serve as the comparer of a Dictionary or HashSet.
        /// </summary>
        public bool Equals(ShapeNeighbourCommonBorder x, ShapeNeighbourCommonBorder y)
        {
            return x.Equals(y);
        }

        public int GetHashCode(ShapeNeighbourCommonBorder obj)
        {
            return obj.GetHashCode();
        }
    }


    public class StandNeighbourhoodCommand : CommandBase
    {
        DBInfo _dbInfo;
        int _radius;
        TreatmentUnitCollection _trmtUnits;
        readonly IDictionary<Guid, IFeature> _polygons;



        public StandNeighbourhoodCommand(DBInfo dbInfo, AnalysisArea analysisArea, int radius)
    {
            _radius = radius;
            _dbInfo = dbInfo;
            // Only the first area of the analysis area supplies treatment units.
            _trmtUnits = analysisArea.Areas[0].AllTreatmentUnits;
        }


        #region Properties

        public bool Completed { get; private set; }

        #endregion


        #region Methods
        public override void Do()
        {
            try
            {
                // With no treatment units nothing runs and Completed is set to true at once.
                if (_trmtUnits.Count > 0)
                {
                    StandNeighbourhood stds = new StandNeighbourhood(_dbInfo, _trmtUnits, _radius);
                       // This adds only the handlers attached to ProgressChanged at this moment.
                       // Handlers attached later are not forwarded, and with none attached the
                       // line adds nothing.
                       stds.ProgressChanged += _progressChanged;


                    // The number of big steps decides whether the progress dialog is needed; zero
                    // steps also count as finished.
                    this.NumberOfPolygons = stds.NumberOfBigSteps;

                       
                    if (this.NumberOfPolygons > 0)
                    {
                        BaseLayer.HeurekaForms.ProgressForm pForm = new BaseLayer.HeurekaForms.ProgressForm(stds);
                        pForm.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
                        using (pForm)
                        {
                            // The dialog runs modally on stds, and Completed is taken from stds
                            // only when it closes with OK.
                            System.Windows.Forms.DialogResult dr = pForm.ShowDialog();
                            if (dr == System.Windows.Forms.DialogResult.Abort)
                            {
                                // On Abort the error stored on the form is shown before returning.
                                BaseLayer.HeurekaForms.ErrorDialog eDlg = new BaseLayer.HeurekaForms.ErrorDialog(pForm.Error, true);
                                eDlg.ShowDialog();
                            }
                            // Any other result, Abort included, returns early and leaves Completed
                            // as it was.
                            if (dr != System.Windows.Forms.DialogResult.OK)
                                return;
                        }
                        this.Completed = stds.Completed;
                    }
                    else this.Completed = true;

                }
                else this.Completed = true;


            }
            catch (Exception exc)
            {
                // Exceptions are shown to the user and not rethrown, so callers must check
                // Completed to learn whether the run finished.
                BaseLayer.HeurekaForms.ErrorDialog eDlg = new BaseLayer.HeurekaForms.ErrorDialog(exc, true);
                eDlg.ShowDialog();
            }
        }



        public int NumberOfPolygons { get; private set; }
        #region Eventhandlers

        private event CancelEventHandler _progressChanged;
        public event CancelEventHandler ProgressChanged
        {

            // Handlers are kept in the private event, which Do hands on to StandNeighbourhood.
            add
            {
                _progressChanged += value;
            }
            remove
            {
                _progressChanged -= value;
            }

        }

        private event EventHandler<Teldevex.Heureka.BaseLayer.ComponentModel.StatusEventArgs> _statusChanged;
        public event EventHandler<Teldevex.Heureka.BaseLayer.ComponentModel.StatusEventArgs> StatusChanged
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

        private event System.ComponentModel.CancelEventHandler _workChanged;
        public event System.ComponentModel.CancelEventHandler WorkChanged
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

        private event EventHandler<System.IO.ErrorEventArgs> _errorOccured;

        private void onStatusChanged(string newStatus, int steps)
        {
            if (_statusChanged != null)
                _statusChanged(this, new BaseLayer.ComponentModel.StatusEventArgs(newStatus, steps));
        }

        private void importPlants_ErrorOccured(object sender, System.IO.ErrorEventArgs e)
        {
            onImportError(sender, e);
        }

        private void importYtor_ErrorOccured(object sender, System.IO.ErrorEventArgs e)
        {
            onImportError(sender, e);
        }

        private void onImportError(object sender, System.IO.ErrorEventArgs e)
        {
            if (_errorOccured != null)
                _errorOccured(sender, e);
        }
        #endregion
        #endregion
    }
}
