/*
 * Opens MySQL connections from the POSConnection connection string and runs raw SQL text on a
 * connection the caller supplies. List fills a DataTable from a query, and sqlExecute returns the
 * affected row count.
 */
using System.Configuration;
using System.Data;
using MySql.Data.MySqlClient;

namespace POSMySQL.POSControl
{
    public class CDBUtil
    {
        public MySqlConnection EstablishConnection()
        {
            // The connection is returned already open. The caller owns it and closes it, since
            // neither List nor sqlExecute opens or disposes one.
            MySqlConnection conn = new MySqlConnection(ConfigurationManager.ConnectionStrings["POSConnection"].ConnectionString);
            conn.Open();
            return conn;
        }

        public DataTable List(string sql, MySqlConnection conn)
        {
            DataTable table = new DataTable();
            using (MySqlDataAdapter adapter = new MySqlDataAdapter(sql, conn))
            {
                adapter.Fill(table);
            }
            return table;
        }

        public int sqlExecute(string sql, MySqlConnection conn)
        {
            using (MySqlCommand cmd = new MySqlCommand(sql, conn))
            {
                return cmd.ExecuteNonQuery();
            }
        }
    }
}
