using System;
using System.Collections;
using System.IO;
using System.Xml;
using MpDiff.Core;

namespace MpDiff.LockSys
{
	/// <summary>
	/// The lock collection object encapsulates a set of locks and associated actions.
	/// </summary>
	public class LockCollection
	{
		//========================================================
		// Private vars
		//========================================================

		/// <summary>
		/// The collection of locks.
		/// </summary>
		private Hashtable items;

		//========================================================
		// Constructor
		//========================================================
		/// <summary>
		/// Constructor. Sets up empty lock collection hashtable.
		/// </summary>
		public LockCollection()
		{
			this.items = new Hashtable();
		}

		//========================================================
		// Properties
		//========================================================

		/// <summary>
		/// The collection of lock item objects.
		/// </summary>
		public Hashtable Items
		{
			get { return this.items; }
			set { this.items = value; }
		}

		//========================================================
		// Public methods
		//========================================================

		public void ReportLockStatus(DiffEngine engine)
		{
			if (engine == null) return;

			Console.WriteLine("==========================================================================");
			Console.WriteLine(" LOCK VIOLATIONS");
			Console.WriteLine("==========================================================================");

			foreach (string key in this.items.Keys)
			{
				LockItem li = (LockItem)this.items[key];
				if (li == null) continue;

				DiffSet set = (DiffSet)engine.Sets[li.Area];
				if (set == null) continue;

				DiffItem di = (DiffItem)set.Items[li.ID];
				if (di == null) continue;

				bool violated = false;

				if (li.FunctionalLocked && di.Functional.State != DiffState.Unchanged)
				{
					violated = true;
					li.FunctionalViolation = true;
					li.ViolationMessage.AppendFormat("\tFunctional violated lock.\n");
				}

				if (li.InformationalLocked && di.Informational.State != DiffState.Unchanged)
				{
					violated = true;
					li.InformationViolation = true;
					li.ViolationMessage.AppendFormat("\tInformational violated lock.\n");
				}

				if (li.OrganizationalLocked && di.Organizational.State != DiffState.Unchanged)
				{
					violated = true;
					li.OrganizationalViolation = true;
					li.ViolationMessage.AppendFormat("\tOrganizational violated lock.\n");
				}

				if (li.DeploymentLocked && di.Deployment.State != DiffState.Unchanged)
				{
					violated = true;
					li.DeploymentViolation = true;
					li.ViolationMessage.AppendFormat("\tDeployment violated lock.\n");
				}

				if (violated)
				{
					Console.WriteLine("ID: {0}", li.ID);
					Console.WriteLine("Name: {0}", li.DisplayName);
					Console.WriteLine("Area: {0}", li.Area);
					Console.WriteLine(li.ViolationMessage.ToString());
					Console.WriteLine();
				}
			}
		}

		/// <summary>
		/// Saves this lock collection to the specified file
		/// </summary>
		/// <param name="fileName"></param>
		public void SaveToXmlFile(string fileName)
		{
			XmlDocument doc = new XmlDocument();
			XmlElement locksElem = doc.CreateElement("locks");
			doc.AppendChild(locksElem);

			foreach (string key in this.items.Keys)
			{
				LockItem li = (LockItem)this.items[key];
				if (li == null) continue;

				XmlElement item = li.ToXml(doc);
				if (item != null) locksElem.AppendChild(item);
			}

			doc.Save(fileName);
		}

		/// <summary>
		/// Populates this lock collection from the passed-in diff engine data. Adds
		/// only new items. Items that currently exists are not changed.
		/// </summary>
		/// <param name="de"></param>
		public void PopulateFromDiffEngine(DiffEngine de)
		{
			if (de == null) return;

			foreach (string key in de.Sets.Keys)
			{
				DiffSet diffSet = (DiffSet)de.Sets[key];
				if (diffSet == null) continue;
				foreach (string id in diffSet.Items.Keys)
				{
					DiffItem di = (DiffItem)diffSet.Items[id];
					if (di == null) continue;

					LockItem li = new LockItem();
					li.ID = di.Identifier;
					li.DisplayName = di.DisplayName;
					li.Area = key;
					if (!items.ContainsKey(li.ID)) items.Add(li.ID, li);
				}
			}
		}

		/// <summary>
		/// Populates this lock collection from the specified file.
		/// </summary>
		/// <param name="fileName"></param>
		public void PopulateFromFile(string fileName)
		{
			if(fileName == null) return;
			FileInfo fi = new FileInfo(fileName);
			
			if (!fi.Exists) return;

			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.Load(fileName);

			foreach (XmlNode child in doc.DocumentElement.ChildNodes)
			{
				if (child.NodeType != XmlNodeType.Element) continue;
				if (child.Name != "lockItem") continue;

				LockItem li = new LockItem();
				li.FromXml((XmlElement)child);
				if(!items.ContainsKey(li.ID)) items.Add(li.ID, li);
			}
		}
	}
}
