using System;
using System.Data;

namespace Encore.SqlServer.Contract
{
    /// <summary>
    /// A stored procedure call with its parameters, made by DBEncore.CreateCommand.
    /// </summary>
    public interface ISqlCommandWrapper : IDisposable
    {
        void AddInParameter(string name, SqlDbType dbType, object value);
        void AddOutParameter(string name, SqlDbType dbType);
        object GetParameterValue(string name);
    }
}
