/*
 * Adds two helpers on top of CDBUtil. One reads the database server's clock, and the other records
 * a SQL statement in errordetail, stamped with the server's now().
 */
using System;
using MySql.Data.MySqlClient;
using POSMySQL.POSControl;

namespace POSDBSQLFront
{
    public static class POSUtilSQL
    {
        public static DateTime GetServerCurrentDateTime(CDBUtil db, MySqlConnection conn)
        {
            // now() yields exactly one row, so Rows[0] always exists.
            return Convert.ToDateTime(db.List("select now() as CurrentDateTime", conn).Rows[0]["CurrentDateTime"]);
        }

        public static void InsertErrorDetail(CDBUtil db, MySqlConnection conn, string sql)
        {
            using (MySqlCommand cmd = new MySqlCommand("insert into errordetail (ErrorSQL, ErrorDateTime) values (@ErrorSQL, now())", conn))
            {
                // The statement is bound as a parameter, so quotes inside it reach the table
                // unchanged.
                cmd.Parameters.AddWithValue("@ErrorSQL", sql);
                cmd.ExecuteNonQuery();
            }
        }
    }
}
