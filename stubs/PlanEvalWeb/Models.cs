// Part of the PlanEvalWeb replacement: the web application's tables that the program publishes an
// MCDA model to (a project, its criteria tree, plans and their values, images, the groups and users
// allowed to weight it, and their invitations), written from the MCDA part's upload.
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.AspNet.Identity.EntityFramework;

namespace PlanEvalWeb.Models.Models
{
    public class Project
    {
        private Enum _objectiveWeightType;
        private Enum _planWeightType;

        public int Id { get; set; }
        public Guid ProjectGuid { get; set; }
        public string Name { get; set; }
        public bool LockValueFunctionBounds { get; set; }

        /// <summary>The weight method of the goals, stored as its number.</summary>
        public int ObjectiveWeightTypeCode { get; set; }

        /// <summary>The weight method of the plans, stored as its number.</summary>
        public int PlanWeightTypeCode { get; set; }

        /// <summary>The program's weight method of the goals.</summary>
        [NotMapped]
        public Enum ObjectiveWeightType
        {
            get => _objectiveWeightType;
            set { _objectiveWeightType = value; ObjectiveWeightTypeCode = Convert.ToInt32(value); }
        }

        /// <summary>The program's weight method of the plans.</summary>
        [NotMapped]
        public Enum PlanWeightType
        {
            get => _planWeightType;
            set { _planWeightType = value; PlanWeightTypeCode = Convert.ToInt32(value); }
        }
    }

    /// <summary>A node of the criteria tree, numbered in pre-order.</summary>
    public class Node
    {
        public int Id { get; set; }
        public Guid Guid { get; set; }
        public string Name { get; set; }
        public virtual Node Parent { get; set; }
        public virtual Project Project { get; set; }
        public bool LeafNode { get; set; }
        public int NodeIndex { get; set; }
        public int NodeDepth { get; set; }
        public int ValueType { get; set; }
        public string ColumnName { get; set; }
        public string Unit { get; set; }
    }

    public class Plan
    {
        public int Id { get; set; }
        public Guid Guid { get; set; }
        public string Name { get; set; }
        public virtual Project Project { get; set; }
    }

    /// <summary>A criterion's value for a plan; a chart has one a period.</summary>
    public class PlanValue
    {
        public int Id { get; set; }
        public virtual Node Node { get; set; }
        public virtual Plan Plan { get; set; }
        public int Period { get; set; }
        public double Year { get; set; }
        public double Value { get; set; }
        public virtual Image Image { get; set; }
    }

    /// <summary>An image the web server stored under ImageName.</summary>
    public class Image
    {
        public int Id { get; set; }
        public string ImageName { get; set; }
        public virtual Project Project { get; set; }
    }

    /// <summary>The nodes of a project that a group or user may weight.</summary>
    public class Permissions
    {
        public int Id { get; set; }
        public virtual Project Project { get; set; }
        public virtual ICollection<Node> Nodes { get; set; }
    }

    public class Group
    {
        public int Id { get; set; }
        public Guid Guid { get; set; }
        public string Name { get; set; }
        public virtual Permissions Permissions { get; set; }
        public virtual Project Project { get; set; }
        public virtual ICollection<User> Users { get; set; }
    }

    /// <summary>An invitation to register, once or for many users.</summary>
    public class RegistrationToken
    {
        public int Id { get; set; }
        public string Token { get; set; }
        public bool SingleRegistration { get; set; }
        public virtual Group GroupToJoin { get; set; }
        public virtual Permissions PermissionToGet { get; set; }
    }

    /// <summary>A registered user of the web application; its Id is a guid's string.</summary>
    public class User : IdentityUser
    {
        /// <summary>The invitation the user registered with.</summary>
        public string RegistrationToken { get; set; }
        public virtual ICollection<Permissions> Permissions { get; set; } = new List<Permissions>();
        public virtual ICollection<Group> Groups { get; set; } = new List<Group>();
    }
}

namespace PlanEvalWeb.Models.Models.Mcda
{
    /// <summary>A user's AHP comparison of two children of a node.</summary>
    public class NodeWeight
    {
        public int Id { get; set; }
        public virtual PlanEvalWeb.Models.Models.User User { get; set; }
        public virtual PlanEvalWeb.Models.Models.Node Parent { get; set; }
        public virtual PlanEvalWeb.Models.Models.Node Node1 { get; set; }
        public virtual PlanEvalWeb.Models.Models.Node Node2 { get; set; }
        public double Weight { get; set; }
    }

    /// <summary>A user's AHP comparison of two plans under a criterion.</summary>
    public class PlanWeight
    {
        public int Id { get; set; }
        public virtual PlanEvalWeb.Models.Models.User User { get; set; }
        public virtual PlanEvalWeb.Models.Models.Node Parent { get; set; }
        public virtual PlanEvalWeb.Models.Models.Plan Plan1 { get; set; }
        public virtual PlanEvalWeb.Models.Models.Plan Plan2 { get; set; }
        public double Weight { get; set; }
    }
}
