// EF Core 5 and 7 query calls that EF Core 3.1 (the newest on net48) lacks, a replacement doing
// the work through EF Core 3.1 itself:
// - ExecuteDelete/ExecuteDeleteAsync delete the rows a query matches at once, in the query's own
//   context and its open transaction, without loading entities or touching the change tracker:
//   the query reads the matched keys, then DELETE statements remove those rows.
// - AsSplitQuery only chooses how EF Core 5 splits the SQL of a query with collections; the
//   results are the same, so the query is returned as it is.
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Storage;

namespace Microsoft.EntityFrameworkCore
{
    public static class NewerQueryableExtensions
    {
        /// <summary>Parameters per DELETE statement, below SQLite's limit of 999.</summary>
        const int MaxParameters = 900;

        public static IQueryable<TEntity> AsSplitQuery<TEntity>(this IQueryable<TEntity> source) where TEntity : class => source;

        /// <summary>Deletes the rows the query matches; returns how many were deleted.</summary>
        public static int ExecuteDelete<TSource>(this IQueryable<TSource> source)
        {
            DbContext context = contextOf(source);
            IKey key = context.Model.FindEntityType(typeof(TSource)).FindPrimaryKey();
            int deleted = 0;
            foreach (var (sql, parameters) in deleteStatements(context, key, source.Select(keySelector<TSource>(key)).ToList()))
                deleted += context.Database.ExecuteSqlRaw(sql, parameters);
            return deleted;
        }

        public static async Task<int> ExecuteDeleteAsync<TSource>(this IQueryable<TSource> source, CancellationToken cancellationToken = default)
        {
            DbContext context = contextOf(source);
            IKey key = context.Model.FindEntityType(typeof(TSource)).FindPrimaryKey();
            int deleted = 0;
            var keys = await source.Select(keySelector<TSource>(key)).ToListAsync(cancellationToken);
            foreach (var (sql, parameters) in deleteStatements(context, key, keys))
                deleted += await context.Database.ExecuteSqlRawAsync(sql, parameters, cancellationToken);
            return deleted;
        }

        /// <summary>e => new object[] { EF.Property&lt;K1&gt;(e, "K1"), ... } for the key's properties.</summary>
        static Expression<Func<TSource, object[]>> keySelector<TSource>(IKey key)
        {
            ParameterExpression entity = Expression.Parameter(typeof(TSource), "e");
            var values = key.Properties.Select(p => (Expression)Expression.Convert(
                Expression.Call(typeof(EF), nameof(EF.Property), new[] { p.ClrType }, entity, Expression.Constant(p.Name)), typeof(object)));
            return Expression.Lambda<Func<TSource, object[]>>(Expression.NewArrayInit(typeof(object), values), entity);
        }

        /// <summary>DELETE FROM table WHERE (k1 = {0} AND k2 = {1}) OR ..., in chunks, values as the columns store them.</summary>
        static IEnumerable<(string, object[])> deleteStatements(DbContext context, IKey key, List<object[]> keys)
        {
            var sqlHelper = context.GetService<ISqlGenerationHelper>();
            IEntityType entityType = key.DeclaringEntityType;
            string table = sqlHelper.DelimitIdentifier(entityType.GetTableName(), entityType.GetSchema());
            int rowsPerStatement = MaxParameters / key.Properties.Count;
            for (int first = 0; first < keys.Count; first += rowsPerStatement)
            {
                var sql = new StringBuilder("DELETE FROM ").Append(table).Append(" WHERE ");
                var parameters = new List<object>();
                foreach (object[] row in keys.Skip(first).Take(rowsPerStatement))
                {
                    sql.Append(parameters.Count == 0 ? "(" : " OR (");
                    for (int i = 0; i < row.Length; i++)
                    {
                        IProperty property = key.Properties[i];
                        var converter = property.GetValueConverter() ?? property.FindTypeMapping()?.Converter;
                        sql.Append(i == 0 ? "" : " AND ").Append(sqlHelper.DelimitIdentifier(property.GetColumnName()))
                           .Append(" = {").Append(parameters.Count).Append('}');
                        parameters.Add(converter == null ? row[i] : converter.ConvertToProvider(row[i]));
                    }
                    sql.Append(')');
                }
                yield return (sql.ToString(), parameters.ToArray());
            }
        }

        /// <summary>The context whose DbSet the query started from (EF Core 3.1 keeps it in the query compiler's context factory).</summary>
        static DbContext contextOf(IQueryable source)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
            object compiler = source.Provider.GetType().GetField("_queryCompiler", flags)?.GetValue(source.Provider);
            object factory = compiler?.GetType().GetField("_queryContextFactory", flags)?.GetValue(compiler);
            var dependencies = factory?.GetType().GetField("_dependencies", flags)?.GetValue(factory) as QueryContextDependencies;
            return dependencies?.CurrentContext.Context
                ?? throw new InvalidOperationException("ExecuteDelete needs a query that starts from a DbSet of an EF Core context.");
        }
    }
}
