using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage;

namespace IS.DaldeNia.Platform.DAL.Common
{
    /// <summary>
    /// One unit of work over the database: every DAO built on it shares its context, and
    /// SaveChanges stores what all of them changed.
    /// </summary>
    public abstract class UnitOfWorkBase : IDisposable
    {
        protected UnitOfWorkBase(DbContext context)
        {
            Context = context;
        }

        public DbContext Context { get; }

        /// <summary>
        /// Checks the data annotations of every added or changed entity, then stores the changes.
        /// </summary>
        public virtual void SaveChanges()
        {
            Context.ChangeTracker.DetectChanges();
            foreach (var entry in Context.ChangeTracker.Entries()
                .Where(x => x.State == EntityState.Added || x.State == EntityState.Modified))
            {
                Validator.ValidateObject(entry.Entity, new ValidationContext(entry.Entity), true);
            }

            SaveChangesWithoutCheck();
        }

        public virtual void SaveChangesWithoutCheck()
        {
            Context.SaveChanges();
        }

        /// <summary>
        /// Drops the changes not saved yet: new entities are forgotten, changed and deleted ones
        /// get their stored values back.
        /// </summary>
        public void RejectChanges()
        {
            foreach (var entry in Context.ChangeTracker.Entries().ToList())
            {
                if (entry.State == EntityState.Added)
                {
                    entry.State = EntityState.Detached;
                }
                else if (entry.State == EntityState.Modified || entry.State == EntityState.Deleted)
                {
                    entry.CurrentValues.SetValues(entry.OriginalValues);
                    entry.State = EntityState.Unchanged;
                }
            }
        }

        /// <summary>
        /// The key value of a mapped entity.
        /// </summary>
        public long KeyOf(object item)
        {
            var key = Context.Model.FindEntityType(item.GetType()).FindPrimaryKey().Properties[0];
            return Convert.ToInt64(key.PropertyInfo.GetValue(item));
        }

        /// <summary>
        /// Runs a query and fills one T per row, matching column names to property names without
        /// regard to case; columns with no property and NULL values are skipped. A date column fills
        /// a DateTime property.
        /// </summary>
        public IEnumerable<T> ExecuteQuery<T>(string sql) where T : class
        {
            var properties = typeof(T).GetProperties().Where(x => x.CanWrite)
                .ToDictionary(x => x.Name, StringComparer.OrdinalIgnoreCase);
            var command = Context.GetService<IRelationalCommandBuilderFactory>().Create().Append(sql).Build();
            var rows = new List<T>();
            using (var reader = command.ExecuteReader(new RelationalCommandParameterObject(
                Context.GetService<IRelationalConnection>(), null, null, Context,
                Context.GetService<IRelationalCommandDiagnosticsLogger>())))
            {
                var data = reader.DbDataReader;
                while (data.Read())
                {
                    var row = Activator.CreateInstance<T>();
                    for (int i = 0; i < data.FieldCount; i++)
                    {
                        if (!data.IsDBNull(i) && properties.TryGetValue(data.GetName(i), out PropertyInfo property))
                        {
                            var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                            property.SetValue(row, type == typeof(DateTime) ? data.GetFieldValue<DateTime>(i) : Convert.ChangeType(data.GetValue(i), type, CultureInfo.InvariantCulture));
                        }
                    }
                    rows.Add(row);
                }
            }

            return rows;
        }

        public void Dispose()
        {
            Context.Dispose();
        }
    }
}
