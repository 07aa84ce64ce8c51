// Stand-in for System.Data.SQLite.EF6.Migrations (not served here): SQLiteMigrationSqlGenerator, which
// turns the operations of an Entity Framework 6 migration into SQLite statements. SQLite has no
// schemas, so "dbo.Table" is written "Table". Changing a column adds the new column, copies the
// values, drops the old one and renames the new one (SQLite 3.35 or later). Operations SQLite cannot
// carry out on an existing table (keys, foreign keys) throw.
using System.Collections.Generic;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Migrations.Model;
using System.Data.Entity.Migrations.Sql;
using System.Globalization;
using System.Linq;
using System.Text;

namespace System.Data.SQLite.EF6.Migrations
{
    public class SQLiteMigrationSqlGenerator : MigrationSqlGenerator
    {
        public override IEnumerable<MigrationStatement> Generate(IEnumerable<MigrationOperation> migrationOperations, string providerManifestToken)
        {
            return migrationOperations.SelectMany(Generate).Select(sql => new MigrationStatement { Sql = sql }).ToList();
        }

        private IEnumerable<string> Generate(MigrationOperation operation)
        {
            switch (operation)
            {
                case CreateTableOperation createTable:
                    return new[] { CreateTable(createTable) };
                case DropTableOperation dropTable:
                    return new[] { $"DROP TABLE {Table(dropTable.Name)}" };
                case RenameTableOperation renameTable:
                    return new[] { $"ALTER TABLE {Table(renameTable.Name)} RENAME TO {Table(renameTable.NewName)}" };
                case AddColumnOperation addColumn:
                    return new[] { $"ALTER TABLE {Table(addColumn.Table)} ADD COLUMN {ColumnDefinition(addColumn.Column, true)}" };
                case DropColumnOperation dropColumn:
                    return new[] { $"ALTER TABLE {Table(dropColumn.Table)} DROP COLUMN {Quote(dropColumn.Name)}" };
                case RenameColumnOperation renameColumn:
                    return new[] { $"ALTER TABLE {Table(renameColumn.Table)} RENAME COLUMN {Quote(renameColumn.Name)} TO {Quote(renameColumn.NewName)}" };
                case AlterColumnOperation alterColumn:
                    return AlterColumn(alterColumn);
                case CreateIndexOperation createIndex:
                    return new[]
                    {
                        $"CREATE {(createIndex.IsUnique ? "UNIQUE " : "")}INDEX {Index(createIndex.Table, createIndex.Name)} " +
                        $"ON {Table(createIndex.Table)} ({string.Join(", ", createIndex.Columns.Select(Quote))})"
                    };
                case DropIndexOperation dropIndex:
                    return new[] { $"DROP INDEX {Index(dropIndex.Table, dropIndex.Name)}" };
                case HistoryOperation history:
                    return history.CommandTrees.Select(ModificationCommand);
                case SqlOperation sql:
                    return new[] { sql.Sql };
                default:
                    throw new NotSupportedException($"SQLite migrations cannot carry out {operation.GetType().Name}.");
            }
        }

        /// <summary>
        /// A single identity key of integer type becomes the table's rowid ("integer PRIMARY KEY
        /// AUTOINCREMENT"), so the database numbers new rows and keeps the counter in
        /// sqlite_sequence, which callers reset; other keys are a table constraint.
        /// </summary>
        private string CreateTable(CreateTableOperation operation)
        {
            var keyColumns = operation.PrimaryKey?.Columns ?? new List<string>();
            var rowidKey = keyColumns.Count == 1
                ? operation.Columns.FirstOrDefault(c => c.Name == keyColumns[0] && c.IsIdentity && IsInteger(c.Type))
                : null;
            var lines = operation.Columns
                .Select(c => c == rowidKey ? $"{Quote(c.Name)} integer PRIMARY KEY AUTOINCREMENT NOT NULL" : ColumnDefinition(c, false))
                .ToList();
            if (keyColumns.Count > 0 && rowidKey == null)
                lines.Add($"PRIMARY KEY ({string.Join(", ", keyColumns.Select(Quote))})");
            return $"CREATE TABLE {Table(operation.Name)} ({string.Join(", ", lines)})";
        }

        /// <summary>
        /// SQLite cannot change a column in place: a column of the new kind takes the values (a
        /// null becomes the default when the new column is NOT NULL) and then the column's place.
        /// </summary>
        private IEnumerable<string> AlterColumn(AlterColumnOperation operation)
        {
            var column = operation.Column;
            var table = Table(operation.Table);
            var name = column.Name;
            var temporary = name + "__altered";
            var value = column.IsNullable == false ? $"COALESCE({Quote(name)}, {Literal(column.DefaultValue ?? column.ClrDefaultValue)})" : Quote(name);
            return new[]
            {
                $"ALTER TABLE {table} ADD COLUMN {ColumnDefinition(column, true, temporary)}",
                $"UPDATE {table} SET {Quote(temporary)} = {value}",
                $"ALTER TABLE {table} DROP COLUMN {Quote(name)}",
                $"ALTER TABLE {table} RENAME COLUMN {Quote(temporary)} TO {Quote(name)}"
            };
        }

