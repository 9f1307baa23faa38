/*
 * Holds the parameters of one thinning: residue extraction, a year offset, an optional intensity
 * and minimum diameter, a strip-road basal area and optional classes per species group. Intensity
 * and minimum diameter can be fixed at construction. When left unset, they are taken from the
 * configuration and thinning guide passed to Update, so Update must run before those getters are
 * read. Update also passes the guide to every class, and a guide-based class then replaces its
 * intensity.
 */
using System;
using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning;
using System.Collections;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel
{
	public class ThinningSpecification
	{
		private bool _extractHarvestResidues;
		private double _yearOffset;
		/// <summary>
		/// Null means the intensity comes from the thinning guide when it is read.
		/// </summary>
		private double? _intensity;
		/// <summary>
		/// Null means the configuration's MinDiameterThinning is used.
		/// </summary>
		private double? _minDiameter;

        private TreatmentModelControlTable _configuration;
        private IThinningGuide _thinningGuide;

        private List<ThinningClassSpecification> _classes;
        /// <summary>
        /// Null means no strip-road basal area was given, which HasTreesInStripRoad tells apart
        /// from a given 0.
        /// </summary>
        private double? _stripRoadBasalArea;
        
		private bool _useGuide;

        /// <summary>
        /// Leaves the intensity unset, so reading Intensity needs Update first.
        /// </summary>
        public ThinningSpecification(bool extractHarvestResidues, double minDiameter)
		{
			_classes = new List<ThinningSpecification.ThinningClassSpecification>();
			
			_yearOffset = 0;
			_extractHarvestResidues = extractHarvestResidues;
			_minDiameter = minDiameter;
		}

		public ThinningSpecification(double intensity, bool extractHarvestResidues, double minDiameter) : this(intensity, extractHarvestResidues, minDiameter, false)
		{
		}

		public ThinningSpecification(double intensity, bool extractHarvestResidues, double minDiameter, bool useGuide)
		{
			_classes = new List<ThinningSpecification.ThinningClassSpecification>();
			
			_yearOffset = 0;
			_extractHarvestResidues = extractHarvestResidues;
			_minDiameter = minDiameter;
			// Clamped to [0, 1], so 1.4 is stored as 1 and any negative value as 0.
			_intensity = HMath.MinMax(0, intensity, 1);
			_useGuide = useGuide;
		}

		/// <summary>
		/// Rejects zero or negative intensity but does not clamp it. The minimum diameter stays
		/// unset and comes from the configuration.
		/// </summary>
		public ThinningSpecification(double intensity, double yearOffset, bool extractHarvestResidues)
		{
			if (intensity <= 0)
			{
				throw new ArgumentOutOfRangeException("Thinning intensity cannot be zero or less than zero");
			}

			_classes = new List<ThinningSpecification.ThinningClassSpecification>();
			_intensity = intensity;
			_yearOffset = yearOffset;
			_extractHarvestResidues = extractHarvestResidues;
		}
		
		public ThinningSpecification(double intensity, bool extractHarvestResidues) : this(intensity, 0, extractHarvestResidues)
		{
		}
		
		/// <summary>
		/// Update values that may not have been initialized at the construction. This method is not meant to be used, it is intended for internal use only.
		/// </summary>
		/// <param name="configuration">Configuration for the disturbance that this thinning belongs to</param>
		/// <param name="thinningGuide">The thinning guide calculator</param>
		public void Update(TreatmentModelControlTable configuration, IThinningGuide thinningGuide)
		{
			_configuration = configuration;
			_thinningGuide = thinningGuide;
			// Classes added after this call keep their own intensity until Update runs again.
			foreach (ThinningClassSpecification cl in _classes)
			{
				cl.Update(configuration, thinningGuide);
			}
		}

        public bool ExtractHarvestResidues
		{
			get { return _extractHarvestResidues; }
		}

		public double YearOffset
		{
			get { return _yearOffset; }
		}

		public double Intensity
		{
			get 
			{
				if (_intensity.HasValue)
				{
					return _intensity.Value;
				}

				if (_configuration == null)
				{
					throw new InvalidOperationException("Thinning specification has not been updated with the treatment model configuration");
				}

				// The guide's intensity is capped at the configuration's maximum; for example, 0.4
				// with a maximum of 0.3 gives 0.3.
				return HMath.MinMax(0, _thinningGuide.ThinningIntensity, _configuration.MaxThinningIntensity);
			}
			set
			{
				// A value set here replaces the guide from then on.
				_intensity = value;
			}
		}

		public double MinDiameter
		{
			get
			{
				if (_minDiameter.HasValue)
				{
					return _minDiameter.Value;
				}

				if (_configuration == null)
				{
					throw new InvalidOperationException("Thinning specification has not been updated with the treatment model configuration");
				}
				
				return _configuration.MinDiameterThinning;
			}
		}

		public bool UseClasses
		{
			get { return _classes.Count > 0; }
		}

		public IList<ThinningClassSpecification> GetClasses()
		{
			return _classes;
		}

		public double StripRoadBasalArea
		{
			// Returns 0 when never set.
			get {return _stripRoadBasalArea.GetValueOrDefault(); }
			set { _stripRoadBasalArea = value; }
		}

		public bool UseGuide
		{
			get { return _useGuide; }
			set { _useGuide = value; }
		}

		public bool HasTreesInStripRoad()
		{
			return _stripRoadBasalArea != null;
		}

		/// <summary>
		/// Throws if any species already belongs to another class or if no species is given, and
		/// then nothing is added.
		/// </summary>
		public void AddClassSpecification(double intensity, double form, bool useTemplate, params SpeciesGroupCode[] specises)
		{
			//Make sure that all species are unique
			foreach (SpeciesGroupCode code in specises)
			{
				foreach (ThinningClassSpecification cl in _classes)
				{
					if (cl.GetSpecises().Contains(code))
					{
						throw new ArgumentException("One or more of the species defined for the class is already used in another class");
					}
				}
			}

			//At least one specis must be defined for the class
			if (specises.Length == 0)
			{
				throw new ArgumentException("At least one species must be defined for the class");
			}

			_classes.Add(new ThinningClassSpecification(intensity, form, useTemplate, specises));
		}

		public class ThinningClassSpecification
		{
			private SpeciesGroupCode[] _species;
			private double _intensity;
			private double _form;
            private bool _useGuide;

			public double Intensity
			{
				get {return _intensity;}
			}

			public double Form
			{
				get { return _form; }
			}

			public bool UseGuide
			{
				get { return _useGuide; }
			}

			public IList<SpeciesGroupCode> GetSpecises()
			{
				return _species;
			}

			/// <summary>
			/// Intensity must be positive even for a guide-based class, whose intensity Update
			/// later replaces.
			/// </summary>
			internal ThinningClassSpecification(double intensity, double form, bool useGuide, params SpeciesGroupCode[] species)
			{
				if (intensity <= 0)
				{
					throw new ArgumentOutOfRangeException("Thinning intensity cannot be zero or less than zero");
				}

				_intensity = intensity;
				_form = form;
                _useGuide = useGuide;
				_species = species;
			}

			/// <summary>
			/// Only guide-based classes change here. A negative guide intensity throws; otherwise
			/// it is capped at the configuration's maximum.
			/// </summary>
			internal void Update(TreatmentModelControlTable configuration, IThinningGuide thinningGuide)
			{
				//Check if the class is based on a guide, and if so make sure that the thinning intensity is not above the max level
				if (_useGuide)
				{
					if (thinningGuide.ThinningIntensity < 0)
					{
						throw new ArgumentOutOfRangeException("Thinning intensity cannot be less than zero");
					}

					_intensity = HMath.MinMax(0, thinningGuide.ThinningIntensity, configuration.MaxThinningIntensity);
				}
			}
		}
	}
}
