/*
 * Carries a species together with the class control it was dragged out of, so a drop target can
 * tell where the species came from. Both values are set once by the constructor and only read
 * afterwards.
 */
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.Forest.SpeciesClass;

/// <summary>
/// Class for dragging species class object between two controls
/// </summary>
internal class DraggedSpeciesClass
{
    /// <summary>
    /// The source control is kept exactly as given; the constructor does not check it for null.
    /// </summary>
    private SpeciesClassControl _from;
    private SpeciesGroupCode _species;
    
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="from">the origin control</param>
    /// <param name="species">the species class</param>
    public DraggedSpeciesClass(SpeciesClassControl from, SpeciesGroupCode species)
    { 
        _from = from;
        _species = species;
    }
    
    /// <summary>
    /// Gets the origin of the dragged class
    /// </summary>
    public SpeciesClassControl From { get { return _from; } }
    
    /// <summary>
    /// Gets the dragged species class
    /// </summary>
    public SpeciesGroupCode Species { get { return _species; } }
}
