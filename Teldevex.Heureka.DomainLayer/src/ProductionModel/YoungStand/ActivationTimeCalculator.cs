namespace Teldevex.Heureka.DomainLayer.ProductionModel.YoungStand
{
    /// <summary>
    ///  Director class to compute the Activation time 
    /// </summary>
    class ActivationTimeCalculator
    {
    }
}
