using System;
using System.Globalization;

namespace AKT3.Classes
{
    public static class Convertions
    {
        public enum DateMode { yyyyMMdd }

        /// <summary>
        /// The date as SQL text. Example: 2019-01-01.
        /// </summary>
        public static string DateRToM(DateTime date, DateMode mode)
        {
            return date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }
    }
}
