using System;
using System.Globalization;

namespace AKT3.Classes
{
    public static class Vars
    {
        /// <summary>
        /// The date that stands for "no end", as SQL text; the DATE default of the tables.
        /// </summary>
        public const string MaxDate = "9999-12-31";

        public static DateTime GetMaxDateTime()
        {
            return DateTime.ParseExact(MaxDate, "yyyy-MM-dd", CultureInfo.InvariantCulture);
        }
    }
}
