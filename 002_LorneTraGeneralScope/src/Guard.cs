/*
 * Throws ArgumentNullException named after the parameter when the value is null, and otherwise
 * does nothing.
 */
using System;

namespace LorneTra.GeneralScope
{
    public static class Guard
    {
        public static void IsNotNull(object value, string parameterName)
        {
            if (value == null)
            {
                throw new ArgumentNullException(parameterName);
            }
        }
    }
}
