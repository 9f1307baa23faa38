/*
 * Copies every table of one ForestDb database into another as a background operation. The factory
 * checks both databases first. DoWork then builds a graph from each table to the tables its
 * foreign keys point at, splits that graph into strongly connected components with Tarjan's
 * algorithm, and orders the components with Kahn's algorithm so referenced tables come first.
 * Steps run one after another; the tables of one step are copied concurrently, at most six at
 * once, each through its own pair of contexts and a transaction on the destination.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.Database.Common;
using Teldevex.Heureka.BaseLayer.Database.DatabaseCopying;
using Teldevex.Heureka.BaseLayer.Database.ForestDb;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Storage;

namespace Teldevex.Heureka.BaseLayer.DbHandling;

/// <summary>
/// This class generalizes the copying of database(s) to new the new database format.
/// </summary>
public class DatabaseToDatabaseCopy : ILongRunningOperation, IBackgroundOperation
{
    /// <summary>
    /// Source and destination connection info, checked by ValidateDbInfo before construction; each
    /// table copy creates fresh contexts from them.
    /// </summary>
    private readonly DBInfo _srcDbInfo;
    private readonly DBInfo _dstDbInfo;

    /// <inheritdoc />
    public DatabaseType DbType { get; private init; }

    /// <inheritdoc />
    public int NumberOfBigSteps { get; }

    /// <inheritdoc />
    public event CancelEventHandler? ProgressChanged;

    /// <inheritdoc />
    public event CancelEventHandler? WorkChanged;

    /// <inheritdoc />
    public event EventHandler<StatusEventArgs>? StatusChanged;

    /// <summary>
    /// CLR types of the tables to copy; types the source model does not map are dropped when the
    /// copy order is built.
    /// </summary>
    public Type[] Tables { get; }

    /// <summary>
    /// Private, so instances come only from the factory, which validates both databases first.
    /// </summary>
    private DatabaseToDatabaseCopy(DBInfo srcDbInfo, DBInfo dstDbInfo, Type[] tables)
    {
        Tables = tables;
        // Counts one big step per table, not one per dependency step.
        NumberOfBigSteps = Tables.Length;
        _srcDbInfo = srcDbInfo;
        _dstDbInfo = dstDbInfo;
    }

    /// <summary>
    /// Copies the tables from the ForestDB source database to the destination database.
    /// </summary>
    /// <param name="srcDbInfo">The source database info.</param>
    /// <param name="dstDbInfo">The destination database info.</param>
    /// <returns>A new instance of the DatabaseToDatabaseCopy class.</returns>
    /// <exception cref="InvalidOperationException">Thrown when the source database is not created.</exception>
    /// <exception cref="ArgumentException">Thrown when the source or destination database is not of type ForestDB.</exception>
    public static DatabaseToDatabaseCopy CreateForestDbCopy(DBInfo srcDbInfo, DBInfo dstDbInfo)
    {
        // Both sides must be existing ForestDb databases: a database that is not created throws
        // InvalidOperationException, and one of the wrong type throws ArgumentException.
        ValidateDbInfo(srcDbInfo, DatabaseType.ForestDb);
        ValidateDbInfo(dstDbInfo, DatabaseType.ForestDb);

        // DbType is set through its init accessor because the constructor does not take it.
        return new DatabaseToDatabaseCopy(srcDbInfo, dstDbInfo, ForestDbContext.AllTables)
            { DbType = DatabaseType.ForestDb };
    }

    private static void ValidateDbInfo(DBInfo dbInfo, DatabaseType dbType)
    {
        // The created check runs first, so a database that is both absent and of the wrong type
        // reports InvalidOperationException.
        if (!dbInfo.IsDatabaseCreated)
        {
            throw new InvalidOperationException("Database is not yet created.");
        }

        if (dbInfo.DbType != dbType)
        {
            throw new ArgumentException($"{dbInfo} is not of the expected database type: {dbType}.");
        }
    }

    public async void DoWork()
    {
        // Each element is one step; a step holds either a single table or a set of tables whose
        // foreign keys reference each other in a cycle.
        await using var modelContext = _srcDbInfo.CreateContext();
        var tablesInDependencyOrder = getTablesInDependencyOrder(modelContext, Tables);
        // Shared by every step, so at most six table copies run at once.
        var semaphore = new SemaphoreSlim(6);
        // Steps are awaited one after another, so every table a step references has been committed
        // before that step starts; a failing table ends the loop with its DataException and later
        // steps are not copied.
        foreach (var iterationTables in tablesInDependencyOrder)
        {
            // Here, each table copy is wrapped in a transaction.
            // Since the tables are copied in parallel, the tables returned by getTablesInDependencyOrder()
            // are partitioned into smaller sets of tables where there are no direct dependencies between the tables.
            await Task.WhenAll(iterationTables.Select(async entityType =>
            {
                await semaphore.WaitAsync(); // Wait here if there are already 6 tables being copied

                // Declared outside the try so the catch can roll it back and the finally can
                // dispose it; it stays null if creating a context or beginning the transaction
                // throws.
                IDbContextTransaction? transaction = null;

                try
                {
                    // Each task opens its own contexts because a DbContext cannot serve concurrent
                    // operations; both are disposed when the try block exits.
                    await using var src = _srcDbInfo.CreateContext();
                    await using var dst = _dstDbInfo.CreateContext();

                    // The transaction covers only the destination context, so a failed copy leaves
                    // that table's rows uncommitted.
                    transaction = await dst.Database.BeginTransactionAsync();
                    await DatabaseCopy.CopyTable(src, dst, entityType.ClrType);
                    await transaction.CommitAsync();
                }
                catch (Exception ex)
                {
                    if (transaction != null)
                    {
                        await transaction.RollbackAsync();
                    }

                    // Wrap any exceptions and rethrow
                    throw new DataException($"Exception for table {entityType.GetTableName()}", ex);
                }
                finally
                {
                    // Release sits in finally so that a failed copy also frees its slot for tables
                    // still waiting.
                    transaction?.Dispose();
                    semaphore.Release(); // Release the semaphore
                }
            }));
        }
    }

    /// <summary>
    /// Builds the graph dependency in order to copy the tables in the correct order.
    /// Returns a list of lists of table types, where the outer list represents the different steps of the copy process
    /// and the inner list represents the tables that can be copied in parallel.
    /// </summary>
    /// <param name="context">The source DB context.</param>
    /// <param name="tables">The tables to copy.</param>
    /// <returns>A list of lists of table types, where the outer list represents the different steps of the copy process
    /// and the inner list represents the tables that can be copied in parallel.</returns>
    private static List<List<IEntityType>> getTablesInDependencyOrder(DbContext context, IList<Type> tables)
    {
        var model = context.Model;
        // FindEntityType returns null for types the model does not map, and OfType drops those, so
        // they are never copied.
        var entityTypes = tables.Select(model.FindEntityType).OfType<IEntityType>().ToList();
        
        // Edges run from a dependent table to each table its foreign keys reference, limited to
        // the copied set. Two keys to the same principal list it twice, and a self-reference adds
        // an edge to itself, which neither the component search nor the sort counts as a
        // dependency.
        var graph = entityTypes.ToDictionary(
            et => et,
            et => et.GetForeignKeys()
                .Where(fk => entityTypes.Contains(fk.PrincipalEntityType))
                .Select(fk => fk.PrincipalEntityType).ToList());
        
        // For tables A and B where B has a foreign key to A, the result is [[A], [B]]; if A also
        // references B, both fall into one component and the result is [[A, B]].
        var stronglyConnectedComponents = getStronglyConnectedComponents(graph);
        var result = new List<List<IEntityType>>();
        foreach (var set in stronglyConnectedComponents)
        {
            result.Add(set.ToList());
        }
        
        return result;
    }

    /// <summary>
    /// Identifies strongly connected components (cyclic entity dependencies in this case).
    /// (Uses Tarjan's strongly connected components algorithm: https://en.wikipedia.org/wiki/Tarjan%27s_strongly_connected_components_algorithm)
    /// </summary>
    private static List<HashSet<IEntityType>> getStronglyConnectedComponents(Dictionary<IEntityType, List<IEntityType>> graph)
    {
        var index = 0;
        var stack = new Stack<IEntityType>();
        var indices = new Dictionary<IEntityType, int>();
        var lowlink = new Dictionary<IEntityType, int>();
        var onStack = new HashSet<IEntityType>();
        var sccs = new List<HashSet<IEntityType>>();

        void strongConnect(IEntityType v)
        {
            // Index gives each table its discovery number. Lowlink starts at the same value and
            // drops to the smallest discovery number reachable among tables still on the stack.
            indices[v] = lowlink[v] = index++;
            stack.Push(v);
            onStack.Add(v);

            // Recursion depth grows with the longest foreign-key chain and is bounded by the table
            // count.
            foreach (var w in graph[v])
            {
                if (!indices.ContainsKey(w))
                {
                    strongConnect(w);
                    lowlink[v] = Math.Min(lowlink[v], lowlink[w]);
                }
                else if (onStack.Contains(w))
                {
                    lowlink[v] = Math.Min(lowlink[v], indices[w]);
                }
            }

            // A table whose lowlink still equals its own index is the root of its component: it
            // and every table above it on the stack are popped off together.
            if (lowlink[v] == indices[v])
            {
                var scc = new HashSet<IEntityType>();
                IEntityType w;
                do
                {
                    w = stack.Pop();
                    onStack.Remove(w);
                    scc.Add(w);
                } while (!Equals(v, w));

                sccs.Add(scc);
            }
        }

        // Looping over all keys reaches tables that no other table references; the check keeps
        // each table from being visited twice.
        foreach (var node in graph.Keys)
        {
            if (!indices.ContainsKey(node))
            {
                strongConnect(node);
            }
        }

        // Topologically sort the SCCs
        return topologicallySortSccs(sccs, graph);
    }

    private static List<HashSet<IEntityType>> topologicallySortSccs(List<HashSet<IEntityType>> sccs, Dictionary<IEntityType, List<IEntityType>> graph)
    {
        // Create a mapping of entity types to the index of the SCC that contains them
        var entityToSccIndex = sccs.SelectMany((set, idx) => set.Select(v => (v, idx)))
            .ToDictionary(x => x.v, x => x.idx);

        // Build a graph of the SCCs
        var sccGraph = Enumerable.Range(0, sccs.Count).ToDictionary(i => i, i => new HashSet<int>());
        // sccGraph maps a referenced component to the components that depend on it; inDegree
        // counts how many distinct other components each component references.
        var inDegree = Enumerable.Range(0, sccs.Count).ToDictionary(i => i, i => 0);
        foreach (var (source, targets) in graph)
        {
            var sourceScc = entityToSccIndex[source];
            foreach (var target in targets)
            {
                var targetScc = entityToSccIndex[target];
                // Edges inside one component are ignored, and HashSet.Add returning false stops
                // repeated keys between the same two components from counting twice. For B
                // referencing A in components a and b, sccGraph[a] gains b and inDegree[b] becomes
                // 1.
                if (sourceScc != targetScc && sccGraph[targetScc].Add(sourceScc))
                {
                    inDegree[sourceScc]++;
                }
            }
        }
        
        // Find the nodes with no incoming edges
        var queue = new Queue<int>(inDegree.Where(kv => kv.Value == 0).Select(kv => kv.Key));

        // Get the list of SCCs with no incoming edges
        var sortedSccsResult = new List<HashSet<IEntityType>>();

        // Remove nodes with no incoming edges, and update the in-degree of the connected nodes, and repeat until all nodes are removed
        while (queue.Any())
        {
            // A dequeued component has all its referenced components already in the result;
            // because the component graph has no cycles, every component is eventually dequeued.
            var currentSccIndex = queue.Dequeue();
            sortedSccsResult.Add(sccs[currentSccIndex]);

            foreach (var neighborIndex in sccGraph[currentSccIndex])
            {
                // When a dependent's count reaches zero, everything it references comes earlier in
                // the result, so it can be queued.
                inDegree[neighborIndex]--;
                if (inDegree[neighborIndex] == 0)
                {
                    queue.Enqueue(neighborIndex);
                }
            }
        }

        // Holds every component exactly once, with referenced components before the components
        // that reference them.
        return sortedSccsResult;
    }
}
