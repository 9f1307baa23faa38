/*
 * Shared part of the height models that work per tree from data common to the prediction unit.
 * GetTreeHeight returns the model height of a tree; the initial source says whether the initial
 * heights of the data are kept (FromDatabase: after growth too, as the measured tree's ratio to the
 * model) or replaced by the function, and the site index factor scales the site index the model reads.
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

        protected internal abstract double calculateTreeHeight(SpeciesGroupCode speciesGroup, double diameter, double age);

        protected internal abstract void getCommonData(PredictionUnit pUnit);

        public void SetupForPredictionUnit(PredictionUnit p)
        {
            getCommonData(p);
        }

        public double GetTreeHeight(Tree t, double periodLength = 5.0)
        {
            double height = calculateTreeHeight(t);
            // A height measured in period 0 (kept, FromDatabase) carries on: the tree keeps its
            // measured height's ratio to the model's height of the tree as it was measured.
            if (InitialSource == InitialSource.FromDatabase && t.PredictionUnit.TreatmentUnit.CurrentPeriod > 0 &&
                !t.IsInitialHeightNull() && t.InitialHeight > 0f && t.DiameterArray[0] > 0f)
            {
                height *= t.InitialHeight / calculateTreeHeight(t.SpeciesGroup, t.DiameterArray[0], t.AgeBHArray[0]);
            }
            return height;
        }
    }
}
