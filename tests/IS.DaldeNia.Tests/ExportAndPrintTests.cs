/*
 * Exercises report and export code against the emptied database that the base class provides: the
 * act of written-off strict blanks, the line-cutting helpers used in printing, and the
 * golden-record CSV writers for vehicles, licences, relations and persons. Each test seeds rows
 * through the shared unit of work, as entities or, for licence tables, with raw SQL, then calls
 * the code under test and compares its output. CSV writers run through Write, which captures them
 * in memory, and the header line is dropped with Skip(1) before rows are compared. The person
 * writer runs after the vehicle and licence writers because it is fed their OwnerIds.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using IS.DaldeNia.BLL.NSI;
using IS.DaldeNia.BLL.NSI.Print.Helper;
using IS.DaldeNia.BLL.NSI.Service.GoldenRecordRegister;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.Core.Data;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace IS.DaldeNia.Tests
{
    public class ExportAndPrintTests : DatabaseTest
    {
        /// <summary>
        /// Reference day for all seeded dates; periods are built as offsets from it, e.g.
        /// Day.AddDays(-9) to Day.
        /// </summary>
        private static readonly DateTime Day = new DateTime(2024, 3, 10);

        /// <summary>
        /// Stores one written-off special document and saves at once; strict defaults to true, so
        /// only strict: false yields a blank the strict act must leave out.
        /// </summary>
        private void AddBlank(Inspectorate inspectorate, string subType, string serie, long number, long start, long end, decimal price, DateTime date, bool strict = true, string reason = "Порча")
        {
            uow.Context.Add(new SpecialDocument { Inspectorate_Id = inspectorate.Id, IsStrictAccount = strict, SubType = subType, Serie = serie, Number = number, StartNumberBlock = start, EndNumberBlock = end, Price = price, WriteOffDate = date, WriteOffReason = reason });
            uow.SaveChanges();
        }

        /// <summary>
        /// The StreamWriter is disposed before the bytes are read, so its buffer is flushed;
        /// ToArray still works on the closed MemoryStream. UTF8Encoding(false) writes no byte order
        /// mark, so the first line begins with the header text itself.
        /// </summary>
        private static string[] Write(Action<StreamWriter> write)
        {
            var stream = new MemoryStream();
            using (var sw = new StreamWriter(stream, new UTF8Encoding(false)))
            {
                write(sw);
            }
            return Encoding.UTF8.GetString(stream.ToArray()).Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Inserts one licence as two rows sharing the same Id, a certificate row and an operation
        /// row of type 1; the {n} placeholders become command parameters. Callers insert
        /// OperationTypeSet row 1 themselves.
        /// </summary>
        private void AddLicence(long id, Person owner, Inspector inspector, DateTime date, string categories, int number, int isInvalid = 0)
        {
            uow.Context.Database.ExecuteSqlRaw("INSERT INTO dbo.OperatorCertificateSet (Id, Categories, CertificateSerie, CertificateNumber, IsInvalid) VALUES ({0}, {1}, 'АБ', {2}, {3})", id, categories, number, isInvalid);
            uow.Context.Database.ExecuteSqlRaw("INSERT INTO dbo.OperationSet_CommonCertificateOperation (Id, OperationType_Id_Cache, Person_Id_Cache, Inspector_Id_Cache, OperationDate_Cache) VALUES ({0}, 1, {1}, {2}, {3})", id, owner.Id, inspector.Id, date);
        }

        /// <summary>
        /// Returns the person typed as passed, so the caller keeps its generated Id for later
        /// links.
        /// </summary>
        private T AddPerson<T>(T person) where T : Person
        {
            uow.Context.Add(person);
            uow.SaveChanges();
            return person;
        }

        /// <summary>
        /// Only strict blanks of the own inspectorate from Day-9 to Day count: the one at Day 18:00
        /// is in, so the end day counts whole, while Day+1, Day-10, the non-strict one and the
        /// other inspectorate's are out. Rows are ordered by subtype, then series. Once the unit of
        /// work is disposed, the failure is expected wrapped in an Exception whose inner exception
        /// is ObjectDisposedException.
        /// </summary>
        [Fact]
        public void ActBlankStrongListsTheStrictBlanksWrittenOffByTheInspectorateInThePeriodSorted()
        {
            var own = AddInspectorate(1);
            AddBlank(own, "СР", "АА", 1, 1, 10, 5, Day.AddHours(18));
            AddBlank(own, "ПСМ", "ВЕ", 20, 11, 30, 7, Day.AddDays(-9));
            AddBlank(own, "ПСМ", "АА", 3, 1, 10, 5, Day);
            AddBlank(own, "ПСМ", "АА", 4, 1, 10, 5, Day, strict: false);
            AddBlank(own, "ПСМ", "АА", 5, 1, 10, 5, Day.AddDays(1));
            AddBlank(own, "ПСМ", "АА", 6, 1, 10, 5, Day.AddDays(-10));
            AddBlank(AddInspectorate(2), "ПСМ", "АА", 7, 1, 10, 5, Day);
            var bll = new ReportsBLL(rights, uow);

            var rows = bll.GetActBlankStrong(own.Id, Day.AddDays(-9), Day);

            Assert.Equal(new[] { "ПСМ АА 3", "ПСМ ВЕ 20", "СР АА 1" }, rows.Select(x => x.SubType + " " + x.Serie + " " + x.Number));
            Assert.All(rows, x => Assert.Equal(1, x.Counter));
            uow.Dispose();
            var error = Assert.Throws<Exception>(() => bll.GetActBlankStrong(own.Id, Day, Day));
            Assert.Equal("Ошибка в запросе ReportIssuedWriteOffAct", error.Message);
            Assert.IsType<ObjectDisposedException>(error.InnerException);
        }

        /// <summary>
        /// All four blanks share subtype, series, range and day. The three with the default reason
        /// fold into one row under the lowest number, 5, with counter 3 and amount 30: three times
        /// the price 10 of number 5, not 10 + 50 + 99. Number 8 has another reason and keeps its
        /// own row with amount 10.
        /// </summary>
        [Fact]
        public void ActBlankStrongFoldsEqualRowsIntoTheFirstAddingItsPricePerRepeat()
        {
            var own = AddInspectorate(1);
            AddBlank(own, "ПСМ", "АА", 7, 1, 10, 99, Day);
            AddBlank(own, "ПСМ", "АА", 5, 1, 10, 10, Day);
            AddBlank(own, "ПСМ", "АА", 6, 1, 10, 50, Day);
            AddBlank(own, "ПСМ", "АА", 8, 1, 10, 10, Day, reason: "Утрата");

            var rows = new ReportsBLL(rights, uow).GetActBlankStrong(own.Id, Day, Day);

            Assert.Equal(new[] { "5 3 30 Порча", "8 1 10 Утрата" }, rows.Select(x => $"{x.Number} {x.Counter} {x.Amount:0} {x.Reason}"));
        }

        /// <summary>
        /// "Ivanov, Petr" with limit 8 is cut after the comma, giving "Ivanov,", and the rest drops
        /// the separating space, giving "Petr". The call with the further argument 5 also yields
        /// "Petr". Text that fits is returned whole.
        /// </summary>
        [Fact]
        public void PrintLineIsCutAtTheLastSpaceOrCommaAndTheRestFollows()
        {
            Assert.Equal("Ivanov,", ReportPrintHelper.GetFirstTillWhitespace("Ivanov, Petr", 8));
            Assert.Equal("Petr", ReportPrintHelper.GetRestFromWhitespace("Ivanov, Petr", 8));
            Assert.Equal("Petr", ReportPrintHelper.GetRestFromWhitespace("Ivanov Petr Sidorovich", 8, 5));
            Assert.Equal("Ivanov", ReportPrintHelper.GetFirstTillWhitespace("Ivanov", 8));
        }

        /// <summary>
        /// The last break in "Ivo Petrovich" leaves only three characters, so the cut falls exactly
        /// at 8: "Ivo Petr", with rest "ovich". "Ivan" has four, so its break is kept.
        /// </summary>
        [Fact]
        public void PrintLineIsCutHardWhenTheBreakLeavesThreeCharactersOrFewer()
        {
            Assert.Equal("Ivo Petr", ReportPrintHelper.GetFirstTillWhitespace("Ivo Petrovich", 8));
            Assert.Equal("ovich", ReportPrintHelper.GetRestFromWhitespace("Ivo Petrovich", 8));
            Assert.Equal("Ivan", ReportPrintHelper.GetFirstTillWhitespace("Ivan Petrovich", 8));
        }

        /// <summary>
        /// The inspectorate name holds quotes and a comma, one of three vehicles is archived, and
        /// the inactive person holds two licences. Expected CSV quotes fields with commas or quotes
        /// and doubles inner quotes (see org), pads document numbers to six digits (123 gives
        /// 000123), writes dates as yyyy-MM-dd without time and SNILS as digits only; the archived
        /// vehicle and the older licence are absent, and the relation output is only a header.
        /// </summary>
        [Fact]
        public void GoldenRecordExportWritesVehiclesLicencesPersonsAndTheMissingOwners()
        {
            var inspectorate = AddInspectorate(1, "Инспекция \"Север\", район");
            var inspector = AddInspector(inspectorate, "Иванов");
            var active = AddPerson(new PhysicalPerson { Number = 1, PersonGroup_Id = 1, IsActive = true, Surname = "Петров", Firstname = "Пётр", BirthDate = new DateTime(1980, 3, 4), Sex = 1, Snils = "123-456-789 01", Inn = "7701" });
            var inactive = AddPerson(new PhysicalPerson { Number = 2, PersonGroup_Id = 1, IsActive = false, Surname = "Сидорова", Firstname = "Анна", Sex = 0, Inn = "12a" });
            var firm = AddPerson(new JuridicalPerson { Number = 3, PersonGroup_Id = 2, IsActive = true, Name = "ООО Поле", Inn = "5001", Address = "Тула" });
            uow.Context.Add(new CarOperation { Person_Id = active.Id, Inspectorate_Id = inspectorate.Id, OperationDate = Day, CarName = "Трактор", Mark = "Беларус, \"МТЗ\"", IssuedPsm = "да", PsmSerie = "ВЕ", PsmNumber = 123, PsmIssueDate = Day.AddHours(10), SvrSerie = "СА", SvrNumber = 45, RegistrationDate = Day, IssuedGrz = "1234АА77" });
            uow.Context.Add(new CarOperation { Person_Id = firm.Id, Inspectorate_Id = inspectorate.Id, OperationDate = Day, CarName = "Погрузчик" });
            uow.Context.Add(new CarOperation { Person_Id = active.Id, Inspectorate_Id = inspectorate.Id, OperationDate = Day, CarName = "Комбайн", IsArchive = true });
            uow.SaveChanges();
            uow.Context.Database.ExecuteSqlRaw("INSERT INTO dbo.OperationTypeSet (Id, Name) VALUES (1, 'Выдача')");
            AddLicence(10, inactive, inspector, Day.AddYears(-1), "B", 7);
            AddLicence(11, inactive, inspector, Day, "B,C", 8);
            var vehicles = new VehicleGoldenRecordDataWriter(uow);
            var licences = new LicenseGoldenRecordDataWriter(uow);
            var persons = new PersonGoldenRecordDataWriter(uow);

            var vehicleLines = Write(vehicles.WriteData);
            var licenceLines = Write(licences.WriteData);
            var relationLines = Write(new RelationGoldenRecordDataWriter(uow).WriteData);
            // Owners 1 and 3 from the vehicles are already written and are not repeated; only the
            // inactive person 2, known from the licences, is appended.
            var personLines = Write(sw => { persons.WriteData(sw); persons.AddData(sw, vehicles.OwnerIds); persons.AddData(sw, licences.OwnerIds); });

            const string org = "\"Инспекция \"\"Север\"\", район\"";
            Assert.Equal(new[]
            {
                $"1,Трактор,\"Беларус, \"\"МТЗ\"\"\",,,ВЕ,000123,2024-03-10,{org},СА,000045,{org},2024-03-10,1234АА77,Петров,Пётр,,,7701,1,,,,",
                $"3,Погрузчик,,,,,,,,,,{org},,,,,,ООО Поле,5001,3,,,,",
            }, vehicleLines.Skip(1));
            Assert.Equal(new[] { $"2,\"B,C\",АБ,000008,2024-03-10,{org},,,,," }, licenceLines.Skip(1));
            Assert.Single(relationLines);
            Assert.StartsWith("id,rlddId,lastName", personLines[0]);
            Assert.Equal(new[]
            {
                "1,,Петров,Пётр,,1980-03-04,,1,,,,,12345678901,7701,,,,,,,,,,,,,,,,,,,",
                "3,,,,,,,1,,,,,,5001,,,,,,,,,,,,,,Тула,,,,,",
                "2,,Сидорова,Анна,,,,2,,,,,,,,,,,,,,,,,,,,,,,,,",
            }, personLines.Skip(1));
        }

        /// <summary>
        /// Both licences of the owner share one date; the one flagged invalid is dropped and only
        /// number 1 remains. Only the first four fields are compared.
        /// </summary>
        [Fact]
        public void LicenceTieKeepsTheOperationNotInTheInvalidList()
        {
            var inspector = AddInspector(AddInspectorate(1), "Иванов");
            var owner = AddPerson(new PhysicalPerson { Number = 5, PersonGroup_Id = 1, IsActive = true, Surname = "Петров", Firstname = "Пётр" });
            uow.Context.Database.ExecuteSqlRaw("INSERT INTO dbo.OperationTypeSet (Id, Name) VALUES (1, 'Выдача')");
            AddLicence(20, owner, inspector, Day, "A", 1);
            AddLicence(21, owner, inspector, Day, "B", 2, isInvalid: 1);

            var lines = Write(new LicenseGoldenRecordDataWriter(uow).WriteData);

            Assert.Equal(new[] { "5,A,АБ,000001" }, lines.Skip(1).Select(x => string.Join(",", x.Split(',').Take(4))));
        }

        /// <summary>
        /// The second person has no first name, so the writer throws before writing anything, not
        /// even the header. Record.Exception keeps Write from failing, so its lines can still be
        /// checked. The message has two parts, each ended with Environment.NewLine.
        /// </summary>
        [Fact]
        public void PersonWithoutFirstOrLastNameStopsTheWriteBeforeAnyRow()
        {
            AddPerson(new PhysicalPerson { Number = 1, PersonGroup_Id = 1, IsActive = true, Surname = "Петров", Firstname = "Пётр" });
            AddPerson(new PhysicalPerson { Number = 2, PersonGroup_Id = 1, IsActive = true, Surname = "Сидоров" });
            Exception error = null;

            var lines = Write(sw => error = Record.Exception(() => new PersonGoldenRecordDataWriter(uow).WriteData(sw)));

            Assert.Empty(lines);
            Assert.Equal("Ошибка при записи данных по лицу в поток." + Environment.NewLine + "Отсутствует ниформация по имени лица. " + Environment.NewLine, error.Message);
        }
    }
}
