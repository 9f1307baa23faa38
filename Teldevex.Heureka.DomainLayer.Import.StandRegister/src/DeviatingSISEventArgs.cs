/*
 * Event data for an import error about deviating SIS, carrying the affected stands and the
 * handler's chosen action; setting that action also keeps the inherited Cancel flag in step with
 * it.
 */
using Teldevex.Heureka.DomainLayer.Forest;
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.DomainLayer.Import.StandRegister
{
    public class DeviatingSISEventArgs:ImportErrorEventArgs
    {
        public enum DeviatingSISActions
        {
            /// <summary>
            /// Default set by both constructors until a handler chooses.
            /// </summary>
            None,
            UseRegistered,
            UseCalculated,
            Cancel
        }

        private DeviatingSISActions _action;
        private List<StandObjectData> _stands = new List<StandObjectData>();

        public DeviatingSISEventArgs(string message) : base(message) {
            Action = DeviatingSISActions.None;
        }

        public DeviatingSISEventArgs(string message, List<StandObjectData> stands) : base(message) {
            Action = DeviatingSISActions.None;
            // Stores the caller's list reference; a null argument replaces the empty default list.
            _stands = stands;
        }

        public DeviatingSISActions Action
        {
            get { return _action; }
            set
            {
                // Any later non-Cancel action clears Cancel again.
                Cancel = value == DeviatingSISActions.Cancel;
                _action = value; 
            }
        }

        public List<StandObjectData> Stands
        {
            get { return _stands; }
        }
    }
}
