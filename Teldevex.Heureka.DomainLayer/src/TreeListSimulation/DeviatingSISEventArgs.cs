/*
 * Carries a message, an optional list of stands and the action a handler picks in response.
 * Setting Action also sets the inherited Cancel flag: choosing Cancel raises it, and any other
 * action clears it.
 */
using System;
using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Import;

namespace Teldevex.Heureka.DomainLayer.TreeListSimulation {
    public class DeviatingSISEventArgs : ImportErrorEventArgs
    {
        public enum DeviatingSISActions { None, UseRegistered, UseCalculated, Cancel };
        DeviatingSISActions _action;
        List<StandObjectData> _stands = new List<StandObjectData>();

        public DeviatingSISEventArgs(String message) : base(message)
        {
            Action = DeviatingSISActions.None;
        }
        public DeviatingSISEventArgs(String message, List<StandObjectData> stands) : base(message)
        {
            Action = DeviatingSISActions.None;
            // The caller's list replaces the empty default by reference, not by copying.
            _stands = stands;
        }
        public DeviatingSISActions Action
        {
            get { return _action; }
            set
            {
                Cancel = (value == DeviatingSISActions.Cancel);
                _action = value;
            }
        }
        public List<StandObjectData> Stands { get { return _stands; } }
    }
}
