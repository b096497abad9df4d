/*
 * Handles create, read, update and delete for juridical persons, and offers a shortcut that
 * rewrites a person's phone and email and saves the change as an update.
 */
namespace IS.DaldeNia.BLL.NSI
{
    using System.Collections.Generic;
    using IS.DaldeNia.Core.Data;
    using IS.DaldeNia.DAL.NSI;
    using IS.DaldeNia.Platform.BLL;
    using IS.DaldeNia.Platform.BLL.Param;
    using IS.DaldeNia.Platform.Core.Data;
    using IS.DaldeNia.Platform.Core.Data.Enum;
    using IS.DaldeNia.Platform.DAL.Common;

    public class JuridicalPersonBLL : AbstractCRUDBLL<JuridicalPerson>
    {
        protected IGetOption regionOptionDAO;
        public IPersonDAO<JuridicalPerson> juridicalPersonDAO;

        public override IAbstractDAO<JuridicalPerson> GetCRUDDAO()
        {
            return this.GetDAOFactory().GetDAO<JuridicalPersonDAO, IAbstractDAO<JuridicalPerson>>();
        }

        public JuridicalPersonBLL(List<UserRights> userRights, UnitOfWorkBase uow, IGetOption igetOption)
            : base(userRights, uow)
        {
            this.regionOptionDAO = igetOption;
            // The CRUD DAO is cast once to IPersonDAO and kept, so the DAO the factory returns
            // must implement that interface or construction fails.
            this.juridicalPersonDAO = (IPersonDAO<JuridicalPerson>)this.GetCRUDDAO();
        }

        public void SetPhoneAndEmailToPerson(long idPerson, string phoneNumber, string email)
        {
            // Both fields are overwritten as given, even with null, and the save runs with no
            // query parameters and default validation.
            JuridicalPerson person = this.juridicalPersonDAO.GetById(idPerson);
            person.PhoneNumber = phoneNumber;
            person.Email = email;

            this.SaveWithPrepareItem(person, ExecuteType.Update, null, new BaseParamValidate());
        }
    }
}
