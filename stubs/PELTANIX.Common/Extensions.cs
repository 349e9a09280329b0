// Stand-in for the maker's PELTANIX.Common.Extensions, which is not served: the XML and entity
// extensions that this library calls.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Globalization;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace PELTANIX.Common.Extensions
{
	#region Extensions CLASS
	/// <summary>
	/// XML and entity conversions.
	/// </summary>
	public static class Extensions
	{
		/// <summary>
		/// Returns a copy of the element with every element in no namespace and no namespace declarations.
		/// </summary>
		public static XElement RemoveAllNamespaces(this XElement xeSource)
		{
			return new XElement(xeSource.Name.LocalName,
				xeSource.Attributes().Where(xa => !xa.IsNamespaceDeclaration).Select(xa => new XAttribute(xa.Name.LocalName, xa.Value)),
				xeSource.Nodes().Select(node => node is XElement xeChild ? xeChild.RemoveAllNamespaces() : node));
		}

		/// <summary>
		/// Returns the XML text without its xmlns declarations.
		/// </summary>
		public static string ClearNameSpace(this string xml)
		{
			return Regex.Replace(xml, @"\s+xmlns(:[\w.-]+)?\s*=\s*(""[^""]*""|'[^']*')", string.Empty);
		}

		/// <summary>
		/// Serializes the entity with XmlSerializer, without namespaces.
		/// </summary>
		public static XElement SqlSerializeEntity<T>(this T entity)
		{
			XmlSerializerNamespaces xsnEmpty = new XmlSerializerNamespaces();
			xsnEmpty.Add(string.Empty, string.Empty);
			using (StringWriter swEntity = new StringWriter())
			{
				new XmlSerializer(typeof(T)).Serialize(swEntity, entity, xsnEmpty);
				return XElement.Parse(swEntity.ToString());
			}
		}

		/// <summary>
		/// Creates a T whose public properties take the values of the root's child elements of the same
		/// name; every other child element becomes a name/value pair of the dictionary.
		/// </summary>
		public static Tuple<T, Dictionary<string, string>> ConvertToObjectWithAdditionalData<T>(this string xml)
		{
			T instance = Activator.CreateInstance<T>();
			Dictionary<string, string> additionalData = new Dictionary<string, string>();
			foreach (XElement xeChild in XElement.Parse(xml).Elements())
			{
				PropertyInfo property = typeof(T).GetProperty(xeChild.Name.LocalName, BindingFlags.Public | BindingFlags.Instance);
				if (property != null && property.CanWrite)
					property.SetValue(instance, Convert.ChangeType(xeChild.Value, Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType, CultureInfo.InvariantCulture));
				else
					additionalData[xeChild.Name.LocalName] = xeChild.Value;
			}
			return Tuple.Create(instance, additionalData);
		}
	}
	#endregion
}
