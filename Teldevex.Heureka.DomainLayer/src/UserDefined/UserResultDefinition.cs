/*
 * The project's names of the user results: one description per UserResultData column
 * (UserResult01 to UserResult10). Kept as a project item; UserResultDialog edits it, Simulation
 * writes the descriptions to the result database and ResultControl names the result nodes by them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.SerializationManagement;

namespace Teldevex.Heureka.DomainLayer.UserDefined
{
    [Serializable, Description("User results")]
    public class UserResultDefinition : IProjectItem, ISerializable
    {
        public const int NumberOfResults = 10;

        /// <summary>
        /// One user result: the description that names its column.
        /// </summary>
        public class UserResultItem
        {
            public string Description { get; set; }
        }

        private readonly Guid _guid;
        private string _name = "User results";
        private bool _changed;

        public UserResultDefinition()
        {
            _guid = Guid.NewGuid();
            _changed = true;
            Definitions = Enumerable.Range(0, NumberOfResults).Select(i => new UserResultItem()).ToArray();
        }

        private UserResultDefinition(SerializationInfo info, StreamingContext context)
        {
            using (SerializationReader reader = SerializationReader.GetReader(info))
            {
                _name = reader.ReadString();
                _guid = reader.ReadGuid();
                Definitions = reader.ReadList<string>().Select(d => new UserResultItem { Description = d }).ToArray();
            }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            using (SerializationWriter writer = SerializationWriter.GetWriter())
            {
                writer.Write(_name);
                writer.Write(_guid);
                writer.Write<string>(Definitions.Select(d => d.Description).ToList());
                writer.AddToInfo(info);
            }
        }

        /// <summary>
        /// A definition with NumberOfResults empty descriptions.
        /// </summary>
        public static UserResultDefinition Empty()
        {
            return new UserResultDefinition();
        }

        public IList<UserResultItem> Definitions { get; private set; }

        public UserResultItem this[int index]
        {
            get { return Definitions[index]; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; onItemChanged(); }
        }

        public Guid Guid => _guid;

        public event EventHandler ItemChanged;

        public bool IsChanged() => _changed;

        public void SetSaved() => _changed = false;

        public void ProjectLoaded(IProject project)
        {
            UserResultData.SetDefinition(this);
        }

        private void onItemChanged()
        {
            _changed = true;
            ItemChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
