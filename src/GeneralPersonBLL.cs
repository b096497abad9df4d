/*
 * Gives read access to person view records and routes contact-detail updates to the physical or
 * juridical person logic. GetPersonView loads a record and keeps it in the person field, and
 * InspectorateShortName reads that field afterwards, so the two must be called in that order on
 * the same instance. SetPhoneAndEmailToPerson hands the update to a new PhysicalPersonBLL or
 * JuridicalPersonBLL built on this instance's rights and unit of work, so the change runs in the
 * same unit of work.
 */
namespace IS.DaldeNia.BLL.NSI
{
    using System.Collections.Generic;
    using IS.DaldeNia.Core.Data;
    using IS.DaldeNia.DAL.NSI;
    using IS.DaldeNia.Platform.BLL;
    using IS.DaldeNia.Platform.BLL.Common;
    using IS.DaldeNia.Platform.BLL.Param;
    using IS.DaldeNia.Platform.Core.Data;
    using IS.DaldeNia.Platform.DAL.Common;

    public class GeneralPersonBLL : BaseBLL<PersonView>
    {
        #region Свойства собранные по БД

        /// <summary>
        /// Last record loaded by GetPersonView, and the only source InspectorateShortName reads.
        /// </summary>
        private PersonView person;
        private IPersonViewDAO personDAO;

        #endregion

        public GeneralPersonBLL(List<UserRights> userRights, UnitOfWorkBase uow)
            : base(userRights, uow)
        {
            this.personDAO = new PersonViewDAO(this.uow);
        }

        public PersonView GetPersonView(long id)
        {
            person = this.GetDAOFactory().GetDAO<PersonViewDAO>().GetById(id);
            return person;
        }

        public string InspectorateShortName()
        {
            // Casts the nullable Inspectorate_Id to long, so the loaded person must have an
            // inspectorate set.
            return new InspectorateDAO(this.uow).GetById((long)person.Inspectorate_Id).ShortInspectorateName;
        }

        public override ValidateResult IsValidate(PersonView item, BaseParamValidate paramValidate)
        {
            ValidateResult resultValidate = base.IsValidate(item, paramValidate);
            // A null item replaces whatever the base check decided with a failed result and this
            // message.
            if (item == null)
            {
                resultValidate.IsValidate = false;
                resultValidate.Message = "Ссылка на PersonView не может быть null!";
            }

            return resultValidate;
        }

        public void SetPhoneAndEmailToPerson(long idPerson, string phoneNumber, string email, bool isPhysical)
        {
            if (isPhysical)
            {
                PhysicalPersonBLL physicalPersonBLL = new PhysicalPersonBLL(this._userRights, this.uow);
                physicalPersonBLL.SetPhoneAndEmailToPerson(idPerson, phoneNumber, email);
            }
            else
            {
                JuridicalPersonBLL juridicalPersonBLL = new JuridicalPersonBLL(this._userRights, this.uow, this.GetDAOFactory().GetDAO<RegionOptionWebDAO>());
                juridicalPersonBLL.SetPhoneAndEmailToPerson(idPerson, phoneNumber, email);
            }
        }
    }
}
