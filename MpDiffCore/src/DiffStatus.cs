/*
 * Holds one dimension's state and an optional description, starting as NotApplicable with an empty
 * description, and writes them as an element named by the given prefix plus Status.
 */
using System.Xml;

namespace MpDiff.Core
{
	/// <summary>
	/// Summary description for DiffStatus.
	/// </summary>
	public class DiffStatus
	{
		private DiffState state;
		private string description;

		public DiffStatus()
		{
			state = DiffState.NotApplicable;
			description = "";
		}

		public DiffState State
		{
			get
			{
				return state;
			}
			set
			{
				state = value;
			}
		}

		public string Description
		{
			get
			{
				return description;
			}
			set
			{
				description = value;
			}
		}

		/// <summary>
		/// A null prefix or document returns null instead of an element. The desc child is written
		/// only when the description is non-empty, and DiffItem.ParseStatNode reads its absence
		/// back as an empty description.
		/// </summary>
		public XmlElement ToXml(string statusType, XmlDocument doc)
		{
			if (statusType == null || doc == null)
			{
				return null;
			}

			XmlElement diffStat = doc.CreateElement(statusType+"Status");

			XmlElement diffState = doc.CreateElement("state");
			diffState.InnerText = this.State.ToString();

			diffStat.AppendChild(diffState);

			if (this.description != "")
			{
				XmlElement desc = doc.CreateElement("desc");
				desc.InnerText = this.Description;
				diffStat.AppendChild(desc);
			}

			return diffStat;
		}
	}
}
