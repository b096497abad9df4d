/*
 * Handles physical person records: CRUD through the physical person DAO, a phone and email update,
 * and a data check. The check gathers warnings about identity documents, passport replacement at
 * set ages and address fields. Region options come from the option source passed to the
 * constructor or, when none is passed, from a RegionOptionBLL created on first use.
 */
namespace IS.DaldeNia.BLL.NSI
{
    using System;
    using System.Collections.Generic;
    using IS.DaldeNia.BLL.NSI.Interface;
    using IS.DaldeNia.Core.Data;
    using IS.DaldeNia.Core.Data.Consts;
    using IS.DaldeNia.DAL.Common;
    using IS.DaldeNia.DAL.NSI;
    using IS.DaldeNia.Platform.BLL;
    using IS.DaldeNia.Platform.BLL.Common;
    using IS.DaldeNia.Platform.BLL.Param;
    using IS.DaldeNia.Platform.Core.Data;
    using IS.DaldeNia.Platform.Core.Data.Enum;
    using IS.DaldeNia.Platform.DAL.Common;

    public class PhysicalPersonBLL : AbstractCRUDBLL<PhysicalPerson>, IPhysicalPersonBLL<PhysicalPerson>
    {
        protected IGetOption regionOptionDAO;
        protected IAbstractDAO<PhysicalPerson> physicalPersonDAO;

        /// <summary>
        /// Virtual so a derived class can supply options differently. The two-argument constructor
        /// leaves the field null, which leads here to a lazily created RegionOptionBLL.
        /// </summary>
        protected virtual IGetOption RegionOptionDAO
        {
            get
            {
                if (this.regionOptionDAO == null)
                {
                    this.regionOptionDAO = new RegionOptionBLL(this._userRights, this.uow);
                }

                return this.regionOptionDAO;
            }
        }

        protected IAbstractDAO<PhysicalPerson> PhysicalPersonDAO
        {
            get
            {
                if (this.physicalPersonDAO == null)
                {
                    this.physicalPersonDAO = this.GetCRUDDAO();
                }

                return this.physicalPersonDAO;
            }
        }

        public override IAbstractDAO<PhysicalPerson> GetCRUDDAO()
        {
            return this.GetDAO<PhysicalPersonDAO, IAbstractDAO<PhysicalPerson>>();
        }

        protected override IAbstractGetAllDAO GetAllDAO()
        {
            return this.GetDAOFactory().GetDAO<PhysicalPersonDAO, IAbstractGetAllDAO>();
        }

        public PhysicalPersonBLL(List<UserRights> userRights, UnitOfWorkBase uow)
            : base(userRights, uow)
        {
        }

        public PhysicalPersonBLL(List<UserRights> userRights, UnitOfWorkBase uow, IGetOption igetOption)
            : base(userRights, uow)
        {
            regionOptionDAO = igetOption;
        }

        /// <summary>
        /// IsValidate is always left true. Every problem is reported only as text in Message, and
        /// an empty Message means nothing was found.
        /// </summary>
        public ValidateResult CheckPhysicalPerson(PhysicalPerson person)
        {
            ValidateResult result = new ValidateResult
            {
                IsValidate = true
            };
            string message = string.Empty;

            if (this.RegionOptionDAO.GetOptionBoolean((int)RegionOption.isNeedControlIdentityDocuments))
            {
                // Applies only when a document type is chosen. A missing number, issuer or issue
                // date then triggers the warning.
                if (person.IdentityDocumentType_Id != null && (string.IsNullOrEmpty(person.IdentityDocumentNumber) || string.IsNullOrEmpty(person.IdentityDocumentIssued) || person.IdentityDocumentIssueDate == null))
                {
                    message = "Не заполнены данные об удостоверении личности. \\n ";
                }
            }

            // Проверка на действительность паспорта
            if (person != null && (person.IdentityDocumentType_Id == IdentityDocumentTypeConsts.PassportRF || person.IdentityDocumentType_Id == IdentityDocumentTypeConsts.PassportSSSR) && person.IdentityDocumentIssueDate != null && person.BirthDate != null)
            {
                DateTime issueDate = person.IdentityDocumentIssueDate.Value;
                DateTime birthDate = person.BirthDate.Value;
                // Once the holder reaches 45, the passport must have been issued on or after the
                // 45th birthday; otherwise, once they reach 20, on or after the 20th. For someone
                // now 50 with a passport issued at 30, the first branch fires. For someone now 30
                // with one issued at 16, the 45-year test is skipped and the 20-year one fires.
                if (birthDate.AddYears(45) <= DateTime.Now &&
                    issueDate < birthDate.AddYears(45))
                {
                    message += "Паспорт недействителен. Отсутствует замена в 45 лет. \\n ";
                }
                else if (birthDate.AddYears(20) <= DateTime.Now &&
                    issueDate < birthDate.AddYears(20))
                {
                    message += "Паспорт недействителен. Отсутствует замена в 20 лет. \\n ";
                }
            }

            // Address and birth-year checks run only when the current user's CheckPassportFields
            // option holds exactly "1".
            if (this.GetDAOFactory().GetDAO<UserOptionDAO>().GetCurrentUserOption("CheckPassportFields").ValueData.Equals("1"))
            {
                // A birth year of 1900 or earlier is flagged, with the date itself included in the
                // text.
                if (person.BirthDate != null && person.BirthDate.Value.Year <= 1900)
                {
                    message += $"Указан год рождения {person.BirthDate} \\n";
                }

                // Flagged only when both city and village are empty; either one is enough.
                if (string.IsNullOrEmpty(person.City) && string.IsNullOrEmpty(person.Village))
                {
                    message += "Не указан город или населённый пункт в адресе места регистрации \\n";
                }

                if (person.Region_Id == null)
                {
                    message += "Не указана область в адресе места регистрации \\n";
                }

                if (string.IsNullOrEmpty(person.RegionDistrict))
                {
                    message += "Не указан район в адресе места регистрации \\n";
                }
            }

            result.Message = message;
            return result;
        }

        public void SetPhoneAndEmailToPerson(long idPerson, string phoneNumber, string email)
        {
            PhysicalPerson person = this.PhysicalPersonDAO.GetById(idPerson);
            person.PhoneNumber = phoneNumber;
            person.Email = email;

            // The update runs with no query parameters and default validation, and both fields are
            // overwritten even with null.
            this.SaveWithPrepareItem(person, ExecuteType.Update, null, new BaseParamValidate());
        }
    }
}
