using System;

namespace LightLDAP.Utility
{
    public class CheckUtil
    {
        /// <summary>
        /// Trims the parameter; throws for null when checkForNull, for empty when checkIfEmpty, and when
        /// it is longer than a positive maxSize.
        /// </summary>
        public static void CheckParameter(ref string param, bool checkForNull, bool checkIfEmpty, int maxSize, string paramName)
        {
            if (param == null)
            {
                if (checkForNull)
                {
                    throw new ArgumentNullException(paramName);
                }

                return;
            }

            param = param.Trim();
            if (checkIfEmpty && param.Length == 0)
            {
                throw new ArgumentException("The parameter '" + paramName + "' must not be empty.", paramName);
            }

            if (maxSize > 0 && param.Length > maxSize)
            {
                throw new ArgumentException("The parameter '" + paramName + "' is too long.", paramName);
            }
        }
    }
}
