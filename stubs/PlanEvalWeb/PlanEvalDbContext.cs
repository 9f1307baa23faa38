// Part of the PlanEvalWeb replacement: the web application's database, reached through the
// connection string that the program's settings give (a server on this machine for a try).
using System.Data.Common;
using System.Data.Entity;
using Microsoft.AspNet.Identity.EntityFramework;
using PlanEvalWeb.Models.Models;
using PlanEvalWeb.Models.Models.Mcda;

namespace PlanEvalWeb.Data.Data
{
    public class PlanEvalDbContext : IdentityDbContext<User>
    {
        public PlanEvalDbContext(string nameOrConnectionString) : base(nameOrConnectionString)
        {
        }

        public PlanEvalDbContext(DbConnection connection) : base(connection, true)
        {
        }

        public DbSet<Project> Projects { get; set; }
        public DbSet<Node> Nodes { get; set; }
        public DbSet<Plan> Plans { get; set; }
        public DbSet<PlanValue> PlanValues { get; set; }
        public DbSet<Image> Images { get; set; }
        public DbSet<Group> Groups { get; set; }
        public DbSet<Permissions> Permissions { get; set; }
        public DbSet<RegistrationToken> RegistrationTokens { get; set; }
        public DbSet<NodeWeight> NodeWeights { get; set; }
        public DbSet<PlanWeight> PlanWeights { get; set; }
    }
}
