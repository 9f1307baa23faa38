using Microsoft.EntityFrameworkCore;
using Teldevex.Heureka.BaseLayer.Database.ResultDb;
using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.MonteCarlo;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.OptimizationHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityExtensions.ResultDatabase;

internal static class SimulationEntityExtensions
{
    /// <summary>
    /// Required columns go through the ValidOrThrow helpers, while optional numeric and flag
    /// columns fall back to 0, 0m or false. A missing Monte Carlo type becomes RegularSimulation.
    /// </summary>
    public static Simulation ToDomain(this SimulationEntity simEntity, SimulationManager resultManager)
    {
        var simModel = new Simulation(
                resultManager,
                simEntity.ProjectGuid.ValidOrThrow(),
                simEntity.SimulationGuid,
                simEntity.SimulationType.ToValidEnumOrThrow<SimulationType>(),
                simEntity.SimNo.ValidOrThrow(),
                simEntity.SimDate.ValidOrThrow(),
                simEntity.SimulationDescription,
                simEntity.ProjectDescription,
                simEntity.AreaDescription,
                simEntity.StartYear.ValidOrThrow(),
                simEntity.ReferenceYear.ValidOrThrow(),
                simEntity.ResultsCount ?? 0,
                simEntity.NoOfPlanningPeriods ?? 0,
                simEntity.DiscountRate ?? 0m,
                simEntity.PeriodMidPoint ?? false,
                simEntity.ReportData,
                simEntity.RandomSeed ?? 0,
                0)
            {
                MonteCarloType = simEntity.MonteCarloType.ToValidEnumOrDefault(MonteCarloType.RegularSimulation),
                MonteCarloIndex = simEntity.MonteCarloIndex ?? 0,
                ParentMonteCarloSimulationGuid = simEntity.MonteCarloParentSimulation
            };

        if (simModel.MonteCarloType == MonteCarloType.MonteCarloChild)
        {
            // The separator is added only after a non-blank description, so "Base" with index 3
            // becomes "Base - Monte Carlo #3", while an empty description becomes just "Monte
            // Carlo #3".
            if (!string.IsNullOrWhiteSpace(simModel.Description))
            {
                simModel.Description += " - ";
            }

            simModel.Description += $"Monte Carlo #{simModel.MonteCarloIndex}";
        }

        // The flag is only ever set to true here, and otherwise it keeps the value set at
        // construction.
        if (simModel.ProjectGuid == resultManager.Project.ProjectGuid)
        {
            simModel.NativeToProject = true;
        }

        resultManager.ResultDb.ReadResultTypes(simModel);
        return simModel;
    }


    /// <summary>
    /// Max over the nullable Period gives null when the simulation has no result rows, so -1 means
    /// no periods exist. Rows for periods 0 to 5 give 5.
    /// </summary>
    public static int GetLastPeriodForSimulation(this DbSet<ResultEntity> simulationResults, Guid simulationGuid)
    {
        return simulationResults.Where(result => result.SimulationGuid == simulationGuid)
            .Max(result => (int?)result.Period) ?? -1;
    }


    /// <summary>
    /// The mapping is deferred, so the lookups below run only when the result is enumerated. Each
    /// stored optimization yields one model, and a simulation without optimizations yields nothing.
    /// </summary>
    public static IEnumerable<IOptimization> ToDomainOptimizations(this IEnumerable<SimulationEntity> simulationEntities, ResultDb resultDb, SimulationManager? simulationManager, Guid projectGuid)
    {
        return simulationEntities
            .SelectMany(
                simulationEntity => simulationEntity.Optimizations,
                (simulationEntity, optimization) =>
                {
                    Simulation? sim = null;

                    if (simulationManager != null)
                    {
                        // The lookup uses the optimization's own SimulationGuid rather than the
                        // outer entity's.
                        sim = simulationManager.Simulations.Find(nameof(Simulation.SimulationGuid), optimization.SimulationGuid);
                    }

                    var model = new OptimizationDto(resultDb, sim, simulationEntity, optimization);

                    if (sim != null)
                    {
                        // Nativeness is judged against the projectGuid argument, not against the
                        // manager's project.
                        model.NativeToProject = sim.ProjectGuid == projectGuid;

                        if (sim.MonteCarloType == MonteCarloType.MonteCarloChild)
                        {
                            model.Description += " - Monte Carlo #" + sim.MonteCarloIndex;
                        }
                    }
                    else
                    {
                        // Not found in the simulation manager; assume it is native
                        model.NativeToProject = true;
                    }

                    return model;
                });
    }


    /// <summary>
    /// Returns forest domain numbers mapped to their names.
    /// </summary>
    public static Dictionary<int, string> GetForestDomainsForSimulation(this ResultDbContext context, Guid simulationGuid, bool monteCarloSimulation)
    {
        IQueryable<ForestDomainEntity>? domains;

        // The forest domains of a Monte Carlo run are read from its parent simulation's rows.
        if (monteCarloSimulation)
        {
            domains = context.Simulations
                .Where(sim => sim.SimulationGuid == simulationGuid)
                .Where(sim => sim.MonteCarloParentSimulation != null)
                .Join(
                    context.ForestDomains,
                    sim => sim.MonteCarloParentSimulation,
                    forestDomain => forestDomain.SimulationGuid,
                    (_, forestDomain) => forestDomain)
                .Distinct();
        }
        else
        {
            domains = context.ForestDomains
                .Where(forestDomain => forestDomain.SimulationGuid == simulationGuid)
                .Distinct();
        }

        // Distinct removes only identical rows, so two rows with the same ForestDomainNo but
        // different names would make ToDictionary throw.
        return domains.ToDictionary(f => f.ForestDomainNo, f => f.ForestDomainName);
    }
}