        /// <summary>
        /// Name, type, nullability and default of a column. A column added to an existing table that
        /// is NOT NULL without a default gets its type's default (0, '', ...), as SQLite requires.
        /// </summary>
        private static string ColumnDefinition(ColumnModel column, bool addedToTable, string name = null)
        {
            var sql = new StringBuilder(Quote(name ?? column.Name)).Append(' ').Append(ColumnType(column));
            if (column.IsNullable == false)
                sql.Append(" NOT NULL");
            var defaultValue = column.DefaultValue;
            if (addedToTable && column.IsNullable == false && defaultValue == null && string.IsNullOrWhiteSpace(column.DefaultValueSql))
                defaultValue = column.ClrDefaultValue;
            if (defaultValue != null)
                sql.Append(" DEFAULT ").Append(Literal(defaultValue));
            else if (!string.IsNullOrWhiteSpace(column.DefaultValueSql))
                sql.Append(" DEFAULT (").Append(column.DefaultValueSql).Append(')');
            return sql.ToString();
        }

        /// <summary>
        /// Type names that System.Data.SQLite reads back as the column's .NET type.
        /// </summary>
        private static string ColumnType(ColumnModel column)
        {
            if (!string.IsNullOrWhiteSpace(column.StoreType))
                return column.StoreType;
            switch (column.Type)
            {
                case PrimitiveTypeKind.Binary:
                    return "blob";
                case PrimitiveTypeKind.Boolean:
                    return "bit";
                case PrimitiveTypeKind.Byte:
                    return "tinyint";
                case PrimitiveTypeKind.DateTime:
                case PrimitiveTypeKind.DateTimeOffset:
                    return "datetime";
                case PrimitiveTypeKind.Decimal:
                    return $"decimal({column.Precision ?? 18}, {column.Scale ?? 2})";
                case PrimitiveTypeKind.Double:
                case PrimitiveTypeKind.Single:
                    return "real";
                case PrimitiveTypeKind.Guid:
                    return "uniqueidentifier";
                case PrimitiveTypeKind.Int16:
                    return "smallint";
                case PrimitiveTypeKind.Int32:
                    return "int";
                case PrimitiveTypeKind.Int64:
                    return "integer";
                case PrimitiveTypeKind.String:
                    var kind = column.IsUnicode == false ? "varchar" : "nvarchar";
                    return column.MaxLength.HasValue ? $"{kind}({column.MaxLength})" : "text";
                case PrimitiveTypeKind.Time:
                    return "time";
                default:
                    throw new NotSupportedException($"SQLite migrations have no column type for {column.Type}.");
            }
        }

        private static bool IsInteger(PrimitiveTypeKind type)
        {
            return type == PrimitiveTypeKind.Int64 || type == PrimitiveTypeKind.Int32 || type == PrimitiveTypeKind.Int16 || type == PrimitiveTypeKind.Byte;
        }

        /// <summary>
        /// The insert or delete of a history row, with the values written as literals.
        /// </summary>
        private static string ModificationCommand(DbModificationCommandTree commandTree)
        {
            var table = Table(((DbScanExpression) commandTree.Target.Expression).Target);
            switch (commandTree)
            {
                case DbInsertCommandTree insert:
                    var clauses = insert.SetClauses.Cast<DbSetClause>().ToList();
                    return $"INSERT INTO {table} ({string.Join(", ", clauses.Select(c => Expression(c.Property)))}) " +
                           $"VALUES ({string.Join(", ", clauses.Select(c => Expression(c.Value)))})";
                case DbDeleteCommandTree delete:
                    return $"DELETE FROM {table} WHERE {Expression(delete.Predicate)}";
                default:
                    throw new NotSupportedException($"SQLite migrations cannot carry out {commandTree.GetType().Name}.");
            }
        }

        private static string Expression(DbExpression expression)
        {
            switch (expression)
            {
                case DbPropertyExpression property:
                    return Quote(property.Property.Name);
                case DbConstantExpression constant:
                    return Literal(constant.Value);
                case DbNullExpression _:
                    return "NULL";
                case DbAndExpression and:
                    return $"({Expression(and.Left)} AND {Expression(and.Right)})";
                case DbComparisonExpression comparison when comparison.ExpressionKind == DbExpressionKind.Equals:
                    return $"{Expression(comparison.Left)} = {Expression(comparison.Right)}";
                default:
                    throw new NotSupportedException($"SQLite migrations cannot write {expression.ExpressionKind}.");
            }
        }

        private static string Literal(object value)
        {
            switch (value)
            {
                case null:
                    return "NULL";
                case string text:
                    return "'" + text.Replace("'", "''") + "'";
                case byte[] bytes:
                    return "X'" + string.Concat(bytes.Select(b => b.ToString("X2"))) + "'";
                case bool flag:
                    return flag ? "1" : "0";
                case DateTime date:
                    return "'" + date.ToString("yyyy-MM-dd HH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture) + "'";
                case IFormattable number when value.GetType().IsPrimitive || value is decimal:
                    return number.ToString(null, CultureInfo.InvariantCulture);
                default:
                    return Literal(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
        }

        private static string Index(string table, string name)
        {
            return Quote(TableName(table) + "_" + name);
        }

        private static string Table(EntitySetBase entitySet)
        {
            return Quote(entitySet.Table ?? entitySet.Name);
        }

        private static string Table(string name)
        {
            return Quote(TableName(name));
        }

        private static string TableName(string name)
        {
            return name.Substring(name.LastIndexOf('.') + 1);
        }

        private static string Quote(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }
    }
}
