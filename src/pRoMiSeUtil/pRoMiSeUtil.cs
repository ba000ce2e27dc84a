using System;
using System.Globalization;
using MySql.Data.MySqlClient;

namespace pRoMiSeUtil
{
    public static class pRoMiSeUtil
    {
        // The result goes between single quotes of a SQL statement.
        public static string ReplaceSuitableStringForSQL(string text)
        {
            return MySqlHelper.EscapeString(text);
        }

        // The results are quoted literals: the callers put them into SQL as they are.
        public static string FormatDateForMySQL(DateTime date)
        {
            return date.ToString("\\'yyyy-MM-dd\\'", CultureInfo.InvariantCulture);
        }

        public static string FormatDateTimeForMySQL(DateTime date)
        {
            return date.ToString("\\'yyyy-MM-dd HH:mm:ss\\'", CultureInfo.InvariantCulture);
        }
    }
}
