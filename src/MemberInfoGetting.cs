/*
 * Returns the name of the member a lambda reads, such as "Field" for () => obj.Field.
 */
using System;
using System.Linq.Expressions;

public static class MemberInfoGetting
{
    public static string GetMemberName<T>(Expression<Func<T>> memberExpression)
    {
        // A body that is not a bare member access, such as a method call, makes this cast throw
        // InvalidCastException.
        MemberExpression expressionBody = (MemberExpression)memberExpression.Body;
        return expressionBody.Member.Name;
    }
}
