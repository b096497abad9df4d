/*
 * Gives data access to persons. There is a DAO for the common Person entity, DAOs for the physical
 * and juridical kinds exposed through the shared IPersonDAO interface, and a DAO over PersonView
 * that reads one person by id or by number. All of them reuse AbstractDAO on the caller's unit of
 * work.
 */
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using Microsoft.EntityFrameworkCore;

namespace IS.DaldeNia.DAL.NSI
{
    /// <summary>
    /// Adds no members; it lets callers hold the physical and the juridical DAO through one generic
    /// interface type.
    /// </summary>
    public interface IPersonDAO<T> : IAbstractDAO<T>
    {
    }

    /// <summary>
    /// The common persons, physical and juridical ones included.
    /// </summary>
    public class PersonDAO : AbstractDAO<Person>
    {
        public PersonDAO(UnitOfWorkBase uow) : base(uow) { }
    }

    public class PhysicalPersonDAO : AbstractDAO<PhysicalPerson>, IPersonDAO<PhysicalPerson>
    {
        public PhysicalPersonDAO(UnitOfWorkBase uow) : base(uow) { }
    }

    public class JuridicalPersonDAO : AbstractDAO<JuridicalPerson>, IPersonDAO<JuridicalPerson>
    {
        public JuridicalPersonDAO(UnitOfWorkBase uow) : base(uow) { }
    }

    public interface IPersonViewDAO
    {
        PersonView GetById(long id);

        PersonView GetByIdForOperationPersonForm(long id);

        PersonView GetByPersonNumberFromPersonCommon(long number);
    }

    public class PersonViewDAO : AbstractDAO<PersonView>, IPersonViewDAO
    {
        public PersonViewDAO(UnitOfWorkBase uow) : base(uow) { }

        /// <summary>
        /// The person as a read-only copy, not tracked by the unit of work.
        /// </summary>
        public PersonView GetByIdForOperationPersonForm(long id)
        {
            // AsNoTracking means edits to the returned object are never picked up by SaveChanges,
            // and reading the same id again builds a fresh instance.
            return Set.AsNoTracking().FirstOrDefault(x => x.Id == id);
        }

        public PersonView GetByPersonNumberFromPersonCommon(long number)
        {
            // Tracked, unlike the form read above. It returns null when no row has the number, and
            // an arbitrary one of them when several share it, since there is no ordering.
            return Set.FirstOrDefault(x => x.Number == number);
        }
    }
}
