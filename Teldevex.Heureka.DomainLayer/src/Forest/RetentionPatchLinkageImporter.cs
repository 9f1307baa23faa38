/*
 * Reads a semicolon-separated text file of stand id pairs, child first and parent second, and
 * links each child treatment unit (the retention patch) to its parent in the forest database.
 * Each row's stands are looked up by Description in an untracked query. Bad format, missing
 * stands and self-links are recorded in ErrorList, and the row is then skipped. Valid rows set the child's
 * SetAsideWithinTreatmentUnit to the parent's guid on cached entities, and one bulk update after
 * the whole file writes them. An ambiguous id or any other exception aborts the import, sets
 * ImportException, resets NumberOfLinks and writes nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.ComponentModel;
using Microsoft.EntityFrameworkCore;
using EFCore.BulkExtensions;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.Database.ForestDb;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;

namespace Teldevex.Heureka.DomainLayer.Forest;

public class RetentionPatchLinkageImporter : ILongRunningOperation, IBackgroundOperation
{
    private readonly string _filepath;
    private readonly DBInfo _dbInfo;
    private const char standDelimiter = ';';

    public int NumberOfLinks { get; private set; }

    public Exception ImportException { get; private set; }

    /// <summary>
    /// Starts as a fixed-size empty array, and DoWork replaces it with a new list before any error
    /// is added.
    /// </summary>
    public IList<string> ErrorList { get; private set; } = Array.Empty<string>();

    public RetentionPatchLinkageImporter(string filepath, DBInfo dbInfo)
    {
        _filepath = filepath;
        _dbInfo = dbInfo;
    }

    public int NumberOfBigSteps => 1;

    #pragma warning disable 0067 
    public event EventHandler<StatusEventArgs> StatusChanged;
    public event CancelEventHandler ProgressChanged;
    public event CancelEventHandler WorkChanged;
    #pragma warning restore 0067

    public void DoWork()
    {
        // Resets all results, so running DoWork again reports only the latest import.
        ImportException = null;
        NumberOfLinks = 0;
        ErrorList = new List<string>();
        // Caches every stand found, keyed by guid; TryAdd keeps the first instance, so repeated
        // rows for one parent modify the same object.
        Dictionary<Guid, TreatmentUnitEntity> treatmentUnits = new();
        List<TreatmentUnitEntity> updatesTreatmentUnits = new();

        using var db = _dbInfo.CreateForestContext();

        var standEntitySet = db.TreatmentUnits;
        
        // Declared outside the try so the catch can report the last row read.
        var row = 0;
        try
        {
            using var reader = new StreamReader(_filepath);
            while (true)
            {
                var line = reader.ReadLine();

                if (line == null)
                {
                    break;
                }

                // Counts every line, malformed or empty ones included, starting at 1, so error
                // numbers match file lines.
                row++;
                var split = line.Split(standDelimiter);

                // "A;B;C", "A" and empty lines all fail here, because the split does not produce
                // exactly two parts.
                if (split.Length != 2)
                {
                    addError(row, "Incorrect format");
                    continue;
                }
                
                // Both stands are looked up before any report, so one row can add two not-found
                // errors.
                var child = findStandWithStandInfo(split[0], standEntitySet, treatmentUnits);
                var  parent = findStandWithStandInfo(split[1], standEntitySet, treatmentUnits);

                if (child == null)
                {
                    addNotFoundError(row, split[0]);
                }
                if (parent == null)
                {
                    addNotFoundError(row, split[1]);
                }

                if (child == null || parent == null)
                {
                    continue;
                }
                if (child.TreatmentUnitGuid == parent.TreatmentUnitGuid)
                {
                    addError(row, "Parent and child can not be the same");
                    continue;
                }

                // The child is always cached by the lookup above. The cached, untracked entity is
                // changed; if a child appears in several rows, it is listed once for each row and
                // the last parent wins.
                if (treatmentUnits.TryGetValue(child.TreatmentUnitGuid, out var toUpdateStand))
                {
                    toUpdateStand.SetAsideWithinTreatmentUnit = parent.TreatmentUnitGuid;
                    NumberOfLinks++;
                    updatesTreatmentUnits.Add(toUpdateStand);
                }
                
            }
            // Runs only after the whole file is read; BulkUpdate writes the untracked entities
            // directly, without SaveChanges.
            db.BulkUpdate(updatesTreatmentUnits);
            
        }
        catch (Exception exception)
        {
            // Errors already in ErrorList are kept, and the message names the last row read, or
            // the total row count when the bulk update fails.
            NumberOfLinks = 0;
            ImportException = new Exception($"Error on line {row}: {exception.Message}");
        }

    }

    private void addNotFoundError(int row, string standId)
    {
        addError(row, $"Stand with id {standId} could not be found");
    }


    private void addError(int row, string error)
    {
        ErrorList.Add($"Row {row}: {error}");
    }
    /// <summary>
    /// Matches Description exactly, with no trimming. All matches are cached before the ambiguity
    /// check, and more than one match throws, which ends the whole import through DoWork's catch.
    /// </summary>
    private static TreatmentUnitEntity findStandWithStandInfo(string standId, DbSet<TreatmentUnitEntity> dbSet, IDictionary<Guid, TreatmentUnitEntity> treatmentUnits)
    {
        
        var treatmentUnitsWithRightId = dbSet.Where(treatmentUnit => treatmentUnit.Description == standId)
          .AsNoTracking().ToList();
        treatmentUnitsWithRightId.ForEach(e => treatmentUnits.TryAdd(e.TreatmentUnitGuid, e));
            
        if (treatmentUnitsWithRightId.Count() > 1)
        {
            throw new Exception($"Ambiguous id '{standId}'. {treatmentUnitsWithRightId.Count()} Treatment Units found with this id");
        }
                            
        return treatmentUnitsWithRightId.SingleOrDefault();
    }

}
