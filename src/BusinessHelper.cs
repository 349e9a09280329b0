using System;
using System.Linq;
using System.Data;
using System.Xml.Linq;
using System.Collections.Generic;

namespace PELTANIX.VUE.Common.Business
{
	/// <summary>
	/// Converts datasets to namespaced XML for the data layer and fills or strips empty elements.
	/// </summary>
	public static class BusinessHelper
	{
		/// <summary>
		/// If elements don't contain all the attributes as given in the dataset, this method 
		/// adds required attributes with null value.
		/// </summary>
		/// <param name="xeEntity">The XML container that represents entity</param>
		/// <param name="dstEntity">A dataset that is created with the schema of the entity</param>
		internal static void AddNullElements(this XElement xeEntity, DataSet dstEntity)
		{
			XNamespace defaultNameSpace = XNamespace.Get("http://www.vendor.example");
			for (int tableCounter = 0; tableCounter < dstEntity.Tables.Count; tableCounter++)
			{
				// Only rows that already have child elements are filled; an empty row element is
				// left alone.
				foreach (var xeElement in xeEntity.Descendants(defaultNameSpace + dstEntity.Tables[tableCounter].TableName.Trim()))
				{
					if (xeElement.HasElements && xeElement.Elements().Count() > 0)
					{
						for (int columnCounter = 0; columnCounter < dstEntity.Tables[tableCounter].Columns.Count; columnCounter++)
						{
							string strColumnName = dstEntity.Tables[tableCounter].Columns[columnCounter].ColumnName.Trim();
							// XElement.Value is never null, so only absent columns are added. Each
							// missing column is appended as an empty element at the end, after
							// existing children.
							if (xeElement.Element(defaultNameSpace + strColumnName) == null || xeElement.Element(defaultNameSpace + strColumnName).Value == null)
							{
								xeElement.Add(new XElement(defaultNameSpace + strColumnName));
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// This method clears empty elements from an xml element representation
		/// </summary>
		/// <param name="xeEntity">XML element representation for which elements needs clearing</param>
		/// <returns>xml string after removing all empty elements</returns>
		internal static string ClearNullElements(this XElement xeEntity)
		{
			// Removal also drops any ancestor whose text is all whitespace, so a parent holding
			// only empty children goes too.
			xeEntity.Descendants().Where(xe => xe != null && xe.Value.Trim().Length == 0).Remove();
			return xeEntity.ToString();
		}

		/// <summary>
		/// This method create a container XML element of type ROOT and puts the entity data inside.
		/// </summary>
		/// <param name="dstEntity">A dataset that is created with the schema of the entity</param>
		/// <param name="entityName">Name of the entity for which XML data is being created</param>
		/// <returns>A formatted XML element of Root type with entity marked inside it</returns>
		public static XElement CreateEntityData(DataSet dstEntity, string entityName)
		{
			return CreateEntityData(dstEntity, entityName, null, true);
		}

		/// <summary>
		/// This method create a container XML element of type ROOT and puts the entity data inside.
		/// </summary>
		/// <param name="dstEntity">A dataset that is created with the schema of the entity</param>
		/// <param name="entityName">Name of the entity for which XML data is being created</param>
		/// <param name="addMissingElements">true/false to add missing xml elements.</param>
		/// <returns>A formatted XML element of Root type with entity marked inside it</returns>
		internal static XElement CreateEntityData(DataSet dstEntity, string entityName, bool addMissingElements)
		{
			return CreateEntityData(dstEntity, entityName, null, addMissingElements);
		}

		public static XElement CreateEntityData(DataSet dstEntity, string entityName, string[] subEntityList)
		{
			return CreateEntityData(dstEntity, entityName, subEntityList, true);
		}

		/// <summary>
		/// This method create a container XML element of type ROOT and puts the entity data inside.
		/// </summary>
		/// <param name="dstEntity">A dataset that is created with the schema of the entity</param>
		/// <param name="entityName">Name of the entity for which XML data is being created</param>
		/// <param name="subEntityList">sub entities that include bytearray and List<T>, which is opposite from Entity Framework mpaping</param>
		/// <param name="addNullElements">true will add null elements back to model even they are missing from XML data.</param>
		/// <returns>A formatted XML element of Root type with entity marked inside it</returns>
		internal static XElement CreateEntityData(DataSet dstEntity, string entityName, string[] subEntityList, bool addNullElements)
		{
			XNamespace defaultNameSpace = XNamespace.Get("http://www.vendor.example");

			// Setting the dataset namespace makes GetXml emit elements in the namespace that the
			// lookups below expect.
			dstEntity.Namespace = "http://www.vendor.example";
			XElement xeEntity = XElement.Parse(dstEntity.GetXml());
			if (addNullElements)
			{ xeEntity.AddNullElements(dstEntity); }

			XElement xeEntityCapsule = new XElement(defaultNameSpace + "ROOT", xeEntity);

			if (subEntityList != null && subEntityList.Length > 0)
			{
				// Sub-entity grouping applies only to entityName rows directly under the dataset
				// element inside ROOT.
				foreach (XElement xeParentEntity in (xeEntityCapsule.FirstNode as XElement).Elements(defaultNameSpace + entityName))
				{
					// The list is rebuilt for each parent. Names containing '/' are skipped, so
					// only direct children are grouped, e.g. "COST" wraps every COST child in
					// COSTLIST.
					List<string> lstEntities = new List<string>(subEntityList);

					lstEntities.ForEach(delegate(string strSubEntity)
					{
						if (strSubEntity.IndexOf('/') == -1)
						{
							CreateEntityListNode(xeEntityCapsule, xeParentEntity, string.Format("{0}LIST", strSubEntity), strSubEntity);
						}
					});
				}
			}
			return xeEntityCapsule;
		}

		/// <summary>
		/// This method creates a list tag and children with name specified 
		/// with classElement appended to get the final tag, e.g. For Incident Entity class
		/// the children tags would get <INCIDENTLIST><INCIDENT></INCIDENT></INCIDENTLIST>
		/// </summary>
		/// <param name="xeEntity">Parent XML element</param>
		/// <param name="xeCurrentEntity">Entity element whose children are moved into the list tag</param>
		/// <param name="strListName">Name of the list tag</param>
		/// <param name="strListElementName">Name of the children moved into the list tag</param>
		internal static void CreateEntityListNode(XElement xeEntity, XElement xeCurrentEntity, string strListName, string strListElementName)
		{
			XNamespace defaultNameSpace = XNamespace.Get("http://www.vendor.example");
			// Matching children are copied into the new list element and then the originals are
			// removed. Reversing these steps would leave the list empty. With no matches, an empty
			// list element is still added.
			xeCurrentEntity.Add(new XElement(defaultNameSpace + strListName, xeCurrentEntity.Elements(defaultNameSpace + strListElementName)));
			xeCurrentEntity.Elements(defaultNameSpace + strListElementName).Remove();
		}

		/// <summary>
		/// This method returns all the list nodes as collection
		/// </summary>
		/// <param name="xeEntity">XML entity for which we need to get list nodes</param>
		/// <returns>All XML elements that contain list node</returns>
		private static List<XElement> GetEntityListNodes(XElement xeEntity)
		{
			// Any descendant whose local name ends with "LIST" counts, in any namespace.
			return xeEntity.Descendants().Where(xe => xe != null && xe.Name.LocalName.EndsWith("LIST")).ToList();
		}

		/// <summary>
		/// This method tells whether the entity has any list nodes
		/// </summary>
		/// <param name="xeEntity">XML representation of an entity for which we need list node count</param>
		/// <returns>true if the entity has at least one list node, otherwise false</returns>
		private static bool HasEntityListNodes(XElement xeEntity)
		{
			List<XElement> lstEntityListNodes = GetEntityListNodes(xeEntity);
			if (lstEntityListNodes == null || lstEntityListNodes.Count() <= 0)
				return false;
			return true;
		}
	}
}
