/*
 * Defines cleaning value types: how an area value is expressed, a set of reasons a cleaning guide
 * can report, and contracts for running a cleaning and reading per-species cleaning settings.
 */
using System;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Cleaning
{
	public enum AreaValueTypeEnum
	{
		Absolute,
		Percent
	}

	/// <summary>
	/// Marked Flags with power-of-two values, so several statuses combine with bitwise OR; Unknown
	/// is zero, the empty combination.
	/// </summary>
	[Flags]
	public enum CleaningGuideStatus
	{
		Unknown = 0,
		OK = 1,
		MeanHeightTooLow = 2,
		MeanHeightTooHigh = 4,
		NotEnoughPlots = 8,
		NotEnoughStems = 16,
		NotSaplingPlot = 32,
		TooOld = 64,
		IsReservedForIntensiveFertilization = 128,
		IsNatureConservationArea = 256,
		AnotherTreatmentAlreadyApplied = 512,
		NotActivated = 1024
	}

	internal interface ICleaningSimulator
	{
		bool Clean(TreatmentUnit treatmentUnit, double recStem, double yearOffset = 0d);
	}

	public interface IHeurekaCleaningSetting
	{
		/// <summary>
		/// Each setting is looked up by the int key spi; HasValidSettingFor lets a caller check
		/// that key before reading the others.
		/// </summary>
		int NumberOfTreesAfterThinningFor(int spi);
		double RelativeHeightAfterThinningFor(int spi);
		double VarianceAfterThinningFor(int spi);
		double MaxVarianceAfterThinningFor(int spi);
		bool HasValidSettingFor(int spi);
	}
}
