/*
 * Compares two management packs by building a fixed collection of named diff sets, letting each
 * set populate itself from the source and target packs and compute its differences, and then
 * rendering the results as XML or text. Sets starts empty, so Execute must run before ToXml or
 * ToString produce anything. FromXml instead rebuilds the table from a saved document through
 * ConstructByName. The static TabLevel is shared by every instance and every caller of AtTabLevel.
 */
using System;
using System.Collections;
using System.Text;
using System.Xml;

using MpInfoModel;

namespace MpDiff.Core
{
	/// <summary>
	/// Summary description for DiffEngine.
	/// </summary>
	public class DiffEngine
	{
		/// <summary>
		/// Maps each set's name to its DiffSet. Hashtable enumeration does not follow insertion
		/// order, so Execute, ToXml and ToString visit the sets in hash order rather than in the
		/// order they were added.
		/// </summary>
		private Hashtable sets = new Hashtable();
		private ManagementPack srcMp = null;
		private ManagementPack tgtMp = null;

		// used to track the number of tabs for output indentation
		public static int TabLevel = 0;

		/// <summary>
		/// Returns one tab per TabLevel, so TabLevel 3 gives three tab characters; zero or a
		/// negative level gives an empty string because the loop never runs.
		/// </summary>
		public static string AtTabLevel()
		{
			StringBuilder sb = new StringBuilder();
			if (TabLevel > 0)
			{
				for (int i = 0; i < TabLevel; i++)
				{
					sb.Append("\t");
				}
			}

			return sb.ToString();
		}

		/// <summary>
		/// When true, Execute leaves the knowledge-base set out of Sets, so it is neither diffed
		/// nor reported.
		/// </summary>
		private bool ignoreKb = false;
		/// <summary>
		/// Passed to every set constructor in Execute and ConstructByName; its effect lies in the
		/// set classes.
		/// </summary>
		private bool locMode = false;

		public DiffEngine()
		{
		}

		public DiffEngine(ManagementPack srcMp, ManagementPack tgtMp, bool ignoreKb, bool locMode)
		{
			this.srcMp	     = srcMp;
			this.tgtMp	     = tgtMp;
			this.ignoreKb    = ignoreKb;
			this.locMode     = locMode;
		}

		public Hashtable Sets
		{
			get
			{
				return sets;
			}
			set
			{
				sets = value;
			}
		}

		public ManagementPack SourceManagementPack
		{
			get
			{
				return srcMp;
			}
			set
			{
				srcMp = value;
			}
		}

		public ManagementPack TargetManagementPack
		{
			get
			{
				return tgtMp;
			}
			set
			{
				tgtMp = value;
			}
		}

		public bool IgnoreKB
		{
			get
			{
				return ignoreKb;
			}
			set
			{
				ignoreKb = value;
			}
		}

		public bool LocalizationMode
		{
			get
			{
				return locMode;
			}
			set
			{
				locMode = value;
			}
		}

		/// <summary>
		/// Adds sixteen sets (fifteen when ignoreKb is set), then populates and diffs each one
		/// against the source and target packs. Hashtable.Add throws ArgumentException on a
		/// duplicate key, so Execute must run only once on a table that does not already hold these
		/// names, for example sets loaded by FromXml.
		/// </summary>
		public void Execute()
		{
			MiscSet miscSet = new MiscSet("Misc",locMode);
			sets.Add(miscSet.Name, miscSet);
			RuleGroupSet ruleGroupSet = new RuleGroupSet("RuleGroups",locMode);
			sets.Add(ruleGroupSet.Name, ruleGroupSet);
			ProcessingRuleSet processingRuleSet = new ProcessingRuleSet("ProcessingRules",locMode);
			sets.Add(processingRuleSet.Name, processingRuleSet);
			ComputerRuleSet computerRuleSet = new ComputerRuleSet("ComputerRules",locMode);
			sets.Add(computerRuleSet.Name, computerRuleSet);
			ViewSet viewSet = new ViewSet("Views",locMode);
			sets.Add(viewSet.Name, viewSet);
			ComputerAttributeSet computerAttributeSet = new ComputerAttributeSet("ComputerAttributes",locMode);
			sets.Add(computerAttributeSet.Name, computerAttributeSet);
			ProviderSet providerSet = new ProviderSet("Providers",locMode);
			sets.Add(providerSet.Name, providerSet);
			ScriptSet scriptSet = new ScriptSet("Scripts",locMode);
			sets.Add(scriptSet.Name, scriptSet);
			NotificationGroupSet notificationGroupSet = new NotificationGroupSet("NotificationGroups",locMode);
			sets.Add(notificationGroupSet.Name, notificationGroupSet);
			TaskSet taskSet = new TaskSet("Tasks",locMode);
			sets.Add(taskSet.Name, taskSet);
			ClassDefinitionSet classDefinitionSet = new ClassDefinitionSet("ClassDefinitions",locMode);
			sets.Add(classDefinitionSet.Name, classDefinitionSet);
			ClassRelationSet classRelationSet = new ClassRelationSet("ClassRelations",locMode);
			sets.Add(classRelationSet.Name, classRelationSet);
			ShapeSet shapeSet = new ShapeSet("Shapes",locMode);
			sets.Add(shapeSet.Name, shapeSet);
			KnowledgeBaseSet knowledgeBaseSet = new KnowledgeBaseSet("KnowledgeBases",locMode);
			// The knowledge-base set is still constructed, but it is registered only when
			// knowledge bases are not ignored.
			if (!ignoreKb) sets.Add(knowledgeBaseSet.Name, knowledgeBaseSet);
			DiagramSet diagramSet = new DiagramSet("Diagrams",locMode);
			sets.Add(diagramSet.Name, diagramSet);
			OperatorSet operatorSet = new OperatorSet("Operators",locMode);
			sets.Add(operatorSet.Name, operatorSet);

			// For each set, Populate must run before Diff so the set has both packs' items to
			// compare; sets are processed one at a time in table order.
			foreach(string key in sets.Keys)
			{
				DiffSet curSet = (DiffSet)sets[key];
				curSet.Populate(srcMp,tgtMp);
				curSet.Diff();
			}
		}

