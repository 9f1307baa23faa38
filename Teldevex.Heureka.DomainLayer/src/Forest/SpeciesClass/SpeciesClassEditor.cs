/*
 * Property grid editor for the array properties of a species class table. It asks for a modal
 * style. EditValue opens the species class editor form on the table that owns the edited property,
 * then returns the value it was given unchanged.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using System.Runtime.CompilerServices;

namespace Teldevex.Heureka.DomainLayer.Forest.SpeciesClass
{
    class SpeciesClassEditor : UITypeEditor
    {
        private readonly Project _project;

        public SpeciesClassEditor(Project project)
        {
            _project = project;
        }


        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Edits land in the table itself. When the instance is not a species class table,
            // nothing is shown.
            var controlTable = context.Instance as SpeciesClassControlTable;
            if (controlTable != null)
            {
                var form = new SpeciesClassEditorForm(_project, controlTable);
                form.ShowDialog();
                form.Dispose();
            }
            return value;
        }
    }
}
