/*
 * Abstract base for chart views of an InitialState. Subclasses supply a Windows Forms control,
 * accept a new state, and return a serialization string of the kind the second constructor
 * accepts.
 */
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.InitialStateHandling;

public abstract class InitialStateChart
{
    public abstract Control GetChartControl();
    public abstract void SetInitialState(InitialState state);

    public abstract string GetSerializationData();

    protected InitialStateChart(InitialState state)
    {
        
    }

    protected InitialStateChart(InitialState state, string? serializationData = null)
    {
        
    }
}
