// The namespace that the domain layer's GIS2/HeurekaMap.cs, ResultHandling/CustomizableGraphCalculator.cs
// and the LP model management part's solvers name in a using line, taking nothing from it: it holds no class of the program.
namespace Teldevex.Heureka.BaseLayer.Logging { internal static class Namespace { } }
