/*
 * Holds a set of diff items keyed by identifier and turns them into XML or a text report.
 * Subclasses fill the set through Populate and Diff, which take the source and target management
 * packs. ToXml writes one "set" element per instance, with a child per item, and FromXml reads
 * such children back into the same table. ToString filters items by the verbosity flags and groups
 * them by their functional state.
 */
using System.Collections;
using System.Text;
using System.Xml;

using MpInfoModel;

namespace MpDiff.Core
{
/// <summary>
/// A collection of Diff objects.  
/// </summary>
public abstract class DiffSet
{


	protected string name;

	protected bool locMode;

	/// <summary>
	/// Maps each item's Identifier string to its DiffItem; FromXml and ToString cast values back to
	/// DiffItem.
	/// </summary>
	protected Hashtable items;

	protected ManagementPack srcMp;

	protected ManagementPack tgtMp;







	abstract public void Populate(ManagementPack srcMp, ManagementPack tgtMp);







	abstract public void Diff();







	public DiffSet(string name, bool locMode)
	{this.name = name;

		this.locMode = locMode;

		this.items = new Hashtable();

		this.srcMp = null;

		this.tgtMp = null;

	}





	public string Name
{
		get {
			return name;
		}

		set {
			name = value; }
	}





	public bool LocalizationMode
{
		get {
			return locMode;
		}

		set {
			locMode = value; }
	}





	public Hashtable Items
{
		get {
			return items;
		}

		set {
			items = value; }
	}







	/// <summary>
	/// Returns null for a null document. Child elements follow the Hashtable's key order, which is
	/// not insertion order.
	/// </summary>
	public XmlElement ToXml(XmlDocument doc)
{
		if (doc == null) {
			return null;
		}

		XmlElement set = doc.CreateElement("set");

		XmlAttribute name = doc.CreateAttribute("name");

		name.Value = this.name;

		set.Attributes.Append(name);



		foreach (string ID in this.items.Keys) {
			DiffItem item = (DiffItem) items[ID];

			set.AppendChild(item.ToXml(doc));

		}



		return set;



	}







	/// <summary>
	/// Adds to whatever Items already holds without clearing it. Hashtable.Add throws if an
	/// identifier is already present, whether from a repeated XML item or an earlier entry. Nodes
	/// that are not elements, and elements not named "item", are skipped.
	/// </summary>
	public void FromXml(XmlElement setElem)
{
		if (setElem == null) {
			return;
		}

		

		foreach (XmlNode setnode in setElem.ChildNodes) {
			if (setnode.NodeType == XmlNodeType.Element) {
				switch (setnode.Name) {
					case "item":
					DiffItem item = new DiffItem();

					item.FromXml((XmlElement) setnode);

					this.Items.Add(item.Identifier, item);



					break;
				}
			}
		}



	}





	public string ToString(VerbositySpecifier verbosity)
{StringBuilder finalBuff = new StringBuilder();

		StringBuilder shownBuff = new StringBuilder();



		finalBuff.Append("----------------------------------------------------------------------------------------------------------------\r\n");

		finalBuff.AppendFormat("{0}\r\n", this.name);

		finalBuff.AppendFormat("{0,-8}\t{1,-8}\t{2,-8}\t{3,-8}\t{4,-38}\t{5}\r\n", "F:", "I:", "O:", "D:", "ID:", "NAME:");

		finalBuff.Append("----------------------------------------------------------------------------------------------------------------\r\n");



		//Grouping the output by Diff State value

		for (int i = 0; i <= (int) DiffState.Unchanged; i++) {
			// Each pass walks the whole table, so an item prints in the pass matching its
			// functional state even when another aspect decides whether it shows.
			foreach (string ID in items.Keys) {
				DiffItem item = (DiffItem) items[ID];

				if (((int) item.Functional.State) == i) {
					bool show = false;



					//Showing changed

					if (verbosity.Changed) {



						// An item shows if any of its four aspects is in an enabled category. For
						// example, Functional Unchanged with Deployment Added and only Added
						// enabled prints in the Unchanged group.
						if (item.Functional.State == DiffState.Changed || item.Organizational.State == DiffState.Changed || item.Deployment.State == DiffState.Changed || item.Informational.State == DiffState.Changed) {
							show = true;
						}

					}



					//Showing unchanged

					if (verbosity.Unchanged) {



						if (item.Functional.State == DiffState.Unchanged || item.Organizational.State == DiffState.Unchanged || item.Deployment.State == DiffState.Unchanged || item.Informational.State == DiffState.Unchanged) {
							show = true;
						}

					}



					//Showing added

					if (verbosity.Added) {



						if (item.Functional.State == DiffState.Added || item.Organizational.State == DiffState.Added || item.Deployment.State == DiffState.Added || item.Informational.State == DiffState.Added) {
							show = true;
						}

					}



					//Showing deleted

					if (verbosity.Deleted) {



						if (item.Functional.State == DiffState.Deleted || item.Organizational.State == DiffState.Deleted || item.Deployment.State == DiffState.Deleted || item.Informational.State == DiffState.Deleted) {
							show = true;
						}

					}



					//Actually place an item in the relevant buffer

					if (show) {
						shownBuff.Append(item.ToString());
					}
				}
			}
		}



		// Returns null rather than a bare header when no item passed the filter.
		if (shownBuff.Length > 0) {
			finalBuff.Append(shownBuff.ToString());

			return finalBuff.ToString();
		} else {
			return null;
		}

	}

}



}
