/*
 * Plugin contract whose Parse takes a target directory, a file name and a Model, and reports
 * through ParseEvent plus cancelable events, one per parsed item and one for cancellation checks.
 */
using System;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;
using Teldevex.Heureka.BaseLayer.PluginHandling;
using System.ComponentModel;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Parser
{
    /// <summary>
    /// Interface to a parser class
    /// </summary>
    public interface IParser : IPlugin
    {
        void Parse(string targetDirectory, string targetFile, Model model);

        event EventHandler<ParseEventArgs> ParseEvent;
        event CancelEventHandler ModelItemParsed;
        event CancelEventHandler CancellationCheck;
    }
}
