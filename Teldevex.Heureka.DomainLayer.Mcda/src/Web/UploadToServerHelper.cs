/*
 * Publishes an MCDA model into the web database context: the project row, its node tree, the
 * selected plans, per-plan values for each leaf node, groups, and stakeholders with their
 * permissions and registration tokens. UploadToServer runs these stages in a fixed order and
 * reports each through StatusChanged. The node and plan stages fill the _addedNodes and
 * _addedPlans maps, and the value and permission stages read them, so those stages must run first.
 * Rows that no longer match the model are removed before the rest is staged, and registration
 * mails queued along the way are sent only after the single SaveChanges succeeds.
 */
using MathNet.Numerics.LinearAlgebra;
using PlanEvalWeb.Data.Data;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.AppSettings;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.GIS.UI;
using Teldevex.Heureka.DomainLayer.ReportHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Data.Entity;
using System.Data.Entity.Migrations;
using System.Data.Entity.Validation;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Net.Mail;
using System.Threading.Tasks;
using System.Text;
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.GIS;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;
using System.Diagnostics.Eventing.Reader;
using PlanEvalWeb.Models.Models;
using PlanEvalWeb.Models.Models.Mcda;
using User = PlanEvalWeb.Models.Models.User;
using Image = PlanEvalWeb.Models.Models.Image;
using IdentityUserLogin = Microsoft.AspNet.Identity.EntityFramework.IdentityUserLogin;


namespace Teldevex.Heureka.DomainLayer.Mcda.Web {
    /// <summary>
    /// Implements the background-operation contracts: DoWork runs the whole upload using the model
    /// passed to the constructor, and the seven status reports match NumberOfBigSteps.
    /// </summary>
    public class UploadToServerHelper : ILongRunningOperation, IBackgroundOperation {

        /// <summary>
        /// Every staged add, update and removal goes through this context, and nothing reaches the
        /// database until SaveChanges in UploadToServer.
        /// </summary>
        PlanEvalDbContext _context;

        /// <summary>
        /// Set by uploadProject and null before it runs; every later query scopes its rows by this
        /// project's ProjectGuid.
        /// </summary>
        Project _project;

        /// <summary>
        /// Maps model node guids to their database nodes and is filled by uploadNodes.
        /// uploadValueForNode indexes it directly, so a guid missing from it throws
        /// KeyNotFoundException, while uploadPermission uses TryGetValue and skips unknown guids.
        /// </summary>
        Dictionary<Guid, Node> _addedNodes;

        /// <summary>
        /// Maps plan guids to database plans; uploadPlans uses Add, so two selected plans with the
        /// same guid throw ArgumentException.
        /// </summary>
        Dictionary<Guid, PlanEvalWeb.Models.Models.Plan> _addedPlans;

        /// <summary>
        /// Model given at construction. DoWork passes it to UploadToServer, and
        /// getNodeGuidsInProject reads its tree directly.
        /// </summary>
        McdaModel _model;

        /// <summary>
        /// Pairs of email address and registration token queued by addStakeholder and consumed only
        /// after the save succeeds.
        /// </summary>
        List<KeyValuePair<string, string>> _registrationMails;

        public UploadToServerHelper(PlanEvalDbContext context, McdaModel model) {
            _context = context;
            _model = model;
        }

