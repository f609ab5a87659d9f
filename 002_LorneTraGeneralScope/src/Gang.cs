namespace LorneTra.GeneralScope
{
    public static class Gang
    {
        /// <summary>
        /// True for null, empty or white-space-only text.
        /// </summary>
        public static bool IsEmptyWithTrim(this string value)
        {
            return value == null || value.Trim().Length == 0;
        }
    }
}
