using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ForestDomainHandling
{
    /// <summary>
    /// A named part of the forest given by conditions: the base of the stratification's domains and
    /// of the forest domains. The conditions are groups joined by OR, the conditions of one group by
    /// AND; a domain without conditions takes everything. A subclass supplies the values the
    /// conditions test (GetValue) and the owner's list of recently used properties.
    /// </summary>
    [Serializable]
    public abstract class Domain : UndoablePropertyChangedBase
    {
        private Guid _id;
        private int _domainNo;
        private string _name = string.Empty;
        private bool _isDefault;
        private bool _userDefinedName;
        private bool _active = true;
        private string _comment = string.Empty;
        private bool _excluded;
        private bool _isValid = true;
        private string _validationMessage;
        private readonly List<List<Condition>> _conditions = new List<List<Condition>>();

        /// <summary>
        /// The owner (a stratification, a forest domain template) numbers its domains; null gives
        /// number 1, as when a domain is read back from a stream.
        /// </summary>
        protected Domain(object owner)
        {
            _id = Guid.NewGuid();
            _domainNo = FindUniqueNumber(owner);
            GenerateName(owner);
        }

        public Guid Id
        {
            get { return _id; }
            protected set { _id = value; }
        }

        public int DomainNo
        {
            get { return _domainNo; }
            protected set { ChangeProperty(ref _domainNo, value); }
        }

        /// <summary>
        /// Setting the name makes it the user's own, so GenerateName leaves it.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                UserDefinedName = true;
                SetName(value);
            }
        }

        protected void SetName(string name)
        {
            ChangeProperty(ref _name, name ?? string.Empty, "Name");
        }

        public bool IsDefault
        {
            get { return _isDefault; }
            protected set { ChangeProperty(ref _isDefault, value); }
        }

        public bool UserDefinedName
        {
            get { return _userDefinedName; }
            protected set { ChangeProperty(ref _userDefinedName, value); }
        }

        public bool Active
        {
            get { return _active; }
            set { ChangeProperty(ref _active, value); }
        }

        public string Comment
        {
            get { return _comment; }
            set { ChangeProperty(ref _comment, value ?? string.Empty); }
        }

        public bool Excluded
        {
            get { return _excluded; }
            set { ChangeProperty(ref _excluded, value); }
        }

        public bool IsValid
        {
            get { return _isValid; }
        }

        public string ValidationMessage
        {
            get { return _validationMessage; }
        }

        /// <summary>
        /// The condition groups; a stand or unit belongs to the domain when all conditions of any
        /// group hold.
        /// </summary>
        public List<List<Condition>> Conditions
        {
            get { return _conditions; }
        }

        public void SetConditions(IEnumerable<IEnumerable<Condition>> conditions)
        {
            _conditions.Clear();
            if (conditions != null)
            {
                foreach (IEnumerable<Condition> group in conditions)
                {
                    _conditions.Add(new List<Condition>(group));
                }
            }
            Changed = true;
            ConditionsChanged(ListChangedType.Reset);
            Validate();
        }

        /// <summary>
        /// Adds a condition to group number group, creating the groups up to it.
        /// </summary>
        public void AddCondition(int group, Condition condition)
        {
            while (_conditions.Count <= group)
            {
                _conditions.Add(new List<Condition>());
            }
            _conditions[group].Add(condition);
            Changed = true;
            ConditionsChanged(ListChangedType.ItemAdded);
            Validate();
        }

        public abstract ResultPropertyCollection RecentProperties { get; }

        public abstract void SetRecentProperties(IList<ResultProperty> properties);

        /// <summary>
        /// The value that condition tests, of the object now being checked.
        /// </summary>
        public abstract object GetValue(Condition condition);

        /// <summary>
        /// The value of a property of the object now being checked, for conditions that compare
        /// with another property.
        /// </summary>
        public abstract object GetValue(PropertyInfo info);

        protected virtual void ConditionsChanged(ListChangedType changeType)
        {
            NotifyPropertyChanged("Conditions");
        }

        protected virtual int FindUniqueNumber(object owner)
        {
            return 1;
        }

        protected virtual void GenerateName(object owner)
        {
            if (!UserDefinedName)
            {
                SetName("Domain " + DomainNo);
            }
        }

        protected virtual void Validate()
        {
            OnValidChanged(true, null);
        }

        protected void OnValidChanged(bool valid, string message)
        {
            _validationMessage = message;
            ChangeProperty(ref _isValid, valid, "IsValid");
        }

        /// <summary>
        /// True when the object now being checked meets the domain's conditions.
        /// </summary>
        protected bool EvaluateConditions()
        {
            if (_conditions.Count == 0)
            {
                return true;
            }
            return _conditions.Any(group => EvaluateConditions(new ReadOnlyCollection<Condition>(group)));
        }

        /// <summary>
        /// True when every one of the conditions holds for the object now being checked.
        /// </summary>
        protected bool EvaluateConditions(ReadOnlyCollection<Condition> conditions)
        {
            foreach (Condition condition in conditions)
            {
                if (!condition.Evaluate(GetValue(condition), (property, species) => GetValue(property)))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Warnings from evaluating conditions go to the Warnings pane of the output window.
        /// </summary>
        internal static void writeWarning(string message)
        {
            OutputWindow.Instance.GetPane("Warnings").OutputString(DateTime.Now + ": " + message);
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
