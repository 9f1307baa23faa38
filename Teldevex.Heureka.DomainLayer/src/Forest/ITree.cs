/*
 * Declares one tree record as growth, mortality and volume code see it: size, bark, age, species,
 * stem counts and results. BasalArea, Species, SpeciesGroup, AgeToBH and the tree categories are
 * get-only, so callers cannot set them through this interface.
 */
using System;
using Teldevex.Heureka.DomainLayer;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.Forest
{
	public interface ITree
	{
		#region variables
		float AgeToBH				{ get; }
		TreeOrigin TreeOrigin		{ get; set; }
		float Mortality				{ get; set; }
		SpeciesCode Species			{ get; }
		SpeciesGroupCode SpeciesGroup		{ get; }
		float Stems					{ get; set; }
		float StemsResidual			{ get; set; }
		TreeType TreeType			{ get; set; }
		float Diameter				{ get; set; }
		float BarkThickness			{ get; set; }
		float BasalArea				{ get; }
		float Height				{ get; set; }
		float AgeBH					{ get; set; }
		float AgeTotal				{ get; set; }
		float Volume				{ get; set; }
		float Growth				{ get; set; }
		/// <summary>
		/// These three arrays are get-only, but a caller holding the array can still change its
		/// elements.
		/// </summary>
		float[] HeightArray			{ get; }
		float[] DiameterArray		{ get; }
		float[] BarkThicknessArray	{ get; }
		double Bal					{ get; set; }
		float CalculationAgeBH			{ get; set; }
		PredictionUnit PredictionUnit		{get;}
		TreeCategoryType TreeCategory	{ get; }
		TreeCategoryType TreeCategoryResidual { get; }
		#endregion variables

		bool IsTypeOf(TreeType treeType);
		bool IsOverstoreyTree();

		Guid LayerId { get; set; }
	}
}
