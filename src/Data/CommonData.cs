using System;
using System.Linq;
using System.Xml.Linq;
using System.Collections.Generic;

using Npgsql;

using PELTANIX.VUE.Common.Entities;
using PELTANIX.Common.Extensions;

namespace PELTANIX.VUE.Common.Data
{
	#region CommonData CLASS
	/// <summary>
	/// Data layer of CommonBLL on the app instance's PostgreSQL database (tables in db/schema.sql).
	/// </summary>
	public class CommonData
	{
		private readonly string _connectionString;

		/// <summary>
		/// Takes the instance's connection string from VUE_CONNECTION_&lt;key&gt; where set, else VUE_CONNECTION.
		/// </summary>
		/// <param name="appInstanceKey">The app instance whose database is used</param>
		public CommonData(string appInstanceKey)
		{
			_connectionString = Environment.GetEnvironmentVariable("VUE_CONNECTION_" + appInstanceKey) ?? Environment.GetEnvironmentVariable("VUE_CONNECTION");
		}

		#region PUBLIC METHODS
		/// <summary>
		/// Returns the custom rules whose XPath finds a node in the entity XML, namespaces cleared.
		/// </summary>
		public List<BrokenRule> ValidateCustomDBRules(string entityXml)
		{
			return Execute("SELECT rule_name, description FROM custom_db_rule WHERE xpath_exists(rule_xpath, @xml::xml) ORDER BY rule_name", command =>
			{
				List<BrokenRule> lstBrokenRules = new List<BrokenRule>();
				using (NpgsqlDataReader reader = command.ExecuteReader())
					while (reader.Read())
						lstBrokenRules.Add(new BrokenRule { RuleName = reader.GetString(0), Description = reader.GetString(1) });
				return lstBrokenRules;
			}, ("xml", entityXml.ClearNameSpace()));
		}

		/// <summary>
		/// Returns a ROOT holding one element per user field of the criteria's application, category and
		/// sub-category, with its value: the entity's own element of that name, else the value stored for
		/// ENTITYID, else the field's default.
		/// </summary>
		/// <param name="criteriaXml">The UDF criteria source, namespaces removed</param>
		/// <param name="entityXml">The entity's current state</param>
		public string GetUDFFieldInfo(string criteriaXml, string entityXml)
		{
			XElement xeTracking = XElement.Parse(criteriaXml).Element("TRACKING");
			XElement xeEntity = XElement.Parse(entityXml);
			return Execute("SELECT f.field_name, COALESCE(v.field_value, f.default_value) FROM udf_field f"
				+ " LEFT JOIN udf_value v ON v.udf_field_id = f.udf_field_id AND v.entity_id = @entity_id"
				+ " WHERE f.application_name = @application_name AND f.category_name = @category_name AND f.sub_category_name = @sub_category_name"
				+ " ORDER BY f.udf_field_id", command =>
			{
				XElement xeFields = new XElement("ROOT");
				using (NpgsqlDataReader reader = command.ExecuteReader())
					while (reader.Read())
					{
						string strFieldName = reader.GetString(0);
						XElement xeCurrent = xeEntity.Element(strFieldName);
						xeFields.Add(new XElement(strFieldName, xeCurrent != null ? xeCurrent.Value : reader.IsDBNull(1) ? null : reader.GetString(1)));
					}
				return xeFields.ToString();
			}, ("entity_id", int.Parse(xeTracking.Element("ENTITYID").Value)), ("application_name", xeTracking.Element("APPLICATIONNAME").Value),
				("category_name", xeTracking.Element("CATEGORYNAME").Value), ("sub_category_name", xeTracking.Element("SUBCATEGORYNAME").Value));
		}

		/// <summary>
		/// Stores one tracking record of the ten ROOT fields.
		/// </summary>
		public void SaveServiceTrackingInfo(string xml)
		{
			XElement xeRoot = XElement.Parse(xml);
			string[] strFields = { "TENANTCODE", "SERVICENAME", "SERVICECONTRACTNAME", "SERVICEMETHODNAME", "ENDPOINTCLIENTIPADDRESS", "STATE", "REQUEST", "RESPONSE", "STARTTIME", "ENDTIME" };
			Execute("INSERT INTO service_tracking (tenant_code, service_name, service_contract_name, service_method_name, endpoint_client_ip_address, state, request, response, start_time, end_time)"
				+ " VALUES (@TENANTCODE, @SERVICENAME, @SERVICECONTRACTNAME, @SERVICEMETHODNAME, @ENDPOINTCLIENTIPADDRESS, @STATE, @REQUEST, @RESPONSE, @STARTTIME, @ENDTIME)",
				command => command.ExecuteNonQuery(), strFields.Select(strField => (strField, (object)(string)xeRoot.Element(strField))).ToArray());
		}

		/// <summary>
		/// Returns the log level stored for the component, null when none.
		/// </summary>
		public string GetNlogConfiguration(string componentName)
		{
			return Execute("SELECT log_level FROM nlog_configuration WHERE component_name = @component_name", command => command.ExecuteScalar() as string, ("component_name", componentName));
		}

		/// <summary>
		/// Returns the performance logging switch stored for the layer, false when none.
		/// </summary>
		public bool IsPerformanceLoggingEnabled(string performanceSettingForLayer)
		{
			return Execute("SELECT is_enabled FROM performance_setting WHERE layer_name = @layer_name", command => command.ExecuteScalar() as bool? ?? false, ("layer_name", performanceSettingForLayer));
		}

		/// <summary>
		/// Stores the performance data of the layer with the time it was logged.
		/// </summary>
		public void LogPerformanceMetrics(string performanceData, string performanceDataForLayer)
		{
			Execute("INSERT INTO performance_metric (layer_name, performance_data) VALUES (@layer_name, @performance_data)", command => command.ExecuteNonQuery(),
				("layer_name", performanceDataForLayer), ("performance_data", performanceData));
		}
		#endregion

		#region PRIVATE METHODS
		/// <summary>
		/// Runs the SQL with its parameters on a connection of its own.
		/// </summary>
		private T Execute<T>(string strSql, Func<NpgsqlCommand, T> execute, params (string Name, object Value)[] parameters)
		{
			using (NpgsqlConnection connection = new NpgsqlConnection(_connectionString))
			{
				connection.Open();
				using (NpgsqlCommand command = new NpgsqlCommand(strSql, connection))
				{
					foreach (var parameter in parameters)
						command.Parameters.AddWithValue(parameter.Name, parameter.Value ?? DBNull.Value);
					return execute(command);
				}
			}
		}
		#endregion
	}
	#endregion
}
