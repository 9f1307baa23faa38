/*
 * Builds a new polygon feature set in which each source feature with an NCproportion value is
 * split into a remaining part and a conservation patch. Features are processed in parallel with
 * CreatePatch, which modifies each source feature's geometry, and the remainder and patch
 * geometries are collected in a ConcurrentBag. The results are then copied into a new feature set
 * that uses the source projection and has StandId and IsPatch columns. Returns null when the
 * source has no NCproportion column.
 */
using System;
using System.Collections.Concurrent;
using System.Data;
using System.Threading.Tasks;
using DotSpatial.Data;

namespace Teldevex.Heureka.DomainLayer.GIS.SpatialRelations
{
	public class NcPatchesCalculator
	{
		public NcPatchesCalculator(
		    IFeatureSet sourceFeatureSet)
		{
			_sourceFeatureSet = sourceFeatureSet;
		}

		private readonly IFeatureSet _sourceFeatureSet;
		
		

		public IFeatureSet CreateNewFeatureSet()
		{

			if (!_sourceFeatureSet.DataTable.Columns.Contains("NCproportion"))
				return null;
			ConcurrentBag<tempFeature> newFeatures = new ConcurrentBag<tempFeature>();
			Parallel.ForEach(_sourceFeatureSet.Features, (feature) =>
			{
				try
				{
					// The cast requires a boxed double; a DBNull or any other type throws, and the
					// exception is rethrown as an ApplicationException that carries only the
					// message.
					var nc = (double) feature.DataRow["NCproportion"];
					var newFeature = feature.CreatePatch(nc);
					// Features for which CreatePatch returns null produce no output, not even
					// their original geometry.
					if (newFeature != null)
					{
						// Read after CreatePatch has run, so this is the remainder left outside
						// the patch.
						newFeatures.Add(new tempFeature(false, feature.Geometry));
						newFeatures.Add(new tempFeature(true, newFeature.Geometry));
					}
				}
				catch (Exception e)
				{
					/* Throwing it out of the task causes trouble */
					throw new ApplicationException(e.Message);
				}
					
			});

			FeatureSet retval = new FeatureSet
			{
				Projection = _sourceFeatureSet.Projection,
				FeatureType = FeatureType.Polygon,

				DataTable = new DataTable()
			};
			retval.DataTable.Columns.Add("StandId", typeof(string));
			retval.DataTable.Columns.Add("IsPatch", typeof(int));
			// A ConcurrentBag has no defined order, so a stand's remainder and patch are not
			// necessarily next to each other and do not follow the source order.
			foreach (var tempFeature in newFeatures)
			{
				var newFeature = new Feature(tempFeature.Geometry);
				retval.Features.Add(newFeature);
				// StandId is built from the new feature's Fid, not from the source stand; for
				// example, Fid 3 gives "3_NC".
				newFeature.DataRow["StandId"] = $"{newFeature.Fid}_NC";
				newFeature.DataRow["IsPatch"] = tempFeature.IsPatch ? 1 : 0;
			}

			return retval;
		}

		private class tempFeature
		{
			public bool IsPatch { get; }
			public NetTopologySuite.Geometries.Geometry Geometry { get; }

			public tempFeature(bool isPatch, NetTopologySuite.Geometries.Geometry geom)
			{
				Geometry = geom;
				IsPatch = isPatch;
			}
		}
	}
}
