/*
 * Writes an optimization model out as an AMPL text model and a companion AMPL data file, and
 * registers as a parser plugin named "AMPL". Parse first recreates AmplData.dat and renders the
 * sets on a pool thread. It then renders parameters, variables and constraints concurrently, and
 * writes the four text blocks to the target file in a fixed order once all have finished.
 * Parameters flagged for a parameter file also append their data to AmplData.dat while they
 * render. A background loop polls the CancellationCheck event and cancels a token that each
 * rendering loop checks per item, and result-set metadata is written last.
 */
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Teldevex.Heureka.BaseLayer.PluginHandling;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Parser
{
    internal class AmplParser : IParser, IPlugin
    {
        public string Name
        {
            get { return "AMPL"; }
        }

        /// <summary>
        /// Token source of the current Parse call. The rendering tasks read the token through this
        /// field, and the polling loop stops once the field points to a different source.
        /// </summary>
        private CancellationTokenSource _cts = null;
        /// <summary>
        /// Set false at the start of Parse and true in its finally block; the polling loop exits
        /// when it becomes true.
        /// </summary>
        private bool _parseCompleted = false;

        public void Parse(string targetDirectory, string targetFile, Model model)
        {
            // Reset before the polling loop starts, otherwise a flag left true by an earlier call
            // would end the new loop at once.
            _parseCompleted = false;
            string fileName = Path.Combine(targetDirectory, targetFile);
            // Done before any task starts, so parameter rendering appends after a fresh "data;"
            // header rather than to an older file.
            createDataFile(targetDirectory);

            // Kept in a local as well as the field so the finally block disposes this call's
            // source even if the field is later replaced.
            var cts = _cts = new CancellationTokenSource();
            try
            {
                // The target file is truncated here, before any rendering, so a cancelled parse
                // leaves it empty; content is written only after every task has completed.
                using (var sw = new StreamWriter(fileName, false, Encoding.Default))
                {
                    try
                    {
                        // Not awaited, so the polling loop keeps running on a pool thread
                        // alongside the rendering. It ends on its own when _parseCompleted is set
                        // or cancellation fires.
                        checkCancellationAsync(_cts);
                        var setParsingTask = parseSetsAsync(model);
                        // Sets finish before the other three blocks start, and those three then
                        // run concurrently. Task.WaitAll rethrows any task failure or cancellation
                        // as an AggregateException.
                        Task.WaitAll(setParsingTask);

                        var parameterParsingTask = parseParametersAsync(model, targetDirectory);
                        var variableParsingTask = parseVariablesAsync(model);
                        var constraintParsingTask = parseConstraintsAsync(model);
                        Task.WaitAll(parameterParsingTask, variableParsingTask, constraintParsingTask);

                        // Output order is sets, parameters, variables, constraints, whichever task
                        // finished first.
                        sw.Write(setParsingTask.Result);
                        sw.Write(parameterParsingTask.Result);
                        sw.Write(variableParsingTask.Result);
                        sw.Write(constraintParsingTask.Result);

                        // Only reached when nothing was cancelled or failed, so a cancelled parse
                        // also skips the metadata file.
                        writeMetaData(model, targetDirectory);
                    }
                    catch (AggregateException aggregateException)
                    {
                        // Flatten unwraps nested aggregates so each inner exception is tested on
                        // its own. Handle swallows cancellations, including TaskCanceledException
                        // as a subclass, and throws a new AggregateException holding any other
                        // failures, so only a cancelled parse returns quietly.
                        var flattenedAggregateException = aggregateException.Flatten();
                        flattenedAggregateException.Handle((e) =>
                        {
                            if (e is OperationCanceledException)
                            {
                                return true;
                            }

                            return false;
                        });
                    }
                    finally
                    {
                        // Set in finally so the polling loop stops even when rendering throws.
                        _parseCompleted = true;
                    }
                }
            }
            finally
            {
                // Disposal may race with the polling loop calling Cancel, which is why that loop
                // catches ObjectDisposedException.
                if (cts != null)
                {
                    cts.Dispose();
                }
            }
        }

        public event EventHandler<ParseEventArgs> ParseEvent
        {
            add { _parseEvent += value; }
            remove { _parseEvent -= value; }
        }
        private event EventHandler<ParseEventArgs> _parseEvent;

        /// <summary>
        /// Raised once per rendered item; the parse methods below decide which items count.
        /// </summary>
        public event CancelEventHandler ModelItemParsed
        {
            add { _modelItemParsed += value; }
            remove { _modelItemParsed -= value; }
        }
        private event CancelEventHandler _modelItemParsed;

        /// <summary>
        /// Polled about every 500 ms during a parse; a handler that sets Cancel to true stops the
        /// parse.
        /// </summary>
        public event CancelEventHandler CancellationCheck
        {
            add { _checkForCancel += value; }
            remove { _checkForCancel -= value; }
        }
        private event CancelEventHandler _checkForCancel;

        /// <summary>
        /// Runs until the parse completes, a newer Parse replaces _cts, or a CancellationCheck
        /// handler asks to cancel, in which case it cancels the given source once and returns.
        /// Cancellation is therefore noticed up to about half a second late, plus the time until
        /// the next per-item token check.
        /// </summary>
        private async Task checkCancellationAsync(CancellationTokenSource cancelSource)
        {
            await Task.Run(() =>
            {
                while (!_parseCompleted && _cts == cancelSource)
                {
                    if (checkForCancel())
                    {
                        try
                        {
                            cancelSource.Cancel();
                        }
                        catch (ObjectDisposedException)
                        {
                            // Parsing already finished and released the source.
                        }

                        return;
                    }

                    Thread.Sleep(500);
                }
            });
        }

        /// <summary>
        /// Returns false when there are no subscribers. With several subscribers all receive the
        /// same args, so the last value written to Cancel decides.
        /// </summary>
        private bool checkForCancel()
        {
            if (_checkForCancel != null)
            {
                var args = new CancelEventArgs();
                _checkForCancel(this, args);
                return args.Cancel;
            }

            return false;
        }

        private void onModelItemParsed()
        {
            if (_modelItemParsed != null)
            {
                var args = new CancelEventArgs();
                _modelItemParsed(this, args);
            }
        }

        /// <summary>
        /// Any older AmplData.dat is replaced by one holding only the "data;" line and a blank
        /// line; parameter rendering appends to it afterwards.
        /// </summary>
        private void createDataFile(string targetDirectory)
        {
            var dataFile = Path.Combine(targetDirectory, "AmplData.dat");
            if (File.Exists(dataFile))
            {
                File.Delete(dataFile);
            }

            using (var sw = new StreamWriter(dataFile, false, Encoding.Default))
            {
                sw.WriteLine("data;");
                sw.WriteLine();
                sw.Close();
            }
        }

        /// <summary>
        /// Renders each set not excluded from the solution through its ToAmpl method under a "#
        /// SETS" heading, raising ModelItemParsed per rendered set. The token check before each
        /// item turns a cancellation into an OperationCanceledException. With no sets the block
        /// holds only the heading and blank lines.
        /// </summary>
        private async Task<string> parseSetsAsync(Model model)
        {
            return await Task.Run(() =>
            {
                var setParsingResult = new StringWriter();
                setParsingResult.WriteLine("# SETS");
                setParsingResult.WriteLine();
                foreach (var set in model.Sets)
                {
                    _cts.Token.ThrowIfCancellationRequested();
                    if (!set.ExcludeInSolution)
                    {
                        set.ToAmpl(setParsingResult);
                        onModelItemParsed();
                    }
                }
                setParsingResult.WriteLine();

                return setParsingResult.ToString();
            });
        }

        private async Task<string> parseParametersAsync(Model model, string targetDirectory)
        {
            return await Task.Run(() =>
            {
                var parameterParsingResult = new StringWriter();
                parameterParsingResult.WriteLine("# PARAMETERS");
                parameterParsingResult.WriteLine();
                foreach (var parameter in model.Parameters)
                {
                    _cts.Token.ThrowIfCancellationRequested();
                    if (!parameter.ExcludeInSolution)
                    {
                        // Such a parameter writes "param <lowercase name> :=" and its data into
                        // AmplData.dat, records that path in ParameterFileName, and is still
                        // rendered into the model text below. Example: a parameter named Cost gets
                        // the line "param cost :=".
                        if (parameter.ParameterFile)
                        {
                            parameter.ParameterFileName = Path.Combine(targetDirectory, "AmplData.dat");
                            // Opened in append mode so each flagged parameter adds its block after
                            // the header and any earlier blocks.
                            using (var sw = new StreamWriter(parameter.ParameterFileName, true, Encoding.Default))
                            {
                                sw.WriteLine("param " + parameter.Name.ToLower() + " :=");
                                parameter.ToParameterFile(sw, ModelingLanguage.Ampl);
                                sw.WriteLine();

                                sw.Close();
                            }
                        }

                        parameter.ToAmpl(parameterParsingResult);
                        onModelItemParsed();
                    }
                }
                parameterParsingResult.WriteLine();

                return parameterParsingResult.ToString();
            });
        }

        private async Task<string> parseVariablesAsync(Model model)
        {
            return await Task.Run(() =>
            {
                var variableParsingResult = new StringWriter();
                variableParsingResult.WriteLine("# VARIABLES");
                variableParsingResult.WriteLine();

                // The objective variable is held back and rendered after all other variables. If
                // several are flagged Objective, only the last one found is rendered.
                Variable objectiveVariable = null;
                foreach (var variable in model.Variables)
                {
                    _cts.Token.ThrowIfCancellationRequested();
                    if (!variable.ExcludeInSolution)
                    {
                        if (variable.Objective)
                        {
                            objectiveVariable = variable;
                        }
                        else
                        {
                            variable.ToAmpl(variableParsingResult);
                        }
                    }
                    // Raised for every variable, excluded ones included.
                    onModelItemParsed();
                }
                if (objectiveVariable != null)
                {
                    objectiveVariable.ToAmpl(variableParsingResult);
                    onModelItemParsed();
                }
                variableParsingResult.WriteLine();

                return variableParsingResult.ToString();
            });
        }

        private async Task<string> parseConstraintsAsync(Model model)
        {
            return await Task.Run(() =>
            {
                var constraintParsingResult = new StringWriter();
                constraintParsingResult.WriteLine("# CONSTRAINTS");
                constraintParsingResult.WriteLine();
                foreach (var constraint in model.Constraints)
                {
                    _cts.Token.ThrowIfCancellationRequested();
                    if (!constraint.ExcludeInSolution)
                    {
                        constraint.ToAmpl(constraintParsingResult);
                    }
                    // Raised for every constraint, excluded ones included, unlike sets and
                    // parameters.
                    onModelItemParsed();
                }
                constraintParsingResult.WriteLine();

                return constraintParsingResult.ToString();
            });
        }

        /// <summary>
        /// Each HeurekaResultSet of type TreatmentUnits writes the Name of each of its data
        /// entries, one per line, to a CSV in the target directory. The file name joins the model's
        /// simulation numbers with underscores: simulations 3 and 7 give "tuGuids_3_7.csv", and no
        /// simulations give "tuGuids_.csv". Several such sets write to the same file, and the last
        /// set's names remain.
        /// </summary>
        private void writeMetaData(Model model, string targetDirectory)
        {
            foreach (var set in model.Sets)
            {
                if (set is HeurekaResultSet)
                {
                    HeurekaResultSet heurekaResultSet = (HeurekaResultSet)set;
                    if(heurekaResultSet.SetType == HeurekaResultSet.HeurekaSetType.TreatmentUnits)
                    {
                        string fileName = "tuGuids_" + string.Join("_", model.Simulations.Select(simulation => simulation.SimulationNo.ToString())) + ".csv";
                        using (var sw = new StreamWriter(Path.Combine(targetDirectory, fileName), false, Encoding.Default))
                        {
                            foreach (var data in heurekaResultSet.Data)
                            {
                                sw.WriteLine(data.Name);
                            }
                        }
                    }
                }
            }
        }
    }
}
