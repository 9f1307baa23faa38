/*
 * Cloneable settings that supply bindable lists of their current and default data.
 */
using System;
using System.ComponentModel;


namespace Teldevex.Heureka.DomainLayer.RegionalFramework
{
    public interface IStormSettings<T>:ICloneable
    {
        BindingList<T> GetData();
        BindingList<T> GetDefaultData();
    }
}
