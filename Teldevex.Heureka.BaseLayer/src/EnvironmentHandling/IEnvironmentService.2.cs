/*
 * Declares the shared environment service. It holds the selected object, which SetSelectedObject
 * changes together with a property descriptor and SelectedObjectChanged announces. It also exposes
 * the command manager, the output window and the current UI culture.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.Services;
using System.Globalization;

namespace Teldevex.Heureka.BaseLayer.EnvironmentHandling
{
    public interface IEnvironmentService : IService
    {
        object SelectedObject { get; }
        bool SetSelectedObject(object obj, System.ComponentModel.PropertyDescriptor pd);

        event EventHandler<ObjectEventArgs> SelectedObjectChanged;
        CommandManager CommandManager { get; }
        OutputWindow OutputWindow { get; }
        bool LoadCulture();
        bool CultureLoaded { get; }
        CultureInfo CurrentUICulture { get; }
    }
}
