using System;
using System.Collections;
using System.Linq;
using IS.DaldeNia.BLL.NSI;
using IS.DaldeNia.BLL.NSI.FSSP;
using IS.DaldeNia.BLL.NSI.ParamCreate;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Core.Data.Consts;
using IS.DaldeNia.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.Platform.BLL.Interface;
using IS.DaldeNia.Platform.BLL.Param;
using IS.DaldeNia.Platform.Core.Data.Enum;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using Xunit;
using Person = IS.DaldeNia.Platform.Core.Data.Person;

namespace IS.DaldeNia.Tests
{
    /// <summary>
    /// Database tests for reference tables, FSSP records, persons, accidents and import records.
    /// </summary>
    public class ReferenceTableTests : DatabaseTest
    {
        /// <summary>
        /// Save asserts success and returns the item that was saved.
        /// </summary>
        private static T Save<T>(IAbstractCRUDBLL<T> bll, T item, ExecuteType type = ExecuteType.Add) where T : class, new()
        {
            var result = bll.SaveWithPrepareItem(item, type, new QueryParamDeserialize(""), new BaseParamValidate());
            Assert.True(result.IsSaved, result.Message);
            return (T)result.Item;
        }

        private static void Delete<T>(IAbstractCRUDBLL<T> bll, long id) where T : class, new()
        {
            var result = bll.DeleteItem(id, new BaseParamValidate(), new QueryParamDeserialize(""));
            Assert.True(result.IsSaved, result.Message);
        }

        private static string[] Texts<T>(IEnumerable rows, Func<T, object> text)
        {
            // GetData returns a non-generic IEnumerable, so rows are cast before their text is
            // read.
            return rows.Cast<T>().Select(x => text(x).ToString()).ToArray();
        }

        private void SignInMain()
        {
            SignIn(AddInspector(AddInspectorate(0), "Главный"));
        }

        [Fact]
        public void AbbreviationIsSavedAndListedByTheMainInspectorate()
        {
            SignIn(AddInspector(AddInspectorate(0), "Главный"));
            var bll = new AbbreviationBLL(rights, uow);

            // These are saved in reverse order so that the sort by Name is visible.
            var second = bll.SaveWithPrepareItem(new Abbreviation { Name = "ТС", FullName = "Транспортное средство" }, ExecuteType.Add, new QueryParamDeserialize(""), new BaseParamValidate());
            var first = bll.SaveWithPrepareItem(new Abbreviation { Name = "СМ", FullName = "Самоходная машина" }, ExecuteType.Add, new QueryParamDeserialize(""), new BaseParamValidate());

            Assert.True(second.IsSaved, second.Message);
            Assert.True(first.IsSaved, first.Message);
            var list = bll.GetData(new BaseQueryParam { sort = "Name" }, out var args).Cast<Abbreviation>().ToList();
            Assert.Equal(new[] { "СМ", "ТС" }, list.Select(x => x.Name));
            // args["total"] counts every matching row, not the page.
            Assert.Equal(2, args["total"]);
            Assert.Equal(2, Read(db => db.Set<Abbreviation>().Count()));
        }

        [Fact]
        public void AbbreviationChangeByAnotherInspectorateIsRefused()
        {
            // A main inspectorate exists, but the signed-in inspector belongs to another, so the
            // change is refused.
            AddInspectorate(0);
            SignIn(AddInspector(AddInspectorate(12), "Районный"));

            var result = new AbbreviationBLL(rights, uow).SaveWithPrepareItem(new Abbreviation { Name = "ТС" }, ExecuteType.Add, new QueryParamDeserialize(""), new BaseParamValidate());

            Assert.False(result.IsSaved);
            Assert.Equal(new Platform.BLL.Validate.OnlyMainInspectorateValidateRightItem().GetErrorMessage(), result.Message);
            Assert.Equal(0, Read(db => db.Set<Abbreviation>().Count()));
        }

