/*
 * Finds which of the given treatment units share a border, measures each shared border from the
 * stand polygons of the forest database and stores every pair, both ways round, in
 * TreatmentUnitNeighbour (an existing pair has its length replaced). Units that meet at a point
 * only are neighbours with a border of 0, unless checkLinesOnly is set. The newer form of
 * ShapeNeighbour, on Entity Framework.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using DotSpatial.Data;
using Microsoft.EntityFrameworkCore;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.GIS.SpatialRelations
{
    /// <summary>
    /// Runs in two big steps, measuring the shared borders of every pair of polygons and then
    /// writing them, and reports each step through StatusChanged and each unit of work through
    /// ProgressChanged.
    /// </summary>
    public class AdjacenciesCalculator : ILongRunningOperation
    {
        private readonly DBInfo _dbInfo;
        private readonly bool _checkLinesOnly;
        private readonly Dictionary<Guid, IFeature> _polygons;
        /// <summary>
        /// Used as a concurrent set so the parallel workers can add pairs without a lock; the byte
        /// value is never read, and TryAdd leaves a key that is already present untouched.
        /// </summary>
        private readonly ConcurrentDictionary<ShapeNeighbourCommonBorder, byte> _listOfNeighbours = new ConcurrentDictionary<ShapeNeighbourCommonBorder, byte>();
        /// <summary>
        /// Shared by the parallel workers and the insert loop; it is set once a ProgressChanged
        /// handler asks to cancel.
        /// </summary>
        private bool _cancel;

        public AdjacenciesCalculator(DBInfo dbInfo, IEnumerable<TreatmentUnit> treatmentUnits, bool checkLinesOnly)
        {
            _dbInfo = dbInfo;
            _checkLinesOnly = checkLinesOnly;
            // The polygons are read here, so the database is queried when the calculator is
            // created, not when DoWork runs.
            _polygons = StandNeighbourhood.ReadPolygons(dbInfo, treatmentUnits).ToDictionary(p => p.Key, p => (IFeature)new Feature(p.Value));
        }

        public int NumberOfBigSteps => 2;

        public int NumberOfPolygons => _polygons.Count;

        public bool Completed { get; private set; }

        public event EventHandler<StatusEventArgs> StatusChanged;

        public event CancelEventHandler ProgressChanged;

        public event CancelEventHandler WorkChanged;

        public int FoundNeighbours()
        {
            return _listOfNeighbours.Count;
        }

        public void DoWork()
        {
            _cancel = false;
            Completed = false;
            // The step count is n(n+1)/2 for n polygons; with 4 polygons that is 10.
            OnStatusChanged("Calculating neighbouring borders", _polygons.Count * (_polygons.Count + 1) / 2);
            calculateCommonBorders();
            if (_cancel)
                return;
            OnStatusChanged("Writing to database", _listOfNeighbours.Count);
            // With no neighbours found, no context or transaction is opened at all.
            if (_listOfNeighbours.Count > 0)
                insertRecords();
            // Stays false when the insert loop was cancelled.
            Completed = !_cancel;
        }

        private void calculateCommonBorders()
        {
            // A fixed array lets each index i run as its own parallel iteration and pair only with
            // the later indexes j.
            var kvList = _polygons.ToArray();
            // Each pair is measured once (j > i); both directions are written in insertRecords.
            Parallel.For(0, kvList.Length, (i, state) =>
            {
                var f1 = kvList[i];
                // Testing _cancel on each pass lets workers that are already running stop early,
                // since state.Stop only keeps new iterations from starting.
                for (var j = i + 1; j < kvList.Length && !_cancel; j++)
                {
                    var f2 = kvList[j];
                    // Null means no shared border, 0 that the polygons meet at a point.
                    var borderLength = CommonBorderCalculator.Calculate(f1.Value, f2.Value, _checkLinesOnly);
                    if (borderLength.HasValue)
                        _listOfNeighbours.TryAdd(new ShapeNeighbourCommonBorder(f1.Key, f2.Key, borderLength.Value), 0);
                    // Raised from worker threads once per compared pair, so handlers can be called
                    // concurrently.
                    if (OnProgressChanged())
                    {
                        _cancel = true;
                        state.Stop();
                    }
                }
            });
        }

        private void insertRecords()
        {
            using (var context = _dbInfo.CreateForestContext())
            using (var transaction = context.Database.BeginTransaction(System.Data.IsolationLevel.ReadCommitted))
            {
                var guids = _polygons.Keys.ToList();
                // Holds rows already in the table and rows added during this run, keyed on the
                // ordered guid pair, so each pair gets one entity.
                var existing = new Dictionary<(Guid, Guid), TreatmentUnitNeighbourEntity>();
                foreach (var chunk in Splitter.Split(guids, 100))
                {
                    // Only rows whose first guid is one of the polygons are loaded; the reverse
                    // row of a pair is found too, because both of its guids are polygon keys.
                    foreach (var row in context.TreatmentUnitNeighbours.Where(n => chunk.Contains(n.TreatmentUnitGuid)))
                        existing[(row.TreatmentUnitGuid, row.TreatmentUnitNeighbourGuid)] = row;
                }
                foreach (var pair in _listOfNeighbours.Keys)
                {
                    updateOrInsert(context, existing, pair.TreatmentUnit, pair.TreatmentUnitNeighbour, pair.CommonBorder);
                    updateOrInsert(context, existing, pair.TreatmentUnitNeighbour, pair.TreatmentUnit, pair.CommonBorder);
                    // Cancelling here writes nothing: the transaction is not committed.
                    if (OnProgressChanged())
                    {
                        _cancel = true;
                        return;
                    }
                }
                // All pairs are saved at once inside the ReadCommitted transaction; an early
                // return leaves the transaction to be disposed without a commit.
                context.SaveChanges();
                transaction.Commit();
            }
        }

        /// <summary>
        /// Sets the length on the row for the pair t1 to t2, adding the row first if it is new. A
        /// border of 12.1 is stored as 13, and a point contact of 0 stays 0.
        /// </summary>
        private static void updateOrInsert(Teldevex.Heureka.BaseLayer.Database.ForestDb.ForestDbContext context,
            Dictionary<(Guid, Guid), TreatmentUnitNeighbourEntity> existing, Guid t1, Guid t2, double border)
        {
            if (!existing.TryGetValue((t1, t2), out var row))
            {
                row = new TreatmentUnitNeighbourEntity { TreatmentUnitGuid = t1, TreatmentUnitNeighbourGuid = t2 };
                context.TreatmentUnitNeighbours.Add(row);
                // Recording the new row means a later call for the same ordered pair updates this
                // entity instead of adding a second one.
                existing[(t1, t2)] = row;
            }
            // Stored in whole meters, rounded up, as CommonBorder measures them.
            row.CommonBorderLength = (int)Math.Ceiling(border);
        }

        private void OnStatusChanged(string newStatus, int steps)
        {
            StatusChanged?.Invoke(this, new StatusEventArgs(newStatus, steps));
        }

        /// <summary>
        /// Returns true when a handler set Cancel; with no handler attached it returns false.
        /// </summary>
        private bool OnProgressChanged()
        {
            var e = new CancelEventArgs();
            ProgressChanged?.Invoke(this, e);
            return e.Cancel;
        }
    }
}
