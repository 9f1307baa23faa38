/*
 * Runs a Monte Carlo batch: a header simulation configured from the analysis area, and a set of
 * child simulations that subclasses execute through MakeSimulationRunner. Each child index gets a
 * seed drawn up front and registered for the thread running it. Runs go sequentially or through
 * ParallelHelper, depending on the configured thread count. Cancellation raised from
 * ProgressChanged reaches in-flight child runs through a shared token source. When the batch is
 * cancelled or throws, the header and every child created so far are deleted; otherwise the header
 * is saved. Either way, per-thread seeds are cleared.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Teldevex.Heureka.BaseLayer.AppSettings;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.AppSettings;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling;
using Teldevex.Heureka.DomainLayer.Properties;

namespace Teldevex.Heureka.DomainLayer.MonteCarlo
{
    public abstract class MonteCarloRunner : ILongRunningOperation, IBackgroundOperation
    {
        protected readonly IProject Project;
        protected readonly AnalysisArea AnalysisArea;
        protected readonly Simulation HeaderSimulation;

        private readonly int _numberOfSimulations;
        private readonly string _optimizationDescription;

        /// <summary>
        /// Supplies the operation that performs one child simulation; DoWork casts the result to
        /// IBackgroundOperation, so the returned object must implement both interfaces.
        /// </summary>
        protected abstract ILongRunningOperation MakeSimulationRunner(Simulation simulation);

        /// <summary>
        /// Copies discount rate, horizon, period midpoint, seeds and the area itself onto the
        /// header simulation, so every child cloned from it inherits these settings.
        /// </summary>
        protected MonteCarloRunner(IProject project, AnalysisArea analysisArea, Simulation simulation, string optimizationDescription)
        {
            this.Project = project;
            this.AnalysisArea = analysisArea;
            this.HeaderSimulation = simulation;
            this._numberOfSimulations = AnalysisArea.NumMonteCarloSimulations;
            this.HeaderSimulation.DiscountRate = (decimal)AnalysisArea.DiscountRate;
            this.HeaderSimulation.NoOfPlanningPeriods = AnalysisArea.PlanningHorizon;
            this.HeaderSimulation.PeriodMidPoint = AnalysisArea.PeriodMidth;
            this.HeaderSimulation.AnalysisArea = AnalysisArea;
            this.HeaderSimulation.RandomSeed = AnalysisArea.RandomSeed;
            this.HeaderSimulation.AssignmentRandomSeed = AnalysisArea.AssignmentRandomSeed;
            this._optimizationDescription = optimizationDescription;
        }

        public event CancelEventHandler ProgressChanged;
        public event CancelEventHandler WorkChanged;

        /// <summary>
        /// Children are built from the header with its SimulationNo and marked as Monte Carlo
        /// children pointing to the header's Guid.
        /// </summary>
        protected virtual Simulation CreateChildSimulation()
        {
            return new Simulation(HeaderSimulation, HeaderSimulation.SimulationNo)
            {
                MonteCarloType = MonteCarloType.MonteCarloChild,
                ParentMonteCarloSimulationGuid = HeaderSimulation.Guid,
                Description = string.Empty
            };
        }

        public void DoWork()
        {
            HeaderSimulation.CreateOptimization(_optimizationDescription);

            var cancelSource = new CancellationTokenSource();

            int maxConcurrency = AppSettingsManager.Settings<PerformanceSettings>().GetNumberOfThreads();

            StatusChanged?.Invoke(this, new StatusEventArgs(Resources.MonteCarloRunner_Performing_simulation, _numberOfSimulations));

            Stopwatch s = Stopwatch.StartNew();

            // All seeds are drawn on this thread before any run starts, so simulation index i
            // receives the same seed whatever the thread scheduling or concurrency.
            Random myRandomNoSeedPerThread = AnalysisArea.GetRandomFromCurrentProject((RandomSeedSalt)13000, 0);
            var seeds = new int[_numberOfSimulations];
            for (int i = 0; i < _numberOfSimulations; i++)
            {
                seeds[i] = myRandomNoSeedPerThread.Next();
            }

            // A concurrent bag because children are added from worker threads in the parallel
            // path.
            var simulationList = new ConcurrentBag<Simulation>();

            // Removes the header and every child created so far, including children whose run
            // never finished.
            void deleteSimulations()
            {
                // Ta bort alla pågående simuleringar
                HeaderSimulation.Delete();

                foreach (Simulation sim in simulationList)
                {
                    sim.Delete();
                }
            }

            try
            {
                // The header is only partially saved before the runs; the full Save happens after
                // all runs finish without cancellation.
                HeaderSimulation.SavePartial();

                void action(int simulationIndex, Action cancelAction)
                {
                    // Ties this run's seed to the current thread, so randomness drawn during the
                    // child run on this thread uses this index's seed.
                    AnalysisArea.AddRandomSeedPerThread(Thread.CurrentThread, seeds[simulationIndex]);

                    Simulation currentSimulation = CreateChildSimulation();
                    currentSimulation.Description = HeaderSimulation.Description;
                    currentSimulation.MonteCarloIndex = simulationIndex;
                    currentSimulation.ParentMonteCarloSimulationGuid = HeaderSimulation.Guid;
                    simulationList.Add(currentSimulation);

                    IBackgroundOperation runner = (IBackgroundOperation)MakeSimulationRunner(currentSimulation);
                    // Child runs poll this handler; once any run has triggered cancellation, every
                    // other in-progress run is told to cancel too.
                    runner.ProgressChanged += (object o, CancelEventArgs e) =>
                    {
                        if (cancelSource.IsCancellationRequested)
                        {
                            e.Cancel = true;
                        }
                    };
                    runner.DoWork();

                    // Checked once per completed child; a subscriber setting Cancel stops the
                    // whole batch.
                    CancelEventArgs cancelArgs = new CancelEventArgs();
                    ProgressChanged?.Invoke(this, cancelArgs);
                    if (cancelArgs.Cancel)
                    {
                        cancelSource.Cancel();
                        // The sequential path passes null and breaks out of its loop instead; the
                        // parallel path receives this callback from ParallelHelper.
                        if (cancelAction != null)
                        {
                            cancelAction();
                        }
                    }
                }

                bool cancelled;
                if (maxConcurrency == 1)
                {
                    for (int simulationIndex = 0; simulationIndex < _numberOfSimulations; ++simulationIndex)
                    {
                        action(simulationIndex, null);
                        if (cancelSource.IsCancellationRequested)
                        {
                            break;
                        }
                    }
                    cancelled = cancelSource.IsCancellationRequested;
                }
                else
                {
                    // RunInParallel's return value is taken as whether the batch was cancelled.
                    cancelled = ParallelHelper.RunInParallel(Enumerable.Range(0, _numberOfSimulations).ToList(), action, maxConcurrency);
                }

                if (cancelled)
                {
                    deleteSimulations();
                }
                else
                {
                    HeaderSimulation.Save();

                    OutputWindow.Instance.GetPane("Simulation").OutputString(string.Format(
                        Resources.MonteCarloRunner_Simulations_completed, DateTime.Now.ToShortTimeString(), s.Elapsed.ToReadableString()));
                }
            }
            catch (Exception ex)
            {
                OutputWindow.Instance.GetPane("Simulation").OutputString(string.Format(
                    Resources.MonteCarloRunner_Simulations_failed, ex.Message));

                // Partial results are removed before the exception is rethrown to the caller.
                deleteSimulations();

                throw;
            }
            finally
            {
                // Runs on success, cancellation and failure, so seeds registered for pooled
                // threads are removed.
                AnalysisArea.ClearRandomSeedPerThread();
            }
        }

        public int NumberOfBigSteps => 1;

        public event EventHandler<StatusEventArgs> StatusChanged;
    }
}
