/*
 * Stands in for a plan and carries only an alias, a random Guid and a selection flag, and its
 * description is always empty. Selection can change through the Selected setter, which goes
 * through ChangeProperty from the undoable base class, or through SetSelected, which writes the
 * field directly. For serialization, GetObjectData writes the three fields under fixed keys, and
 * the serialization constructor reads them back under the same keys.
 */
using System;
using System.Runtime.Serialization;
using System.Text;
using Teldevex.Heureka.BaseLayer.CommandHandling;

namespace Teldevex.Heureka.DomainLayer.Mcda
{
    [Serializable]
    public class DummyPlan : UndoablePropertyChangedBase, IPlan, ISerializable
    {
        private string _alias;
        private Guid _guid;
        private bool _selected;

        public DummyPlan(string alias)
        {
            _alias = alias;
            // Each instance built here gets a new Guid, so only the serialization constructor
            // restores an existing identity.
            _guid = Guid.NewGuid();
        }

        public Guid Guid
        {
            get { return _guid; }
        }

        public string Description
        {
            get { return string.Empty; }
        }

        public string Alias
        {
            get { return _alias; }
            set { _alias = value; }
        }

        public bool Selected
        {
            get { return _selected; }
            set { ChangeProperty(ref _selected, value, "Selected"); }
        }

        public void SetSelected(bool selected)
        {
            // Writes the field without ChangeProperty, unlike the Selected setter.
            _selected = selected;
        }

        #region ISerializable implementation
        public DummyPlan(SerializationInfo info, StreamingContext context)
        {
            _alias = info.GetString("alias");
            _guid = (Guid)info.GetValue("guid", typeof(Guid));
            _selected = info.GetBoolean("selected");
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("alias", _alias);
            info.AddValue("guid", _guid);
            info.AddValue("selected", _selected);
        }
        #endregion
    }
}
