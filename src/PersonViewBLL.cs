/*
 * Serves person view records and resolves a person's display name from the matching physical or
 * juridical person record. The view DAO is fetched once in the constructor for name and number
 * lookups. The juridical and physical helpers are built lazily on first use and share this
 * instance's rights and unit of work.
 */
namespace IS.DaldeNia.BLL.NSI
{
    using System.Collections.Generic;
    using IS.DaldeNia.BLL.NSI.Interface;
    using IS.DaldeNia.Core.Data;
    using IS.DaldeNia.DAL.NSI;
    using IS.DaldeNia.Platform.BLL;
    using IS.DaldeNia.Platform.BLL.Common;
    using IS.DaldeNia.Platform.BLL.Param;
    using IS.DaldeNia.Platform.Core.Data;
    using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
    using IS.DaldeNia.Platform.DAL.Common;

    public class PersonViewBLL : AbstractCRUDBLL<PersonView>, IPersonViewBLL
    {
        #region Конструкторы и поля.
        protected JuridicalPersonBLL juridicalPersonBLL;
        protected PhysicalPersonBLL physicalPersonBLL;
        protected IPersonViewDAO personViewDAO;

        /// <summary>
        /// Built on first use with the RegionOptionWebDAO as its option source, then reused.
        /// </summary>
        protected JuridicalPersonBLL JuridicalPersonBLL
        {
            get
            {
                if (this.juridicalPersonBLL == null)
                {
                    this.juridicalPersonBLL = new JuridicalPersonBLL(this._userRights, this.uow, this.GetDAOFactory().GetDAO<RegionOptionWebDAO>());
                }

                return this.juridicalPersonBLL;
            }
        }

        protected PhysicalPersonBLL PhysicalPersonBLL
        {
            get
            {
                if (this.physicalPersonBLL == null)
                {
                    this.physicalPersonBLL = new PhysicalPersonBLL(this._userRights, this.uow);
                }

                return this.physicalPersonBLL;
            }
        }

        public PersonViewBLL(List<UserRights> userRights, UnitOfWorkBase uow)
            : base(userRights, uow)
        {
            // The CRUD DAO must also implement IPersonViewDAO, since it is cast and kept for
            // GetOwnerName and GetByNumber.
            this.personViewDAO = (IPersonViewDAO)this.GetCRUDDAO();
        }

        public override IAbstractDAO<PersonView> GetCRUDDAO()
        {
            return this.GetDAOFactory().GetDAO<PersonViewDAO, IAbstractDAO<PersonView>>();
        }

        protected override IAbstractGetAllDAO GetAllDAO()
        {
            return this.GetDAOFactory().GetDAO<PersonViewDAO, IAbstractGetAllDAO>();
        }
        #endregion

        public PersonView GetByIdForOperationPersonForm(long id)
        {
            return this.GetDAOFactory().GetDAO<PersonViewDAO, IPersonViewDAO>().GetByIdForOperationPersonForm(id);
        }

        public string GetOwnerName(long id)
        {
            // Only an explicit false picks the juridical name. A true or null IsPhysical falls
            // through to the physical record, looked up by the same id as the view record.
            if (this.personViewDAO.GetById(id).IsPhysical == false)
            {
                return this.JuridicalPersonBLL.GetById(id).FullEmpoweredName;
            }
            else
            {
                return this.PhysicalPersonBLL.GetById(id).Fullname;
            }
        }

        /// <summary>
        /// Looks the person up by person number through the common person data, not by record id.
        /// </summary>
        public PersonView GetByNumber(long number)
        {
            return this.personViewDAO.GetByPersonNumberFromPersonCommon(number);
        }
    }
}