        [Fact]
        public void MainInspectorateEditsDeletesAndPagesCityDistricts()
        {
            SignInMain();
            var bll = new CityDistrictBLL(rights, uow);
            var ids = new[] { "Центральный", "Адмиралтейский", "Заречный", "Северный" }.Select(x => Save(bll, new CityDistrict { Name = x }).Id).ToArray();

            Save(bll, new CityDistrict { Id = ids[2], Name = "Восточный" }, ExecuteType.Update);
            Delete(bll, ids[3]);

            // The default order is by name. limit takes the first two, while the total counts all
            // three rows left after the delete.
            Assert.Equal(new[] { "Адмиралтейский", "Восточный" }, Texts<CityDistrict>(bll.GetData(new BaseQueryParam { limit = 2 }, out var args), x => x.Name));
            Assert.Equal(3, args["total"]);
            // The search is a case-insensitive substring match.
            Assert.Equal(new[] { "Центральный" }, Texts<CityDistrict>(bll.GetData(new BaseQueryParam { search = "ЦЕНТР" }, out _), x => x.Name));
            Assert.Equal(new[] { "Адмиралтейский", "Восточный", "Центральный" }, Read(db => db.Set<CityDistrict>().Select(x => x.Name).OrderBy(x => x).ToArray()));
        }

        [Fact]
        public void QRCodesAreAddedEditedDeletedAndListedByCode()
        {
            var inspectorate = AddInspectorate(5);
            SignIn(AddInspector(inspectorate, "Районный"));
            var bll = new QRCodeBLL(rights, uow);
            var ids = new[] { "Q3", "Q1", "Q9" }.Select(x => Save(bll, new QRCode { Code = x }).Id).ToArray();

            Save(bll, new QRCode { Id = ids[0], Code = "Q2", Description = "изменён", Inspectorate_Id = inspectorate.Id }, ExecuteType.Update);
            Delete(bll, ids[2]);

            // The list is ordered by code, and the deleted Q9 is gone.
            Assert.Equal(new[] { "Q1", "Q2" }, Texts<QRCode>(bll.GetData(new BaseQueryParam(), out _), x => x.Code));
            Assert.Equal("изменён", Read(db => db.Set<QRCode>().Single(x => x.Id == ids[0]).Description));
        }

        [Fact]
        public void QRCodeListForAnotherInspectorateHoldsOnlyTheCurrentOnes()
        {
            var other = AddInspectorate(7);
            SignIn(AddInspector(other, "Чужой"));
            Save(new QRCodeBLL(rights, uow), new QRCode { Code = "Ч1" });
            SignIn(AddInspector(AddInspectorate(5), "Свой"));
            var bll = new QRCodeBLL(rights, uow);
            Save(bll, new QRCode { Code = "С1" });

            // An inspectorate_Id of another inspectorate is ignored. Only the signed-in
            // inspectorate's codes are listed.
            Assert.Equal(new[] { "С1" }, Texts<QRCode>(bll.GetData(new BaseQueryParam { inspectorate_Id = other.Id }, out _), x => x.Code));
        }

        [Fact]
        public void AnEditOfAnotherInspectoratesRecordIsRefusedWhateverOwnerItCarries()
        {
            var owner = AddInspectorate(7);
            SignIn(AddInspector(owner, "Чужой"));
            var id = Save(new QRCodeBLL(rights, uow), new QRCode { Code = "Ч1" }).Id;
            var editor = AddInspectorate(5);
            SignIn(AddInspector(editor, "Свой"));

            // The refusal follows the stored owner. Setting Inspectorate_Id to the editor's own
            // inspectorate does not get past it.
            var result = new QRCodeBLL(rights, uow).SaveWithPrepareItem(new QRCode { Id = id, Code = "С1", Inspectorate_Id = editor.Id }, ExecuteType.Update, new QueryParamDeserialize(""), new BaseParamValidate());

            Assert.False(result.IsSaved);
            Assert.Equal(new Platform.BLL.Validate.BaseValidateRightItem().GetErrorMessage(), result.Message);
            var stored = Read(db => db.Set<QRCode>().Single());
            Assert.Equal("Ч1", stored.Code);
            Assert.Equal(owner.Id, stored.Inspectorate_Id);
        }

