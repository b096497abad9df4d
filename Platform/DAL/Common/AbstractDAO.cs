using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using IS.DaldeNia.Platform.BLL.Infrastructure.Enum;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;

namespace IS.DaldeNia.Platform.DAL.Common
{
    /// <summary>
    /// Base of every DAO: the unit of work whose context it reads and changes.
    /// </summary>
    public abstract class AbstractDAO
    {
        public UnitOfWorkBase _unitOfWork;

        protected AbstractDAO(UnitOfWorkBase unitOfWork)
        {
            _unitOfWork = unitOfWork;
        }

        protected DbContext Context
        {
            get { return _unitOfWork.Context; }
        }
    }

    /// <summary>
    /// The DAO of one entity type: CRUD on its set and lists of it.
    /// </summary>
    public class AbstractDAO<T> : AbstractDAO, IAbstractDAO<T>, IAbstractGetAllDAO where T : class, new()
    {
        private static readonly string[] PagingFields = { "page", "limit", "sort", "search", "StartDate", "EndDate" };

        public AbstractDAO(UnitOfWorkBase unitOfWork)
            : base(unitOfWork)
        {
        }

        protected DbSet<T> Set
        {
            get { return Context.Set<T>(); }
        }

        /// <summary>
        /// The stored entity with its references and collections loaded, or null; a relation that
        /// the entity holds no property for is left unloaded.
        /// </summary>
        public virtual T GetById(long id)
        {
            var item = Set.Find(id);
            if (item != null)
            {
                foreach (var navigation in Context.Entry(item).Navigations.Where(x => !x.IsLoaded && !x.Metadata.IsShadowProperty()))
                {
                    navigation.Load();
                }
            }

            return item;
        }

        public virtual T Create()
        {
            var item = new T();
            Set.Add(item);
            return item;
        }

        public virtual void Add(T item)
        {
            Set.Add(item);
        }

        /// <summary>
        /// Marks the item deleted and takes it out of the loaded collections of its tracked parents
        /// at once, so a parent saved with it no longer counts it among its children.
        /// </summary>
        public virtual void Delete(T item)
        {
            Set.Remove(item);
            foreach (var navigation in Context.Model.FindEntityType(typeof(T)).GetForeignKeys()
                .Select(x => x.PrincipalToDependent).Where(x => x != null && x.IsCollection))
            {
                foreach (var parent in Context.ChangeTracker.Entries().Where(x => x.Metadata == navigation.DeclaringEntityType).ToList())
                {
                    navigation.GetCollectionAccessor().Remove(parent.Entity, item);
                }
            }
        }

        /// <summary>
        /// The rows a list starts from.
        /// </summary>
        protected virtual IQueryable<T> Query()
        {
            return Set;
        }

        /// <summary>
        /// The date property that StartDate and EndDate of a RegisterQueryParam bound, if any.
        /// </summary>
        protected virtual string DateField
        {
            get { return null; }
        }

        /// <summary>
        /// Keeps the rows whose property equals each filled property of the same name in param;
        /// a period bounds DateField, the end date counting as its whole day.
        /// </summary>
        protected virtual IQueryable<T> Filter(IQueryable<T> query, BaseQueryParam param)
        {
            foreach (var paramProperty in param.GetType().GetProperties().Where(x => !PagingFields.Contains(x.Name)))
            {
                var value = paramProperty.GetValue(param);
                var property = MappedProperty(paramProperty.Name);
                if (value != null && property != null)
                {
                    query = QueryBuilder.Where(query, property, value, ExpressionType.Equal);
                }
            }

            var period = param as RegisterQueryParam;
            if (period != null && DateField != null)
            {
                var property = typeof(T).GetProperty(DateField);
                if (period.StartDate.HasValue)
                {
                    query = QueryBuilder.Where(query, property, period.StartDate.Value, ExpressionType.GreaterThanOrEqual);
                }
                if (period.EndDate.HasValue)
                {
                    query = QueryBuilder.Where(query, property, period.EndDate.Value.Date.AddDays(1), ExpressionType.LessThan);
                }
            }

            return query;
        }

        public virtual IList GetAll(BaseQueryParam param, SortingValue sort, out int total)
        {
            return ListQuery(Query(), param, sort, out total).ToList();
        }

        /// <summary>
        /// The rows filtered and searched as param says, counted into total, then sorted and paged.
        /// </summary>
        protected IQueryable<T> ListQuery(IQueryable<T> query, BaseQueryParam param, SortingValue sort, out int total)
        {
            query = QueryBuilder.Search(Filter(query, param), param.search, MappedProperties());
            total = query.Count();
            return QueryBuilder.Page(QueryBuilder.OrderBy(query, MappedProperty(sort.FieldName), sort.Order == OrderType.Desc), param);
        }

        protected IEnumerable<PropertyInfo> MappedProperties()
        {
            return MappedEntityProperties().Select(x => x.PropertyInfo);
        }

        /// <summary>
        /// The mapped property with that name, or with that column name; case is ignored.
        /// </summary>
        protected PropertyInfo MappedProperty(string name)
        {
            var properties = MappedEntityProperties();
            var property = properties.FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase))
                ?? properties.FirstOrDefault(x => string.Equals(x.GetColumnName(), name, StringComparison.OrdinalIgnoreCase));
            return property?.PropertyInfo;
        }

        private List<IProperty> MappedEntityProperties()
        {
            return Context.Model.FindEntityType(typeof(T)).GetProperties().Where(x => x.PropertyInfo != null).ToList();
        }
    }
}
