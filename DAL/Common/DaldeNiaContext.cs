/*
 * Entity Framework Core context of the registry on SQL Server. It receives only a connection
 * string and applies it in OnConfiguring, so it is created with new and carries no options of its
 * own. The DbSets put each entity type into the model. OnModelCreating adds what convention would
 * not give: the schema, table-per-type persons, two views, ids the database must not generate, a
 * renamed column, and each relation bound to its *_Id property. Explicit cascading deletes are set
 * on the child rows of quadcopter files, report templates, register reports, inspectorate reports
 * and tasks. The link tables' non-nullable keys make their relations required, and EF Core
 * cascades those by default.
 */
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.Core.Data;
using Microsoft.EntityFrameworkCore;

namespace IS.DaldeNia.DAL.Common
{
    /// <summary>
    /// The registry's database (SQL Server, schema dbo); each entity's table is its set's name.
    /// </summary>
    public class DaldeNiaContext : DbContext
    {
        private readonly string connectionString;

        public DaldeNiaContext(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public DbSet<Inspectorate> InspectorateSet { get; set; }
        public DbSet<Inspector> InspectorSet { get; set; }
        /// <summary>
        /// Base of the two person sets; with table-per-type, a query here returns physical and
        /// juridical persons as their own types.
        /// </summary>
        public DbSet<Person> PersonSet { get; set; }
        public DbSet<PhysicalPerson> PhysicalPersonSet { get; set; }
        public DbSet<JuridicalPerson> JuridicalPersonSet { get; set; }
        /// <summary>
        /// Both come from views mapped below, so they serve reading.
        /// </summary>
        public DbSet<PersonView> PersonViewSet { get; set; }
        public DbSet<DelegatedRights> DelegatedRightsSet { get; set; }
        public DbSet<Notification> NotificationSet { get; set; }
        public DbSet<Platform.Core.Data.SpecialDocument> SpecialDocumentSet { get; set; }
        public DbSet<Photocopy> PhotocopySet { get; set; }
        public DbSet<RegionOptionValue> RegionOptionValueSet { get; set; }
        public DbSet<UserOption> UserOptionSet { get; set; }
        public DbSet<Abbreviation> AbbreviationSet { get; set; }
        public DbSet<CityDistrict> CityDistrictSet { get; set; }
        public DbSet<RuralSettlement> RuralSettlementSet { get; set; }
        public DbSet<CarConstraintType> CarConstraintTypeSet { get; set; }
        public DbSet<IdentityDocumentType> IdentityDocumentTypeSet { get; set; }
        public DbSet<BusinessCalendar> BusinessCalendarSet { get; set; }
        public DbSet<AutoCompleteType> AutoCompleteTypeSet { get; set; }
        public DbSet<AutoComplete> AutoCompleteSet { get; set; }
        public DbSet<QRCode> QRCodeSet { get; set; }
        public DbSet<Accident> AccidentSet { get; set; }
        public DbSet<ImportData> ImportDataSet { get; set; }
        public DbSet<FSSPRequest> FSSPRequestSet { get; set; }
        public DbSet<FSSPRequestService> FSSPRequestServiceSet { get; set; }
        public DbSet<FSSPResolutionSPI> FSSPResolutionSPISet { get; set; }
        public DbSet<Mark> MarkSet { get; set; }
        public DbSet<EngineModel> EngineModelSet { get; set; }
        public DbSet<OriginFactory> OriginFactorySet { get; set; }
        public DbSet<Certificate> CertificateSet { get; set; }
        public DbSet<MarkEngineModel> MarkEngineModelSet { get; set; }
        public DbSet<MarkOriginFactory> MarkOriginFactorySet { get; set; }
        public DbSet<MarkOriginFactoryCertificate> MarkOriginFactoryCertificateSet { get; set; }
        public DbSet<CarOperation> CarOperationSet { get; set; }
        public DbSet<CarView> CarViewSet { get; set; }
        public DbSet<Core.Data.Stealing> StealingSet { get; set; }
        public DbSet<QuadcopterFile> QuadcopterFileSet { get; set; }
        public DbSet<QuadcopterCar> QuadcopterCarSet { get; set; }
        public DbSet<ReportTemplate> ReportTemplateSet { get; set; }
        public DbSet<ReportTemplateExcel> ReportTemplateExcelSet { get; set; }
        public DbSet<ReportTemplateFile> ReportTemplateFileSet { get; set; }
        public DbSet<ReportRegister> ReportRegisterSet { get; set; }
        public DbSet<ReportRegisterAccess> ReportRegisterAccessSet { get; set; }
        public DbSet<ReportInspectorate> ReportInspectorateSet { get; set; }
        public DbSet<ReportInspectorateExcel> ReportInspectorateExcelSet { get; set; }
        public DbSet<TaskGtn> TaskGtnSet { get; set; }
        public DbSet<TaskGtnStatus> TaskGtnStatusSet { get; set; }
        public DbSet<TaskStatusType> TaskStatusTypeSet { get; set; }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // Runs when the context is first used, so a wrong connection string shows up then, not
            // in the constructor.
            optionsBuilder.UseSqlServer(connectionString);
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // Every table and view without its own schema falls in dbo.
            modelBuilder.HasDefaultSchema("dbo");

            // Physical and juridical persons share the common person's id, each in a table of its own.
            modelBuilder.Entity<Person>().UseTptMappingStrategy();
            // EF Core does not create mapped views; they must already exist in the database.
            modelBuilder.Entity<PersonView>().ToView("vwPersonCommon");
            modelBuilder.Entity<CarView>().ToView("vwCar");

            // By convention a long key is generated by the database; here the value set in code is
            // stored as it is.
            modelBuilder.Entity<CarConstraintType>().Property(x => x.Id).ValueGeneratedNever();
            modelBuilder.Entity<RegionOptionValue>().Property(x => x.Id).ValueGeneratedNever();
            modelBuilder.Entity<FSSPResolutionSPI>().Property(x => x.Id).HasColumnName("id_spi");

            // Each relation binds its *_Id property as the key, because without HasForeignKey EF
            // Core would expect a name without the underscore and add a shadow key column.
            // WithMany() with no argument gives the principal no collection back.
            modelBuilder.Entity<Inspector>().HasOne(x => x.Inspectorate).WithMany().HasForeignKey(x => x.Inspectorate_Id);
            modelBuilder.Entity<DelegatedRights>().HasOne(x => x.InspectorOwner).WithMany().HasForeignKey(x => x.InspectorOwner_Id);
            // Many-to-many with no join entity type, so EF Core makes and maps the join table
            // itself.
            modelBuilder.Entity<DelegatedRights>().HasMany(x => x.InspectorRecipient).WithMany();
            modelBuilder.Entity<AutoComplete>().HasOne(x => x.Inspector).WithMany().HasForeignKey(x => x.Inspector_Id);
            modelBuilder.Entity<AutoComplete>().HasOne(x => x.AutoCompleteType).WithMany().HasForeignKey(x => x.AutoCompleteType_Id);
            modelBuilder.Entity<ImportData>().HasOne(x => x.Inspector).WithMany().HasForeignKey(x => x.Inspector_Id);
            modelBuilder.Entity<Certificate>().HasOne(x => x.OriginFactory).WithMany().HasForeignKey(x => x.OriginFactory_Id);
            // Non-nullable keys make these link relations required, so by EF Core's default,
            // deleting a mark, engine, factory, certificate or mark-factory link also deletes the
            // link rows that point to it.
            modelBuilder.Entity<MarkEngineModel>().HasOne(x => x.EngineModel).WithMany().HasForeignKey(x => x.EngineModel_Id);
            modelBuilder.Entity<MarkEngineModel>().HasOne(x => x.Mark).WithMany().HasForeignKey(x => x.Mark_Id);
            modelBuilder.Entity<MarkOriginFactory>().HasOne(x => x.OriginFactory).WithMany().HasForeignKey(x => x.OriginFactory_Id);
            modelBuilder.Entity<MarkOriginFactory>().HasOne(x => x.Mark).WithMany().HasForeignKey(x => x.Mark_Id);
            modelBuilder.Entity<MarkOriginFactoryCertificate>().HasOne(x => x.Certificate).WithMany().HasForeignKey(x => x.Certificate_Id);
            modelBuilder.Entity<MarkOriginFactoryCertificate>().HasOne(x => x.MarkOriginFactory).WithMany().HasForeignKey(x => x.MarkOriginFactory_Id);
            // The inverse is QuadcopterFile.QuadcopterCar; deleting a file with 30 recognised
            // plates deletes those 30 rows too.
            modelBuilder.Entity<QuadcopterCar>().HasOne(x => x.QuadcopterFile).WithMany(x => x.QuadcopterCar)
                .HasForeignKey(x => x.QuadcopterFile_Id).OnDelete(DeleteBehavior.Cascade);
            // Optional and with no OnDelete, so EF Core's default for a nullable key applies.
            // Deleting a registration clears CarOperation_Id only on cars loaded in the context,
            // and the database refuses the delete while other cars still point to it.
            modelBuilder.Entity<QuadcopterCar>().HasOne(x => x.CarOperation).WithMany().HasForeignKey(x => x.CarOperation_Id);
            // WithOne() gives the template rows no navigation back to their template.
            modelBuilder.Entity<ReportTemplate>().HasMany(x => x.ReportTemplateExcel).WithOne()
                .HasForeignKey(x => x.ReportTemplate_Id).OnDelete(DeleteBehavior.Cascade);
            modelBuilder.Entity<ReportTemplate>().HasMany(x => x.ReportTemplateFile).WithOne()
                .HasForeignKey(x => x.ReportTemplate_Id).OnDelete(DeleteBehavior.Cascade);
            modelBuilder.Entity<ReportRegister>().HasMany(x => x.ReportRegisterAccess).WithOne()
                .HasForeignKey(x => x.ReportRegister_Id).OnDelete(DeleteBehavior.Cascade);
            // The same optional default applies: a register cannot be deleted in the database
            // while inspectorate reports still refer to it.
            modelBuilder.Entity<ReportInspectorate>().HasOne(x => x.ReportRegister).WithMany().HasForeignKey(x => x.ReportRegister_Id);
            // A report's field values go with it when it is deleted.
            modelBuilder.Entity<ReportInspectorateExcel>().HasOne(x => x.ReportInspectorate).WithMany(x => x.ReportInspectorateExcel)
                .HasForeignKey(x => x.ReportInspectorate_Id).OnDelete(DeleteBehavior.Cascade);
            modelBuilder.Entity<TaskGtn>().HasMany(x => x.TaskGtnStatus).WithOne()
                .HasForeignKey(x => x.TaskGtn_Id).OnDelete(DeleteBehavior.Cascade);
        }
    }
}
