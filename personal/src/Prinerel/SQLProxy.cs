/*
 * Wraps ADO.NET calls. CreateConnection opens a SqlConnection, and the caller passes it to
 * ExecuteSQLStatement or ExecuteStoredProcedure, which return a SqlDataReader. The caller then
 * hands the connection to DestroyConnection to close it. Instance gives a shared object created on
 * first access, though the public constructor also allows separate ones.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Prinerel
{
	public class SQLProxy
	{

		#region Properties (1)

		public static SQLProxy Instance
		{
			get 
			{
				if (_Instance == null) 
				{
					_Instance = new SQLProxy(); 
				}
				return _Instance;
			}
		}

		#endregion Properties

		#region Public methods (4)

		public SqlConnection CreateConnection(string connectionString)
		{
			SqlConnection connection = new SqlConnection(connectionString);
			connection.Open();

			return connection;
		}

		public void DestroyConnection(SqlConnection connection)
		{
			// A null connection is ignored, so cleanup code can call this even when
			// CreateConnection failed.
			if (connection != null) 
			{
				connection.Close();
			}
		}

		public SqlDataReader ExecuteSQLStatement(SqlConnection connection, String sqlStatement)
		{
			SqlCommand command = new SqlCommand(sqlStatement, connection);
			// The reader reads through this connection, so the connection must stay open until
			// reading is finished.
			return command.ExecuteReader();
		}

		public SqlDataReader ExecuteStoredProcedure(SqlConnection connection, String name,
			SqlParameter[] parameters)
		{
			SqlCommand command = new SqlCommand(name,connection);
			command.CommandType = CommandType.StoredProcedure;

			// Parameters are attached in array order. An empty array runs the procedure with no
			// parameters.
			foreach(SqlParameter p in parameters)
			{
				command.Parameters.Add(p);
			}
			return command.ExecuteReader();
		}

		#endregion Public methods

		public SQLProxy()
		{}

		#region Private Declarations (1)

		private static SQLProxy _Instance;

		#endregion Private Declarations
	}
}
