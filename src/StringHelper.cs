using System;

namespace Garlatix
{
    /// <summary>
    /// 文字列の補助関数
    /// </summary>
    public static class StringHelper
    {
        /// <summary>
        /// Same address text, ignoring case; null or empty never matches, not even itself.
        /// </summary>
        public static bool IsSameValue(string a, string b)
        {
            return !string.IsNullOrEmpty(a) && string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }
    }
}
