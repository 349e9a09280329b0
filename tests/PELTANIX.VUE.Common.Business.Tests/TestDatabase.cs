using System;

using Npgsql;
using Xunit;

// Tests share one database and the process's environment and standard error.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PELTANIX.VUE.Common.Business.Tests
{
	/// <summary>
	/// Rows of the tests' own in the database that db/run starts (VUE_CONNECTION).
	/// </summary>
	internal static class TestDatabase
	{
		internal static string ConnectionString
		{
			get { return Environment.GetEnvironmentVariable("VUE_CONNECTION"); }
		}

		internal static object Scalar(string strSql, params (string Name, object Value)[] parameters)
		{
			using (NpgsqlConnection connection = new NpgsqlConnection(ConnectionString))
			{
				connection.Open();
				using (NpgsqlCommand command = new NpgsqlCommand(strSql, connection))
				{
					foreach (var parameter in parameters)
						command.Parameters.AddWithValue(parameter.Name, parameter.Value);
					return command.ExecuteScalar();
				}
			}
		}
	}
}
