using System;
using System.Collections.Generic;
using IS.DaldeNia.Platform.Core.Data.Enum;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.Platform.BLL.GetItemStrategy
{
    /// <summary>
    /// Builds the entity that a load or a save works on from the item the caller gave.
    /// </summary>
    public interface IGetItemStrategy<T>
    {
        T GetItem(T item);
    }

    public abstract class BaseItemStrategy<T> : IGetItemStrategy<T> where T : class
    {
        protected IAbstractDAO<T> dao;
        protected UnitOfWorkBase uow;

        protected BaseItemStrategy(IAbstractDAO<T> dao, UnitOfWorkBase uow)
        {
            this.dao = dao;
            this.uow = uow;
        }

        public abstract T GetItem(T item);

        /// <summary>
        /// Copies the mapped scalar properties but the key from source to the tracked target;
        /// references and collections are left alone.
        /// </summary>
        protected void CopyScalars(T source, T target)
        {
            if (ReferenceEquals(source, target))
            {
                return;
            }

            var entry = uow.Context.Entry(target);
            foreach (var property in entry.Metadata.GetProperties())
            {
                if (!property.IsPrimaryKey() && property.PropertyInfo != null)
                {
                    entry.Property(property.Name).CurrentValue = property.PropertyInfo.GetValue(source);
                }
            }
        }
    }

    /// <summary>
    /// A load: the stored item as it is.
    /// </summary>
    public class SelectItemStrategy<T> : BaseItemStrategy<T> where T : class
    {
        public SelectItemStrategy(IAbstractDAO<T> dao, UnitOfWorkBase uow)
            : base(dao, uow)
        {
        }

        public override T GetItem(T item)
        {
            return item;
        }
    }

    /// <summary>
    /// A new item: created through the DAO, with the caller's scalar values.
    /// </summary>
    public class AddItemStrategy<T> : BaseItemStrategy<T> where T : class
    {
        public AddItemStrategy(IAbstractDAO<T> dao, UnitOfWorkBase uow)
            : base(dao, uow)
        {
        }

        public override T GetItem(T item)
        {
            return CreateItem(item);
        }

        protected virtual T CreateItem(T item)
        {
            var result = dao.Create();
            CopyScalars(item, result);
            return result;
        }
    }

    /// <summary>
    /// An edit: the stored item with the caller's scalar values.
    /// </summary>
    public class EditItemStrategy<T> : BaseItemStrategy<T> where T : class
    {
        public EditItemStrategy(IAbstractDAO<T> dao, UnitOfWorkBase uow)
            : base(dao, uow)
        {
        }

        public override T GetItem(T item)
        {
            return CreateItem(item);
        }

        protected virtual T CreateItem(T item)
        {
            var stored = dao.GetById(uow.KeyOf(item));
            if (stored == null)
            {
                throw new Exception("Запись не найдена.");
            }

            CopyScalars(item, stored);
            return stored;
        }
    }

    /// <summary>
    /// The strategy of each execute type: Add builds a new item, Update an edited stored one,
    /// Select and Delete take the stored one; a BLL may replace any of them.
    /// </summary>
    public class ItemStrategyFactory<T> where T : class
    {
        private readonly Func<IAbstractDAO<T>> daoProvider;
        private readonly UnitOfWorkBase uow;
        private readonly Dictionary<ExecuteType, IGetItemStrategy<T>> strategies = new Dictionary<ExecuteType, IGetItemStrategy<T>>();

        public ItemStrategyFactory(Func<IAbstractDAO<T>> daoProvider, UnitOfWorkBase uow)
        {
            this.daoProvider = daoProvider;
            this.uow = uow;
        }

        public void ReplaceStrategy(ExecuteType executeType, IGetItemStrategy<T> strategy)
        {
            strategies[executeType] = strategy;
        }

        public IGetItemStrategy<T> GetStrategy(ExecuteType executeType)
        {
            if (!strategies.TryGetValue(executeType, out IGetItemStrategy<T> strategy))
            {
                switch (executeType)
                {
                    case ExecuteType.Add:
                        strategy = new AddItemStrategy<T>(daoProvider(), uow);
                        break;
                    case ExecuteType.Update:
                        strategy = new EditItemStrategy<T>(daoProvider(), uow);
                        break;
                    default:
                        strategy = new SelectItemStrategy<T>(daoProvider(), uow);
                        break;
                }
                strategies[executeType] = strategy;
            }

            return strategy;
        }
    }
}
