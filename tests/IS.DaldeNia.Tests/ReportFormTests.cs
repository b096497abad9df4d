/*
 * Tests report templates, report registers (periods with deadlines and inspectorate access lists)
 * and inspectorate reports against the database set up by DatabaseTest. The BLL properties build
 * new instances over the shared rights and uow, and the Save, Delete and Saved helpers wrap the
 * CRUD calls and check their results. The current user matters: the constructor leaves admin
 * signed in, AddReport signs in a new inspector of the given inspectorate, and that inspector
 * stays signed in until a test calls SignIn(admin) again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IS.DaldeNia.BLL.NSI.Reports;
using IS.DaldeNia.BLL.NSI.Validate.Reports;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.ED;
using IS.DaldeNia.Platform.BLL;
using IS.DaldeNia.Platform.BLL.Interface;
using IS.DaldeNia.Platform.BLL.Param;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Enum;
using Microsoft.EntityFrameworkCore;
using Xunit;
using static IS.DaldeNia.ED.PeriodTypeNSI;

namespace IS.DaldeNia.Tests
{
    public class ReportFormTests : DatabaseTest
    {
        /// <summary>
        /// Field name with special rules: a template that lists it twice gets the reserved-name
        /// message, and once a register uses the template only this field's cell address may
        /// change.
        /// </summary>
        private const string Period = "Отчет за";
        /// <summary>
        /// district is the default access target of every register that AddRegister creates without
        /// an explicit access list.
        /// </summary>
        private readonly Inspectorate main, district;
        private readonly Inspector admin;

        public ReportFormTests()
        {
            main = AddInspectorate(0);
            district = AddInspectorate(12);
            // Signed in last, so each test starts as admin.
            admin = SignIn(AddInspector(main, "A", true));
        }

        /// <summary>
        /// Each read builds a new BLL, so no instance is reused across the SignIn calls a test
        /// makes.
        /// </summary>
        private ReportTemplateBLL Templates => new ReportTemplateBLL(rights, uow, new ReportTemplateValidateRightItem());
        private ReportRegisterBLL Registers => new ReportRegisterBLL(rights, uow, new ReportRegisterValidateRightItem());
        private ReportInspectorateBLL Reports => new ReportInspectorateBLL(rights, uow);

        /// <summary>
        /// query is parsed as JSON parameters. Answers[1] pre-answers question 1; with yes false a
        /// register save stops and returns that question instead of saving.
        /// </summary>
        private static ResultSave Save<T>(IAbstractCRUDBLL<T> bll, T item, ExecuteType type = ExecuteType.Add, string query = "", bool yes = false) where T : class, new()
            => bll.SaveWithPrepareItem(item, type, new QueryParamDeserialize(query), new BaseParamValidate { Answers = { [1] = yes } });

        /// <summary>
        /// Only the message is returned; tests check its prefix or suffix.
        /// </summary>
        private static string Delete<T>(IAbstractCRUDBLL<T> bll, long id) where T : class, new() => bll.DeleteItem(id, new BaseParamValidate(), new QueryParamDeserialize("")).Message;

        private static T Saved<T>(ResultSave result)
        {
            // The BLL message becomes the assertion text when the save fails.
            Assert.True(result.IsSaved, result.Message);
            return (T)result.Item;
        }

        /// <summary>
        /// With no template the row gets Id 0 and no parent, so a save inserts it. With a template
        /// it reuses the Id of the existing row of that field, so an update edits that row. Single
        /// throws if the field is missing or repeated.
        /// </summary>
        private static ReportTemplateExcel Cell(string field, string cell, ReportTemplate of = null)
            => new ReportTemplateExcel { Id = of?.ReportTemplateExcel.Single(x => x.FieldName == field).Id ?? 0, ReportTemplate_Id = of?.Id, FieldName = field, CellName = cell };

        /// <summary>
        /// Same pattern as Cell, for a template that has exactly one file; TemplateType 1 is what
        /// GetReportTemplatePath is later asked for.
        /// </summary>
        private static ReportTemplateFile TFile(string path, ReportTemplate of = null) => new ReportTemplateFile { Id = of?.ReportTemplateFile.Single().Id ?? 0, ReportTemplate_Id = of?.Id, TemplateType = 1, FilePath = path };

        /// <summary>
        /// Sorted by field name, so a fresh template reads "N:B2 Отчет за:A1".
        /// </summary>
        private static string Cells(ReportTemplate t) => string.Join(" ", t.ReportTemplateExcel.OrderBy(x => x.FieldName).Select(x => x.FieldName + ":" + x.CellName));

        /// <summary>
        /// Value is nullable and read with .Value, so a row with no value throws; format "0" turns
        /// 5m into "5".
        /// </summary>
        private static string Rows(IEnumerable<ReportInspectorateExcel> rows) => string.Join(" ", rows.OrderBy(x => x.FieldName).Select(x => x.FieldName + ":" + x.Value.Value.ToString("0")));

        /// <summary>
        /// Single assumes exactly one template exists, so this fits only tests that add one.
        /// </summary>
        private static ReportTemplate Stored() => Read(db => db.Set<ReportTemplate>().Include(x => x.ReportTemplateExcel).Include(x => x.ReportTemplateFile).Single());

        /// <summary>
        /// The CreationDate given here is not kept: the first test finds the stored date at the
        /// time of the save.
        /// </summary>
        private ReportTemplate AddTemplate() => Saved<ReportTemplate>(Save(Templates, new ReportTemplate { CreationDate = new DateTime(2000, 1, 1),
            ReportTemplateExcel = { Cell(Period, "A1"), Cell("N", "B2") }, ReportTemplateFile = { TFile("t1.xlsx") } }));

        /// <summary>
        /// ReportEndDate is today plus due days, so a negative due gives a past deadline. Month and
        /// Quater both get n with Year 2024, so n = 2 yields February for a monthly register and
        /// April to June for a quarterly one.
        /// </summary>
        private ResultSave AddRegister(long tpl, PeriodTypeNSI type, int n = 0, bool yes = true, int due = 7, bool delivered = false, params long[] access)
            => Save(Registers, new ReportRegister { ReportTemplate_Id = tpl, PeriodType = (int)type, ReportEndDate = DateTime.Today.AddDays(due), ReportDelivered = delivered,
                ReportRegisterAccess = access.DefaultIfEmpty(district.Id).Select(x => new ReportRegisterAccess { Inspectorate_Id = x }).ToList() },
                ExecuteType.Add, "{\"Month\":" + n + ",\"Quater\":" + n + ",\"Year\":2024}", yes);

        /// <summary>
        /// Always answers yes, so the question does not block the save.
        /// </summary>
        private ReportRegister Register(long tpl, PeriodTypeNSI type = Roczny, int n = 0, int due = 7, bool delivered = false, params long[] access)
            => Saved<ReportRegister>(AddRegister(tpl, type, n, true, due, delivered, access));

        private ResultSave AddReport(Inspectorate by, long register, params (string, decimal)[] rows)
        {
            // A new inspector of the given inspectorate becomes the current user and stays signed
            // in after this call.
            SignIn(AddInspector(by, "I"));
            return Save(Reports, new ReportInspectorate { ReportRegister_Id = register,
                ReportInspectorateExcel = rows.Select(x => new ReportInspectorateExcel { FieldName = x.Item1, Value = x.Item2 }).ToList() });
        }

        [Fact]
        public void TemplateAddAndEditStoreChildren()
        {
            // One-second margin before the save for the CreationDate range check.
            var before = DateTime.Now.AddSeconds(-1);
            var t = AddTemplate();
            Assert.InRange(Stored().CreationDate, before, DateTime.Now);
            var n = t.ReportTemplateExcel.Single(x => x.FieldName == "N").Id;

            // The Period row has Id 0 and is saved as a new row, while N keeps its Id; the file is
            // swapped for t2.xlsx.
            Saved<ReportTemplate>(Save(Templates, new ReportTemplate { Id = t.Id, Name = "F2",
                ReportTemplateExcel = { Cell(Period, "A5"), Cell("N", "B7", t) }, ReportTemplateFile = { TFile("t2.xlsx") } }, ExecuteType.Update));
            // An update with no template file is refused and leaves the previous update in place.
            var refused = Save(Templates, new ReportTemplate { Id = t.Id, ReportTemplateExcel = { Cell("N", "B7", t) } }, ExecuteType.Update);

            Assert.StartsWith("Отсутствует файл шаблона", refused.Message);
            var stored = Stored();
            Assert.Equal(("F2", "N:B7 Отчет за:A5", "t2.xlsx"), (stored.Name, Cells(stored), stored.ReportTemplateFile.Single().FilePath));
            // The N row was updated in place, not recreated.
            Assert.Equal(n, stored.ReportTemplateExcel.Single(x => x.FieldName == "N").Id);
        }

        [Fact]
        public void TemplateInUseChangesOnlyPeriodCells()
        {
            var t = AddTemplate();
            // A register makes the template in use, which limits its edits and blocks its
            // deletion.
            Register(t.Id);
            // Builds a full update that keeps every row Id and the file, so only the two addresses
            // differ between calls.
            ResultSave Edit(string period, string n) => Save(Templates, new ReportTemplate { Id = t.Id, ReportTemplateFile = { TFile("t1.xlsx", t) },
                ReportTemplateExcel = { Cell(Period, period, t), Cell("N", n, t) } }, ExecuteType.Update);

            // Changing the N address (B2 to B9) is refused; moving only the Period cell passes.
            Assert.StartsWith("Редатирование данного шаблона", Edit("A1", "B9").Message);
            Assert.True(Edit("A7", "B2").IsSaved);
            Assert.StartsWith("Удаление данного шаблона", Delete(Templates, t.Id));
            Assert.Equal("N:B2 Отчет за:A7", Cells(Stored()));
        }

        [Fact]
        public void TemplateValidation()
        {
            // Multi-line messages are joined with "|" so one regex can check the order of the
            // lines.
            string Add(params ReportTemplateExcel[] cells) => Save(Templates, new ReportTemplate { ReportTemplateExcel = cells }).Message.Replace(Environment.NewLine, "|");

            Assert.StartsWith("Данное наименование поля зарезервировано", Add(Cell(Period, "A1"), Cell(Period, "A2")));
            // An empty template produces three messages, in this order.
            Assert.Matches("^Отсутствует файл.*\\|В таблице.*\\|Не указан адрес", Add());
            Assert.Matches("^Не заполнено поле \"Наименование поля\".\\|.*\"Адрес ячейки", Add(Cell(" ", "")));
        }

        [Fact]
        public void TemplatesAccessibleAndFiles()
        {
            var t = AddTemplate();
            AddTemplate();
            Register(t.Id);
            var path = "f.xlsx";
            var stream = new MemoryStream();

            // SendFile stores the bytes and replaces path with a location under FileStorePath.
            Assert.True(Templates.SendFile(new byte[] { 4, 2 }, ref path, out var error), error);
            Assert.StartsWith(new OptionDAO(uow).FileStorePath, path);
            Assert.True(Reports.ReciveFile(path, out error, stream), error);
            Assert.Equal(new byte[] { 4, 2 }, stream.ToArray());
            // A missing file returns false and an error that names it.
            Assert.Equal((false, "Файл 'none' не найден."), (Reports.ReciveFile("none", out error, stream), error));
            Assert.Equal("t1.xlsx", new ReportTemplateFileBLL(rights, uow).GetReportTemplatePath(1, t.Id));
            SignIn(AddInspector(district, "I"));
            // A district inspector sees only the template that has a register granting district
            // access; the second template has none.
            Assert.Equal(new[] { t.Id }, Templates.GetAccessibleReportTemplates().Select(x => x.Id));
        }

        [Fact]
        public void RegisterPeriodsQuestionAndQueries()
        {
            var t = AddTemplate().Id;
            var bll = Registers;
            Assert.False(bll.IsReportExist(t));

            // Without the answer the register is not saved; the next line repeats it with yes.
            var asked = AddRegister(t, Miesieczny, 2, false);
            var february = Register(t, Miesieczny, 2);
            // No delivered register exists yet; the quarterly one below is the first.
            Assert.False(bll.IsReportWasPassed(t));
            var quarter = Register(t, Kwartalny, 2, delivered: true);
            var year = Register(t);

            Assert.Equal((false, 1), (asked.IsSaved, asked.Questions.Single().Id));
            // Month 2 gives 20240201-20240229 (leap year), quarter 2 gives 20240401-20240630, and
            // a yearly register covers all of 2024.
            Assert.Equal("20240201-20240229 20240401-20240630 20240101-20241231", string.Join(" ", new[] { february, quarter, year }.Select(x => $"{x.BeginDate:yyyyMMdd}-{x.EndDate:yyyyMMdd}")));
            // A second yearly register for the same template and year is refused.
            Assert.EndsWith("уже существует.", AddRegister(t, Roczny).Message);
            Assert.Equal(new[] { 2 }, bll.GetCollectionUsedMonths(2024, t, 0));
            // With the third argument set to February's own Id the result is {0} instead of {2}.
            Assert.Equal(new[] { 0 }, bll.GetCollectionUsedMonths(2024, t, february.Id));
            Assert.True(bll.IsReportExist(t) && bll.IsReportWasPassed(t));
            var access = new ReportRegisterAccessBLL(rights, uow);
            // February was given the default access, district only.
            Assert.True(access.IsAccessToReportExist(february.Id, district.Id));
            Assert.False(access.IsAccessToReportExist(february.Id, main.Id));
        }

        [Fact]
        public void RegisterEditChangesAccessEntries()
        {
            // Register with two access entries, one per inspectorate.
            var r = Register(AddTemplate().Id, access: new[] { district.Id, main.Id });
            var kept = r.ReportRegisterAccess.Single(x => x.Inspectorate_Id == district.Id).Id;

            // The kept entry's Id is pointed at main, and district arrives as a new entry; the
            // query carries only Year 2025.
            Saved<ReportRegister>(Save(Registers, new ReportRegister { Id = r.Id, ReportTemplate_Id = r.ReportTemplate_Id, PeriodType = r.PeriodType,
                ReportRegisterAccess = { new ReportRegisterAccess { Id = kept, ReportRegister_Id = r.Id, Inspectorate_Id = main.Id }, new ReportRegisterAccess { Inspectorate_Id = district.Id } } },
                ExecuteType.Update, "{\"Year\":2025}"));

            var stored = Read(db => db.Set<ReportRegister>().Include(x => x.ReportRegisterAccess).Single());
            // BeginDate follows the new year from the query.
            Assert.Equal(new DateTime(2025, 1, 1), stored.BeginDate);
            // main now holds the old entry Id, and district's entry is a new row.
            Assert.Equal(new[] { (true, main.Id), (false, district.Id) }, stored.ReportRegisterAccess.OrderBy(x => x.Inspectorate_Id).Select(x => (x.Id == kept, x.Inspectorate_Id.Value)));
        }

        [Fact]
        public void InspectorateReportCreatedThenRefusedInOrder()
        {
            var t = AddTemplate().Id;
            var open = Register(t);
            // late is past its deadline (due -1) and also delivered; district still gets the
            // expiry message for it.
            var late = Register(t, Kwartalny, 1, -1, true);
            var delivered = Register(t, Kwartalny, 2, 7, true);

            Saved<ReportInspectorate>(AddReport(district, open.Id, ("N", 5m)));

            // A second report from the same inspectorate for the same register is refused.
            Assert.Equal("Отчёт для данной инспекции уже создан.", AddReport(district, open.Id).Message);
            // main has no access to late, which uses the default district-only access.
            Assert.Contains("отсутствует право доступа", AddReport(main, late.Id).Message);
            Assert.EndsWith("истёк период предоставления отчёта.", AddReport(district, late.Id).Message);
            Assert.EndsWith("статус \"Отчёт сдан\".", AddReport(district, delivered.Id).Message);
            var stored = Read(db => db.Set<ReportInspectorate>().Include(x => x.ReportInspectorateExcel).Single());
            Assert.Equal((district.Id, "N:5"), (stored.Inspectorate_Id.Value, Rows(stored.ReportInspectorateExcel)));
            Assert.True(Reports.IsReportExist(open.Id) && Reports.IsReportForInspectorateExist(open.Id, district.Id));
            // No report was stored for late, since all attempts were refused.
            Assert.False(Reports.IsReportExist(late.Id) || Reports.IsReportForInspectorateExist(open.Id, main.Id));
            SignIn(admin);
            // A register that has a report cannot be deleted.
            Assert.StartsWith("Удаление данного отчёта", Delete(Registers, open.Id));
        }

        [Fact]
        public void InspectorateReportEditChangesOwnRowsOnly()
        {
            var r = Register(AddTemplate().Id);
            var report = Saved<ReportInspectorate>(AddReport(district, r.Id, ("N", 5m), ("T", 2m)));
            var row = report.ReportInspectorateExcel.Single(x => x.FieldName == "N").Id;

            // The N row keeps its Id with value 7, K is new, and T is left out; afterwards only K
            // and N remain, so T was removed.
            Saved<ReportInspectorate>(Save(Reports, new ReportInspectorate { Id = report.Id, ReportRegister_Id = r.Id, Inspectorate_Id = district.Id,
                ReportInspectorateExcel = { new ReportInspectorateExcel { Id = row, ReportInspectorate_Id = report.Id, FieldName = "N", Value = 7 }, new ReportInspectorateExcel { FieldName = "K", Value = 1 } } },
                ExecuteType.Update));
            SignIn(admin);

            // Admin belongs to main, so deleting a row of district's report is refused.
            Assert.EndsWith("других инспекций запрещено.", Delete(new ReportInspectorateExcelBLL(rights, uow, new ReportInspectorateExcelValidateRightItem()), row));
            Assert.Equal("K:1 N:7", Rows(Read(db => db.Set<ReportInspectorateExcel>().ToList())));
        }

        [Fact]
        public void InspectorateRowsListedAndSummed()
        {
            var t = AddTemplate().Id;
            // january is open to both inspectorates; february uses district only.
            var january = Register(t, Miesieczny, 1, access: new[] { district.Id, main.Id });
            var february = Register(t, Miesieczny, 2);
            var own = Saved<ReportInspectorate>(AddReport(district, january.Id, ("N", 5m)));
            var next = Saved<ReportInspectorate>(AddReport(district, february.Id, ("N", 7m)));
            AddReport(main, january.Id, ("N", 1m), ("T", 2m));
            var bll = new ReportInspectorateExcelBLL(rights, uow);

            Assert.Equal("N:5", Rows(bll.GetByReportInspectorateId(own.Id)));
            // District's N plus main's N and T make 3 rows for january.
            Assert.Equal(3, bll.GetByReportRegisterId(january.Id).Count);
            // Sums every inspectorate's rows for the register whose period contains January 15: N
            // is 5 + 1 = 6 and T is 2.
            Assert.Equal("N:6 T:2", Rows(bll.GetReportInspectorateExcelsSum(t, new DateTime(2024, 1, 15))));
            // District's 5 from January and 7 from February give N:12.
            Assert.Equal("N:12", Rows(bll.GetReportInspectorateExcelsSum(district.Id, t, next.Id, 2, new DateTime(2024, 2, 1))));
        }
    }
}
