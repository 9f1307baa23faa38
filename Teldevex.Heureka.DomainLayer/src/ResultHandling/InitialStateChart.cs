using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using System.Xml.Serialization;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using ZedGraph;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
    /// <summary>
    /// Derived charts produce the control shown, accept a new initial state and return a string
    /// that can be stored and used to rebuild them.
    /// </summary>
    public abstract class InitialStateChart
    {
        /// <summary>
        /// De two overloaded methods below is a compilers way out. In reality the parameter InitialState state have to be part of the 
        /// constructor of any derived InitialStateChart. The contstructors parameters is left optional to simplify the serialization.
        /// </summary>
        /// <param name="state"></param>
        /// <param name="serializationData"></param>
        protected InitialStateChart(InitialState state, string serializationData = null)
        {
        }

        /// <summary>
        /// Both constructors ignore their arguments; a derived chart must keep the state itself,
        /// for example through SetInitialState.
        /// </summary>
        protected InitialStateChart(InitialState state)
        {
        }


        public abstract Control GetChartControl();

        public abstract void SetInitialState(InitialState state);

        public abstract string GetSerializationData();
    }
}
