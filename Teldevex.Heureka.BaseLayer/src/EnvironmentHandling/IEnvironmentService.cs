/*
 * Application service that holds the current selection, the command manager, the output window and
 * UI culture state. SetSelectedObject takes the object together with a property descriptor and
 * returns a success flag. SelectedObjectChanged reports changes with ObjectEventArgs, and
 * LoadCulture's result is mirrored by CultureLoaded.
 */
using System;
using Teldevex.Heureka.BaseLayer.Services;
using System.Globalization;
using System.ComponentModel;
using Teldevex.Heureka.BaseLayer.ComponentModel;


namespace Teldevex.Heureka.BaseLayer.EnvironmentHandling
{
    public interface IEnvironmentService : IService
    {
        object SelectedObject { get; }
        bool SetSelectedObject(object obj, PropertyDescriptor pd);

        event EventHandler<ObjectEventArgs> SelectedObjectChanged;
        CommandHandling.CommandManager CommandManager { get; }
        OutputWindow OutputWindow { get; }

        bool LoadCulture();
        bool CultureLoaded { get; }
        CultureInfo CurrentUICulture { get; }
    }
}
