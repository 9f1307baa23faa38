// Replacement for the DotSpatial projection and expression forms, written from the program's
// calls: a list of the known coordinate systems to pick from, and a text box for a filter
// expression over a feature set's columns.
using System.Windows.Forms;
using DotSpatial.Data;

namespace DotSpatial.Projections.Forms
{
    public class ProjectionSelectControl : UserControl
    {
        private readonly ListBox _list = new ListBox { Dock = DockStyle.Fill };

        public ProjectionSelectControl()
        {
            // Only these four systems are offered, in one flat list, where DotSpatial's control
            // picks from categories of all its known systems.
            foreach (var code in new[] { 3006, 3021, 3857, 4326 }) _list.Items.Add(ProjectionInfo.FromEpsgCode(code));
            Controls.Add(_list);
        }

        /// <summary>The chosen system; one not in the list is added to it.</summary>
        public ProjectionInfo SelectedCoordinateSystem
        {
            get => _list.SelectedItem as ProjectionInfo;
            set
            {
                if (value == null) return;
                var i = _list.Items.Cast<ProjectionInfo>().ToList().FindIndex(p => p.ToProj4String() == value.ToProj4String());
                if (i < 0) i = _list.Items.Add(value);
                _list.SelectedIndex = i;
            }
        }
    }

    public class ProjectionSelectDialog : Form
    {
        private readonly ProjectionSelectControl _control = new ProjectionSelectControl { Dock = DockStyle.Fill };

        public ProjectionSelectDialog()
        {
            Text = "Projection";
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Controls.Add(_control);
            Controls.Add(ok);
            AcceptButton = ok;
        }

        public ProjectionInfo SelectedCoordinateSystem
        {
            get => _control.SelectedCoordinateSystem;
            set => _control.SelectedCoordinateSystem = value;
        }
    }
}

namespace DotSpatial.Symbology.Forms
{
    /// <summary>
    /// The expression is taken as typed, with no operator buttons and no check against the table,
    /// both of which DotSpatial's dialog has.
    /// </summary>
    public class SQLExpressionDialog : Form
    {
        private readonly TextBox _expression = new TextBox { Dock = DockStyle.Top };
        private readonly ListBox _columns = new ListBox { Dock = DockStyle.Fill };
        private IFeatureSet _source;

        public SQLExpressionDialog()
        {
            Text = "Filter expression";
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            _columns.DoubleClick += (s, e) => _expression.SelectedText = "[" + _columns.SelectedItem + "]";
            Controls.Add(_columns);
            Controls.Add(_expression);
            Controls.Add(ok);
            AcceptButton = ok;
        }

        /// <summary>The feature set whose columns the expression may name.</summary>
        public IFeatureSet AttributeSource
        {
            get => _source;
            set
            {
                _source = value;
                _columns.Items.Clear();
                if (value != null) _columns.Items.AddRange(value.GetColumns().Select(c => (object)c.ColumnName).ToArray());
            }
        }

        public string Expression
        {
            get => _expression.Text;
            set => _expression.Text = value;
        }
    }
}
