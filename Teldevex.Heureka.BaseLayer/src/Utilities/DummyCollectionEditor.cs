/*
 * Keeps the standard collection editor for the given type but reports no edit style, so a property
 * grid offers no button to open it.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms.Design;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
  public class DummyCollectionEditor : CollectionEditor
  {
    public DummyCollectionEditor(Type type)
      : base(type)
    {
    }

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
      return UITypeEditorEditStyle.None;
    }
  }
}
