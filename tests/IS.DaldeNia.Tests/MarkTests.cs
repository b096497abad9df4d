/*
 * Tests the validation of requests to add a vehicle mark and the reference books linked to marks:
 * engine models, origin factories, certificates and their link rows. Most tests sign in an
 * inspector of inspectorate 12 through District, because the BLL classes read the signed-in
 * inspector for ownership and rights. Validation tests build a request with Request, switch single
 * checks on through the parameter object, and compare the messages and questions in the result.
 * Tests that build or change references read the outcome through a fresh unit of work, so they see
 * what was saved, not what the shared context tracks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.BLL.NSI;
using IS.DaldeNia.BLL.NSI.CarReferences;
using IS.DaldeNia.BLL.NSI.Param;
using IS.DaldeNia.BLL.NSI.Validate;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Core.Data.Infrastructure.ParamQuery.NSI;
using IS.DaldeNia.Platform.BLL;
using IS.DaldeNia.Platform.BLL.Common;
using IS.DaldeNia.Platform.BLL.Param;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Enum;
using Xunit;

namespace IS.DaldeNia.Tests
{
    public class MarkTests : DatabaseTest
    {
        /// <summary>
        /// Entities set on navigation properties are added and saved in the same call, which the
        /// rights tests use to store a link together with its mark, factory, engine or certificate.
        /// </summary>
        private T Store<T>(T item) where T : class
        {
            uow.Context.Add(item);
            uow.SaveChanges();
            return item;
        }

        /// <summary>
        /// Creates inspectorate code 12 with one inspector in it, signs that inspector in and
        /// returns the signed-in copy.
        /// </summary>
        private Inspector District()
        {
            return SignIn(AddInspector(AddInspectorate(12), "Районный"));
        }

        /// <summary>
        /// The tests treat the presence of this row, Id 12 with value "1", as centralised mode for
        /// references; it is stored only when a test calls this.
        /// </summary>
        private void CentralizeReferences()
        {
            Store(new RegionOptionValue { Id = 12, ValueData = "1" });
        }

        /// <summary>
        /// Sets name, car name and mover type, which the basic checks need; fill then changes or
        /// adds fields.
        /// </summary>
        private static AddMarkRequest Request(Action<AddMarkRequest> fill = null)
        {
            var request = new AddMarkRequest { Name = "Беларус", CarName = "Трактор", MoverType_Id = 1 };
            fill?.Invoke(request);
            return request;
        }

        /// <summary>
        /// With no parameter object, the default AddMarkRequestParamValidate is used, with its
        /// optional checks left as constructed.
        /// </summary>
        private ValidateResult Validate(AddMarkRequest request, BaseParamValidate param = null)
        {
            return new AddMarkRequestEditBLL(rights, uow).IsValidate(request, param ?? new AddMarkRequestParamValidate());
        }

        /// <summary>
        /// A missing mark name fails with the name message; engine power without an engine name
        /// fails; with the minimal volume check at 50, volume 49 fails. A request with only name,
        /// car name and mover type passes the alphabet check and raises no questions.
        /// </summary>
        [Fact]
        public void AddMarkRequestIsCheckedForNamesEngineAndVolume()
        {
            var unnamed = Validate(new AddMarkRequest { CarName = "Трактор" });
            var small = Validate(Request(x => { x.EngineName = "Д-240"; x.EngineVolume = 49; }), new AddMarkRequestParamValidate { UseEngineVolumeMinimal = true, EngineVolumeMinimal = 50 });
            var complete = Validate(Request(), new AddMarkRequestParamValidate { IsCheckCyrillicAndLatinOption = true });

            Assert.False(unnamed.IsValidate);
            Assert.Equal("Не заполнено поле \"Марка\"!", unnamed.Message);
            Assert.Equal("Не указан двигатель, но указаны другие его данные!", Validate(Request(x => x.EnginePowerKW = 60)).Message);
            Assert.Equal("Объем двигателя должен быть не менее 50 см3", small.Message);
            Assert.True(complete.IsValidate, complete.Message);
            Assert.Empty(complete.Questions);
        }

        /// <summary>
        /// Region 77 requires mass, speed and the three sizes, all reported together, joined by
        /// Environment.NewLine in that order. Region 78 requires the certificate unless
        /// IsCertificateAbsent is set.
        /// </summary>
        [Fact]
        public void FieldsRequiredByTheRegionAreReportedTogether()
        {
            var sizes = Validate(Request(), new AddMarkRequestParamValidate { RegionCode = 77 });
            var absent = Validate(Request(x => x.IsCertificateAbsent = true), new AddMarkRequestParamValidate { RegionCode = 78 });

            var missing = new[] { "Масса", "Макс. скорость", "Длина", "Ширина", "Высота" }.Select(x => $"Не заполнено поле \"{x}\"!");
            Assert.Equal(string.Join(Environment.NewLine, missing), sizes.Message);
            Assert.StartsWith("Не заполнено поле \"Сертификат\"!", Validate(Request(), new AddMarkRequestParamValidate { RegionCode = 78 }).Message);
            Assert.True(absent.IsValidate);
        }

        /// <summary>
        /// "MTZ" opens the name in Latin, so the first Cyrillic letter is the offender: after M, T,
        /// Z and the hyphen, Б is 5th, counted from one. Lines in this message end with "\n", not
        /// Environment.NewLine.
        /// </summary>
        [Fact]
        public void AlphabetMixIsReportedAtItsFirstOffendingCharacter()
        {
            var result = Validate(Request(x => x.Name = "MTZ-Беларус"), new AddMarkRequestParamValidate { IsCheckCyrillicAndLatinOption = true });

            Assert.False(result.IsValidate);
            Assert.StartsWith("В поле \"Марка\"", result.Message);
            Assert.EndsWith("алфавитов!\nНедопустимый символ Б (5-й по счёту).\n", result.Message);
        }

        /// <summary>
        /// Each incomplete group raises one question with its own Id: only a factory address gives
        /// 0, only a certificate number gives 1, and number, issuer and date still give 2 while the
        /// request stays valid. Answering question 2 with true removes it.
        /// </summary>
        [Fact]
        public void IncompleteFactoryOrCertificateAsksAQuestion()
        {
            var certificate = Request(x => { x.CertificateNumber = "C-1"; x.CertificateIssued = "ОС"; x.CertificateIssueDate = new DateTime(2020, 1, 1); });

            var result = Validate(certificate);

            Assert.Equal(0, Validate(Request(x => x.OriginFactoryAdress = "Минск")).Questions.Single().Id);
            Assert.Equal(1, Validate(Request(x => x.CertificateNumber = "C-1")).Questions.Single().Id);
            Assert.True(result.IsValidate);
            Assert.Equal(2, result.Questions.Single().Id);
            Assert.Empty(Validate(certificate, new AddMarkRequestParamValidate { Answers = new Dictionary<int, bool> { { 2, true } } }).Questions);
        }

        /// <summary>
        /// With true every view is returned; with false only those whose RequestInspectorate is 12.
        /// </summary>
        [Fact]
        public void AddMarkRequestViewIsScopedToTheInspectorate()
        {
            var list = new List<AddMarkRequestView> { new AddMarkRequestView { Id = 1, RequestInspectorate = 12 }, new AddMarkRequestView { Id = 2, RequestInspectorate = 13 } };

            Assert.Equal(new long[] { 1, 2 }, AddMarkRequestBLL.GetAddMarkRequestView(true, list, 12).Select(x => x.Id));
            Assert.Equal(new long[] { 1 }, AddMarkRequestBLL.GetAddMarkRequestView(false, list, 12).Select(x => x.Id));
        }

        /// <summary>
        /// The three Prepare calls build new entities from the request and FillFromMarkRequest
        /// saves them with their links. Each is expected active and owned by the signed-in
        /// inspector's inspectorate; the certificate gets an empty issuer and DateTime.MinValue,
        /// since the request had none, and points to the new factory. The certificate link points
        /// to the mark-factory link, not to the mark.
        /// </summary>
        [Fact]
        public void MarkLinksAreBuiltFromANewRequest()
        {
            var district = District().Inspectorate_Id.Value;
            var mark = Store(new Mark { Name = "Беларус", Inspectorate_Id = district });
            var request = Request(x => { x.EngineName = "Д-240"; x.EngineVolume = 4750; x.OriginFactoryName = "МТЗ"; x.CertificateNumber = "C-1"; });
            var bll = new MarkBLL(rights, uow);

            var engine = bll.PrepareMarkEngineModelFromRequest(mark, request);
            var factory = bll.PrepareMarkOriginFactoryFromRequest(mark, request);
            var certificate = bll.PrepareMarkOriginFactoryCertificateFromRequest(factory, request);
            bll.FillFromMarkRequest(mark.Id, engine, factory, certificate);

            var (e, f, c) = Read(db => (db.Set<EngineModel>().Single(), db.Set<OriginFactory>().Single(), db.Set<Certificate>().Single()));
            Assert.Equal(("Д-240", 4750, true, district), (e.Name, e.EngineVolume.Value, e.IsActive, e.Inspectorate_Id.Value));
            Assert.Equal(("МТЗ", true, district), (f.Name, f.IsActive, f.Inspectorate_Id.Value));
            Assert.Equal(("C-1", "", DateTime.MinValue, true, f.Id), (c.Number, c.Issued, c.IssueDate, c.IsActive, c.OriginFactory_Id.Value));
            var (engineLink, factoryLink, certificateLink) = Read(db => (db.Set<MarkEngineModel>().Single(), db.Set<MarkOriginFactory>().Single(), db.Set<MarkOriginFactoryCertificate>().Single()));
            Assert.Equal((mark.Id, e.Id), (engineLink.Mark_Id, engineLink.EngineModel_Id));
            Assert.Equal((mark.Id, f.Id), (factoryLink.Mark_Id, factoryLink.OriginFactory_Id));
            Assert.Equal((factoryLink.Id, c.Id), (certificateLink.MarkOriginFactory_Id, certificateLink.Certificate_Id));
        }

        /// <summary>
        /// A request with OriginFactory_Id uses that stored factory and ignores OriginFactoryName,
        /// so no second factory is created. Null engine and certificate create no links.
        /// </summary>
        [Fact]
        public void RequestNamingAFactoryReusesIt()
        {
            var district = District().Inspectorate_Id;
            var mark = Store(new Mark { Name = "Беларус", Inspectorate_Id = district });
            var factory = Store(new OriginFactory { Name = "МТЗ", IsActive = true, Inspectorate_Id = district });
            var request = Request(x => { x.OriginFactory_Id = factory.Id; x.OriginFactoryName = "Другой"; });
            var bll = new MarkBLL(rights, uow);

            bll.FillFromMarkRequest(mark.Id, null, bll.PrepareMarkOriginFactoryFromRequest(mark, request), null);

            Assert.Equal(new[] { "МТЗ" }, Read(db => db.Set<OriginFactory>().Select(x => x.Name).ToList()));
            Assert.Equal(factory.Id, Read(db => db.Set<MarkOriginFactory>().Single()).OriginFactory_Id);
            Assert.Equal((0, 0), Read(db => (db.Set<MarkEngineModel>().Count(), db.Set<MarkOriginFactoryCertificate>().Count())));
        }

        /// <summary>
        /// Before the region option is stored the district inspector may edit references;
        /// afterwards only the inspector of inspectorate code 0 may.
        /// </summary>
        [Fact]
        public void ReferencesAreClosedToADistrictInCentralisedMode()
        {
            var main = AddInspector(AddInspectorate(0), "Главный");
            var district = District();
            var bll = new MarkBLL(rights, uow);

            Assert.True(bll.IsAccessibleOperationsOnReferences(district.Id));
            CentralizeReferences();
            Assert.False(bll.IsAccessibleOperationsOnReferences(district.Id));
            Assert.True(bll.IsAccessibleOperationsOnReferences(main.Id));
        }

        /// <summary>
        /// Add and List sign the given inspector in before each call, so each save and query runs
        /// as that inspector. Before centralisation a district sees only its own factories and the
        /// main inspectorate sees all; afterwards the district sees all but its save is refused
        /// with a message.
        /// </summary>
        [Fact]
        public void OriginFactoryIsCreatedActiveAndListedByInspectorate()
        {
            var main = AddInspector(AddInspectorate(0), "Главный");
            var district = District();
            var bll = new OriginFactoryBLL(rights, uow);
            ResultSave Add(Inspector inspector, string name)
            {
                SignIn(inspector);
                var item = bll.CreateItem();
                item.Name = name;
                return bll.SaveWithPrepareItem(item, ExecuteType.Add, new QueryParamDeserialize(""), new BaseParamValidate());
            }
            List<string> List(Inspector inspector)
            {
                SignIn(inspector);
                return bll.GetData(new OriginFactoryQueryParam(), out _).Cast<OriginFactory>().Select(x => x.Name).ToList();
            }

            Assert.True(Add(main, "Завод").IsSaved);
            var saved = Add(district, "МТЗ");

            Assert.True(saved.IsSaved, saved.Message);
            var stored = Read(db => db.Set<OriginFactory>().Single(x => x.Name == "МТЗ"));
            Assert.True(stored.IsActive && stored.Inspectorate_Id == district.Inspectorate_Id);
            Assert.Equal(new[] { "МТЗ" }, List(district));
            Assert.Equal(new[] { "Завод", "МТЗ" }, List(main));
            CentralizeReferences();
            Assert.Equal(new[] { "Завод", "МТЗ" }, List(district));
            Assert.StartsWith("Управление данными в справочнике запрещено!", Add(district, "ЧТЗ").Message);
        }

        /// <summary>
        /// The first call clears IsActive; the second, on an inactive factory, returns a refusal
        /// message instead of throwing.
        /// </summary>
        [Fact]
        public void OriginFactoryIsDeactivatedOnce()
        {
            var factory = Store(new OriginFactory { Name = "МТЗ", IsActive = true, Inspectorate_Id = District().Inspectorate_Id });
            var bll = new OriginFactoryBLL(rights, uow);

            var first = bll.DeactivateItem(factory.Id);
            var second = bll.DeactivateItem(factory.Id);

            Assert.True(first.IsSaved, first.Message);
            Assert.False(Read(db => db.Set<OriginFactory>().Single()).IsActive);
            Assert.StartsWith("Невозможно удалить запись.", second.Message);
        }

        /// <summary>
        /// With IsRequireCertificateURL set, a certificate without a URL fails with this single
        /// message.
        /// </summary>
        [Fact]
        public void CertificateWithoutUrlFailsWhenTheUrlIsRequired()
        {
            var result = new CertificateBLL(rights, uow).IsValidate(new Certificate { Number = "C-1" }, new CertificateParamValidate { IsRequireCertificateURL = true });

            Assert.False(result.IsValidate);
            Assert.Equal("Не заполнено поле URL", result.Message);
        }

        /// <summary>
        /// a is the district's inspectorate, b and c are two others. The check reports the first
        /// foreign owner it meets, mark before engine: otherMark reports b, otherEngine, whose mark
        /// is own, reports the engine's c. A certificate link reports its certificate's owner until
        /// that is set to a. A mark-factory link passed to the engine check throws.
        /// </summary>
        [Fact]
        public void MarkLinkRightsCheckTheirPartsInOrder()
        {
            var inspector = District();
            var (a, b, c) = (inspector.Inspectorate_Id, AddInspectorate(13).Id, AddInspectorate(14).Id);
            var option = new RegionOptionBLL(rights, uow);
            var engineRights = new MarkEngineModelValidateRightItem(option, 12);
            var certificateRights = new MarkOriginFactoryCertificateValidateRightItem(option, 12);
            var ownPair = Store(new MarkOriginFactory { Mark = new Mark { Inspectorate_Id = a }, OriginFactory = new OriginFactory { Inspectorate_Id = a } });
            var otherMark = Store(new MarkEngineModel { Mark = new Mark { Inspectorate_Id = b }, EngineModel = new EngineModel { Inspectorate_Id = c } });
            var otherEngine = Store(new MarkEngineModel { Mark = ownPair.Mark, EngineModel = otherMark.EngineModel });
            var otherCertificate = Store(new MarkOriginFactoryCertificate { MarkOriginFactory = ownPair, Certificate = new Certificate { Inspectorate_Id = b } });

            Assert.False(engineRights.CheckInspectorateCRUDRights(inspector, otherMark, out long? markOwner));
            Assert.False(engineRights.CheckInspectorateCRUDRights(inspector, otherEngine, out long? engineOwner));
            Assert.Equal((b, c), (markOwner.Value, engineOwner.Value));
            Assert.False(certificateRights.CheckInspectorateCRUDRights(inspector, otherCertificate, out long? certificateOwner));
            Assert.Equal(b, certificateOwner);
            otherCertificate.Certificate.Inspectorate_Id = a;
            Assert.True(certificateRights.CheckInspectorateCRUDRights(inspector, otherCertificate, out _));
            var error = Assert.Throws<Exception>(() => engineRights.CheckInspectorateCRUDRights(inspector, ownPair, out _));
            Assert.Equal("Объект для проверки прав не является связкой завода и марки ТС", error.Message);
        }

        /// <summary>
        /// In centralised mode, for inspectorate 12, a pair owned by 12000 is accepted and one
        /// owned by 12001 is refused.
        /// </summary>
        [Fact]
        public void CentralisedMarkFactoryPairOfAMainInspectorateIdIsAllowed()
        {
            var inspector = District();
            CentralizeReferences();
            var factoryRights = new MarkOriginFactoryValidateRightItem(new RegionOptionBLL(rights, uow), 12);
            // Stores a mark and a factory that share the given owner, linked by one new pair.
            MarkOriginFactory Pair(long id) => Store(new MarkOriginFactory { Mark = new Mark { Inspectorate_Id = id }, OriginFactory = new OriginFactory { Inspectorate_Id = id } });

            Assert.True(factoryRights.CheckInspectorateCRUDRights(inspector, Pair(12000), out _));
            Assert.False(factoryRights.CheckInspectorateCRUDRights(inspector, Pair(12001), out _));
        }
    }
}
