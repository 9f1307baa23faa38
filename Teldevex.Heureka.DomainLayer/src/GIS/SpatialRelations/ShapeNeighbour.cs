/*
 * Finds every pair of the given treatment units whose polygons meet and writes their shared border
 * length to the TreatmentUnitNeighbour table. The constructors load the polygons into a
 * dictionary. DoWork runs UpdateArea, which compares each unordered pair in parallel and collects
 * the hits in a concurrent set. Unless cancelled, it then writes them in one transaction, storing
 * each pair in both directions. StatusChanged fires at the start of each of the two stages, and
 * ProgressChanged fires once per pair in each stage; a handler that sets Cancel stops the work.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using Microsoft.SqlServer.Types;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Forest.DB;
using System.Linq;
using System.Threading.Tasks;
using DotSpatial.Data;

namespace Teldevex.Heureka.DomainLayer.GIS.SpatialRelations
{
    public class ShapeNeighbour : ILongRunningOperation, IBackgroundOperation
    {

        bool _cancel;
        private DBInfo _dbInfo;
        /// <summary>
        /// Used as a thread-safe set: the byte value is ignored, and TryAdd lets parallel workers
        /// add pairs without locking.
        /// </summary>
        private readonly ConcurrentDictionary<ShapeNeighbourCommonBorder, byte> _listOfNeighbours; // the list to be calculated 
        private IEnumerable<Guid> _tUnits;
        /// <summary>
        /// Static, so it is shared by all instances, and each constructor call replaces the
        /// polygons the others see.
        /// </summary>
        private static IDictionary<Guid, DotSpatial.Data.IFeature> _dictOfPolygons;
        public ShapeNeighbour(DBInfo dbInfo, IEnumerable<Guid> tuGuids)
        {
            _dbInfo = dbInfo;
            _tUnits = tuGuids;
            _listOfNeighbours = new ConcurrentDictionary<ShapeNeighbourCommonBorder, byte>();
            _dictOfPolygons = ShapeReader.GetPolygons(dbInfo, _tUnits);
        }

        public ShapeNeighbour(DBInfo dbInfo, IEnumerable<TreatmentUnit> tuColl)
        {
            _dbInfo = dbInfo;
            _tUnits = tuColl.Select(tu => tu.TreatmentUnitGuid).ToList();
            _listOfNeighbours = new ConcurrentDictionary<ShapeNeighbourCommonBorder, byte>();
            _dictOfPolygons = ShapeReader.GetPolygons(dbInfo, _tUnits);
        }

        /// <summary>
        /// The two stages are pair calculation and database writing, matching the two StatusChanged
        /// calls in UpdateArea.
        /// </summary>
        public int NumberOfBigSteps => 2;

        public int NumberOfPolygons => _dictOfPolygons.Count;


        #region IBackgroundOperation Members
        public event EventHandler<StatusEventArgs> StatusChanged;
        #endregion

        #region ILongRunningOperation Members

        public event CancelEventHandler WorkChanged;

        public bool Completed { get; private set; }

        #endregion

        public void DoWork()
        {
            UpdateArea();
        }

        public void UpdateArea()
        {
            // Reset so a run after a cancelled one starts fresh.
            _cancel = false;
            Completed = false;

            //permanent part
            OnStatusChanged("Calculating neighbouring borders",  _dictOfPolygons.Count * (_dictOfPolygons.Count + 1) / 2);

            // False when the user cancelled, so no partial set of pairs is written.
            if (calculateCommonBorder(_dictOfPolygons))
            {
                // One step per found pair, matching the single ProgressChanged call per pair in
                // InsertRecords.
                OnStatusChanged("Writing to database", _listOfNeighbours.Count);
                if (_listOfNeighbours.Count > 0)
                    InsertRecords();
                Completed = true;
            }
            else
                Completed = false;
        }

        private bool calculateCommonBorder(IDictionary<Guid, IFeature> dictOfPolygons)
        {
            // Snapshot to an array so each parallel iteration can index the entries after its own.
            var kvList = dictOfPolygons.ToArray();

            // Iteration i compares entry i with every later entry, so each unordered pair is
            // checked once; 4 polygons give 3+2+1+0 = 6 comparisons.
            Parallel.For(0, kvList.Length, i =>
            {
                //Find TUs with common border and save the result in a List (ListOfNeighbours)
                var f1 = kvList[i];
                for (var j = i + 1; j < kvList.Length; j++)
                {
                    var f2 = kvList[j];
                    var borderLength = CommonBorder.Calculate(f1.Value, f2.Value);
                    // Calculate returns null when there is no intersection or no line or point
                    // part in it, and 0 when the polygons only touch at points, so touching pairs
                    // are stored with length 0.
                    if (borderLength != null && borderLength >= 0)
                        _listOfNeighbours.TryAdd(new ShapeNeighbourCommonBorder(f1.Key, f2.Key, borderLength.Value), (byte) 0);

                    var stop = OnProgressChanged();
                    if (stop)
                    {
                        Completed = false;
                        _cancel = true;
                    }

                    // The break only ends this worker's loop; other workers see the flag after
                    // their current pair.
                    if (_cancel)
                        break;
                }
            });

            Completed = !_cancel;
            return !_cancel;
        }

        private void OnStatusChanged(string newStatus, int steps)
        {
            if (StatusChanged != null)
                StatusChanged(this, new StatusEventArgs(newStatus, steps));
        }

        private bool OnProgressChanged()
        {
            var e = new CancelEventArgs();
            if (ProgressChanged != null)
                ProgressChanged(this, e);
            return e.Cancel;
        }

        private void InsertRecords()
        {
            IDbTransaction dbTrans = null;
            var db = DBFactory.GetDB(_dbInfo);
            try
            {
                db.Open();
                dbTrans = db.BeginTransaction(IsolationLevel.ReadCommitted);

                var ds = new dsForest();
                ds.Tables["TreatmentUnitNeighbour"].Constraints.Remove(ds.Tables["TreatmentUnitNeighbour"].Constraints[1].ToString());
                var treatmentUnitNeighbourAdapter = db.BuildDbAdapter(dbTrans, "SELECT * FROM TreatmentUnitNeighbour");
                // Loading the existing rows lets updateOrInsert overwrite a stored pair instead of
                // adding a second row.
                treatmentUnitNeighbourAdapter.Fill(ds);
                foreach (var o in _listOfNeighbours.Keys)
                {
                    // Each pair is written as A→B and B→A with the same length, so a lookup from
                    // either unit finds it.
                    updateOrInsert(ds, o.TreatmentUnit, o.TreatmentUnitNeighbour, o.CommonBorder);
                    updateOrInsert(ds, o.TreatmentUnitNeighbour, o.TreatmentUnit, o.CommonBorder);

                    var stop = OnProgressChanged(); //step
                    // Throwing routes into the catch, which rolls back the transaction, so a
                    // cancelled write leaves the table unchanged.
                    if (stop)
                        throw new Exception("Cancelled by user");
                }
                treatmentUnitNeighbourAdapter.Update(ds);
                dbTrans.Commit();
                db.Close();
            }
            catch (Exception)
            {
                if (dbTrans != null)
                    dbTrans.Rollback();
                throw;
            }
            finally
            {
                (db as IDisposable)?.Dispose();
            }
        }

        private static void updateOrInsert(dsForest ds, Guid t1, Guid t2, double border)
        {
            // Looks up the ordered pair in the filled table; only the first match is updated.
            var dr = ds.TreatmentUnitNeighbour.Select("TreatmentUnitGUID = '" + t1 + "' AND TreatmentUnitNeighbourGUID = '" + t2 + "'");
            dsForest.TreatmentUnitNeighbourRow row;
            if (dr.Length == 0)
            {
                row = ds.TreatmentUnitNeighbour.NewTreatmentUnitNeighbourRow();
                row.TreatmentUnitGUID = t1;
                row.TreatmentUnitNeighbourGUID = t2;
            }
            else
                row = (dsForest.TreatmentUnitNeighbourRow)dr[0];
            // Calculate already rounds up to whole meters, so Ceiling leaves those values
            // unchanged.
            row.CommonBorderLength = (int)Math.Ceiling(border);
            if (dr.Length == 0)
                ds.TreatmentUnitNeighbour.Rows.Add(row);
        }

        public event CancelEventHandler ProgressChanged;

        /// <summary>
        /// Counts unordered pairs, so the table gets twice this many rows.
        /// </summary>
        public int FoundNeighbours()
        {
            return _listOfNeighbours.Count;
        }

    }
}
