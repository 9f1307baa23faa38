/*
 * Writes per-species correction factors for treatment units back to the forest database inside one
 * transaction. UpdateDatabase turns every factor other than 1 (every factor, for a unit with stored
 * rows) into a CorrectionFactorEntity through the matching createCorrFactor overload. It accepts
 * either SpeciesCollection values keyed by species group or Dictionary<SpeciesCode, double> values
 * keyed by species. It then copies the new factor onto the rows already stored for the same
 * treatment units and bulk-updates them. Any exception rolls the transaction back and is rethrown.
 */
using EFCore.BulkExtensions;
using Microsoft.EntityFrameworkCore;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.BaseLayer.Database.ForestDb;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Microsoft.EntityFrameworkCore.Storage;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using CorrectionFactorEntity = Teldevex.Heureka.BaseLayer.Database.ForestDb.Models.CorrectionFactorEntity;
using System.Collections;

namespace Teldevex.Heureka.DomainLayer.CommonForestModels;

public class CorrectionFactorDbHandler
{
    /// <summary>
    /// Used to open a new ForestDbContext on each call, so no context is kept between calls.
    /// </summary>
    private readonly DBInfo _dbInfo;

    public CorrectionFactorDbHandler(DBInfo dbinfo)
    {
        _dbInfo = dbinfo;
    }

    public void UpdateDatabase<T>(IDictionary<Guid, T> corrFactors, CorrectionType corrType)
    {
        // An empty input returns before a context is opened, which also keeps ElementAt(0) below
        // from throwing.
        if (corrFactors.Count == 0)
            return;

        using ForestDbContext ctx = _dbInfo.CreateForestContext();
        using IDbContextTransaction dbTrans = ctx.Database.BeginTransaction();
        try
        {
            HashSet<Guid> treatmentUnitGuids = corrFactors.Select(kvp => kvp.Key).ToHashSet();
            // Loaded without tracking because the rows are written through BulkUpdate rather than
            // SaveChanges. A treatment unit may have several stored rows.
            List<CorrectionFactorEntity> currCorrFactors = ctx.CorrectionFactors.AsNoTracking()
                .Where(corr => treatmentUnitGuids.Contains(corr.TreatmentUnitGuid)).ToList();
            HashSet<Guid> storedUnitGuids = currCorrFactors.Select(corr => corr.TreatmentUnitGuid).ToHashSet();



            List<CorrectionFactorEntity> modCorrFactors = new(corrFactors.Count);
            // Only the first value's runtime type chooses the branch. Later values of another type
            // are skipped by the pattern checks in the loops.
            if (corrFactors.Values.ElementAt(0) is SpeciesCollection)
            {
                foreach (Guid guid in corrFactors.Keys)
                {
                    if (corrFactors[guid] is not SpeciesCollection scol)
                        continue;

                    // Reads every group in the static SpeciesCollection key set from each
                    // instance, not only groups that were set.
                    foreach (SpeciesGroupCode spg in SpeciesCollection.Keys)
                    {
                        double corrFactor = scol[spg];
                        if (corrFactor.Equals(1d) && !storedUnitGuids.Contains(guid)) // Skip if correction factor is 1 and nothing is stored; 1 is default, i.e. nothing needs to be saved to DB (a stored factor is reset to it).
                            continue;

                        modCorrFactors.Add(createCorrFactor(guid, spg, corrFactor, corrType));
                    }
                }
            }
            else if (corrFactors.Values.ElementAt(0) is Dictionary<SpeciesCode, double>)
            {
                foreach (Guid guid in corrFactors.Keys)
                {
                    if (corrFactors[guid] is not Dictionary<SpeciesCode, double> scol)
                        continue;

                    foreach (SpeciesCode sp in scol.Keys)
                    {
                        double corrFactor = scol[sp];
                        if (corrFactor.Equals(1d) && !storedUnitGuids.Contains(guid)) // Skip if correction factor is 1 and nothing is stored; 1 is default, i.e. nothing needs to be saved to DB (a stored factor is reset to it).
                            continue;

                        modCorrFactors.Add(createCorrFactor(guid, sp, corrFactor, corrType));
                    }
                }
            }
            else
            {
                // Thrown inside the try, so the open transaction is rolled back before the
                // exception reaches the caller.
                throw new ArgumentException($"Invalid type {typeof(T).Name}.");
            }

            // Only rows already stored are written. A new factor is left out unless a stored row
            // of its unit has the same type, group and species.
            List<CorrectionFactorEntity> updatedCorrectionFactors = new(corrFactors.Count);
            ILookup<Guid, CorrectionFactorEntity> modByUnit = modCorrFactors.ToLookup(c => c.TreatmentUnitGuid);
            foreach (CorrectionFactorEntity existingCorr in currCorrFactors)
            {
                CorrectionFactorEntity? corr = modByUnit[existingCorr.TreatmentUnitGuid].FirstOrDefault(c =>
                    c.CorrectionType == existingCorr.CorrectionType && c.SpeciesGroup == existingCorr.SpeciesGroup &&
                    c.SpeciesCode == existingCorr.SpeciesCode);
                if (corr != null)
                {
                    existingCorr.CorrectionFactor = corr.CorrectionFactor;
                    updatedCorrectionFactors.Add(existingCorr);
                }
            }

            // BulkUpdate runs on the same context, so it is part of dbTrans and only kept once
            // Commit succeeds.
            ctx.BulkUpdate(updatedCorrectionFactors);
            dbTrans.Commit();
        }
        catch
        {
            dbTrans.Rollback();
            throw;
        }
    }

    /// <summary>
    /// SpeciesCode is not set here, so the entity keeps its default for that column.
    /// </summary>
    private static CorrectionFactorEntity createCorrFactor(
        Guid tuGuid, SpeciesGroupCode speciesGroupCode, double corrFactor, CorrectionType corrType)
    {
        return new()
        {
            CorrectionType = (int)corrType,
            SpeciesGroup = (int)speciesGroupCode,
            CorrectionFactor = corrFactor,
            TreatmentUnitGuid = tuGuid
        };
    }

    /// <summary>
    /// Stores both the species code and the group SpeciesCodeConverter derives from it, so the
    /// entity can match stored rows on both columns.
    /// </summary>
    private static CorrectionFactorEntity createCorrFactor(
        Guid tuGuid, SpeciesCode speciesCode, double corrFactor, CorrectionType corrType)
    {
        return new()
        {
            CorrectionType = (int)corrType,
            SpeciesGroup = (int)SpeciesCodeConverter.GetSpeciesGroupCode(speciesCode),
            SpeciesCode = (int)speciesCode,
            CorrectionFactor = corrFactor,
            TreatmentUnitGuid = tuGuid
        };
    }
}
