/*
 * Holds one compared element: an id, a display name, its source and target objects, and four
 * independent status dimensions (informational, functional, deployment, organizational) that each
 * start as NotApplicable. HasChanged and SetUnchanged read and adjust those dimensions. ToXml
 * writes them as an item element, and FromXml, with ParseStatNode and StateFromString, reads that
 * element shape back, so the element and child names used in both directions must stay in step.
 */
using System;
using System.Text;
using System.Xml;

namespace MpDiff.Core
{
	/// <summary>
	/// Summary description for DiffItem.
	/// </summary>
	public class DiffItem
	{
		private string identifier;
		private string displayName;
		/// <summary>
		/// Source and target are untyped objects that this class only stores.
		/// </summary>
		private object src;
		private object tgt;

		/// <summary>
		/// The constructor replaces each dimension with a fresh DiffStatus, so none is null unless
		/// a setter assigns null.
		/// </summary>
		private DiffStatus informational = null;
		private DiffStatus functional = null;
		private DiffStatus deployment = null;
		private DiffStatus organizational = null;

		public DiffItem()
		{
			informational = new DiffStatus();
			functional = new DiffStatus();
			organizational = new DiffStatus();
			deployment = new DiffStatus();
		}

		public string Identifier
		{
			get
			{
				return identifier;
			}
			set
			{
				identifier = value;
			}
		}

		public string DisplayName
		{
			get
			{
				return displayName;
			}
			set
			{
				displayName = value;
			}
		}

		public object Source
		{
			get
			{
				return src;
			}
			set
			{
				src = value;
			}
		}

		public object Target
		{
			get
			{
				return tgt;
			}
			set
			{
				tgt = value;
			}
		}

		public DiffStatus Informational
		{
			get
			{
				return informational;
			}
			set
			{
				informational = value;
			}
		}

		public DiffStatus Functional
		{
			get
			{
				return functional;
			}
			set
			{
				functional = value;
			}
		}

		public DiffStatus Deployment
		{
			get
			{
				return deployment;
			}
			set
			{
				deployment = value;
			}
		}

		public DiffStatus Organizational
		{
			get
			{
				return organizational;
			}
			set
			{
				organizational = value;
			}
		}

		/// <summary>
		/// Reports a change when any dimension holds a state other than Unchanged or NotApplicable,
		/// such as Added or Moved. The checks stop at the first match, in the order functional,
		/// informational, organizational, deployment.
		/// </summary>
		public bool HasChanged()
		{
			if (Functional.State != DiffState.Unchanged && 
				Functional.State != DiffState.NotApplicable)
			{
				return true;
			}
			if (Informational.State != DiffState.Unchanged && 
				Informational.State != DiffState.NotApplicable)
			{
				return true;
			}
			if (Organizational.State != DiffState.Unchanged && 
				Organizational.State != DiffState.NotApplicable)
			{
				return true;
			}
			if (Deployment.State != DiffState.Unchanged && 
				Deployment.State != DiffState.NotApplicable)
			{
				return true;
			}

			return false;
		}

		public XmlElement ToXml(XmlDocument doc)
		{
			if (doc == null)
			{
				return null;
			}

			XmlElement diffNode = doc.CreateElement("item");

			XmlAttribute itemId = doc.CreateAttribute("id");

			// Trimming with an empty array removes leading and trailing whitespace. The next two
			// steps then strip every leading '{' and trailing '}', so " {A1-B2} " is written as
			// "A1-B2". The identifier must be non-null here.
			string cleanId = identifier.TrimStart(new char[]{});
			cleanId = cleanId.TrimEnd(new char[]{});
			cleanId = cleanId.TrimStart(new char[]{'{'});
			cleanId = cleanId.TrimEnd(new char[]{'}'});

			itemId.Value = cleanId;
			diffNode.Attributes.Append(itemId);

			XmlElement name = doc.CreateElement("name");
			name.InnerText = displayName;
			diffNode.AppendChild(name);

			// DiffStatus.ToXml appends Status to these prefixes, giving infoStatus, funcStatus,
			// orgStatus and deployStatus, which are the names FromXml switches on.
			diffNode.AppendChild(informational.ToXml("info",doc));
			diffNode.AppendChild(functional.ToXml("func",doc));
			diffNode.AppendChild(organizational.ToXml("org",doc));
			diffNode.AppendChild(deployment.ToXml("deploy",doc));

			return diffNode;
		}

