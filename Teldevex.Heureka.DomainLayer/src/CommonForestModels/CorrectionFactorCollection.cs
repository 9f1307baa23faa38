using System;
using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.CommonForestModels;

/// <summary>
/// Class holding correction factors for individual species.
/// </summary>
public record CorrectionFactorCollection(
    Dictionary<Guid, CorrectionFactorDictionary> TreeCorrectionFactors,
    Dictionary<Guid, CorrectionFactorDictionary> OverstoreyCorrectionFactors,
    Dictionary<Guid, CorrectionFactorDictionary> RetentionCorrectionFactors);