		/// <summary>
		/// Builds a document whose first node is an xml-stylesheet processing instruction naming an
		/// XSLT file, followed by an MpDiff root that holds each set's own XML. Sets with no items
		/// are still included, unlike in ToString.
		/// </summary>
		public XmlDocument ToXml()
		{
			XmlDocument doc = new XmlDocument();
			XmlProcessingInstruction pi;
			string data = "type='text/xsl' href='DiffOutToHTML.xslt'";
			pi = doc.CreateProcessingInstruction("xml-stylesheet",data);
			doc.AppendChild(pi);

			XmlElement rootNode = doc.CreateElement("MpDiff");
			doc.AppendChild(rootNode);
			foreach(string key in sets.Keys)
			{
				DiffSet curSet = (DiffSet)sets[key];
				rootNode.AppendChild(curSet.ToXml(doc));
			}

			return doc;
		}

		public string ToString(VerbositySpecifier verbosity)
		{
			StringBuilder sb = new StringBuilder();

			// add the set display items
			foreach(string key in sets.Keys)
			{
				DiffSet curSet = (DiffSet)sets[key];
				// Empty sets are skipped, and each non-empty set's text is followed by a CRLF line
				// break.
				if (curSet.Items.Count > 0)
				{
					sb.Append(curSet.ToString(verbosity));
					sb.Append("\r\n");
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Reads only the direct element children named set under the root. Each must carry a name
		/// attribute that ConstructByName recognises, and a name already present in Sets makes Add
		/// throw. A null document leaves Sets untouched.
		/// </summary>
		public void FromXml(XmlDocument doc)
		{
			if (doc == null)
			{
				return;
			}

			foreach (XmlNode curNode in doc.DocumentElement.ChildNodes)
			{
				if (curNode.NodeType == XmlNodeType.Element)
				{
					switch(curNode.Name)
					{
						case "set":
						{
							string setName = curNode.Attributes["name"].InnerText;
							DiffSet newSet = ConstructByName(setName);
							newSet.FromXml((XmlElement)curNode);
							this.Sets.Add(setName, newSet);
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Maps the sixteen names used in Execute to new, empty sets built with the current
		/// locMode. Any other name, including one that differs only in letter case, returns null.
		/// </summary>
		public DiffSet ConstructByName(string setName)
		{
			switch(setName)
			{
				case "KnowledgeBases":
					return new KnowledgeBaseSet(setName,locMode);

				case "ComputerAttributes":
					return new ComputerAttributeSet(setName,locMode);

				case "ClassDefinitions":
					return new ClassDefinitionSet(setName,locMode);

				case "Scripts":
					return new ScriptSet(setName,locMode);

				case "Diagrams":
					return new DiagramSet(setName,locMode);

				case "Tasks":
					return new TaskSet(setName,locMode);

				case "ComputerRules":
					return new ComputerRuleSet(setName,locMode);

				case "Providers":
					return new ProviderSet(setName,locMode);

				case "Misc":
					return new MiscSet(setName,locMode);

				case "Views":
					return new ViewSet(setName,locMode);

				case "Shapes":
					return new ShapeSet(setName,locMode);

				case "NotificationGroups":
					return new NotificationGroupSet(setName,locMode);

				case "ClassRelations":
					return new ClassRelationSet(setName,locMode);

				case "Operators":
					return new OperatorSet(setName,locMode);

				case "ProcessingRules":
					return new ProcessingRuleSet(setName,locMode);

				case "RuleGroups":
					return new RuleGroupSet(setName,locMode);
			}
			return null;
		}

		/// <summary>
		/// Strips only spaces, tabs, CR and LF from both ends, so "\t abc \r\n" becomes "abc" while
		/// other whitespace characters stay; str must not be null.
		/// </summary>
		public static string TrimAllWhitespace(string str)
		{
			string tempStr = str;
			tempStr = tempStr.TrimStart(new char[]{' ','\t','\r','\n'});
			tempStr = tempStr.TrimEnd(new char[]{' ','\t','\r','\n'});
			return tempStr;
		}
	}
}
