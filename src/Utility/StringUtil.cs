using System.Configuration.Provider;
using System.Linq;

namespace LightLDAP.Utility
{
    public class StringUtil
    {
        public static bool GetBool(string value, bool defaultValue)
        {
            bool result;
            return bool.TryParse(value, out result) ? result : defaultValue;
        }

        /// <summary>
        /// A missing value gives the default; a value that is not a number, is negative, is zero when zero
        /// is not allowed, or is above a positive maximum throws.
        /// </summary>
        public static int GetIntValue(string value, int defaultValue, bool zeroAllowed, int maxValueAllowed)
        {
            if (string.IsNullOrEmpty(value))
            {
                return defaultValue;
            }

            int result;
            if (!int.TryParse(value, out result) || result < 0 || (result == 0 && !zeroAllowed) || (maxValueAllowed > 0 && result > maxValueAllowed))
            {
                throw new ProviderException("The value '" + value + "' is not valid here.");
            }

            return result;
        }

        /// <summary>
        /// Writes bytes for an LDAP filter value: { 0x01, 0xAB } becomes "\01\ab".
        /// </summary>
        public static string BuildOctetString(byte[] bytes)
        {
            return string.Concat(bytes.Select(b => "\\" + b.ToString("x2")));
        }
    }
}
