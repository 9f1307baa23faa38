/*
 * Database set filled from an integer span that the user types in. Both constructors set DataType
 * to Integer. SpanFrom and SpanTo are editable in the property grid, and each setter passes its
 * backing field and the property name to ChangeProperty rather than assigning the field itself.
 */
using System;
using System.ComponentModel;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling
{
    [Serializable()]
    class UserDefinedIntegerSet : DatabaseSet
    {
        public UserDefinedIntegerSet(string name, string index)
            : base(name, index)
        {
            this.DataType = DataType.Integer;
        }

        public UserDefinedIntegerSet(string name, string index, Model model)
            : base(name, index, model)
        {
            this.DataType = DataType.Integer;
        }

        [Category("4. More information"), ReadOnly(false), Description("The start number for the span for this set. E.g. 1..'45'")]
        public override int SpanFrom
        {
            get { return _spanFrom; }
            set
            {
                // The property name passed here must match the property, "SpanFrom".
                base.ChangeProperty(ref _spanFrom, value, "SpanFrom");
            }
        }

        [Category("4. More information"), ReadOnly(false), Description("The user enters the data in the set by setting a span. \nThis is the start number for the span. E.g. '1'..45")]
        public override int SpanTo
        {
            get { return _spanTo; }
            set
            {
                // The name given to ChangeProperty is "SpanTo", matching this property.
                base.ChangeProperty(ref _spanTo, value, "SpanTo");
            }
        }

        protected UserDefinedIntegerSet(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