        [Fact]
        public void FsspResolutionsAndServiceRequestsAreKeptAndListedNewestFirst()
        {
            SignIn(AddInspector(AddInspectorate(5), "Районный"));
            var resolutions = new FSSPResolutionSPIBLL(rights, uow);
            var first = Save(resolutions, new FSSPResolutionSPI { Name = "Первое" }).Id;
            Save(resolutions, new FSSPResolutionSPI { Id = first, Name = "Снятие" }, ExecuteType.Update);
            Save(resolutions, new FSSPResolutionSPI { Name = "Запрет" });
            // A null query parameter is accepted. The later record comes first.
            Assert.Equal(new[] { "Запрет", "Снятие" }, Texts<FSSPResolutionSPI>(resolutions.GetData(null, out _), x => x.Name));

            var requests = new FSSPRequestServiceBLL(rights, uow);
            // The dates are 1, 20 and 10 March. The deleted 1 March record is already before
            // StartDate, so the row count below is what proves the delete.
            var ids = new[] { 1, 20, 10 }.Select(d => Save(requests, new FSSPRequestService { OperationDate = new DateTime(2024, 3, d), RequestNumber = "З-" + d }).Id).ToArray();
            Delete(requests, ids[0]);
            var list = requests.GetData(new RegisterQueryParam { StartDate = new DateTime(2024, 3, 5) }, out _);

            Assert.Equal(new[] { "З-20", "З-10" }, Texts<FSSPRequestService>(list, x => x.RequestNumber));
            Assert.Equal(2, Read(db => db.Set<FSSPRequestService>().Count()));
        }

        [Fact]
        public void FsspRequestsAreListedForTheOwnInspectorateNewestFirst()
        {
            var own = AddInspectorate(5);
            var other = AddInspectorate(7);
            SignIn(AddInspector(own, "Районный"));
            foreach (var (inspectorate, day) in new[] { (own, 1), (other, 2), (own, 3) })
            {
                uow.Context.Add(new FSSPRequest { Inspectorate_Id = inspectorate.Id, DateOfRequest = new DateTime(2024, 1, day), DebtorName = "Д" + day });
            }
            uow.SaveChanges();

            // inspectorate_Id does not widen the list, so the other inspectorate's request from 2
            // January is left out.
            var list = new FSSPRequestBLL(rights, uow).GetData(new BaseQueryParam { inspectorate_Id = other.Id }, out _);

            Assert.Equal(new[] { "Д3", "Д1" }, Texts<FSSPRequest>(list, x => x.DebtorName));
        }

        [Fact]
        public void PersonsAreAddedEditedDeletedAndListed()
        {
            SignIn(AddInspector(AddInspectorate(5), "Районный"));
            var bll = new PersonBLL(rights, uow);
            var kept = Save(bll, new Person { Number = 1, PersonGroup_Id = 1, Email = "a@x.ru" }).Id;
            var dropped = Save(bll, new Person { Number = 2, PersonGroup_Id = 2 }).Id;

            Save(bll, new Person { Id = kept, Number = 1, PersonGroup_Id = 1, Email = "b@x.ru", IsActive = true }, ExecuteType.Update);
            Delete(bll, dropped);

            Assert.Equal(new[] { "b@x.ru" }, Texts<Person>(bll.GetData(new BaseQueryParam { search = "x.ru" }, out _), x => x.Email));
            Assert.True(Read(db => db.Set<Person>().Single().IsActive));
        }

        [Fact]
        public void NewRestrictionTypesAreNumberedFromTheMaximum()
        {
            SignInMain();
            var bll = new CarConstraintTypeBLL(rights, uow);
            var first = new CarConstraintType { Name = "Арест" };

            // The id is taken as the current maximum plus one and is written back onto the passed
            // object.
            Assert.Equal(1, Save(bll, first).Id);
            Assert.Equal(1, first.Id);
            Assert.Equal(2, Save(bll, new CarConstraintType { Name = "Запрет" }).Id);
            Assert.Equal(new long[] { 1, 2 }, Read(db => db.Set<CarConstraintType>().OrderBy(x => x.Id).Select(x => x.Id).ToArray()));
        }

