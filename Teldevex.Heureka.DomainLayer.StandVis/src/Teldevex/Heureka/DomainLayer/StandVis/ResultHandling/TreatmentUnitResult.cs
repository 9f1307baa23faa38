/*
 * Presents a treatment unit's results in memory as a result header that result views can read. The
 * constructor copies the unit's results and current period, then follows the TreatmentManager's
 * change event. On each change it swaps in the event's results and period and raises
 * ResultChanged. GetResultReader passes this object to a TreatmentUnitResultReader, which reads
 * from Results and CurrentPeriod.
 */
using System;
using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.StandVis.TreatmentHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.BaseLayer.DbHandling;

namespace Teldevex.Heureka.DomainLayer.StandVis.ResultHandling
{
    public class TreatmentUnitResult:IResultHeader
    {
        private TreatmentManager _treatmentManager;
        /// <summary>
        /// Each unit change replaces this list with the event's list rather than refilling it, so a
        /// caller may get a different list from Results after a change.
        /// </summary>
        private List<Teldevex.Heureka.DomainLayer.Forest.Result> _results;
        private int _currentPeriod;

        public TreatmentUnitResult(TreatmentManager treatmentManager)
        {
            _treatmentManager = treatmentManager;
            _results = new List<Forest.Result>();
            _results.AddRange(_treatmentManager.TreatmentUnit.GetResults());
            _currentPeriod = _treatmentManager.TreatmentUnit.CurrentPeriod;
            // The first copy and this subscription are made together, so the header starts in step
            // with the unit and picks up each later change.
            _treatmentManager.TreatmentUnitChanged += new EventHandler<TreatmentManager.TreatmentUnitEventArgs>(_treatmentManager_TreatmentUnitChanged);
        }

        public TreatmentManager TreatmentManager { get { return _treatmentManager; } }

        public List<Teldevex.Heureka.DomainLayer.Forest.Result> Results { get { return _results; } }

        public int CurrentPeriod { get { return _currentPeriod; } }


        void _treatmentManager_TreatmentUnitChanged(object sender, TreatmentManager.TreatmentUnitEventArgs e)
        {
            // The period comes from the unit carried in the event, not from the manager.
            _results = e.Results;
            _currentPeriod = e.TreatmentUnit.CurrentPeriod;
            onTreatmentUnitChanged();
        }

        private void onTreatmentUnitChanged()
        {
            // The delegate is copied to a local first, so a handler removed between the null check
            // and the call cannot cause a call on null.
            ResultChangedEventHandler h = resultChangedEvent;
            if (h != null)
                h(this, new EventArgs());
        }

        #region IResult Members

        /// <summary>
        /// The getter always reports true, and the setter ignores any value assigned to it.
        /// </summary>
        public bool NativeToProject
        {
            get { return true; }
            set {  }
        }

        public Guid ProjectGuid
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public DBInfo TargetDatabase
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public SimulationType SimulationType
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public int SimulationNo
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public DateTime CreateDate
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        /// <summary>
        /// The results are always reported as a regular simulation with Monte Carlo index 0.
        /// </summary>
        public Teldevex.Heureka.DomainLayer.MonteCarlo.MonteCarloType MonteCarloType
        {
            get { return Teldevex.Heureka.DomainLayer.MonteCarlo.MonteCarloType.RegularSimulation; }
        }

        public int MonteCarloIndex
        {
            get { return 0; }
        }


        public string Description
        {
            get { return _treatmentManager.TreatmentUnit.Description; }
        }

        #endregion
        #region IResultHeader Members

        public Teldevex.Heureka.DomainLayer.ResultHandling.ResultReader GetResultReader()
        {
            return new TreatmentUnitResultReader(this);
        }

        public Guid Guid
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        private event ResultChangedEventHandler resultChangedEvent;

        /// <summary>
        /// This event is implemented explicitly, so subscribers reach it only through
        /// IResultHeader. It forwards to the private resultChangedEvent that onTreatmentUnitChanged
        /// raises.
        /// </summary>
        event ResultChangedEventHandler IResultHeader.ResultChanged
        {
            add { resultChangedEvent += value; }
            remove { resultChangedEvent -= value; }
        }

        #endregion

        #region IDisplayable Members


        /// <summary>
        /// The display name reads the unit's description each time it is asked for, so it reflects
        /// the current value rather than a cached one.
        /// </summary>
        public string DisplayName
        {
            get { return this.Description; }
        }

        #endregion
    }
}
