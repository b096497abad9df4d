using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using Microsoft.EntityFrameworkCore;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IS.DaldeNia.Tests
{
    /// <summary>
    /// Base of the tests on the database: the schema is created once, every table is emptied before
    /// each test, and helpers put in inspectorates, inspectors and the signed-in user.
    /// </summary>
    public abstract class DatabaseTest : IDisposable
    {
        private static readonly Lazy<bool> Schema = new Lazy<bool>(() => { UnitOfWork.CreateSchema(); return true; });

        protected readonly UnitOfWork uow;
        protected readonly List<UserRights> rights = new List<UserRights>();

        protected DatabaseTest()
        {
            _ = Schema.Value;
            using (var cleaner = new UnitOfWork(false))
            {
                var tables = cleaner.Context.Database
                    .SqlQueryRaw<string>("SELECT tablename AS \"Value\" FROM pg_tables WHERE schemaname = 'dbo'").ToList();
                cleaner.Context.Database.ExecuteSqlRaw("TRUNCATE " + string.Join(", ", tables.Select(x => "dbo." + x)) + " RESTART IDENTITY CASCADE");
            }
            Current.Inspector = null;
            Current.UserRights = rights;
            uow = new UnitOfWork(false);
        }

        public void Dispose()
        {
            uow.Dispose();
        }

        protected Inspectorate AddInspectorate(int code, string name = null)
        {
            var inspectorate = new Inspectorate { Code = code, Name = name ?? "Инспекция " + code, ShortInspectorateName = "И" + code };
            uow.Context.Add(inspectorate);
            uow.SaveChanges();
            return inspectorate;
        }

        protected Inspector AddInspector(Inspectorate inspectorate, string fullName, bool isAdministrator = false)
        {
            var inspector = new Inspector { FullName = fullName, Inspectorate_Id = inspectorate.Id, IsActive = true, IsAdministrator = isAdministrator };
            uow.Context.Add(inspector);
            uow.SaveChanges();
            return inspector;
        }

        /// <summary>
        /// Signs the inspector in, as the web layer does: a copy that no unit of work tracks.
        /// </summary>
        protected Inspector SignIn(Inspector inspector)
        {
            using (var session = new UnitOfWork(true))
            {
                Current.Inspector = new InspectorDAO(session).GetById(inspector.Id);
            }
            return Current.Inspector;
        }

        /// <summary>
        /// A fresh unit of work, to read back what was stored.
        /// </summary>
        protected static T Read<T>(Func<DbContext, T> query)
        {
            using (var check = new UnitOfWork(false))
            {
                return query(check.Context);
            }
        }
    }
}
