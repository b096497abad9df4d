/*
 * Checks the person rules: the warnings CheckPhysicalPerson builds about identity documents,
 * passport replacement and registration address. It also covers the scope of phone and email
 * updates, person view lookups and owner names, and GeneralPersonBLL and FakePersonBLL. Persons
 * are stored through their BLL's SaveWithPrepareItem, as the forms do. The expected messages are
 * built from fixed pieces, so exact equality also depends on their separators.
 */
using System;
using System.Linq;
using IS.DaldeNia.BLL.NSI;
using IS.DaldeNia.BLL.NSI.FakePerson;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Core.Data.Consts;
using IS.DaldeNia.Platform.BLL.Param;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Enum;
using Xunit;

namespace IS.DaldeNia.Tests
{
    public class PersonTests : DatabaseTest
    {
        /// <summary>
        /// "\\n" is a literal backslash followed by n, not a line break. Each piece ends with it
        /// and a space, and checks are compared to these exact strings.
        /// </summary>
        private const string NoDocument = "Не заполнены данные об удостоверении личности. \\n ";
        private const string No45 = "Паспорт недействителен. Отсутствует замена в 45 лет. \\n ";
        private const string No20 = "Паспорт недействителен. Отсутствует замена в 20 лет. \\n ";

        private Inspector SignInDistrict()
        {
            // The inspectorate created with 12 is the one whose short name is asserted as "И12"
            // below.
            return SignIn(AddInspector(AddInspectorate(12), "Районный"));
        }

        /// <summary>
        /// Stores a person as the person forms do, through its BLL.
        /// </summary>
        private T AddPerson<T>(Platform.BLL.AbstractCRUDBLL<T> bll, T person) where T : Person, new()
        {
            var result = bll.SaveWithPrepareItem(person, ExecuteType.Add, new QueryParamDeserialize(""), new BaseParamValidate());
            // A failed save stops the test with the BLL's message.
            Assert.True(result.IsSaved, result.Message);
            return (T)result.Item;
        }

        private PhysicalPerson AddPhysical(long number)
        {
            return AddPerson(new PhysicalPersonBLL(rights, uow), new PhysicalPerson { Number = number, PersonGroup_Id = 1, IsActive = true, Surname = "Петров", Fullname = "Петров Пётр Петрович" });
        }

        private JuridicalPerson AddJuridical(long number)
        {
            return AddPerson(new JuridicalPersonBLL(rights, uow, new Platform.DAL.Common.RegionOptionWebDAO(uow)),
                new JuridicalPerson { Number = number, PersonGroup_Id = 2, IsActive = true, Name = "ООО Нива", FullEmpoweredName = "Общество с ограниченной ответственностью «Нива»" });
        }

        private static PhysicalPerson Passport(long type, int age, int ageAtIssue)
        {
            // Birth is age years and ten days ago, so the person has already turned exactly age.
            // The issue date lies ageAtIssue years after birth: Passport(RF, 50, 14) means a
            // passport issued at 14 and held, unreplaced, at 50.
            var birth = DateTime.Today.AddYears(-age).AddDays(-10);
            return new PhysicalPerson { IdentityDocumentType_Id = type, BirthDate = birth, IdentityDocumentIssueDate = birth.AddYears(ageAtIssue) };
        }

        [Fact]
        public void CheckPhysicalPersonReportsAnIncompleteDocumentWhenTheRegionOptionIsOn()
        {
            SignInDistrict();
            // Turns on the region option that enables the identity document check.
            uow.Context.Add(new RegionOptionValue { Id = (int)RegionOption.isNeedControlIdentityDocuments, ValueData = "1" });
            uow.SaveChanges();
            var person = new PhysicalPerson { IdentityDocumentType_Id = 5, IdentityDocumentIssued = "ОВД", IdentityDocumentIssueDate = new DateTime(2010, 1, 1) };

            // The document has a type, an issuer and an issue date but no other document fields.
            // The result is still valid and carries only the incomplete-document warning.
            var result = new PhysicalPersonBLL(rights, uow).CheckPhysicalPerson(person);

            Assert.True(result.IsValidate);
            Assert.Equal(NoDocument, result.Message);
        }

        [Fact]
        public void PassportNotReplacedAt45IsReportedBeforeTheRuleOf20()
        {
            SignInDistrict();
            var bll = new PhysicalPersonBLL(rights, uow);

            // Held at 50 and issued at 14, the passport gets the age-45 message alone and not the
            // age-20 one as well.
            Assert.Equal(No45, bll.CheckPhysicalPerson(Passport(IdentityDocumentTypeConsts.PassportRF, 50, 14)).Message);
            // A USSR passport issued at 30 and held at 50 also misses the age-45 replacement.
            Assert.Equal(No45, bll.CheckPhysicalPerson(Passport(IdentityDocumentTypeConsts.PassportSSSR, 50, 30)).Message);
            // Issued at 45, the passport is current.
            Assert.Equal("", bll.CheckPhysicalPerson(Passport(IdentityDocumentTypeConsts.PassportRF, 50, 45)).Message);
            // At 30, a passport from age 14 misses the age-20 replacement.
            Assert.Equal(No20, bll.CheckPhysicalPerson(Passport(IdentityDocumentTypeConsts.PassportRF, 30, 14)).Message);
            // At 44, the age-45 rule does not apply yet, and the passport issued at 20 is current.
            Assert.Equal("", bll.CheckPhysicalPerson(Passport(IdentityDocumentTypeConsts.PassportRF, 44, 20)).Message);
            // Type 5 is not one of the passport constants, so neither rule runs.
            Assert.Equal("", bll.CheckPhysicalPerson(Passport(5, 50, 14)).Message);
        }

