using System;
using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelWizard
{
    public static class WizardModelItemDefinitions
    {
        public static string GetDefinition(string name, ModelingLanguage language)
        {
            name = name.ToLower();
            return DefinitionDictionary[(name, language)];
        }

        private static readonly Dictionary<(string, ModelingLanguage), string> DefinitionDictionary =
            new Dictionary<(string, ModelingLanguage), string>()
            {
                { ("numberofperiods", ModelingLanguage.Ampl), @"if 1 == p1 then
max {p in periods} p 
else
max {p in periods} (p - 1);" },
                { ("numberofperiods", ModelingLanguage.Zimpl), @"if (p1 == 1) then
(max <p> in periods : p ) 
else
(max <p> in periods : p - 1 )
end ;" },

                { ("p1", ModelingLanguage.Ampl), @"MidPointUsed[0];" },
                { ("p1", ModelingLanguage.Zimpl), @"MidPointUsed[0];" },

                { ("sumnpv", ModelingLanguage.Ampl), @"sum {i in treatmentunits, j in alternatives: altincluded[i,j] == 1} area[i] * npv[i,j] * x[i,j];" },
                { ("sumnpv", ModelingLanguage.Zimpl), @"SUM <i,j> in TreatmentUnits*Alternatives with altIncluded[i,j] == 1 do
 area[i] * npv[i,j] * x[i,j];" },

                { ("valuetot", ModelingLanguage.Ampl), @"sum {i in Treatmentunits, j in Alternatives, p in Periods, k in Treatments: altIncluded[i,j] == 1} area[i] * net[i,j,p,k] * x[i,j];" },
                { ("valuetot", ModelingLanguage.Zimpl), @"SUM <i,j,p,k> IN treatmentUnits * alternatives * periods * treatments WITH altIncluded[i,j] >= 1 :
        net[i,j,p,k] * area[i] * x[i,j];" },

                { ("netgrowthtot", ModelingLanguage.Ampl), @"sum {i in Treatmentunits, j in Alternatives, p in Periods: altIncluded[i,j] == 1} area[i] * netGrowth[i,j,p] * x[i,j];" },
                { ("netgrowthtot", ModelingLanguage.Zimpl), @"SUM <i,j,p> IN treatmentUnits * alternatives * periods WITH altIncluded[i,j] >= 1 :
        netGrowth[i,j,p] * area[i] * x[i,j];" },

                { ("sumvoltot", ModelingLanguage.Ampl), @"sum {i in Treatmentunits, j in Alternatives, p in Periods: altIncluded[i,j] == 1} area[i] * volume[i,j,p] * x[i,j];" },
                { ("sumvoltot", ModelingLanguage.Zimpl), @"SUM <i,j,p> IN treatmentUnits * alternatives * periods WITH altIncluded[i,j] >= 1 :
        volume[i,j,p] * area[i] * x[i,j];" },

                { ("areatotal", ModelingLanguage.Ampl), @"sum {i in treatmentUnits} area[i];" },
                { ("areatotal", ModelingLanguage.Zimpl), @"sum <i> in treatmentUnits : area[i];" },

                { ("volallbroadleaves", ModelingLanguage.Ampl), @"{p in Periods}:
    sum {i in treatmentunits, j in alternatives: altincluded[i,j] > 0}
        volumeAllBroadleaves[i,j,p] * area[i] * x[i,j] == volAllBroadleaves[p];" },
                { ("volallbroadleaves", ModelingLanguage.Zimpl), @"FORALL <p> IN periods DO
        SUM <i,j> IN treatmentUnits * alternatives WITH altIncluded[i,j] >= 1 :
        volumeAllBroadleaves[i,j,p] * area[i] * x[i,j] == volAllBroadleaves[p];" },

                { ("voltot", ModelingLanguage.Ampl), @"{p in Periods}:
    sum {i in treatmentunits, j in alternatives: altincluded[i,j] > 0}
        volumeAllTrees[i,j,p] * area[i] * x[i,j] == volTot[p];" },
                { ("voltot", ModelingLanguage.Zimpl), @"FORALL <p> IN periods DO
        SUM <i,j> IN treatmentUnits * alternatives WITH altIncluded[i,j] >= 1 :
        volumeAllTrees[i,j,p] * area[i] * x[i,j] == volTot[p];" },

                { ("minvolallbroadleaves", ModelingLanguage.Ampl), @"{{p in (p1+1)..numberOfPeriods}}:
     volAllBroadleaves[p] >= {0} * volTot[p] ;
#Avser här endast s.k. triviallöv, för ädellöv (Oak, Beech and Other Southern Broadleaves) gäller ofta andra restriktioner" },
                { ("minvolallbroadleaves", ModelingLanguage.Zimpl), @"FORALL <p> IN periods WITH p > p1 :
volAllBroadleaves[p] >= {0} * volTot[p] ;
#Avser här endast s.k. triviallöv, för ädellöv (Oak, Beech and Other Southern Broadleaves) gäller ofta andra restriktioner" },

                { ("minimumareaproportionoldforest", ModelingLanguage.Ampl), @"{{p in (p1+1)..numberOfPeriods}}:
     areaOldStands[p] >= {0} * areaTotal;" },
                { ("minimumareaproportionoldforest", ModelingLanguage.Zimpl), @"FORALL <p> IN periods WITH p > p1 :
areaOldStands[p] >= {0} * areaTotal;" },

                { ("areaoldstands", ModelingLanguage.Ampl), @"{{p in Periods}}:
    sum {{i in treatmentunits, j in alternatives: altincluded[i,j] > 0 and meanAge[i,j,p] >= {0} }}
        area[i] * x[i,j] == areaOldStands[p];"},
                { ("areaoldstands", ModelingLanguage.Zimpl), @"FORALL <p> IN periods DO
SUM <i,j> IN treatmentUnits * alternatives WITH (altIncluded[i,j] >= 1 AND meanAge[i,j,p] >= {0}) :
area[i] * x[i,j] == areaOldStands[p];"},

                { ("areayoungstands", ModelingLanguage.Ampl), @"{{p in Periods}}:
    sum {{i in treatmentunits, j in alternatives: altincluded[i,j] > 0 and meanAge[i,j,p] < {0} }}
        area[i] * x[i,j] == areaYoungStands[p];" },
                { ("areayoungstands", ModelingLanguage.Zimpl), @"FORALL <p> IN periods DO
SUM <i,j> IN treatmentUnits * alternatives WITH (altIncluded[i,j] >= 1 AND meanAge[i,j,p] < {0}) :
area[i] * x[i,j] == areaYoungStands[p];" },

                { ("maximumareaproportionyoungforest", ModelingLanguage.Ampl), @"{{p in (p1+1)..numberOfPeriods}}:
     areaYoungStands[p] <= {0} * areaTotal;" },
                { ("maximumareaproportionyoungforest", ModelingLanguage.Zimpl), @"FORALL <p> IN periods WITH p > p1 :
areaYoungStands[p] <= {0} * areaTotal;" },

                { ("downeddeadwoodsum", ModelingLanguage.Ampl), @"{p in Periods}:
    sum {i in treatmentunits, j in alternatives: altincluded[i,j] > 0}
        downedDeadwood[i,j,p] * area[i] * x[i,j] == downedDeadwoodSum[p];" },
                { ("downeddeadwoodsum", ModelingLanguage.Zimpl), @"FORALL <p> IN periods DO
        SUM <i,j> IN treatmentUnits * alternatives  WITH altIncluded[i,j] >= 1 :
        downedDeadwood[i,j,p] * area[i] * x[i,j] == downedDeadwoodSum[p] ;" },

                { ("minimumincreasedowneddeadwood", ModelingLanguage.Ampl), @"{{p in (p1+1)..numberOfPeriods}}:
        downedDeadwoodSum[p] - downedDeadwoodSum[p - 1] >= {0} * downedDeadwoodSum[p - 1];" },
                { ("minimumincreasedowneddeadwood", ModelingLanguage.Zimpl), @"FORALL <p> IN periods WITH p > p1 :
downedDeadwoodSum[p] - downedDeadwoodSum[p - 1] >= {0} * downedDeadwoodSum[p - 1];" },

                { ("minimumincreasestandingvolume", ModelingLanguage.Ampl), @"{{p in (p1+1)..numberOfPeriods}}:
        volTot[p] - volTot[p-1] >= {0} * volTot[p-1];" },
                { ("minimumincreasestandingvolume", ModelingLanguage.Zimpl), @"FORALL <p> IN periods WITH p > p1 :
volTot[p] - volTot[p - 1] >= {0} * volTot[p - 1];" },

                { ("areapertrmtunit", ModelingLanguage.Ampl), @"{i in treatmentunits }: sum{j in alternatives : altincluded[i,j] == 1} x[i,j] == 1;" },
                { ("areapertrmtunit", ModelingLanguage.Zimpl), @"forall <i> in treatmentUnits do 
   sum <j> in alternatives with altIncluded[i,j] == 1: x[i,j] == 1;" },

                { ("volumecuttotal", ModelingLanguage.Ampl), @"{p in Periods}:
    sum {i in treatmentunits, j in alternatives, k in treatments : altincluded[i,j] > 0}
        volumeCut[i,j,p,k] * area[i] * x[i,j] == volumeCutTotal[p];" },
                { ("volumecuttotal", ModelingLanguage.Zimpl), @"FORALL <p> IN periods DO
        SUM <i,j,k> IN treatmentUnits * alternatives * treatments WITH altIncluded[i,j] >= 1 :
        volumeCut[i,j,p,k] * area[i] * x[i,j] == volumeCutTotal[p];" },

                { ("volumecuttotalincrease", ModelingLanguage.Ampl), @"{{p in (p1+1)..numberOfPeriods}}:
        volumeCutTotal[p] - volumeCutTotal[p-1] <= {0} * volumeCutTotal[p-1];" },
                { ("volumecuttotalincrease", ModelingLanguage.Zimpl), @"FORALL <p> IN periods WITH p > p1 :
volumeCutTotal[p] - volumeCutTotal[p - 1] <= {0} * volumeCutTotal[p - 1];" },

                { ("volumecuttotaldecrease", ModelingLanguage.Ampl), @"{{p in (p1+1)..numberOfPeriods}}:
        volumeCutTotal[p - 1] - volumeCutTotal[p] <= {0} * volumeCutTotal[p - 1];" },
                { ("volumecuttotaldecrease", ModelingLanguage.Zimpl), @"FORALL <p> IN periods WITH p > p1 :
volumeCutTotal[p - 1] - volumeCutTotal[p]  <= {0} * volumeCutTotal[p - 1]  ;" },

                { ("volumecutfinalfelling", ModelingLanguage.Ampl), @"{p in periods}:
    sum{i in treatmentUnits, j in alternatives, k in treatments: altIncluded[i,j] >= 1 and (treatment[i,j,p,k] == 8 or treatment[i,j,p,k] == 16384)} 
        volumeCut[i,j,p,k] * area[i] * x[i,j] == volumeCutFinalFelling[p];
" },
                { ("volumecutfinalfelling", ModelingLanguage.Zimpl), @"FORALL <p> IN periods DO
        SUM <i,j,k> IN treatmentUnits * alternatives * treatments WITH (altIncluded[i,j] >= 1 AND (treatment[i,j,p,k] == 8 OR treatment[i,j,p,k] == 16384)) :
        volumeCut[i,j,p,k] * area[i] * x[i,j] == volumeCutFinalFelling[p] ;" },

                { ("volumefinalfelledincrease", ModelingLanguage.Ampl), @"{{p in (p1+1)..numberOfPeriods}}:
    volumeCutFinalFelling[p] - volumeCutFinalFelling[p - 1] <= {0} * volumeCutFinalFelling[p - 1];" },
                { ("volumefinalfelledincrease", ModelingLanguage.Zimpl), @"FORALL <p> IN periods WITH p > p1 :
 volumeCutFinalFelling[p] - volumeCutFinalFelling[p - 1] <= {0} * volumeCutFinalFelling[p - 1]  ;" },

                { ("volumefinalfelleddecrease", ModelingLanguage.Ampl), @"{{p in (p1+1)..numberOfPeriods}}:
    volumeCutFinalFelling[p - 1] - volumeCutFinalFelling[p] <= {0} * volumeCutFinalFelling[p - 1];" },
                { ("volumefinalfelleddecrease", ModelingLanguage.Zimpl), @"FORALL <p> IN periods WITH p > p1 :
 volumeCutFinalFelling[p - 1] - volumeCutFinalFelling[p] <= {0} * volumeCutFinalFelling[p - 1];" },

                { ("netrevenue", ModelingLanguage.Ampl), @"{p in periods}:
    sum{i in treatmentUnits, j in alternatives, k in treatments: altIncluded[i,j] >= 1} net[i,j,p,k] * area[i] * x[i,j] == netRevenue[p];" },
                { ("netrevenue", ModelingLanguage.Zimpl), @"FORALL <p> IN periods DO
        SUM <i,j,k> IN treatmentUnits * alternatives * treatments WITH altIncluded[i,j] >= 1 :
        net[i,j,p,k] * area[i] * x[i,j] == netRevenue[p] ;"
                },

                { ("netrevenueincrease", ModelingLanguage.Ampl), @"{{p in (p1+1)..numberOfPeriods}}:
    netRevenue[p] - netRevenue[p - 1] <= {0} * netRevenue[p - 1];" },
                { ("netrevenueincrease", ModelingLanguage.Zimpl), @"FORALL <p> IN periods WITH p > p1 :
 netRevenue[p] - netRevenue[p - 1] <= {0} * netRevenue[p - 1];"
                },

                { ("netrevenuedecrease", ModelingLanguage.Ampl), @"{{p in (p1+1)..numberOfPeriods}}:
    netRevenue[p - 1] - netRevenue[p] <= {0} * netRevenue[p - 1];" },
                { ("netrevenuedecrease", ModelingLanguage.Zimpl), @"FORALL <p> IN periods WITH p > p1 :
 netRevenue[p - 1] - netRevenue[p] <= {0} * netRevenue[p - 1];"
                },

                { ("totalarea", ModelingLanguage.Ampl), @"sum {i in treatmentunits} area[i];" },
                { ("totalarea", ModelingLanguage.Zimpl), @"SUM <i> in treatmentUnits : area[i] ;" },

                { ("standwisecondition", ModelingLanguage.Ampl), @"{{{0} in treatmentunits, {2} in periods}}:
    sum{{{1} in alternatives : altincluded[{0},{1}] > 0 and habitatcondition[{0},{1},{2}] == 1}} x[{0},{1}] >= h[{0},{2}];
# Define the habitatCondition parameter in the parameters section.
# Set the parameter so that if stand i, under alternative j,
# in period p satisfies habitat conditions then it equals 1
# otherwise, it is 0."},
                { ("standwisecondition", ModelingLanguage.Zimpl), @"FORALL <{0},{2}> IN treatmentUnits * periods DO
SUM <{1}> IN alternatives WITH altIncluded[{0},{1}] > 0
AND habitatCondition[{0},{1},{2}] == 1: x[{0},{1}] >= h[{0},{2}] ;
# Define the habitatCondition parameter in the parameters section.
# Set the parameter so that if stand i, under alternative j,
# in period p satisfies habitat conditions then it equals 1;
# otherwise, it is 0."},

                { ("spatialcondition", ModelingLanguage.Ampl), @"{{{0} in treatmentunits, {2} in periods}}:
    sum{{{3} in treatmentunits, {1} in alternatives : altincluded[{3},{1}] > 0 and habitatcondition[{3},{1},{2}] == 1 and standneighbourhood[{0},{3}] > 0}}
        standneighbourhood[{0},{3}] * x[{3},{1}] >= minhabitatareainneighbourhood * h[{0},{2}];"},
                { ("spatialcondition", ModelingLanguage.Zimpl), @"FORALL <{0},{2}> IN treatmentUnits * periods DO
SUM <{3},{1}> IN treatmentUnits*alternatives WITH altIncluded[{3},{1}] > 0
AND habitatCondition[{3},{1},{2}] == 1
AND standNeighbourhood[{0},{3}] > 0: 
standNeighbourhood[{0},{3}]*x[{3},{1}] >= minHabitatAreaInNeighbourhood*h[{0},{2}];"},

                { ("minhabitatarea", ModelingLanguage.Ampl), @"{{{1} in periods}}:
    sum{{{0} in treatmentunits}} area[{0}] * h[{0},{1}] >= totalarea * mintotalhabitatareaproportion;
# minTotalHabitatAreaProportion is the minimum proportion of the entire forest that should 
# be classified as suitable habitat in each period." },
                { ("minhabitatarea", ModelingLanguage.Zimpl), @"FORALL <{1}> IN periods DO
SUM <{0}> IN treatmentUnits : area[{0}]*h[{0},{1}] >= totalArea*minTotalHabitatAreaProportion ;
# minTotalHabitatAreaProportion is the minimum proportion of the entire forest that should 
# be classified as suitable habitat in each period.
"},

                { ("standwisehabitatcondition", ModelingLanguage.Ampl), @"# Set this parameter to your definition of habitat condition.
# Set the parameter so that if stand i, under alternative j,
# in period p satisfies habitat conditions then it equals 1;
# otherwise, it is 0.

# e.g. let meanAge[i,j,p] be the mean age of stand i under
# prescription j in period p if a stand needs to be age : 
# 15 periods to be considered habitat, then you would define
# the parameter as follows: 
# if meanAge[i,j,p] > 15 then 1 else 0;" },
                { ("standwisehabitatcondition", ModelingLanguage.Zimpl), @"# Set this parameter to your definition of habitat condition.
# Set the parameter so that if stand i, under alternative j,
# in period p satisfies habitat conditions then it equals 1;
# otherwise, it is 0.

# e.g. let meanAge[i,j,p] be the mean age of stand i under
# prescription j in period p if a stand needs to be age : 
# 15 periods to be considered habitat, then you would define
# the parameter as follows: 
# IF meanAge[i,j,p] > 15 THEN 1 ELSE 0 End ;" },


                { ("linkunittocluster", ModelingLanguage.Ampl), @"{{{0} in treatmentUnits, {3} in periods}}:
   sum {{{1} in alternatives: altIncluded[{0},{1}] > 0 and treatment[{0},{1},{3},0] == 8}} 
	x[{0},{1}] == sum {{{2} in harvestClusters: clusterIsActive[{2},{3}] == 1 and unitInCluster[{0},{2},{3}] == 1}} xCluster[{2},{3}];" },
                { ("linkunittocluster", ModelingLanguage.Zimpl), @"FORALL <{0},{3}> IN treatmentUnits * periods DO
SUM <{1}> IN alternatives WITH altIncluded[{0},{1}] > 0
AND treatment[{0},{1},{3},0] == 8: x[{0},{1}] == SUM <{2}> IN harvestClusters WITH clusterIsActive[{2},{3}] == 1
AND unitInCluster[{0},{2},{3}] == 1: xCluster[{2},{3}];" },

                { ("preventadjacentclusters", ModelingLanguage.Ampl), @"{{{0} in cliques, {2} in periods: {2} <= lastClusterPeriod - greenUpDelay + 1}}:
    sum {{{1} in harvestClusters, {3} in periods: {3} >= {2} and {3} <= {2} + greenUpDelay - 1 and clusterintersectsclique[{1}, {0}, {3}] == 1}}  xCluster[{1}, {3}] <= 1;" },
                { ("preventadjacentclusters", ModelingLanguage.Zimpl), @"FORALL <{0},{2}> IN cliques * periods WITH {2} <= lastClusterPeriod - greenUpDelay + 1 DO
    SUM <{1},{3}> IN harvestClusters * periods WITH {3} >= {2} AND {3} <= {2} + greenUpDelay -1 
    AND clusterIntersectsClique [{1},{0},{3}] == 1: xCluster[{1},{3}] <= 1;" },
            };
    }
}
