/*
 * Hands out the DAOs of one unit of work. Each DAO type is built on its first request by
 * reflection, with the unit of work as the only constructor argument, and is then cached, so later
 * calls for the same type return that same object.
 */
using System;
using System.Collections.Generic;

namespace IS.DaldeNia.Platform.DAL.Common
{
    /// <summary>
    /// Creates the DAOs of one unit of work, once per DAO type.
    /// </summary>
    public class DAOFactory
    {
        private readonly UnitOfWorkBase uow;
        private readonly Dictionary<Type, object> daos = new Dictionary<Type, object>();

        public DAOFactory(UnitOfWorkBase uow)
        {
            this.uow = uow;
        }

        public TDao GetDAO<TDao>()
        {
            if (!daos.TryGetValue(typeof(TDao), out object dao))
            {
                dao = Activator.CreateInstance(typeof(TDao), uow);
                daos.Add(typeof(TDao), dao);
            }

            return (TDao)dao;
        }

        /// <summary>
        /// Looks up and caches by the concrete TDao, so this call shares its instance with
        /// GetDAO&lt;TDao&gt;() and only changes the static type returned.
        /// </summary>
        public TInterface GetDAO<TDao, TInterface>() where TDao : TInterface
        {
            return GetDAO<TDao>();
        }
    }
}
