// Stand-in for SQL Server: SQL Server matches names without regard to case, PostgreSQL folds
// unquoted names to lower case. EFCore.NamingConventions lower-cases the names the model makes up;
// this convention lower-cases the table and view names that the model states explicitly.
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Metadata.Conventions;
using Microsoft.EntityFrameworkCore.Metadata.Conventions.Infrastructure;
using Microsoft.Extensions.DependencyInjection;

namespace Stubs.SqlServer
{
    public class LowerCaseNamesExtension : IDbContextOptionsExtension
    {
        public DbContextOptionsExtensionInfo Info
        {
            get { return new ExtensionInfo(this); }
        }

        public void ApplyServices(IServiceCollection services)
        {
            new EntityFrameworkServicesBuilder(services).TryAdd<IConventionSetPlugin, LowerCaseNamesPlugin>();
        }

        public void Validate(IDbContextOptions options)
        {
        }

        private class ExtensionInfo : DbContextOptionsExtensionInfo
        {
            public ExtensionInfo(IDbContextOptionsExtension extension)
                : base(extension)
            {
            }

            public override bool IsDatabaseProvider
            {
                get { return false; }
            }

            public override string LogFragment
            {
                get { return "using lower-case explicit names "; }
            }

            public override int GetServiceProviderHashCode()
            {
                return 0;
            }

            public override bool ShouldUseSameServiceProvider(DbContextOptionsExtensionInfo other)
            {
                return other is ExtensionInfo;
            }

            public override void PopulateDebugInfo(IDictionary<string, string> debugInfo)
            {
            }
        }
    }

    public class LowerCaseNamesPlugin : IConventionSetPlugin, IModelFinalizingConvention
    {
        public ConventionSet ModifyConventions(ConventionSet conventionSet)
        {
            conventionSet.ModelFinalizingConventions.Add(this);
            return conventionSet;
        }

        public void ProcessModelFinalizing(IConventionModelBuilder modelBuilder, IConventionContext<IConventionModelBuilder> context)
        {
            foreach (var entityType in modelBuilder.Metadata.GetEntityTypes())
            {
                if (entityType.GetViewName() != null)
                {
                    entityType.SetViewName(entityType.GetViewName().ToLowerInvariant());
                }
                if (entityType.GetTableName() != null)
                {
                    entityType.SetTableName(entityType.GetTableName().ToLowerInvariant());
                }
            }
        }
    }
}