        /// <summary>
        /// Every step only stages changes in the context, and the single SaveChanges at the
        /// end writes them all together. Stale rows are removed before the tree and plans are
        /// re-added, so a failure before the save leaves the database untouched, except for image
        /// files already sent by uploadImage.
        /// </summary>
        public void UploadToServer(McdaModel model) {
            // The per-run collections are recreated so that a second call does not see nodes,
            // plans or mails from an earlier run.
            try {
                _addedNodes = new Dictionary<Guid, Node>();

                _addedPlans = new Dictionary<Guid, PlanEvalWeb.Models.Models.Plan>();

                _registrationMails = new List<KeyValuePair<string, string>>();

                onStatusChanged("Publishing project", 1);
                // Must run first, because every later step reads _project.
                _project = uploadProject(model);

                onStatusChanged("Removing old project data", 1);
                // Runs before the tree and plans are staged. Rows whose guids are still in the
                // model are kept here and then reused and updated by uploadNode and uploadPlans.
                removeOldProjectData(model);

                onStatusChanged("Publishing nodes", 1);
                uploadNodes(model.RootNode);

                onStatusChanged("Publishing plans", 1);
                uploadPlans(model.GetSelectedPlans());

                onStatusChanged("Publishing node values", 1);
                // Depends on _addedNodes and _addedPlans, so it has to follow uploadNodes and
                // uploadPlans.
                uploadNodeValues(model.RootNode, model.GetSelectedPlans());

                onStatusChanged("Publishing Groups", 1);
                // Groups are staged before users because addStakeholder looks a group up in the
                // context's Local set first and finds the ones added in this run.
                uploadGroups(model.Groups);

                onStatusChanged("Publishing Users", 1);
                uploadUsers(model.Stakeholders);

                _context.SaveChanges();

                // Mails are sent synchronously, one at a time, after the data is saved. A send
                // failure jumps to the catch blocks below, skips the remaining mails and leaves
                // the saved data in place.
                foreach (KeyValuePair<string, string> mail in _registrationMails) {
                    SendRegistrationLinkAsync(mail.Key, mail.Value).GetAwaiter().GetResult();
                }
            }
            catch (DbEntityValidationException e) {
                // Flattens all validation failures into "Property: message" lines in a single
                // message box. The exception is not rethrown, so the caller returns normally.
                MessageBox.Show(string.Join("\r\n", e.EntityValidationErrors.SelectMany(r => r.ValidationErrors).Select(v => v.PropertyName + ": " + v.ErrorMessage)), "Data Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            catch (Exception ex) {
                // Any other failure is shown in an error dialog and is also swallowed.
                ErrorDialog ed = new ErrorDialog(ex, true);
                ed.ShowDialog();
            }
        }

        /// <summary>
        /// Raises StatusChanged only when there is a subscriber. Each stage passes one step, so the
        /// seven stages add up to NumberOfBigSteps.
        /// </summary>
        void onStatusChanged([Localizable(true)] string text, int steps) {
            if (StatusChanged != null) {
                StatusChanged(this, new StatusEventArgs(text, steps));
            }
        }

        #region Upload Nodes

        Project uploadProject(McdaModel model) {
            // Looked up by the model's Guid, so uploading the same model again updates the same
            // project row instead of creating a new one.
            Project project = _context.Projects.FirstOrDefault(p => p.ProjectGuid == model.Guid);

            bool addProject = false;
            if (project == null)
            {
                project = new Project();
                addProject = true;
            }

            project.Name = model.Name;
            project.ProjectGuid = model.Guid;
            project.ObjectiveWeightType = model.GoalWeightMethod;
            project.PlanWeightType = model.PlanWeightMethod;
            project.LockValueFunctionBounds = model.LockValueFunctionBounds;

            // Only a new instance needs Add; an existing row is already tracked, so the property
            // changes above are saved with it.
            if (addProject)
            {
                _context.Projects.Add(project);
            }

            return project;
        }

        void removeOldProjectData(McdaModel model) {
            // Every plan value and image row of the project is removed, including those of kept
            // nodes, because uploadValueForNode always creates new rows.
            var oldPlanValues = _context.PlanValues.Include(pv => pv.Node).Where(pv => pv.Node.Project.ProjectGuid == _project.ProjectGuid);
            _context.PlanValues.RemoveRange(oldPlanValues);

            var oldImages = _context.Images.Include(i => i.Project).Where(i => i.Project.ProjectGuid == _project.ProjectGuid);
            _context.Images.RemoveRange(oldImages);

            var nodeGuidsInProject = getNodeGuidsInProject();

            var planGuidsInProject = model.GetSelectedPlans().Select(p => p.Guid).ToList();

            HashSet<Guid> nodeGuidsRemoved = new HashSet<Guid>();

            // Enumerating the query runs it against the database and collects the guids of this
            // project's nodes that are no longer in the model's tree.
            foreach (Node n in _context.Nodes.Where(n => n.Project.ProjectGuid == _project.ProjectGuid && !nodeGuidsInProject.Contains(n.Guid))) {
                nodeGuidsRemoved.Add(n.Guid);
            }

            // Weights that refer to a removed node as parent or on either side are removed along
            // with the nodes, so no weight is left pointing at a deleted node.
            var oldNodeWeights = _context.NodeWeights.Include(w => w.Node1).Include(w => w.Node2).Where(w =>
                nodeGuidsRemoved.Contains(w.Parent.Guid) ||
                nodeGuidsRemoved.Contains(w.Node1.Guid) ||
                nodeGuidsRemoved.Contains(w.Node2.Guid));
            _context.NodeWeights.RemoveRange(oldNodeWeights);

            var oldNodes = _context.Nodes.Include(n => n.Project).Where(n => n.Project.ProjectGuid == _project.ProjectGuid && !nodeGuidsInProject.Contains(n.Guid));
            _context.Nodes.RemoveRange(oldNodes);

            HashSet<Guid> planGuidsRemoved = new HashSet<Guid>();
            foreach (PlanEvalWeb.Models.Models.Plan p in _context.Plans.Where(p => p.Project.ProjectGuid == _project.ProjectGuid && !planGuidsInProject.Contains(p.Guid))) {
                planGuidsRemoved.Add(p.Guid);
            }

            // Plan weights go if their parent node was removed or if either plan is no longer
            // selected.
            var oldPlanWeights = _context.PlanWeights.Include(w => w.Plan1).Include(w => w.Plan2).Where(w =>
                nodeGuidsRemoved.Contains(w.Parent.Guid) ||
                planGuidsRemoved.Contains(w.Plan1.Guid) ||
                planGuidsRemoved.Contains(w.Plan2.Guid));
            _context.PlanWeights.RemoveRange(oldPlanWeights);

            var oldPlans = _context.Plans.Include(p => p.Project).Where(p => p.Project.ProjectGuid == _project.ProjectGuid && !planGuidsInProject.Contains(p.Guid));
            _context.Plans.RemoveRange(oldPlans);

            // Tokens still held by pending users in the model are kept. Any other token linked to
            // this project through its permission or its group is removed.
            var tokensInProject = model.Stakeholders.OfType<PendingWebUser>().Select(t => t.RegistrationToken).ToList();

            var regTokens = _context.RegistrationTokens
                            .Include(t => t.PermissionToGet)
                            .Include(t => t.PermissionToGet.Project)
                            .Include(t => t.GroupToJoin)
                            .Include(t => t.GroupToJoin.Project)
                            .Where(t => !tokensInProject.Contains(t.Token) &&
                                        (t.PermissionToGet.Project.ProjectGuid == _project.ProjectGuid || t.GroupToJoin.Project.ProjectGuid == _project.ProjectGuid))
                                        .ToList();
            _context.RegistrationTokens.RemoveRange(regTokens);


            var groupGuids = model.Groups.Select(g => g.Guid).ToList();
            // The All(!=) test keeps only groups whose guid matches none of the model's group
            // guids.
            var groupsToRemove = _context.Groups.Include(g => g.Project).Where
            (
                g => g.Project.ProjectGuid == _project.ProjectGuid &&
                     groupGuids.All(groupGuid => groupGuid != g.Guid)
            );
            _context.Groups.RemoveRange(groupsToRemove);

            // All of the project's permissions are removed because uploadPermission creates fresh
            // rows for groups, tokens and users on every run.
            var permissionsToRemove = _context.Permissions.Include(p => p.Project).Where(p => p.Project.ProjectGuid == _project.ProjectGuid);
            _context.Permissions.RemoveRange(permissionsToRemove);
        }

        /// <summary>
        /// Walks the tree depth-first from the stored model's root; the HashSet holds each guid
        /// once.
        /// </summary>
        ICollection<Guid> getNodeGuidsInProject() {
            HashSet<Guid> res = new HashSet<Guid>();
            addNodeAndChildrenToCollection(res, _model.RootNode);
            return res;
        }

        void addNodeAndChildrenToCollection(ICollection<Guid> col, GCNode node) {
            col.Add(node.Guid);
            foreach (GCNode child in node.ChildNodes) {
                addNodeAndChildrenToCollection(col, child);
            }
        }

        /// <summary>
        /// The root starts at index 0 and depth 0.
        /// </summary>
        void uploadNodes(GCNode node) {
            int index = 0;
            uploadNodes(node, null, ref index, 0);
        }
        /// <summary>
        /// index is shared by ref across the recursion, so it counts nodes in preorder. For
        /// example, with a root whose first child has one child, and a second child below the root,
        /// the indexes are 0, 1, 2 and 3, and the depths are 0, 1, 2 and 1. A duplicate guid in the
        /// tree throws in Add.
        /// </summary>
        void uploadNodes(GCNode node, Node parentDbNode, ref int index, int depth) {
            Node dbNode = uploadNode(node, parentDbNode, index, depth);
            _addedNodes.Add(node.Guid, dbNode);
            foreach (GCNode child in node.ChildNodes) {
                index++;
                uploadNodes(child, dbNode, ref index, depth + 1);
            }
        }

        Node uploadNode(GCNode node, Node parentDbNode, int index, int depth) {
            bool add = false;
            // Looked up by node guid alone. An existing row is reused and reassigned to this
            // project and parent.
            Node dbNode = _context.Nodes.FirstOrDefault(n => n.Guid == node.Guid);
            if (dbNode == null) {
                add = true;
                dbNode = new Node();
            }
            dbNode.Guid = node.Guid;
            dbNode.Name = node.Name;
            dbNode.Parent = parentDbNode;
            dbNode.Project = _project;
            dbNode.LeafNode = (node.ChildNodes.Count == 0);
            dbNode.NodeIndex = index;
            dbNode.NodeDepth = depth;

            // Only leaves with a configuration get a ValueType; other nodes keep whatever value an
            // existing row already has.
            if (dbNode.LeafNode && node.Configuration != null) {
                dbNode.ValueType = (int)node.Configuration.SelectedValueType;
            }

            if (add) {
                _context.Nodes.Add(dbNode);
            }
            return dbNode;
        }

        /// <summary>
        /// Each selected plan is created or updated by guid, with the plan's Alias stored as its
        /// name.
        /// </summary>
        void uploadPlans(IEnumerable<IPlan> plans) {
            foreach (IPlan plan in plans) {
                bool add = false;
                PlanEvalWeb.Models.Models.Plan dbPlan = _context.Plans.FirstOrDefault(p => p.Guid == plan.Guid);
                if (dbPlan == null) {
                    dbPlan = new PlanEvalWeb.Models.Models.Plan();
                    add = true;
                }

                dbPlan.Guid = plan.Guid;
                dbPlan.Name = plan.Alias;
                dbPlan.Project = _project;

                if (add) {
                    _context.Plans.Add(dbPlan);
                }
                _addedPlans.Add(plan.Guid, dbPlan);
            }
        }

        void uploadNodeValues(GCNode node, IList<IPlan> plans) {
            if (node.ChildNodes.Count == 0) {
                // Every leaf must be configured. The exception aborts the whole upload before
                // anything is saved.
                if (node.Configuration == null || !node.Configuration.Configured) {
                    throw new Exception("Node " + node.Name + " is not configured");
                }
            }

            int numberOfDummyPlans = plans.OfType<DummyPlan>().Count();
            // When any DummyPlan is among the plans, leaf types other than NoValue and Image are
            // switched to ManualValue. This changes the model's own configuration, not just the
            // uploaded copy. Configuration is non-null here because the check above has already
            // passed for leaves.
            if ((node.ChildNodes.Count == 0) && (numberOfDummyPlans > 0) && (node.Configuration.SelectedValueType != ValueConfiguration.ValueType.NoValue)
                && (node.Configuration.SelectedValueType != ValueConfiguration.ValueType.Image)) {
                node.Configuration.SelectedValueType = ValueConfiguration.ValueType.ManualValue;
            }

            // Values are stored only for leaves, one per plan; inner nodes just recurse.
            if (node.ChildNodes.Count == 0) {
                foreach (IPlan plan in plans) {
                    uploadValueForNode(node, plan);
                }
            }
            else {
                foreach (GCNode child in node.ChildNodes) {
                    uploadNodeValues(child, plans);
                }
            }
        }

        void uploadValueForNode(GCNode node, IPlan plan) {
            // Default row for period 0. The chart types replace it with one row per table row.
            PlanValue pValue = new PlanEvalWeb.Models.Models.PlanValue();
            pValue.Node = _addedNodes[node.Guid];
            pValue.Plan = _addedPlans[plan.Guid];
            pValue.Period = 0;

            IList<PeriodAggregate> aggregates;
            var add = true;
            string columnHeader = null;
            string unitName = null;

            // The column header comes from a conditional aggregate's result property: its
            // DisplayName if it has one, otherwise the property name. The chart branch can
            // overwrite it.
            if (node.Configuration.TotalAggregate is PeriodTotalAggregate aggregate) {

                if (aggregate.PeriodAggregate is ConditionalPeriodAggregate periodAggregate) {
                    var nextProp = periodAggregate.ResultProperty.Property;
                    var attribute = nextProp.GetAttribute<DisplayNameAttribute>();
                    columnHeader = attribute == null ? nextProp.Name : attribute.DisplayName;
                }
            }

            ValueConfiguration.ValueType currentType = node.Configuration.SelectedValueType;

            switch (currentType) {
                case ValueConfiguration.ValueType.ManualValue:
                case ValueConfiguration.ValueType.Aggregate:
                    // The unboxing cast requires GetValue to return a boxed double for these two
                    // types.
                    pValue.Value = (double)node.GetValue(plan, out aggregates, out unitName);
                    break;
                case ValueConfiguration.ValueType.Chart:
                case ValueConfiguration.ValueType.PlanWiseDiagram:
                    // For chart types the default period-0 row is not added; the table rows below
                    // replace it.
                    add = false;
                    DataTable table = node.GetValue(plan, out aggregates, out unitName) as DataTable;
                    if (table == null) {
                        throw new Exception("Datatable could not be generated");
                    }
                    // A usable table needs period, year and value columns. With fewer columns the
                    // value counts as missing, and the message names the aggregate's result
                    // property when one is found.
                    if (table.Columns.Count < 3) {
                        SimplePeriodAggregate agg = null;
                        if (node.Configuration.SelectedValueType == ValueConfiguration.ValueType.Chart) {
                            agg = node.Configuration.ChartAggregate as SimplePeriodAggregate;
                        }
                        else {
                            ReportDefinition rd = node.Configuration.PlanWiseObject as ReportDefinition;
                            if (rd != null) {
                                agg = rd.PeriodAggregates[0] as SimplePeriodAggregate;
                            }
                        }
                        string name = agg == null ? node.Name : agg.ResultProperty.Property.Name + " (" + node.Name + ")";
                        throw new Exception("Value for " + name + " not present in " + plan.Alias);
                    }
                    columnHeader = table.Columns[2].ColumnName;
                    foreach (DataRow r in table.Rows) {
                        PlanValue pvNew = new PlanEvalWeb.Models.Models.PlanValue();
                        pvNew.Node = pValue.Node;
                        pvNew.Plan = pValue.Plan;
                        pvNew.Period = Convert.ToInt32(r[0]);
                        pvNew.Year = Convert.ToDouble(r[1]);
                        // A DBNull value cell is stored as 0.0.
                        pvNew.Value = ((r[2]) is System.DBNull) ? 0.0 : Convert.ToDouble(r[2]);
                        _context.PlanValues.Add(pvNew);
                    }
                    break;
                case ValueConfiguration.ValueType.Map:
                    MapSettings map = (MapSettings)node.GetValue(plan, out aggregates, out unitName);
                    break;
                case ValueConfiguration.ValueType.Image:
                    ImageValue imageValue = (ImageValue)node.GetValue(plan, out aggregates, out unitName);
                    // The image file is sent over HTTP right away, before SaveChanges, and the
                    // server's response becomes the stored image name.
                    string fileName = uploadImage(imageValue.CurrentPath);
                    var dbImage = new PlanEvalWeb.Models.Models.Image() { ImageName = fileName, Project = _project };
                    dbImage = _context.Images.Add(dbImage);
                    pValue.Image = dbImage;
                    break;
            }
            // Column name and unit are set on the shared node row, so the last plan processed
            // decides them.
            pValue.Node.ColumnName = columnHeader;
            pValue.Node.Unit = unitName;

            if (add) {
                _context.PlanValues.Add(pValue);
            }
        }

        /// <summary>
        /// Uploads an image to plan eval server
        /// </summary>
        /// <param name="imagePath"></param>
        /// <returns>Image name</returns>
        string uploadImage(string imagePath) {
            // Posts the file to "/Upload" under the configured web server, with login and password
            // from ServerSettings sent as request headers. The response bytes are decoded as UTF-8
            // and returned as the file name.
            var webClient = new WebClient();
            ServerSettings settings = AppSettingsManager.Settings<ServerSettings>();

            webClient.Headers.Add(new NameValueCollection {
                { "Email", settings.Login },
                { "Password", settings.Password },
                { "RememberMe", "false" }
            });
            string submit = settings.CompleteWebServer + "/Upload";

            byte[] responseBytes = webClient.UploadFile(submit, imagePath);

            return Encoding.UTF8.GetString(responseBytes);
        }

        #endregion

        #region Upload Stakeholders

        /// <summary>
        /// Only StakeholderGroup entries are handled. Each group gets a new permission row built
        /// from its included nodes.
        /// </summary>
        void uploadGroups(ICollection<IStakeholder> groups) {
            foreach (StakeholderGroup gr in groups.OfType<StakeholderGroup>()) {
                Group g = _context.Groups.FirstOrDefault(g1 => g1.Guid == gr.Guid);
                var add = false;

                Permissions perm = uploadPermission(gr);

                if (g == null) {
                    g = new Group();
                    add = true;
                }
                g.Guid = gr.Guid;
                g.Name = gr.Name;
                g.Permissions = perm;
                g.Project = _project;

                // An existing group's user list is cleared; web users are added back to their
                // groups in addStakeholder.
                if (!add && g.Users != null) {
                    g.Users.Clear();
                }
                if (add) {
                    _context.Groups.Add(g);
                }
            }
        }

        void uploadUsers(ICollection<IStakeholder> stakeholders) {
            foreach (IStakeholder sh in stakeholders) {
                // Plain Stakeholder entries are not uploaded.
                if (sh is Stakeholder) {
                    continue;
                }
                // For each account already registered with this pending token, a WebUser is built
                // and uploaded. A single-use token then stops there. A multi-use token, or one
                // with no registered users, falls through and is uploaded as well.
                if (sh is PendingWebUser pending) {
                    List<User> users = _context.Users.Where(u => u.RegistrationToken == pending.RegistrationToken).ToList();

                    if (users.Any()) {
                        foreach (User u in users) {
                            addStakeholder(WebUserFromUser(u, pending));
                        }
                        if (!pending.MultiUse) {
                            continue;
                        }
                    }
                }
                addStakeholder(sh);
            }
        }

        /// <summary>
        /// A null, empty or whitespace address returns without sending. The sender falls back to
        /// SmtpLogin when no sender address is configured.
        /// </summary>
        public static async Task SendRegistrationLinkAsync(string email, string token) {
            if (string.IsNullOrWhiteSpace(email)) {
                return;
            }

            ServerSettings settings = AppSettingsManager.Settings<ServerSettings>();

            using (MailMessage message = new MailMessage()) {

                const string subject = "Register to PlanEvalWeb";

                message.Subject = subject;
                message.Body = GenerateRegistrationMessageBody(TokenGenerator.GetCompleteURL(token, email));
                message.IsBodyHtml = true;
                message.From = new MailAddress(String.IsNullOrWhiteSpace(settings.SmtpSenderAddress) ? settings.SmtpLogin : settings.SmtpSenderAddress, settings.SmtpDisplayName);
                message.To.Add(email);

                await MailHandler.SendMailAsync(settings.SmtpServer, settings.SmtpPort, settings.SmtpSsl, settings.SmtpLogin, settings.SmtpPassword, message);
            }
        }

        /// <summary>
        /// A body.html file in the common directory is used when it exists; otherwise the built-in
        /// text is used. Either one is a format string with {0} replaced by the URL, so any literal
        /// braces in the file must be doubled or string.Format throws.
        /// </summary>
        static string GenerateRegistrationMessageBody(string url) {
            const string filename = "body.html";

            string messageBody;
            string filepath = Path.Combine(AppSettingsManager.Settings<DirectorySettings>().GetCommonDirectory(), filename);

            if (File.Exists(filepath)) {
                messageBody = File.ReadAllText(filepath);
            }
            else {
                messageBody = "You have been invited to use PlanEvalWeb! Use <a href=\"{0}\">this link</a> to register an account";
            }

            return string.Format(messageBody, url);
        }

        void addStakeholder(IStakeholder sh) {
            // The Local set is searched first so that groups added in this run and not yet saved
            // are found; the database query is the fallback. g is null when the guid matches
            // neither.
            Group g = _context.Groups.Local.FirstOrDefault(g1 => g1.Guid == sh.Group) ?? _context.Groups.FirstOrDefault(g1 => g1.Guid == sh.Group);

            if (sh is PendingWebUser pending) {
                // An existing token is reused. A mail is queued only for a newly created,
                // single-use token, and only when SMTP sendout is enabled.
                RegistrationToken rt = _context.RegistrationTokens.FirstOrDefault(t => t.Token == pending.RegistrationToken);

                if (rt == null) {
                    rt = new RegistrationToken();

                    if (AppSettingsManager.Settings<ServerSettings>().SmtpEnableSendout && !pending.MultiUse) {
                        _registrationMails.Add(new KeyValuePair<string, string>(pending.Email, pending.RegistrationToken));
                    }
                }
                Permissions perm = uploadPermission(pending);
                rt.GroupToJoin = g;
                rt.SingleRegistration = !pending.MultiUse;
                rt.Token = pending.RegistrationToken;
                rt.PermissionToGet = perm;
                // AddOrUpdate matches on Token, so a token that already exists is updated instead
                // of duplicated.
                _context.RegistrationTokens.AddOrUpdate(t => t.Token, rt);
            }
            else if (sh is WebUser wUser) {
                // Users are keyed by the lower-case string form of the guid. A web user with no
                // matching account is skipped.
                User user = _context.Users.Find(wUser.Guid.ToString().ToLower());
                if (user != null) {
                    Permissions perm = uploadPermission(wUser);
                    user.Permissions.Add(perm);

                    // Removes the user from every saved group of this project and then adds the
                    // selected one. Memberships in other projects are left as they are.
                    List<Group> groups = _context.Groups.Include(g1 => g1.Project).Where(g1 => g1.Project.ProjectGuid == _project.ProjectGuid).ToList();

                    foreach (Group group in groups) {
                        user.Groups.Remove(group);
                    }

                    if (g != null && !user.Groups.Contains(g)) {
                        user.Groups.Add(g);
                    }
                }
            }
        }

        Permissions uploadPermission(IStakeholder sh) {
            // Creates a new permission row on every call. Included guids that are not in
            // _addedNodes are skipped.
            Permissions perm = new Permissions() { Project = _project, Nodes = new List<Node>() };
            foreach (Guid g in sh.IncludedNodes) {
                Node n;
                if (_addedNodes.TryGetValue(g, out n)) {
                    perm.Nodes.Add(n);
                }
            }
            return _context.Permissions.Add(perm);
        }

        /// <summary>
        /// user.Id must parse as a Guid, otherwise the Guid constructor throws FormatException.
        /// Everything except the guid and name is copied from the pending entry.
        /// </summary>
        public static WebUser WebUserFromUser(User user, PendingWebUser pending) {
            return new WebUser() {
                Guid = new Guid(user.Id),
                Group = pending.Group,
                Include = pending.Include,
                IncludedNodes = pending.IncludedNodes,
                Name = user.UserName,
                Weight = pending.Weight
            };
        }

        #endregion

        public int NumberOfBigSteps {
            get { return 7; }
        }

        public event EventHandler<StatusEventArgs> StatusChanged;

        public event CancelEventHandler ProgressChanged;

        public event CancelEventHandler WorkChanged;

        /// <summary>
        /// Uses the model passed to the constructor.
        /// </summary>
        public void DoWork() {
            UploadToServer(_model);
        }
    }
}
