using System;
using System.Windows.Forms;
using System.Xml.Serialization;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.ValueModel;

/// <summary>Converter for Pricelist enums</summary>
class LogPartsConverter : ResourceEnumConverter {
	/// <summary>Constructor for this class</summary>
	public LogPartsConverter() : base(typeof(TimberPricelist.LogParts), Properties.Resources.ResourceManager) {
	} //LogPartsConverter
}
