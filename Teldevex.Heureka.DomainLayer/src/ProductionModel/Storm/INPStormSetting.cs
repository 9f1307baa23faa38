/*
 * Storm settings contract that returns current and default data as binding lists and can be cloned
 * through ICloneable. InitialSource chooses how an initial value is obtained.
 */
using System;
using System.ComponentModel;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ProductionModel.Storm
{
	public interface IStormSettings<T> : ICloneable
	{
		BindingList<T> GetData();
		BindingList<T> GetDefaultData();
	}
}

namespace Teldevex.Heureka.DomainLayer.ProductionModel
{
	public enum InitialSource
	{
		[Description("Use function/model to calculate initial value")]
		UseFunction,
		[Description("Use value from database if exists, else calculated")]
		FromDatabase
	}
}
