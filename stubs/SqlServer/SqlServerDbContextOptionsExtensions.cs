// Stand-in for Microsoft.EntityFrameworkCore.SqlServer: this machine has no SQL Server, so
// UseSqlServer hands the context to PostgreSQL through Npgsql's EF Core provider. SQL Server's
// case-insensitive names become lower-case names, its [name] quoting is rewritten, DateTime keeps
// no kind (Npgsql's legacy timestamps) and the search path starts at dbo, SQL Server's default
// schema. The T-SQL built-ins that the product's SQL uses come from tsql-builtins.sql.
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Npgsql;
using Stubs.SqlServer;

namespace Microsoft.EntityFrameworkCore
{
    public static class SqlServerDbContextOptionsExtensions
    {
        static SqlServerDbContextOptionsExtensions()
        {
            AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);
        }

        public static DbContextOptionsBuilder UseSqlServer(this DbContextOptionsBuilder optionsBuilder, string connectionString)
        {
            var builder = new NpgsqlConnectionStringBuilder(connectionString) { SearchPath = "dbo,public" };
            optionsBuilder.UseNpgsql(builder.ConnectionString).UseLowerCaseNamingConvention().AddInterceptors(new BracketQuotingInterceptor());
            ((IDbContextOptionsBuilderInfrastructure)optionsBuilder).AddOrUpdateExtension(new LowerCaseNamesExtension());
            return optionsBuilder;
        }
    }
}
