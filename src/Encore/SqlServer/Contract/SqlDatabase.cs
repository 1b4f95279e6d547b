/*
 * Each run opens a new connection and attaches it to the wrapped command. Both runners cast the
 * command to SqlCommandWrapper, so the command must come from CreateCommand.
 */
using System;
using System.Data;
using MySqlConnector;

namespace Encore.SqlServer.Contract
{
    /// <summary>
    /// Runs stored procedures on the database that ENCORE_CONNECTION_STRING names, by default the
    /// MariaDB of this machine. A reader keeps its connection open until Disconnect.
    /// </summary>
    public class SqlDatabase
    {
        /// <summary>
        /// The connection a reader is still using. Disconnect disposes it and clears the field, so
        /// a second Disconnect does nothing.
        /// </summary>
        private MySqlConnection _connection;

        private static MySqlConnection Connect(MySqlCommand command)
        {
            // The variable is read on every call, so changing it affects the next connection; when
            // it is unset, a built-in local default is used.
            MySqlConnection connection = new MySqlConnection(Environment.GetEnvironmentVariable("ENCORE_CONNECTION_STRING")
                ?? "Server=localhost;Database=trm;User ID=trm;Password=trm");
            connection.Open();
            command.Connection = connection;
            return connection;
        }

        public ISqlCommandWrapper CreateCommand(string procedure)
        {
            return new SqlCommandWrapper(procedure);
        }

        public IDataReader GetDataReader(ISqlCommandWrapper command)
        {
            MySqlCommand mySqlCommand = ((SqlCommandWrapper)command).Command;
            _connection = Connect(mySqlCommand);
            return mySqlCommand.ExecuteReader();
        }

        public void ExecuteNonQuery(ISqlCommandWrapper command)
        {
            MySqlCommand mySqlCommand = ((SqlCommandWrapper)command).Command;
            // Nothing here has to stay open after the statement, so the connection is disposed as
            // soon as the statement ends.
            using (Connect(mySqlCommand))
            {
                mySqlCommand.ExecuteNonQuery();
            }
        }

        public void Disconnect()
        {
            if (_connection != null)
            {
                _connection.Dispose();
                _connection = null;
            }
        }
    }
}
