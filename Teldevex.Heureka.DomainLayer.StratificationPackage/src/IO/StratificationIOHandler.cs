/*
 * Saves a stratification's dataset to a file through the serialization writer, and loads one back
 * as a new stratification bound to a given database. On load, each row with a single-column
 * primary key gets a fresh GUID. Foreign-key cascades and direct assignment carry each new key
 * into the child rows. Every row is then marked added before the dataset is handed to the
 * stratification.
 */
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using System;
using System.Data;
using System.IO;
using System.Linq;

namespace Teldevex.Heureka.DomainLayer.StratificationPackage.IO;

public class StratificationIOHandler
{
    public const string Filter = "Stratification files (*.strat)| *.strat";

    public static void SaveStratificationToFile(Stratification s, string path)
    {
        var writer = SerializationWriter.GetWriter();
        writer.WriteObject(s.DataSet);

        using (var fileWriter = new StreamWriter(path))
        {
            // After writing, the writer's stream sits at its end, so without rewinding CopyTo
            // would copy nothing.
            writer.BaseStream.Seek(0, SeekOrigin.Begin);
            writer.BaseStream.CopyTo(fileWriter.BaseStream);
        }

        writer.Close();
    }

    public static Stratification LoadStratificationFromFile(string path, DBInfo db)
    {
        using (var file = new StreamReader(path))
        {
            var reader = SerializationReader.GetReader(file.BaseStream);
            var s = (StratificationDataSet)reader.ReadObject(null);
            createAndRemapGuids(s);
            return Stratification.NewStratificationFromLoadedDataset(db, s);
        }
    }

    private static void createAndRemapGuids(StratificationDataSet dbSet)
    {
        foreach (DataTable table in dbSet.Tables)
            remapTable(table);
    }

    private static void remapTable(DataTable table)
    {
        // Cascading updates make each new parent key flow into the foreign-key columns of the
        // child rows.
        foreach (DataRelation dr in table.ChildRelations)
        foreach (Constraint c in dr.ChildTable.Constraints)
            if (c is ForeignKeyConstraint key)
                key.UpdateRule = Rule.Cascade;
        foreach (DataRow r in table.Rows)
            if (table.PrimaryKey.Length == 1)
            {
                var column = table.PrimaryKey[0].ColumnName;
                var newGUID = Guid.NewGuid();
                // A relation without a constraint (the sampled stands of a stratum) cascades no
                // new key: its child rows are given it here.
                var unconstrained = table.ChildRelations.Cast<DataRelation>().Where(dr => dr.ChildKeyConstraint == null)
                    .SelectMany(dr => r.GetChildRows(dr).Select(child => (child, dr.ChildColumns[0]))).ToList();
                // The key is changed only after the unconstrained children are collected, because
                // GetChildRows matches on the current key and would find none afterwards.
                r[column] = newGUID;
                foreach (var (child, childColumn) in unconstrained)
                    child[childColumn] = newGUID;
            }
        foreach (DataRow r in table.Rows)
        {
            // SetAdded needs an Unchanged row, so pending changes, including the new keys, are
            // accepted first; every row then counts as a new insert.
            r.AcceptChanges();
            r.SetAdded();
        }
    }

    private static void setAllRowsAdded(StratificationDataSet dataset)
    {
        foreach (DataTable t in dataset.Tables)
        foreach (DataRow r in t.Rows)
            r.SetAdded();
    }
}
