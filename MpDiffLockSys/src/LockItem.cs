using System;
using System.Text;
using System.Xml;

namespace MpDiff.LockSys
{
	/// <summary>
	/// A lock on a single diff item, with its lock flags and violation state.
	/// </summary>
	public class LockItem
	{
		//========================================================
		// Private instance variables
		//========================================================
		private string id;
		private string displayName;
		private string area;
		private bool funcLocked;
		private bool infoLocked;
		private bool orgaLocked;
		private bool deplLocked;
		private bool funcViolation;
		private bool infoViolation;
		private bool orgaViolation;
		private bool deplViolation;
		private StringBuilder violationText;
		
		//========================================================
		// Constructor
		//========================================================

		/// <summary>
		/// Default constructor. Init vars.
		/// </summary>
		public LockItem()
		{
			this.violationText = new StringBuilder();
		}

		//========================================================
		// Properties
		//========================================================

		/// <summary>
		/// The unique identifier of the item in question that is being locked.
		/// </summary>
		public string ID
		{
			get { return this.id; }
			set { this.id = value; }
		}

		/// <summary>
		/// The name of the item.
		/// </summary>
		public string DisplayName
		{
			get { return this.displayName; }
			set { this.displayName = value; }
		}

		/// <summary>
		/// The area (diff set) this item is found in.
		/// </summary>
		public string Area
		{
			get { return this.area; }
			set { this.area = value; }
		}

		/// <summary>
		/// Flag for if the functional item should be locked or not.
		/// </summary>
		public bool FunctionalLocked
		{
			get { return this.funcLocked; }
			set { this.funcLocked = value; }
		}

		/// <summary>
		/// Flag for if the informational item should be locked or not.
		/// </summary>
		public bool InformationalLocked
		{
			get { return this.infoLocked; }
			set { this.infoLocked = value; }
		}

		/// <summary>
		/// Flag for if the organizational item should be locked or not.
		/// </summary>
		public bool OrganizationalLocked
		{
			get { return this.orgaLocked; }
			set { this.orgaLocked = value; }
		}

		/// <summary>
		/// Flag for if the deployment item should be locked or not.
		/// </summary>
		public bool DeploymentLocked
		{
			get { return this.deplLocked; }
			set { this.deplLocked = value; }
		}

		public bool FunctionalViolation
		{
			get { return this.funcViolation;}
			set { this.funcViolation = value;}
		}

		public bool InformationViolation
		{
			get { return this.infoViolation;}
			set { this.infoViolation = value;}
		}
		
		public bool OrganizationalViolation
		{
			get { return this.orgaViolation;}
			set { this.orgaViolation = value;}
		}

		public bool DeploymentViolation
		{
			get { return this.deplViolation;}
			set { this.deplViolation = value;}
		}

		public StringBuilder ViolationMessage
		{
			get { return this.violationText;}
			set { this.violationText = value;}
		}

		//========================================================
		// Public methods
		//========================================================

		public XmlElement ToXml(XmlDocument doc)
		{
			if (doc == null) return null;

			XmlElement lockElem = doc.CreateElement("lockItem");
			XmlAttribute idAtt = doc.CreateAttribute("ID");
			idAtt.Value = this.id;
			lockElem.Attributes.Append(idAtt);

			XmlElement elem = doc.CreateElement("name");
			elem.InnerText = this.displayName;
			lockElem.AppendChild(elem);

			elem = doc.CreateElement("area");
			elem.InnerText = this.area;
			lockElem.AppendChild(elem);

			elem = doc.CreateElement("func");
			elem.InnerText = this.funcLocked.ToString();
			lockElem.AppendChild(elem);

			elem = doc.CreateElement("info");
			elem.InnerText = this.infoLocked.ToString();
			lockElem.AppendChild(elem);

			elem = doc.CreateElement("org");
			elem.InnerText = this.orgaLocked.ToString();
			lockElem.AppendChild(elem);

			elem = doc.CreateElement("dep");
			elem.InnerText = this.deplLocked.ToString();
			lockElem.AppendChild(elem);

			return lockElem;
		}

		public void FromXml(XmlElement lockElem)
		{
			if (lockElem == null) return;

			this.id = lockElem.Attributes["ID"].Value;

			foreach (XmlNode child in lockElem.ChildNodes)
			{
				if (child.NodeType != XmlNodeType.Element) continue;

				switch (child.Name)
				{
					case "name":
					{
						this.displayName = child.InnerText;
						break;
					}

					case "area":
					{
						this.area = child.InnerText;
						break;
					}

					case "func":
					{
						if (child.InnerText.ToUpper() == "TRUE")
							this.funcLocked = true;
						else
							this.funcLocked = false;

						break;
					}

					case "info":
					{
						if (child.InnerText.ToUpper() == "TRUE")
							this.infoLocked = true;
						else
							this.infoLocked = false;

						break;
					}

					case "org":
					{
						if (child.InnerText.ToUpper() == "TRUE")
							this.orgaLocked = true;
						else
							this.orgaLocked = false;

						break;
					}

					case "dep":
					{
						if (child.InnerText.ToUpper() == "TRUE")
							this.deplLocked = true;
						else
							this.deplLocked = false;

						break;
					}
				}
			}
		}
	}
}
