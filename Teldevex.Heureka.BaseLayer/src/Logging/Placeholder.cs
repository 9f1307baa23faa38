// The namespace that 005 GIS2/HeurekaMap.cs, ResultHandling/CustomizableGraphCalculator.cs and the
// 019 solvers name in a using line, taking nothing from it: it holds no class of the program.
namespace Teldevex.Heureka.BaseLayer.Logging { internal static class Namespace { } }