        [Fact]
        public void AddressAndBirthYearAreCheckedOnlyForAUserWithCheckPassportFields()
        {
            var inspectorate = AddInspectorate(12);
            var checking = AddInspector(inspectorate, "Проверяющий");
            var other = AddInspector(inspectorate, "Другой");
            // The option is per user: "1" for checking and "0" for other.
            uow.Context.Add(new UserOption { Inspector_Id = checking.Id, Code = "CheckPassportFields", ValueData = "1" });
            uow.Context.Add(new UserOption { Inspector_Id = other.Id, Code = "CheckPassportFields", ValueData = "0" });
            uow.SaveChanges();
            // A birth date on the last day of 1900 triggers the birth-year warning, while one on
            // the first day of 1901 passes. The missing city, region and district each add a
            // message, in that order.
            var incomplete = new PhysicalPerson { BirthDate = new DateTime(1900, 12, 31), RegionDistrict = "" };
            var complete = new PhysicalPerson { BirthDate = new DateTime(1901, 1, 1), Village = "Озёрное", Region_Id = 3, RegionDistrict = "Заречный" };

            SignIn(checking);
            var message = new PhysicalPersonBLL(rights, uow).CheckPhysicalPerson(incomplete).Message;
            var completeMessage = new PhysicalPersonBLL(rights, uow).CheckPhysicalPerson(complete).Message;
            SignIn(other);
            // The same incomplete person gives no warnings for a user whose option is "0".
            var otherMessage = new PhysicalPersonBLL(rights, uow).CheckPhysicalPerson(incomplete).Message;

            Assert.StartsWith("Указан год рождения ", message);
            Assert.EndsWith("Не указан город или населённый пункт в адресе места регистрации \\n"
                + "Не указана область в адресе места регистрации \\n"
                + "Не указан район в адресе места регистрации \\n", message);
            Assert.Equal("", completeMessage);
            Assert.Equal("", otherMessage);
        }

        [Fact]
        public void PhoneAndEmailAreStoredOnTheInspectoratesOwnPersonsOnly()
        {
            var other = AddInspector(AddInspectorate(7), "Чужой");
            SignIn(other);
            // This person is stored while signed in to another inspectorate.
            var foreign = AddPhysical(300);
            SignInDistrict();
            var physical = AddPhysical(301);
            var juridical = AddJuridical(302);
            var bll = new GeneralPersonBLL(rights, uow);

            bll.SetPhoneAndEmailToPerson(physical.Id, "+7 900 1", "p@mail.ru", true);
            bll.SetPhoneAndEmailToPerson(juridical.Id, "+7 900 2", "j@mail.ru", false);
            // The foreign person is left untouched, so its null phone and email read back as " "
            // below. The other two are updated whatever the last argument is.
            bll.SetPhoneAndEmailToPerson(foreign.Id, "+7 900 3", "f@mail.ru", true);

            // Ordering by Number gives the foreign person (300), then the physical (301), then the
            // juridical (302).
            var stored = Read(db => db.Set<Person>().OrderBy(x => x.Number).ToList().Select(x => x.PhoneNumber + " " + x.Email).ToList());
            Assert.Equal(new[] { " ", "+7 900 1 p@mail.ru", "+7 900 2 j@mail.ru" }, stored);
        }

        [Fact]
        public void PersonViewIsFoundByNumberAndGivesAPhysicalOwnersName()
        {
            SignInDistrict();
            var physical = AddPhysical(401);
            AddJuridical(402);
            var bll = new PersonViewBLL(rights, uow);

            var byNumber = bll.GetByNumber(401);
            var forForm = bll.GetByIdForOperationPersonForm(physical.Id);

            Assert.Equal(physical.Id, byNumber.Id);
            // The form view marks the person as physical and carries its number.
            Assert.True(forForm.IsPhysical);
            Assert.Equal(401, forForm.Number);
            // For a physical person the owner name is Fullname.
            Assert.Equal("Петров Пётр Петрович", bll.GetOwnerName(physical.Id));
        }

        [Fact]
        public void JuridicalOwnersNameIsItsFullEmpoweredName()
        {
            SignInDistrict();
            var juridical = AddJuridical(501);

            var name = new PersonViewBLL(rights, uow).GetOwnerName(juridical.Id);

            // For a juridical person the owner name is FullEmpoweredName, not the short Name.
            Assert.Equal("Общество с ограниченной ответственностью «Нива»", name);
        }

        [Fact]
        public void GeneralPersonGivesTheInspectorateAndRefusesNoViewAndFakePersonReadsTheCommonPerson()
        {
            SignInDistrict();
            var physical = AddPhysical(601);
            var bll = new GeneralPersonBLL(rights, uow);

            var view = bll.GetPersonView(physical.Id);
            var shortName = bll.InspectorateShortName();
            // FakePersonBLL returns the stored concrete type, here PhysicalPerson, not a bare
            // Person.
            var person = new FakePersonBLL(rights, uow).GetById(physical.Id);
            // A null view is refused with an explanatory message rather than an exception.
            var missing = bll.IsValidate(null, new BaseParamValidate());

            Assert.Equal(physical.Id, view.Id);
            Assert.Equal("И12", shortName);
            Assert.Equal(601, person.Number);
            Assert.IsType<PhysicalPerson>(person);
            Assert.Equal((false, "Ссылка на PersonView не может быть null!"), (missing.IsValidate, missing.Message));
        }
    }
}
