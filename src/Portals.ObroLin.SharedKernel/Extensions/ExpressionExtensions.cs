/*
 * Combines two predicate expressions with short-circuit AND or OR into a single lambda over the
 * left expression's parameter.
 */
using System;
using System.Linq.Expressions;

namespace Portals.ObroLin.SharedKernel.Extensions
{
    public static class ExpressionExtensions
    {
        public static Expression<Func<T, bool>> And<T>(this Expression<Func<T, bool>> left, Expression<Func<T, bool>> right)
        {
            // The right lambda is not rewritten but wrapped in an Invoke on the left parameters,
            // so both sides receive the same argument.
            return Expression.Lambda<Func<T, bool>>(Expression.AndAlso(left.Body, Expression.Invoke(right, left.Parameters)), left.Parameters);
        }

        public static Expression<Func<T, bool>> Or<T>(this Expression<Func<T, bool>> left, Expression<Func<T, bool>> right)
        {
            return Expression.Lambda<Func<T, bool>>(Expression.OrElse(left.Body, Expression.Invoke(right, left.Parameters)), left.Parameters);
        }
    }
}