        [Fact]
        public void IdentityDocumentTypesAreFoundByCode()
        {
            uow.Context.AddRange(new IdentityDocumentType { Code = 21, Name = "Паспорт" }, new IdentityDocumentType { Code = 3, Name = "Свидетельство" });
            uow.SaveChanges();
            var bll = new IdentityDocumentTypeBLL(rights, uow);

            Assert.Equal("Паспорт", bll.GetByCode(21).Name);
            Assert.Equal("Свидетельство", bll.GetIdentityDocumentTypeNameByCode(3));
            // An unknown code gives null, not an exception.
            Assert.Null(bll.GetIdentityDocumentTypeNameByCode(99));
            // GetAll is ordered by code.
            Assert.Equal(new[] { 3, 21 }, bll.GetAll().Select(x => x.Code));
        }

        [Fact]
        public void TwoNewAccidentsGetConsecutiveNumbersTodayAsCrashes()
        {
            SignIn(AddInspector(AddInspectorate(5), "Районный"));
            var bll = new AccidentBLL(rights, uow);

            var first = bll.CreateItem();
            var saved = Save(bll, first);
            var second = bll.CreateItem();
            Save(bll, second);

            // The second accident is created after the first is saved and gets the next number.
            // Both are dated today and typed as crashes.
            Assert.Equal(new[] { 1, 2 }, new[] { first.Number, second.Number });
            Assert.Equal(DateTime.Today, second.Date.Date);
            Assert.Equal(AccidentTypeConsts.Crash, second.AccidentType_Id);
            saved.Number = 3;
            Save(bll, saved, ExecuteType.Update);
            // The edited number is stored and listed.
            Assert.Equal(new[] { "2", "3" }, Texts<Accident>(bll.GetData(new AccidentQueryParam(), out _), x => x.Number));
        }

        [Fact]
        public void AccidentReadAndEditWorkOutTheNonStandardPlate()
        {
            SignIn(AddInspector(AddInspectorate(5), "Районный"));
            var bll = new AccidentBLL(rights, uow);
            var item = bll.CreateItem();
            item.GRZ = "12-34 AB";
            var id = Save(bll, item).Id;
            var stored = Read(db => db.Set<Accident>().Single());

            // "12-34 AB" is flagged non-standard when read back.
            Assert.True(new AccidentBLL(rights, uow).GetById(id).IsNotStandardGrz);
            stored.GRZ = "1234 АВ 77";
            // A plate in the "1234 АВ 77" form clears the flag, and the text is stored as given.
            Assert.False(Save(bll, stored, ExecuteType.Update).IsNotStandardGrz);
            Assert.Equal("1234 АВ 77", Read(db => db.Set<Accident>().Single().GRZ));
        }

        [Fact]
        public void ImportRecordIsCreatedForTheInspectorAndReadBack()
        {
            var inspector = SignIn(AddInspector(AddInspectorate(5), "Районный"));
            var bll = new ImportDataBLL(rights, uow);

            var item = bll.CreateItem(new ImportDataParamCreate { Type = "Car" });
            var id = Save(bll, item).Id;

            // A separate unit of work reads the record back from the database.
            using var session = new DAL.Common.UnitOfWork(false);
            var stored = new ImportDataBLL(rights, session).GetImportData(id);
            Assert.Equal(("Car", (byte)ImportStatus.New, inspector.Id, item.IdImportForUser), (stored.Type, stored.Status, stored.Inspector_Id.Value, stored.IdImportForUser));
            // A non-empty Guid is assigned to every new import.
            Assert.NotEqual(Guid.Empty, stored.IdImportForUser);
            Assert.Equal(DateTime.Today, stored.CreateDate.Date);
            Assert.Equal(DateTime.Today, stored.LastCheckDate.Date);
        }
    }
}
