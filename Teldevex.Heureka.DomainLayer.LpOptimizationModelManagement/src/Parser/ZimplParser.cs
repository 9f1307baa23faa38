namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Parser
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using Teldevex.Heureka.BaseLayer.PluginHandling;
    using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;
    using Teldevex.Heureka.DomainLayer.ResultHandling;

    /// <summary>
    /// ZimplParser
    /// </summary>
    class ZimplParser : IParser, IPlugin
    {
        private CancellationTokenSource _cts;
        private bool _parseCompleted;

        #region Parser Plugin

        /// <summary>
        /// Parse
        /// </summary>
        /// <param name="targetDirectory">Target directory</param>
        /// <param name="targetFile">Target file</param>
        /// <param name="model">Model</param>
        public void Parse(string targetDirectory, string targetFile, Model model)
        {
            this._parseCompleted = false;

            string targetName = Path.Combine(targetDirectory, targetFile);
            // The field is set so the worker tasks share the source that the cancel poller
            // triggers; it is disposed when this block ends.
            using (var cts = this._cts = new CancellationTokenSource())
            {
                using (StreamWriter output = new StreamWriter(targetName, false, Encoding.Default))
                {
                    try
                    {
                        // The poller is started without being awaited; it runs until
                        // _parseCompleted is set in finally or until a cancel is requested.
                        this.checkCancellationAsync(this._cts);
                        var t1 = this.parseSetsAsync(model);
                        // Sets are finished before the other sections start; the three remaining
                        // sections then run concurrently.
                        Task.WaitAll(t1);
                        var t2 = this.parseParametersAsync(model, targetDirectory);
                        var t3 = this.parseVariablesAsync(model);
                        var t4 = this.parseConstraintsAsync(model);

                        Task.WaitAll(t2, t3, t4);

                        // Sections are written in a fixed order, sets, parameters, variables,
                        // constraints, whatever order the tasks finished in.
                        output.Write(t1.Result);
                        output.Write(t2.Result);
                        output.Write(t3.Result);
                        output.Write(t4.Result);

                        // Metadata files are written only when every section completed; a
                        // cancellation skips them.
                        this.writeMetaData(model, targetDirectory);
                    }
                    catch (AggregateException ae)
                    {
                        // Only cancellations are absorbed, and they leave a partial or empty model
                        // file; any other failure is rethrown as an AggregateException.
                        ae.Flatten().Handle(e => e is OperationCanceledException);
                    }
                    finally
                    {
                        // Setting this ends the poller loop, whether the export succeeded or not.
                        this._parseCompleted = true;
                    }
                }
            }
        }

        #endregion Parser Plugin

        public bool IgnoreMissingObjective { get; set; }

        /// <summary>
        /// Writes the additional metadata e.g. the tuGuid names
        /// </summary>
        /// <param name="model">The model with all parameters</param>
        /// <param name="targetDirectory">The export directory</param>
        private void writeMetaData(Model model, string targetDirectory)
        {
            foreach (var set in model.Sets)
            {
                if (set is HeurekaResultSet)
                {
                    var resultSet = (HeurekaResultSet)set;
                    if (resultSet.SetType == HeurekaResultSet.HeurekaSetType.TreatmentUnits)
                    {
                        // The file name joins all simulation numbers, for example simulations 3
                        // and 7 give tuGuids_3_7.csv; several TreatmentUnit sets write to the same
                        // file, and the last one wins.
                        string fileName = $"tuGuids_{string.Join("_", model.Simulations.Select(simulation => simulation.SimulationNo.ToString()))}.csv";

                        using (StreamWriter output = new StreamWriter(Path.Combine(targetDirectory, fileName), false, Encoding.Default))
                        {
                            foreach (var item in resultSet.Data)
                            {
                                output.WriteLine(item.Name);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Parses the sets in the model
        /// </summary>
        /// <param name="model">Current model</param>
        async private Task<string> parseSetsAsync(Model model)
        {
            return await Task.Run(() =>
           {
               StringWriter tw = new StringWriter();

               tw.WriteLine("# SETS");
               tw.WriteLine();

               foreach (var set in model.Sets)
               {
                   // Cancellation is checked once per item, so a single long ToZimpl call is not
                   // interrupted.
                   this._cts.Token.ThrowIfCancellationRequested();

                   if (set.ExcludeInSolution == false)
                   {
                       set.ToZimpl(tw);

                       this.onModelItemParsed();
                   }
               }

               tw.WriteLine();
               return tw.ToString();
           });
        }

        /// <summary>
        /// Parses the parameters in the model
        /// </summary>
        /// <param name="model">Current model</param>
        /// <param name="targetDirectory">The target directory to write the data files to</param>
        async private Task<string> parseParametersAsync(Model model, string targetDirectory)
        {
            return await Task.Run(() =>
           {
               StringWriter tw = new StringWriter();

               tw.WriteLine("# PARAMETERS");
               tw.WriteLine();

               foreach (var param in model.Parameters)
               {
                   this._cts.Token.ThrowIfCancellationRequested();
                   if (param.ExcludeInSolution == false)
                   {
                       if (param.ParameterFile)
                       {
                           // The file path is assigned to the parameter before ToZimpl so the
                           // emitted model can refer to that file; the same name in another run
                           // overwrites the earlier file.
                           param.ParameterFileName = Path.Combine(targetDirectory, param.Name + ".par");

                           // Parameter need to be exported as file
                           using (var streamWriter = new StreamWriter(param.ParameterFileName, false, Encoding.Default))
                           {
                               param.ToParameterFile(streamWriter, ModelingLanguage.Zimpl);
                               streamWriter.Close();
                           }
                       }

                       param.ToZimpl(tw);

                       this.onModelItemParsed();
                   }
               }

               tw.WriteLine();
               return tw.ToString();
           });
        }

        /// <summary>
        /// Parses the variables in the model
        /// </summary>
        /// <param name="model">Current model</param>
        async private Task<string> parseVariablesAsync(Model model)
        {
            return await Task.Run(() =>
           {
               StringWriter tw = new StringWriter();

               tw.WriteLine("# VARIABLES");
               tw.WriteLine();
               Variable objective = null;
               foreach (var possivar in model.Variables)
               {
                   this._cts.Token.ThrowIfCancellationRequested();

                   if (possivar.ExcludeInSolution == false)
                   {
                       // When several variables are marked as objective, only the last one is kept
                       // and written.
                       if (possivar.Objective)
                       {
                           // We need to export the objective function at the end
                           objective = possivar;
                       }
                       else
                       {
                           possivar.ToZimpl(tw);
                       }
                   }

                   // Progress is reported for excluded variables as well, and the objective is
                   // counted twice, unlike the sets and parameters sections.
                   this.onModelItemParsed();
               }

               // Write objective function
               if (objective != null)
               {
                   objective.ToZimpl(tw);

                   this.onModelItemParsed();
               }

               tw.WriteLine();
               return tw.ToString();
           });
        }

        /// <summary>
        /// Parses the constraints in the model
        /// </summary>
        /// <param name="model">Current model</param>
        async private Task<string> parseConstraintsAsync(Model model)
        {
            return await Task.Run(() =>
           {
               StringWriter tw = new StringWriter();

               tw.WriteLine("# CONSTRAINTS");
               tw.WriteLine();

               foreach (var con in model.Constraints)
               {
                   this._cts.Token.ThrowIfCancellationRequested();
                   if (con.ExcludeInSolution == false)
                   {
                       con.ToZimpl(tw);
                   }

                   this.onModelItemParsed();
               }

               tw.WriteLine();
               return tw.ToString();
           });
        }

        /// <summary>
        /// Cancels a parser activity for example to stop
        /// printing huge files when debugging
        /// </summary>
        /// <param name="cancelSource">The cancellation source to cancel</param>
        async private Task checkCancellationAsync(CancellationTokenSource cancelSource)
        {
            await Task.Run(() =>
            {
                // The loop polls every 500 ms, so a cancel request takes effect up to half a
                // second late, and only at the next per-item check in the workers.
                while (this._parseCompleted == false && this._cts == cancelSource)
                {
                    if (this.checkForCancel())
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

        #region Parser Events

        // Parse event to inform about the start of parsing a defined object
        private event EventHandler<ParseEventArgs> _parseEvent;

        // Event which is triggered for every model item such as a paramter, set etc.
        private event CancelEventHandler _modelItemParsed;

        // Event to check for an cancel request (if yes CancelEventArgs.Cancel = true)
        private event CancelEventHandler _checkForCancel;

        /// <summary>
        /// Occurs when starting parsing
        /// </summary>
        public event EventHandler<ParseEventArgs> ParseEvent
        {
            add
            {
                this._parseEvent += value;
            }

            remove
            {
                this._parseEvent -= value;
            }
        }

        /// <summary>
        /// Occurs when a model item was parsed
        /// </summary>
        public event CancelEventHandler ModelItemParsed
        {
            add
            {
                this._modelItemParsed += value;
            }

            remove
            {
                this._modelItemParsed -= value;
            }
        }

        /// <summary>
        /// Occurs when an cancel check should be carried out
        /// </summary>
        public event CancelEventHandler CancellationCheck
        {
            add
            {
                this._checkForCancel += value;
            }

            remove
            {
                this._checkForCancel -= value;
            }
        }

        /// <summary>
        /// Indicates the start of parsing
        /// </summary>
        /// <param name="itemType">Type of model item</param>
        /// <param name="name">Name of model item</param>
        private void fireStartParsing(Type itemType, string name)
        {
            if (this._parseEvent != null)
            {
                // The sender is null rather than this parser instance.
                this._parseEvent(null, new ParseEventArgs(itemType, name));
            }
        }

        /// <summary>
        /// Triggers event to indiciate that a new object was parsed
        /// </summary>
        private void onModelItemParsed()
        {
            if (this._modelItemParsed != null)
            {
                CancelEventArgs eventArgs = new CancelEventArgs();
                // The Cancel flag that a handler sets here is never read, so a progress handler
                // cannot stop the export; only the CancellationCheck event can.
                this._modelItemParsed(this, eventArgs);
            }
        }

        /// <summary>
        /// Triggers event to indiciate that a ask for Cancel
        /// </summary>
        private bool checkForCancel()
        {
            if (this._checkForCancel != null)
            {
                CancelEventArgs eventArgs = new CancelEventArgs();
                this._checkForCancel(this, eventArgs);

                // Any handler can request cancellation; with several subscribers, the Cancel value
                // left by the last one decides.
                if (eventArgs.Cancel)
                {
                    return true;
                }
            }

            return false;
        }

        #endregion // Parser Events

        #region IPlugin Members

        /// <summary>
        /// Gets the Name of the Plugin
        /// </summary>
        public string Name
        {
            get
            {
                return "ZIMPL";
            }
        }

        #endregion
    }
}
