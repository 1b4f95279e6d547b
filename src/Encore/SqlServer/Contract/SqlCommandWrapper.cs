using System;
using System.Data;
using System.Linq;
using System.Text.Json;
using MySqlConnector;

namespace Encore.SqlServer.Contract
{
    /// <summary>
    /// A stored procedure call on MariaDB, which stands in for SQL Server. Parameters are matched to
    /// the procedure's by name and take its types, so the SqlDbType only marks a Structured
    /// DataTable, which goes as JSON text of its rows.
    /// </summary>
    public class SqlCommandWrapper : ISqlCommandWrapper
    {
        public SqlCommandWrapper(string procedure)
        {
            Command = new MySqlCommand(procedure) { CommandType = CommandType.StoredProcedure };
        }

        internal MySqlCommand Command { get; private set; }

        public void AddInParameter(string name, SqlDbType dbType, object value)
        {
            if (dbType == SqlDbType.Structured)
            {
                DataTable table = (DataTable)value;
                value = JsonSerializer.Serialize(table.Rows.Cast<DataRow>().Select(row =>
                    table.Columns.Cast<DataColumn>().ToDictionary(column => column.ColumnName, column => row[column])));
            }
            Command.Parameters.AddWithValue(name, value ?? DBNull.Value);
        }

        public void AddOutParameter(string name, SqlDbType dbType)
        {
            Command.Parameters.Add(new MySqlParameter(name, null) { Direction = ParameterDirection.Output });
        }

        public object GetParameterValue(string name)
        {
            return Command.Parameters[name].Value;
        }

        public void Dispose()
        {
            Command.Dispose();
        }
    }
}
