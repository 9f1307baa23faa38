/*
 * Shared part of the height models that work per tree from data common to the prediction unit.
 * GetTreeHeight returns the model height of a tree; the initial source says whether the initial
 * heights of the data are kept (FromDatabase) or replaced by the function, and the site index
 * factor scales the site index the model reads.
 */
using Teldevex.Heureka.BaseLayer.PluginHandling;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ProductionModel
{
    public abstract class TreeHeightBase : ITreeHeight
    {
        protected TreeHeightBase(InitialSource initialSource, double siteIndexFactor)
        {
            InitialSource = initialSource;
            SiteIndexFactor = siteIndexFactor;
        }

        public InitialSource InitialSource { get; }

        protected double SiteIndexFactor { get; }

        public abstract string Name { get; }

        protected internal abstract double calculateTreeHeight(Tree tree);

        protected internal abstract void getCommonData(PredictionUnit pUnit);

        public void SetupForPredictionUnit(PredictionUnit p)
        {
            getCommonData(p);
        }

        public double GetTreeHeight(Tree t, double periodLength = 5.0)
        {
            return calculateTreeHeight(t);
        }
    }
}
