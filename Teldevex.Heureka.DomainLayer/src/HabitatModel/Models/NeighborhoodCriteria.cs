/*
 * Serializable, unvalidated settings for a neighborhood check: a radius, area thresholds as a
 * value and a percent, an area and an enable flag.
 */
using System;

namespace Teldevex.Heureka.DomainLayer.HabitatModel.Models
{
	[Serializable]
	public class NeighborhoodCriteria
	{
		public double Radius { get; set; }

		public double MinimumArea { get; set; }
        
        public double MinimumAreaPercent { get; set; }
        
		public double Area { get; set; }

		public Boolean Enabled { get; set; }
	}
}