		public void FromXml(XmlElement itemElem)
		{
			if (itemElem == null)
			{
				return;
			}

			// The id attribute must be present. The braces removed by ToXml are not restored, so a
			// round-tripped identifier that had braces comes back without them.
			this.Identifier = itemElem.Attributes["id"].Value;

			foreach (XmlNode curNode in itemElem.ChildNodes)
			{
				if (curNode.NodeType == XmlNodeType.Element)
				{
					// Elements with other names are ignored, and a missing status element leaves
					// that dimension as it was, NotApplicable for a new item.
					switch(curNode.Name)
					{
						case "name":
							this.DisplayName = curNode.InnerText;
							break;
						case "infoStatus":
							this.Informational = ParseStatNode(curNode);
							break;
						case "funcStatus":
							this.Functional = ParseStatNode(curNode);
							break;
						case "orgStatus":
							this.Organizational = ParseStatNode(curNode);
							break;
						case "deployStatus":
							this.Deployment = ParseStatNode(curNode);
							break;
					}
				}
			}

		}

		/// <summary>
		/// Reads the state and desc children written by DiffStatus.ToXml; a missing desc leaves the
		/// description empty, and a missing state leaves NotApplicable.
		/// </summary>
		public DiffStatus ParseStatNode(XmlNode node)
		{
			DiffStatus newStat = new DiffStatus();

			foreach (XmlNode curNode in node.ChildNodes)
			{
				switch(curNode.Name)
				{
					case "state":
						newStat.State = this.StateFromString(curNode.InnerText);
						break;
					case "desc":
						newStat.Description = curNode.InnerText;
						break;
				}
			}

			return newStat;
		}

		/// <summary>
		/// Matches the state names case-sensitively; anything else, including an empty string,
		/// falls back to NotApplicable.
		/// </summary>
		public DiffState StateFromString(string str)
		{
			switch (str)
			{
				case "Added":
					return DiffState.Added;
				case "Changed":
					return DiffState.Changed;
				case "Deleted":
					return DiffState.Deleted;
				case "Moved":
					return DiffState.Moved;
				case "NotApplicable":
					return DiffState.NotApplicable;
				case "Unchanged":
					return DiffState.Unchanged;
			}
			return DiffState.NotApplicable;
		}

		/// <summary>
		/// Turns only NotApplicable dimensions into Unchanged and leaves recorded changes intact,
		/// so HasChanged gives the same answer before and after.
		/// </summary>
		public void SetUnchanged()
		{
			if (this.Functional.State == DiffState.NotApplicable)
			{
				this.Functional.State = DiffState.Unchanged;
			}
			if (this.Organizational.State == DiffState.NotApplicable)
			{
				this.Organizational.State = DiffState.Unchanged;
			}
			if (this.Informational.State == DiffState.NotApplicable)
			{
				this.Informational.State = DiffState.Unchanged;
			}
			if (this.Deployment.State == DiffState.NotApplicable)
			{
				this.Deployment.State = DiffState.Unchanged;
			}
		}

		// Provides a tab-delimited row representation of the item.
		public override string ToString()
		{
			// Each state is left-aligned in at least 8 characters and the identifier in at least
			// 38, with tabs between columns; longer values are not cut, so the columns shift when
			// a value overflows. The column order is functional, informational, organizational,
			// deployment, which differs from the field order.
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("{0,-8}\t{1,-8}\t{2,-8}\t{3,-8}\t{4,-38}\t{5}\r\n",
				functional.State.ToString(),
				informational.State.ToString(),
				organizational.State.ToString(),
				deployment.State.ToString(),
				identifier,
				displayName);
			return sb.ToString();
		}

	}
}
