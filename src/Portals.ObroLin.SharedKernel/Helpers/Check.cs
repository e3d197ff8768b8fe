/*
 * Throws ArgumentNullException naming the parameter when the value is null, otherwise returns it
 * so the check can be used inline.
 */
using System;

namespace Portals.ObroLin.SharedKernel.Helpers
{
    public static class Check
    {
        public static T NotNull<T>(T value, string parameterName)
        {
            if (value == null)
            {
                throw new ArgumentNullException(parameterName);
            }

            return value;
        }
    }
}
