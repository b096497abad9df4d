/*
 * Builds LINQ expression trees from PropertyInfo objects, so a filter, a search, a sort key or a
 * page can be chosen at run time. The methods only compose onto an IQueryable: on an EF Core query
 * they become SQL, and on a list wrapped with AsQueryable they run in memory. The delegation list
 * calls them in the order Search, count, OrderBy, Page, so the count ignores paging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;

namespace IS.DaldeNia.Platform.DAL.Common
{
    /// <summary>
    /// Builds list filters, search, sort and paging from property names, for database queries and
    /// in-memory lists alike.
    /// </summary>
    public static class QueryBuilder
    {
        public static IQueryable<T> Where<T>(IQueryable<T> query, PropertyInfo property, object value, ExpressionType comparison)
        {
            // The value is converted to the underlying type, but the constant is typed as the
            // property's own, possibly nullable, type so that both operands of MakeBinary match.
            // For example, "5" for a long? property becomes a long? constant 5. ChangeType throws
            // when the value cannot be converted.
            var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            var x = Expression.Parameter(typeof(T), "x");
            var constant = Expression.Constant(Convert.ChangeType(value, type), property.PropertyType);
            var body = Expression.MakeBinary(comparison, Expression.Property(x, property), constant);
            return query.Where(Expression.Lambda<Func<T, bool>>(body, x));
        }

        /// <summary>
        /// Keeps the rows where any of the given string properties contains the text, case aside.
        /// </summary>
        public static IQueryable<T> Search<T>(IQueryable<T> query, string search, IEnumerable<PropertyInfo> properties)
        {
            if (string.IsNullOrWhiteSpace(search))
            {
                return query;
            }

            var x = Expression.Parameter(typeof(T), "x");
            // The search text is trimmed and lower-cased once, and each column is lower-cased in
            // the query, which makes the contains test ignore case.
            var text = Expression.Constant(search.Trim().ToLower());
            Expression body = null;
            foreach (var property in properties.Where(p => p.PropertyType == typeof(string)))
            {
                var value = Expression.Property(x, property);
                var contains = Expression.AndAlso(
                    Expression.NotEqual(value, Expression.Constant(null, typeof(string))),
                    Expression.Call(Expression.Call(value, "ToLower", null), "Contains", null, text));
                body = body == null ? contains : Expression.OrElse(body, contains);
            }

            // If there is no string property, nothing can match, so every row is dropped rather
            // than kept.
            return body == null ? query.Where(p => false) : query.Where(Expression.Lambda<Func<T, bool>>(body, x));
        }

        public static IQueryable<T> OrderBy<T>(IQueryable<T> query, PropertyInfo property, bool descending)
        {
            if (property == null)
            {
                return query;
            }

            var x = Expression.Parameter(typeof(T), "x");
            var key = Expression.Lambda(Expression.Property(x, property), x);
            // Calls Queryable.OrderBy by name because the key type is known only at run time. The
            // call replaces any earlier primary ordering.
            var call = Expression.Call(typeof(Queryable), descending ? "OrderByDescending" : "OrderBy",
                new[] { typeof(T), property.PropertyType }, query.Expression, Expression.Quote(key));
            return query.Provider.CreateQuery<T>(call);
        }

        public static IQueryable<T> Page<T>(IQueryable<T> query, BaseQueryParam param)
        {
            if (param.limit.HasValue && param.limit.Value > 0)
            {
                // A missing page, or one below 1, counts as page 1; page 3 with limit 20 skips 40
                // rows and takes 20.
                int page = param.page.HasValue && param.page.Value > 0 ? param.page.Value : 1;
                query = query.Skip((page - 1) * param.limit.Value).Take(param.limit.Value);
            }

            return query;
        }
    }
}
