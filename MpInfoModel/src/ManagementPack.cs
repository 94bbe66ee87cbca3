using System;
using System.Collections;
using System.Reflection;
using System.Xml;

namespace MpInfoModel
{
	/// <summary>
	/// A management pack read from its XML form (described by mommp.xsd): every child element
	/// fills the member of the same name, and an absent member stays null or an empty list.
	/// </summary>
	public class ManagementPack
	{
		public ArrayList ClassDefinitions = new ArrayList();
		public ArrayList ClassRelations = new ArrayList();
		public ArrayList ComputerAttributes = new ArrayList();
		public ArrayList ComputerRules = new ArrayList();
		public string Description;
		public ArrayList Diagrams = new ArrayList();
		public ArrayList KnowledgeBases = new ArrayList();
		public ArrayList NotificationGroups = new ArrayList();
		public ArrayList Operators = new ArrayList();
		public ArrayList ProcessingRules = new ArrayList();
		public ArrayList Providers = new ArrayList();
		public ArrayList RuleGroups = new ArrayList();
		public ArrayList Scripts = new ArrayList();
		public ArrayList Shapes = new ArrayList();
		public ArrayList Tasks = new ArrayList();
		public ArrayList Views = new ArrayList();

		public void ParseXml(XmlDocument doc)
		{
			Fill(this, doc.DocumentElement);
		}

		/// <summary>
		/// A text member takes the element's text, an object member a new object filled from the
		/// element, and a list member one entry per child: the text of a Value element, else an
		/// object of the class that the child is named after.
		/// </summary>
		private static void Fill(object item, XmlElement elem)
		{
			foreach (XmlNode child in elem.ChildNodes)
			{
				FieldInfo field = item.GetType().GetField(child.Name);
				if (child.NodeType != XmlNodeType.Element || field == null)
				{
					continue;
				}

				if (field.FieldType == typeof(string))
				{
					field.SetValue(item, child.InnerText);
				}
				else if (field.FieldType == typeof(ArrayList))
				{
					ArrayList list = (ArrayList)field.GetValue(item);
					foreach (XmlNode entry in child.ChildNodes)
					{
						if (entry.NodeType != XmlNodeType.Element)
						{
							continue;
						}

						Type entryType = typeof(ManagementPack).Assembly.GetType("MpInfoModel." + entry.Name);
						if (entry.Name == "Value")
						{
							list.Add(entry.InnerText);
						}
						else if (entryType != null)
						{
							list.Add(Read(entryType, (XmlElement)entry));
						}
					}
				}
				else
				{
					field.SetValue(item, Read(field.FieldType, (XmlElement)child));
				}
			}
		}

		private static object Read(Type type, XmlElement elem)
		{
			object item = Activator.CreateInstance(type);
			Fill(item, elem);
			return item;
		}
	}
}
