using System;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using System.Runtime.Serialization;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling
{
    /// <summary>
    /// A SimpleParameter is a ModelItem representing a parameter in the model
    /// </summary>
	[Serializable]
	public class SimpleParameter:ParameterBase
	{
        /// <summary>
        /// A new parameter has the value 0 until edited.
        /// </summary>
        private double _definition=0;

		/// <summary>
		/// Instantiates a new SimpleParameter
		/// </summary>
		public SimpleParameter(Model model):base(model)
		{
		}

		/// <summary>
		/// Gets a value indicating how the definition of model items in this list is populated
        /// See enum <see cref="PopulationMode"/>
		/// </summary>
		[Category("4. More information")]
		[ReadOnly(true)]
		[Description("How the parameter is populated")]
		public override PopulationMode PopulationMode
		{
			get
			{
				// Always ManualSimple, and read-only in the grid, because the value is typed in
				// directly.
				return PopulationMode.ManualSimple;
			}
		}

		/// <summary>
		/// Gets or sets the definition of the parameter. 
		/// </summary>
		[Category("1. Identification")]
        [ReadOnly(false)]
		[Description("The definition of this item. ")]
		[Bindable(false)]
		public double Definition
		{
			get { return _definition;}

			set
			{
                ChangeProperty(ref _definition, value, "Definition");
			}
		}

        /// <summary>
        /// Gets the names of  the properties that should always be hidden
        /// </summary>
        protected override IList<string> GetPropertyNamesToHide()
        {
            // A single number has no index sets, so "Sets" is never shown.
            return new[] { "Sets" };
        }

        internal override void ToZimpl(TextWriter textWriter)
        {
            // Dereferences ParentModel without a check, so the parameter must belong to a model
            // before it is written.
            if (ParentModel.Comments)
            {
                textWriter.Write("# Description : ");
                textWriter.WriteLine(Description);
            }

            textWriter.Write("param ");
            textWriter.Write(Name.ToLower());
            textWriter.Write(" :=");
            // A fresh NumberFormatInfo does not depend on the Windows regional settings, so 2.5 is
            // written as "param rate :=2.5 ;" and never with a comma.
            var formatter = new System.Globalization.NumberFormatInfo();
            formatter.CurrencyDecimalSeparator = ".";
            textWriter.Write(Definition.ToString(formatter));
            // The Zimpl output puts a space before ';', while the AMPL output does not.
            textWriter.WriteLine(" ;");
        }

        internal override void ToAmpl(TextWriter textWriter)
        {
            if (ParentModel.Comments)
            {
                textWriter.Write("# Description : ");
                textWriter.WriteLine(Description);
            }

            textWriter.Write("param ");
            textWriter.Write(Name.ToLower());
            textWriter.Write(" :=");
            var formatter = new System.Globalization.NumberFormatInfo();
            formatter.CurrencyDecimalSeparator = ".";
            textWriter.Write(Definition.ToString(formatter));
            textWriter.WriteLine(";");
        }

        private bool validateDouble(string value)
        {
            double x;
            return double.TryParse(value, out x);
        }

        #region ISerializable Members

        /// <summary>
		/// Gets the number of rows that are needed to define this parameter when it is written
		/// to a .dat file.
		/// </summary>
		/// <returns></returns>
		public override int GetRowCount()
		{
			// A single value always takes exactly one row in a .dat file.
			return 1;
		}

		private SimpleParameter(SerializationInfo info, StreamingContext context):base(info,context)
		{
            
		}

		protected override void WriteSerializationData(SerializationWriter sw)
		{
			base.WriteSerializationData(sw);
			// The value follows the base data, and ReadSerializationData reads it back as one
			// double in the same position.
			sw.Write(_definition);
		}

		protected override void ReadSerializationData(SerializationReader sr)
		{
			base.ReadSerializationData(sr);
			_definition = sr.ReadDouble();
		}
        #endregion
    }
}
