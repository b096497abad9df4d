using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using IS.DaldeNia.Platform.DAL.Common;
using Microsoft.EntityFrameworkCore;

namespace IS.DaldeNia.DAL.Common
{
    /// <summary>
    /// A unit of work on the registry's database, whose connection string is the setting
    /// DALDENIA_DB.
    /// </summary>
    public class UnitOfWork : UnitOfWorkBase
    {
        private readonly bool isReadOnly;

        /// <summary>
        /// A read-only unit of work tracks nothing and refuses to save.
        /// </summary>
        public UnitOfWork(bool isReadOnly)
            : base(new DaldeNiaContext(ConnectionString))
        {
            this.isReadOnly = isReadOnly;
            if (isReadOnly)
            {
                Context.ChangeTracker.QueryTrackingBehavior = QueryTrackingBehavior.NoTracking;
            }
        }

        public static string ConnectionString
        {
            get
            {
                return Environment.GetEnvironmentVariable("DALDENIA_DB")
                    ?? "Host=localhost;Database=daldenia;Username=daldenia;Password=daldenia";
            }
        }

        public override void SaveChangesWithoutCheck()
        {
            if (isReadOnly)
            {
                throw new InvalidOperationException("Единица работы открыта только для чтения.");
            }

            base.SaveChangesWithoutCheck();
        }

        /// <summary>
        /// Creates the tables of the model and the views of DAL/Schema.sql on an empty database;
        /// a database that has them is left as it is.
        /// </summary>
        public static void CreateSchema()
        {
            using (var uow = new UnitOfWork(false))
            {
                if (!uow.Context.Database.EnsureCreated())
                {
                    return;
                }

                string script;
                using (var stream = typeof(UnitOfWork).Assembly.GetManifestResourceStream("IS.DaldeNia.DAL.Schema.sql"))
                using (var reader = new StreamReader(stream))
                {
                    script = reader.ReadToEnd();
                }

                foreach (var batch in Regex.Split(script, @"^\s*GO\s*$", RegexOptions.Multiline).Where(x => !string.IsNullOrWhiteSpace(x)))
                {
                    uow.Context.Database.ExecuteSqlRaw(batch);
                }
            }
        }
    }
}
