/*
 * Finds, for each of the given treatment units, the other units whose stand polygons come within
 * the radius of its own polygon, and stores each pair in the forest database's StandNeighbourhood
 * table (TreatmentUnitGUID, TreatmentUnitInRadiusGUID, Area) with the area in hectares of the
 * neighbour's polygon that lies within the radius. Pairs stored before for these units are
 * replaced. Written from StandNeighbourhoodCommand, which runs it behind a ProgressForm, and from
 * the reader of that table in the optimization models' StandNeighbourhoodParameter, which matches
 * the GUIDs as text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using NetTopologySuite.Geometries;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.GIS.SpatialRelations
{
    public class StandNeighbourhood : ILongRunningOperation
    {
        private readonly DBInfo _dbInfo;
        private readonly double _radius;
        private readonly Dictionary<Guid, Geometry> _polygons;
        private readonly List<Tuple<Guid, Guid, double>> _neighbours = new List<Tuple<Guid, Guid, double>>();

        public StandNeighbourhood(DBInfo dbInfo, IEnumerable<TreatmentUnit> treatmentUnits, int radius)
        {
            _dbInfo = dbInfo;
            _radius = radius;
            _polygons = ReadPolygons(dbInfo, treatmentUnits);
        }

        /// <summary>
        /// The stand polygons of the given units in the forest database, read 100 units at a time; a
        /// unit without a polygon is left out. AdjacenciesCalculator reads its polygons here too.
        /// </summary>
        internal static Dictionary<Guid, Geometry> ReadPolygons(DBInfo dbInfo, IEnumerable<TreatmentUnit> treatmentUnits)
        {
            var polygons = new Dictionary<Guid, Geometry>();
            using (var context = dbInfo.CreateForestContext())
            {
                foreach (var chunk in Splitter.Split(treatmentUnits.Select(tu => tu.TreatmentUnitGuid), 100))
                {
                    foreach (var polygon in context.GIS_Polygons.Where(p => chunk.Contains(p.TreatmentUnitGuid)).AsNoTracking().ToList())
                    {
                        if (polygon.Shape != null)
                            polygons[polygon.TreatmentUnitGuid] = polygon.Shape;
                    }
                }
            }
            return polygons;
        }

        /// <summary>
        /// One step per stand polygon; StandNeighbourhoodCommand skips the progress dialog when
        /// there is none.
        /// </summary>
        public int NumberOfBigSteps => _polygons.Count;

        public bool Completed { get; private set; }

        public event EventHandler<StatusEventArgs> StatusChanged;

        public event CancelEventHandler ProgressChanged;

        public event CancelEventHandler WorkChanged;

        public void DoWork()
        {
            Completed = false;
            _neighbours.Clear();
            OnStatusChanged("Finding stands within " + _radius + " m", _polygons.Count);
            foreach (var stand in _polygons)
            {
                var zone = stand.Value.Buffer(_radius);
                foreach (var other in _polygons)
                {
                    if (other.Key == stand.Key || !zone.EnvelopeInternal.Intersects(other.Value.EnvelopeInternal) || !zone.Intersects(other.Value))
                        continue;
                    _neighbours.Add(Tuple.Create(stand.Key, other.Key, zone.Intersection(other.Value).Area / 10000));
                }
                if (OnProgressChanged())
                    return;
            }
            OnStatusChanged("Writing to database", 1);
            insertRecords();
            Completed = true;
        }

        private void insertRecords()
        {
            using (var context = _dbInfo.CreateForestContext())
            using (var transaction = context.Database.BeginTransaction())
            {
                foreach (var treatmentUnitGuid in _polygons.Keys)
                    context.Database.ExecuteSqlRaw("DELETE FROM StandNeighbourhood WHERE TreatmentUnitGUID = {0}", treatmentUnitGuid);
                foreach (var pair in _neighbours)
                    context.Database.ExecuteSqlRaw("INSERT INTO StandNeighbourhood (TreatmentUnitGUID, TreatmentUnitInRadiusGUID, Area) VALUES ({0}, {1}, {2})",
                        pair.Item1, pair.Item2, pair.Item3);
                transaction.Commit();
            }
        }

        private void OnStatusChanged(string newStatus, int steps)
        {
            StatusChanged?.Invoke(this, new StatusEventArgs(newStatus, steps));
        }

        private bool OnProgressChanged()
        {
            var e = new CancelEventArgs();
            ProgressChanged?.Invoke(this, e);
            return e.Cancel;
        }
    }
}
