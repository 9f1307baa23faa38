/*
 * Turns a treatment unit's tree records into individual trees with coordinates for the stand view.
 * A record stands for many stems, so each one is expanded into a number of copies. Any tree
 * without a usable position gets a random point inside the stand polygon, away from trees already
 * placed in a StandRaster. Distance checks use the raster's cells to look only at nearby trees. A
 * single Random shared by all methods supplies the positions.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;

using DotSpatial.Data;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.StandVis.Visual;
using NetTopologySuite.Geometries;


namespace Teldevex.Heureka.DomainLayer.StandVis.Spatial
{
    public class TreatmentUnitTreePlacer
    {
        /// <summary>
        /// Merges every prediction unit of filledUnit into one unit and replaces the unit's list
        /// with it. It then gives every tree that has no position a random one. The returned unit
        /// is the one left in filledUnit.
        /// </summary>
        public static PredictionUnit placeTreesInSingleUnit(TreatmentUnit filledUnit, IFeature poly, BaseLayer.UICommands.IProgressReporter progressReporter, double smallestDistanceBetweenTrees, StandRaster raster)
        {
            if (progressReporter != null)
                progressReporter.Message("Creating Visual Trees...");
            Random rnd = new Random();
            PredictionUnit pu;
            if (filledUnit.PredictionUnits.Count > 0)
            {
                // The first unit's settings are copied without its trees. When the unit is empty,
                // a new unit is created with the constructor argument 20.
                pu = filledUnit.PredictionUnits[0].CloneNoTrees();
            }
            else
            {
                pu = new PredictionUnit(20, filledUnit);
            }

            pu.Trees.BeginInit();
            pu.AssignWeight(1.0);
            // The area is multiplied by 10000 to give square metres, which means Area is in
            // hectares.
            pu.PlotArea=filledUnit.Area*10000;  //in m2
            foreach (PredictionUnit predictionUnit in filledUnit.PredictionUnits)
            {
                foreach (Tree tree in predictionUnit.Trees)
                {
                    // Example: Area 2, Stems 150, expansion factor 1 and 3 prediction units give 2
                    // * 150 * 1 / 3 = 100, and that value is passed to getRandomRound to get the
                    // count.
                    int n = RandomRound.getRandomRound(filledUnit.Area * tree.Stems * predictionUnit.TreeExpansionFactor / filledUnit.PredictionUnits.Count, rnd);
                    for (int j = 0; j < n; j++)
                    {
                        Tree newT = tree.Clone(pu);
                        if (j > 0)
                        {
                            // Only the first copy keeps the original coordinates. The later copies
                            // are set to (0, 0), which the placement loop treats as unplaced, so
                            // each copy gets its own random spot.
                            newT.GPSEast = 0;
                            newT.GPSNorth = 0;
                        }
                        pu.Trees.Add(newT);
                    }
                }
            }
            pu.Trees.EndInit();

            // After this line the unit holds only pu, so the placement loop below runs once.
            filledUnit.PredictionUnits.Clear();
            filledUnit.PredictionUnits.Add(pu);
            bool reportProgress = false;
            // A progress bar is shown only for more than 500 trees, with Count / 100 steps.
            if (pu.Trees.Count > 500 && progressReporter != null)
            {
                progressReporter.Message("Placing Visual Trees...");
                progressReporter.Start(pu.Trees.Count / 100);
                reportProgress = true;
            }
            int reportNext = 0;
            foreach (PredictionUnit predictionUnit in filledUnit.PredictionUnits)
            {
                

                foreach (Tree tree in predictionUnit.Trees)
                {
                    // A tree counts as unplaced when either coordinate is null or both are below
                    // 0.00001. The small amount subtracted from the spacing keeps trees at exactly
                    // that distance acceptable.
                    if (tree.IsGPSEastNull() || tree.IsGPSNorthNull() || (tree.GPSEast<0.00001 && tree.GPSNorth<0.00001))
                    {
                        PointF p = getRandomTreePosition(poly, smallestDistanceBetweenTrees - 0.0001, raster);
                        tree.GPSEast = p.X;
                        tree.GPSNorth = p.Y;
                    }
                    if (reportProgress)
                    {
                        // The counter has to pass 100 before progress advances, so the bar moves
                        // once every 102 trees.
                        if (reportNext > 100)
                        {
                            progressReporter.IncreaseProgress();
                            reportNext = 0;
                        }
                        else
                            reportNext++;
                    }

                }

                // The before-state and volume totals are updated only after every tree has a
                // position.
                predictionUnit.Trees.UpdateBefore();
                predictionUnit.Trees.UpdateVolumeBefore();
            }
            if (progressReporter != null)
                progressReporter.Stop();
            return pu;
        }

        /// <summary>
        /// Use this one when manually planting when running and trees got same placement if not
        /// </summary>
        public static void placePlantedTrees(TreatmentUnit filledUnit,IFeature poly, double smallestDistanceBetweenTrees, StandRaster raster)
        {
            // Any exception from the expansion or placement is shown in an error message box and
            // is not rethrown, so the caller continues as if the call returned normally.
            try
            {
                Random rnd = new Random();

                // This method changes the trees of the existing first unit and does not make a new
                // one.
                PredictionUnit pu = filledUnit.PredictionUnits[0];
                pu.Trees.BeginInit();

                foreach (PredictionUnit predictionUnit in filledUnit.PredictionUnits)
                {
                    // Removed trees and planted saplings are expanded. Their count uses the stems
                    // of the next period, CurrentPeriod + 1, with the same formula as
                    // placeTreesInSingleUnit.
                    foreach (Tree tree in new List<Tree>(predictionUnit.Trees)) //new list prevents exception in following foreach
                    {
                        if ((tree.TreeCategoryResidual & TreeCategoryType.RemovedTree) > 0 || tree.IsTypeOf(TreeType.PlantedSapling))
                        {
                            // When the count comes out as 0, the tree is removed and nothing
                            // replaces it.
                            int n = RandomRound.getRandomRound(filledUnit.Area * tree.StemsArray[filledUnit.CurrentPeriod + 1] * predictionUnit.TreeExpansionFactor / filledUnit.PredictionUnits.Count, rnd);
                            predictionUnit.Trees.Remove(tree);
                            for (int j = 0; j < n; j++)
                            {
                                // The original tree object is reused as the first copy. It is
                                // added back to the first unit even if it came from another unit,
                                // and further copies are clones owned by that unit.
                                Tree newT = j == 0 ? tree : tree.Clone(pu);
                                pu.Trees.Add(newT);
                            }
                        }
                    }
                }

                // set trees at a random position if they have null position.
                pu.Trees.EndInit();
                foreach (PredictionUnit predictionUnit in filledUnit.PredictionUnits)
                {
                    // Only waiting trees and waiting saplings are given positions here. Trees
                    // outside those groups keep the coordinates they already have.
                    foreach (Tree tree in predictionUnit.Trees.WaitingTreesAndWaitingSaplings)
                    {
                        if (tree.IsGPSEastNull() || tree.IsGPSNorthNull()|| (tree.GPSEast<0.00001 && tree.GPSNorth<0.00001))
                        {
                            PointF p = getRandomTreePosition(poly, smallestDistanceBetweenTrees - 0.0001, raster);
                            tree.GPSEast = p.X;
                            tree.GPSNorth = p.Y;
                        }
                    }
                    predictionUnit.Trees.UpdateAfter();
                    predictionUnit.Trees.UpdateVolumeAfter();
                }
            }
            catch (Exception ea)
            {
                MessageBox.Show(ea.Message, "Operation failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// The search stops at the first tree found within maxDistance. If no tree is that close,
        /// it returns Double.MaxValue even when trees lie farther away, so callers can only test
        /// whether the result is greater than maxDistance.
        /// </summary>
        static double getDistanceToClosestTree(PointF p, double maxDistance, StandRaster raster)
        {
            double minimumDistance = Double.MaxValue;

            foreach (Cell cell in GetNeighborhoodCells(p, maxDistance, raster))
                foreach (VisualTree t in cell.Trees)
                {
                    double d = distanceBetween(p, t);
                    if (d < minimumDistance)
                    {
                        minimumDistance = d;
                        //break early, because we already know that there exists a tree within maxDistance.
                        if (minimumDistance <= maxDistance)
                            return minimumDistance;
                    }
                }

            return Double.MaxValue;
        }

        //creates a list of all cells within maxDistance
        public static List<Cell> GetNeighborhoodCells(PointF p, double maxDistance, StandRaster raster)
        {
            Cell c = raster.GetCell(p);
            // Example: maxDistance 3.2 and CellSize 2. Convert.ToInt32 rounds 3.2 to 3, integer
            // division gives 3 / 2 = 1, and adding 1 gives 2. That covers a 5 by 5 block of cells,
            // cut off at the raster edges.
            int maxDistanceToCell = Convert.ToInt32(maxDistance) / raster.CellSize + 1;
            int minRow = Math.Max(0, c.Row - maxDistanceToCell);
            int maxRow = Math.Min(raster.Rows - 1, c.Row + maxDistanceToCell);
            int minCol = Math.Max(0, c.Column - maxDistanceToCell);
            int maxCol = Math.Min(raster.Columns - 1, c.Column + maxDistanceToCell);

            List<Cell> cells = new List<Cell>();
            // The point's own cell comes first, so the closest trees are checked earliest. The
            // loop skips that cell so it is not listed twice.
            cells.Add(c);

            for (int r = minRow; r <= maxRow; r++)
                for (int col = minCol; col <= maxCol; col++)
                    if (!(col == c.Column && r == c.Row))
                        cells.Add(raster[r, col]);

            return cells;
        }

        static double distanceBetween(Tree t1, Tree t2)
        {
            // Returns -1 when any coordinate is null, so a result below 0 means the distance is
            // unknown.
            if (t1.IsGPSEastNull() || t1.IsGPSNorthNull() || t2.IsGPSEastNull() || t2.IsGPSNorthNull())
                return -1;

            return Math.Sqrt(Math.Pow(t1.GPSEast - t2.GPSEast, 2) + Math.Pow(t1.GPSNorth - t2.GPSNorth, 2));
        }

        static double distanceBetween(PointF p, VisualTree t)
        {
            return Math.Sqrt(Math.Pow(t.X - p.X, 2) + Math.Pow(t.Y - p.Y, 2));
        }

        static double distanceBetween(PointF p1, PointF p2)
        {
            return Math.Sqrt(Math.Pow(p1.X - p2.X, 2) + Math.Pow(p1.Y - p2.Y, 2));
        }

        /// <summary>
        /// Points are drawn relative to the envelope's lower left corner and tested against
        /// VisualForestManager.CurrentPolygon. The spacing test uses those same relative
        /// coordinates in the raster. Just before returning, Y is flipped so (0, 0) is at the top
        /// left.
        /// </summary>
        public static PointF getRandomTreePosition(IFeature poly,double dist,StandRaster raster)
        {
            if (random == null)
                random = new Random();
            // radomize picture of forestpicture where to put
            double minimumX = poly.Geometry.EnvelopeInternal.MinX;
            double minimumY = poly.Geometry.EnvelopeInternal.MinY;
            PointF p = new PointF(0f, 0f);
            for (int i = 0; i < 100; i++)
            {
                PointF fp = new PointF((float)(random.NextDouble() * poly.Geometry.EnvelopeInternal.Width), (float)(random.NextDouble() * poly.Geometry.EnvelopeInternal.Height));
                // The first draw is kept as the fallback, so a point is returned even when no draw
                // lands inside the polygon.
                if (i == 0)
                    p = fp;
                NetTopologySuite.Geometries.Point dp = new NetTopologySuite.Geometries.Point(minimumX + fp.X, minimumY + fp.Y);
                //check that the generated point is within the "Stand" or "area" polygon
                if (VisualForestManager.CurrentPolygon.Geometry.Contains(dp))
                {
                    p = fp;
                    i+=10;
                    if (getDistanceToClosestTree(p, dist,raster) > dist)
                        break;
                }
            }
            //this translates the point from the default respresentation , (0,0) in the lower left corner, to the representation,
            //used in the terrain soft where (0, 0) is at the top left.
            p = new PointF(p.X, (float)poly.Geometry.EnvelopeInternal.Height - p.Y);
            return p;
        }

        /// <summary>
        /// Draws points until one lies inside the polygon and away from other trees. After 100
        /// tries the envelope centre is returned. The point is drawn directly in the flipped
        /// representation, with (0, 0) at the top left of the envelope.
        /// </summary>
        public static PointF getRandomIngrowthTreePosition(IFeature poly, double dist, StandRaster raster)
        {
            if (random == null)
                random = new Random();
            // radomize picture of forestpicture where to put
            double minimumX = poly.Geometry.EnvelopeInternal.MinX;
            double maximumY = poly.Geometry.EnvelopeInternal.MaxY;

            PointF p = new PointF(0f, 0f);

            int currenRestartCounter = 0;
            do
            {
                currenRestartCounter++;
                if (currenRestartCounter > 100)
                {
                    return new PointF((float)(poly.Geometry.EnvelopeInternal.Width / 2.0), (float)(poly.Geometry.EnvelopeInternal.Height / 2.0));
                }
                p = new PointF((float)(random.NextDouble() * poly.Geometry.EnvelopeInternal.Width), (float)(random.NextDouble() * poly.Geometry.EnvelopeInternal.Height));
            } while (!VisualForestManager.CurrentPolygon.IsPointInside(new BaseLayer.Geometry2d.PointD(minimumX + p.X, maximumY - p.Y)) || getDistanceToClosestTree(p, dist, raster) <= dist);

            return p;
        }
        /// <summary>
        /// Both position methods share this generator, created on first use, so calls made in quick
        /// succession continue one random sequence rather than each starting a new one.
        /// </summary>
        static Random random = null;
    }
}
