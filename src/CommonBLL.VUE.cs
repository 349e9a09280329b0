using System;
using System.Xml.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;

using PELTANIX.VUE.Common.Data;
using PELTANIX.VUE.Common.Entities;
using PELTANIX.Common.Extensions;

namespace PELTANIX.VUE.Common.Business
{
	#region CommonBLL CLASS
	public class CommonBLL : BaseBusiness
	{
		#region CONSTRUCTORS
		public CommonBLL()
			: base()
		{ }

		public CommonBLL(string instanceName)
			: base(instanceName)
		{ }
		#endregion


		#region PUBLIC METHODS

		/// <summary>
		/// This method validates against all custom data validations in the system.
		/// </summary>
		/// <param name="entityXML">An entity's XML representation as supplied by the MS entity framework</param>
		/// <returns>A list of broken rules, if any</returns>
		public List<BrokenRule> ValidateCustomDBRules(String entityXML)
		{
			return new CommonData(AppInstanceKey).ValidateCustomDBRules(entityXML);
		}

		/// <summary>
		/// Returns back predefined criteria source which can be used on any Entity to get its udf data
		/// </summary>
		/// <returns>XElement with udf criteria source</returns>
		public XElement GetUDFCriteriaSource()
		{
			try
			{
				//using a fixed namespace to prevent some issues which needs parsing of xml with default namespace - do NOT change
				XNamespace ns = XNamespace.Get("http://www.vendor.example");
				// The outer XElement copy-constructs ROOT, so each call returns a fresh tree that
				// callers may mutate. APPLICATIONTYPE is always "Web"; other fields start empty.
				XElement xeSource = new XElement(new XElement(ns + "ROOT"
					, new XElement(ns + "TRACKING"
						, new XElement(ns + "CATEGORYNAME")
						, new XElement(ns + "SUBCATEGORYNAME")
						, new XElement(ns + "CATEGORYTYPE")
						, new XElement(ns + "APPLICATIONTYPE", "Web")
						, new XElement(ns + "APPLICATIONNAME")
						, new XElement(ns + "ENTITYID")
						, new XElement(ns + "ENTITYTYPEID")
						, new XElement(ns + "USERID"))));

				return xeSource;
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// Returns back udfields data for a particular entity with its current state
		/// </summary>
		/// <typeparam name="ReturnType">Type of udf definition object (UDFieldDefinition or UDFieldDefinitionWithType)</typeparam>
		/// <typeparam name="entityType">Type of Entity instance</typeparam>
		/// <param name="entity">Instance of entity for which udfields data is needed</param>
		/// <param name="categoryName">Name of category (Tracking or Entity)</param>
		/// <param name="subCategoryName">Sub Category Name like INCIDENT, TASK, FUNDING, COST etc.</param>
		/// <param name="userID">User ID</param>
		/// <param name="applicationName">Name of the application (PS, WO etc.)</param>
		/// <param name="entityID">PK of entity instance</param>
		/// <param name="entityTypeID">Data type of PK field</param>
		/// <returns>Collection of type ReturnType</returns>
		public ReturnType GetUDFieldInfo<ReturnType, entityType>(entityType entity, string categoryName, string subCategoryName, string userID, string applicationName, int entityID, int entityTypeID) where entityType : BaseEntity
		{
			XElement xeUDFCriteriaSource = GetUDFCriteriaSource();
			// Namespaces are removed first, so the unqualified Element lookups below find the
			// template children.
			xeUDFCriteriaSource = xeUDFCriteriaSource.RemoveAllNamespaces();

			XElement xeTracking = xeUDFCriteriaSource.Element("TRACKING");
			xeTracking.Element("CATEGORYNAME").Value = categoryName;
			xeTracking.Element("SUBCATEGORYNAME").Value = subCategoryName;
			// CATEGORYTYPE is always ENTITY here, whatever categoryName holds.
			xeTracking.Element("CATEGORYTYPE").Value = CategoryType.ENTITY.ToString();
			xeTracking.Element("APPLICATIONNAME").Value = applicationName;
			xeTracking.Element("USERID").Value = userID;
			xeTracking.Element("ENTITYID").Value = entityID.ToString();
			xeTracking.Element("ENTITYTYPEID").Value = entityTypeID.ToString();

			XElement xeEntity = entity.SqlSerializeEntity<entityType>();
			// The data layer returns a pair: the converted object and extra key/value data not
			// mapped to it.
			var returnValue = new CommonData(AppInstanceKey).GetUDFFieldInfo(xeUDFCriteriaSource.ToString(), xeEntity.ToString()).ConvertToObjectWithAdditionalData<ReturnType>();

			//we add any additionaldata to column to AdditionalDataList
			try
			{
				// Extra data is attached when the result derives from BaseEntity, directly or
				// through other classes; other types get nothing. Any failure while copying is
				// swallowed, so the result is still returned, with some or none of the extra data
				// attached.
				if (returnValue.Item1 != null)
				{
					if (returnValue.Item1 is BaseEntity)
					{
						BaseEntity convertedInstance = returnValue.Item1 as BaseEntity;

						if (returnValue.Item2 != null && returnValue.Item2.Count > 0)
						{
							foreach (var item in returnValue.Item2)
							{
								convertedInstance.AdditionalDataList.Add(new AdditionalData { Key = item.Key, Value = item.Value });
							}
						}
					}
				}
			}
			catch
			{
				//no action done if any related exceptions occur
			}

			return returnValue.Item1;


		}

		/// <summary>
		/// Returns back service tracking source which used to pass for tracking information of service
		/// </summary>
		/// <returns>XElement with tracking criteria source</returns>
		public XElement GetServiceTrackingSource()
		{
			try
			{
				//using a fixed namespace to prevent some issues which needs parsing of xml with default namespace - do NOT change
				XNamespace ns = XNamespace.Get("http://www.vendor.example");
				XElement xeSource = new XElement(
					new XElement(ns + "ROOT",
					new XElement(ns + "TENANTCODE"),
					new XElement(ns + "SERVICENAME"),
					new XElement(ns + "SERVICECONTRACTNAME"),
					new XElement(ns + "SERVICEMETHODNAME"),
					new XElement(ns + "ENDPOINTCLIENTIPADDRESS"),
					new XElement(ns + "STATE"),
					new XElement(ns + "REQUEST"),
					new XElement(ns + "RESPONSE"),
					new XElement(ns + "STARTTIME"),
					new XElement(ns + "ENDTIME")));

				return xeSource;
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// Method to push tracking information of service to database
		/// </summary>
		/// <param name="xeServiceTrackingSource">XElement which holds tracking information of service</param>
		public void SaveServiceTrackingInfo(XElement xeServiceTrackingSource)
		{
			try
			{
				// The data layer receives the XML as text with namespaces cleared, matching the
				// namespace-free form used for UDF requests.
				new CommonData(AppInstanceKey).SaveServiceTrackingInfo(xeServiceTrackingSource.ToString().Trim().ClearNameSpace());
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// Gets the nlog configuration level for a component.
		/// </summary>
		public string GetNLogConfigurationLevel(string componentName)
		{
			return new CommonData(AppInstanceKey).GetNlogConfiguration(componentName);
		}
		public bool IsPerformanceLoggingEnabled(string performanceSettingForLayer)
		{
			return new CommonData(AppInstanceKey).IsPerformanceLoggingEnabled(performanceSettingForLayer);
		}

		/// <summary>
		/// The write runs on a background task and is not awaited, so callers never see its
		/// exceptions and the call returns before data is stored.
		/// </summary>
		public void LogPerformanceMetrics(string performanceData, string performanceDataForLayer)
		{
			// The data object is created on the calling thread and captured, so AppInstanceKey is
			// read before the task starts.
			CommonData commonData = new CommonData(AppInstanceKey);
			Task.Factory.StartNew(() => { commonData.LogPerformanceMetrics(performanceData, performanceDataForLayer); });
		}
		#endregion
	}

	#endregion
}
