/*
 * Checks the model's XML parsing and DiffEngine's comparison rules on small hand-written packs,
 * then runs a full comparison of the shared sample packs through DiffOutToHTML.xslt. Pack wraps a
 * fragment in a ManagementPack root and parses it, so each test writes only the sections it needs.
 * DiffEngine takes the older pack first and the newer one second. Every test calls Execute before
 * Item reads a result out of engine.Sets. Each result item has a Functional and an Informational
 * part, and each part has its own state and description text.
 */
using System.IO;
using System.Xml;
using System.Xml.Xsl;
using MpDiff.Core;
using MpInfoModel;
using Xunit;

namespace MpDiff.Tests
{
	/// <summary>
	/// The model's parser, the comparison rules that every area rests on, and the result stylesheet.
	/// </summary>
	public class CoreTests
	{
		/// <summary>
		/// Wraps the fragment in a single root element, because LoadXml rejects several top-level
		/// siblings, and fills a fresh model from the result.
		/// </summary>
		static ManagementPack Pack(string xml)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<ManagementPack>" + xml + "</ManagementPack>");
			ManagementPack pack = new ManagementPack();
			pack.ParseXml(doc);
			return pack;
		}

		[Fact]
		public void ParseXml_fills_text_objects_and_lists_and_leaves_absent_members_empty()
		{
			// The second rule has no Analyzer and the group has no Members element, so the asserts
			// below can tell absent objects apart from absent lists.
			ManagementPack pack = Pack(
				"<RuleGroups><RuleGroup><RuleGroupId>{rg}</RuleGroupId>" +
				"<RulesMembers><Value>{a}</Value><Value>{b}</Value></RulesMembers></RuleGroup></RuleGroups>" +
				"<ProcessingRules><ProcessingRule><Name>Disk</Name><Analyzer><Samples>3</Samples></Analyzer></ProcessingRule>" +
				"<ProcessingRule><Name>Cpu</Name></ProcessingRule></ProcessingRules>");

			RuleGroup group = (RuleGroup)pack.RuleGroups[0];
			Assert.Equal(new object[] { "{a}", "{b}" }, group.RulesMembers.ToArray());
			Assert.Equal(2, pack.ProcessingRules.Count);
			ProcessingRule disk = (ProcessingRule)pack.ProcessingRules[0];
			Assert.Equal("Disk", disk.Name);
			// Leaf values stay as text, so Samples is the string "3" and not a number.
			Assert.Equal("3", disk.Analyzer.Samples);
			// An absent leaf or object comes back as null, while an absent list such as Members or
			// Views is an empty collection.
			Assert.Null(disk.Analyzer.Threshold);
			Assert.Null(((ProcessingRule)pack.ProcessingRules[1]).Analyzer);
			Assert.Null(pack.Description);
			Assert.Empty(group.Members);
			Assert.Empty(pack.Views);
		}

		[Fact]
		public void Matched_items_report_an_object_now_defined_and_a_child_added()
		{
			// Only the second pack defines Analyzer and adds a KBComment, which shows that the
			// first argument is the older side.
			DiffEngine engine = new DiffEngine(
				Pack("<ProcessingRules><ProcessingRule><RuleId>{pr}</RuleId></ProcessingRule></ProcessingRules>" +
					"<KnowledgeBases><KnowledgeBase><KnowledgeBaseId>{kb}</KnowledgeBaseId></KnowledgeBase></KnowledgeBases>"),
				Pack("<ProcessingRules><ProcessingRule><RuleId>{pr}</RuleId><Analyzer><Samples>2</Samples></Analyzer></ProcessingRule></ProcessingRules>" +
					"<KnowledgeBases><KnowledgeBase><KnowledgeBaseId>{kb}</KnowledgeBaseId>" +
					"<KbComments><KBComment><KnowledgeBaseCommentId>{c}</KnowledgeBaseCommentId></KBComment></KbComments></KnowledgeBase></KnowledgeBases>"),
				false, false);
			engine.Execute();

			DiffItem rule = Item(engine, "ProcessingRules", "{pr}");
			// An object present only on the newer side changes the functional part and is worded
			// as "now defined".
			Assert.Equal(DiffState.Changed, rule.Functional.State);
			Assert.Equal("Analyzer is now defined.\r\n", rule.Functional.Description);
			DiffItem kb = Item(engine, "KnowledgeBases", "{kb}");
			// A child added to the knowledge base changes only the informational part.
			Assert.Equal(DiffState.Unchanged, kb.Functional.State);
			Assert.Equal(DiffState.Changed, kb.Informational.State);
			Assert.Contains("Child KBComment \"{c}\" has been added to KbComments", kb.Informational.Description);
		}

		[Fact]
		public void Changed_children_and_renames_are_reported_with_the_whole_description()
		{
			// Each rule id sets up one case: {resp} changes its command, {same} keeps it, {dup}
			// turns two equal responses into a.cmd and b.cmd, and {pr} is renamed and gains two
			// comments.
			DiffEngine engine = new DiffEngine(
				Pack("<ProcessingRules><ProcessingRule><RuleId>{resp}</RuleId><Responses><Response><Command>restart.cmd</Command></Response></Responses></ProcessingRule>" +
					"<ProcessingRule><RuleId>{same}</RuleId><Responses><Response><Command>restart.cmd</Command></Response></Responses></ProcessingRule>" +
					"<ProcessingRule><RuleId>{dup}</RuleId><Responses><Response><Command>a.cmd</Command></Response><Response><Command>a.cmd</Command></Response></Responses></ProcessingRule>" +
					"<ProcessingRule><RuleId>{pr}</RuleId><Name>Old</Name></ProcessingRule></ProcessingRules>" +
					"<ClassDefinitions><ClassDefinition><ClassDefinitionId>{cd}</ClassDefinitionId>" +
					"<ClassAttributes><ClassAttribute><AttributeId>{a}</AttributeId><Name>Old</Name><ClassId>x</ClassId><Description>d1</Description></ClassAttribute></ClassAttributes></ClassDefinition></ClassDefinitions>" +
					"<Tasks><Task><TaskId>{t}</TaskId><Response><StateActions><StateAction><VariableName>v</VariableName><Value>1</Value></StateAction></StateActions></Response></Task></Tasks>" +
					"<Diagrams><Diagram><DiagramId>{d}</DiagramId><DiagramClassRelations><DiagramClassRelation><RelationId>rel</RelationId>" +
					"<DiagramClassRelationAttrs><DiagramClassRelationAttribute><RelationAttrId>ra1</RelationAttrId></DiagramClassRelationAttribute></DiagramClassRelationAttrs>" +
					"</DiagramClassRelation></DiagramClassRelations></Diagram></Diagrams>"),
				Pack("<ProcessingRules><ProcessingRule><RuleId>{resp}</RuleId><Responses><Response><Command>reboot.cmd</Command></Response></Responses></ProcessingRule>" +
					"<ProcessingRule><RuleId>{same}</RuleId><Responses><Response><Command>restart.cmd</Command></Response></Responses></ProcessingRule>" +
					"<ProcessingRule><RuleId>{dup}</RuleId><Responses><Response><Command>a.cmd</Command></Response><Response><Command>b.cmd</Command></Response></Responses></ProcessingRule>" +
					"<ProcessingRule><RuleId>{pr}</RuleId><Name>New</Name><PrComments>" +
					"<PrComment><CommentId>{c1}</CommentId><Sequence>1</Sequence><Type>1</Type><Comment>a</Comment></PrComment>" +
					"<PrComment><CommentId>{c2}</CommentId><Sequence>2</Sequence><Type>1</Type><Comment>b</Comment></PrComment></PrComments></ProcessingRule></ProcessingRules>" +
					"<ClassDefinitions><ClassDefinition><ClassDefinitionId>{cd}</ClassDefinitionId>" +
					"<ClassAttributes><ClassAttribute><AttributeId>{a}</AttributeId><Name>New</Name><ClassId>y</ClassId><Description>d2</Description></ClassAttribute></ClassAttributes></ClassDefinition></ClassDefinitions>" +
					"<Tasks><Task><TaskId>{t}</TaskId><Response><StateActions><StateAction><VariableName>v</VariableName><Value>2</Value></StateAction></StateActions></Response></Task></Tasks>" +
					"<Diagrams><Diagram><DiagramId>{d}</DiagramId><DiagramClassRelations><DiagramClassRelation><RelationId>rel</RelationId>" +
					"</DiagramClassRelation></DiagramClassRelations></Diagram></Diagrams>"),
				false, false);
			engine.Execute();

			Assert.Equal(DiffState.Changed, Item(engine, "ProcessingRules", "{resp}").Functional.State);
			Assert.Equal(DiffState.Unchanged, Item(engine, "ProcessingRules", "{same}").Functional.State);
			// One a.cmd pairs with the new a.cmd, so the extra a.cmd is reported as deleted and
			// b.cmd as added; equal responses are matched by count rather than merged.
			Assert.Equal("A response has been deleted.\r\nA response has been added.\r\n", Item(engine, "ProcessingRules", "{dup}").Functional.Description);
			// The rename comes first, then one line per added comment, then the comments' Comment
			// texts joined in order ("a" then "b") as a single MS Knowledge change from the empty
			// string.
			Assert.Equal("Name has changed from \"Old\" to \"New\"\r\nPrComment \"{c1}\" has been added.\r\nPrComment \"{c2}\" has been added.\r\n" +
				"PrComment: MS Knowledge has changed from \"\" to \"ab\"\r\n", Item(engine, "ProcessingRules", "{pr}").Informational.Description);
			DiffItem cd = Item(engine, "ClassDefinitions", "{cd}");
			Assert.Equal(DiffState.Changed, cd.Informational.State);
			// The heading names the attribute by its old Name, and each change below it is
			// tab-indented.
			Assert.Equal("ClassAttribute: Old\r\n\tDescription has changed from \"d1\" to \"d2\"\r\n\tName has changed from \"Old\" to \"New\"\r\n", cd.Informational.Description);
			// The changes of one attribute are split by field: ClassId goes to the functional
			// part, while Name and Description go to the informational part.
			Assert.Equal("ClassAttribute: Old\r\n\tClassId has changed from \"x\" to \"y\"\r\n", cd.Functional.Description);
			// Task changes are nested under one heading line per level, Response and then
			// StateAction, and this wording ends with a period.
			Assert.Equal("Response:\r\nStateAction:\r\n\tValue has changed from \"1\" to \"2\".\r\n", Item(engine, "Tasks", "{t}").Functional.Description);
			DiffItem diagram = Item(engine, "Diagrams", "{d}");
			Assert.Equal(DiffState.Changed, diagram.Functional.State);
			// A relation attribute removed two levels down still marks the whole diagram as
			// functionally changed.
			Assert.Contains("DiagramClassRelationAttribute \"ra1\" has been deleted.", diagram.Functional.Description);
		}

		static DiffItem Item(DiffEngine engine, string set, string id)
		{
			// Sets is keyed by set name and each set's Items by item id, with the braces written
			// as they appear in the packs.
			return (DiffItem)((DiffSet)engine.Sets[set]).Items[id];
		}

		[Fact]
		public void The_stylesheet_shows_each_set_with_its_items_as_a_page()
		{
			// Uses the same sample pack files that the console tests read, parsed whole instead of
			// from fragments.
			XmlDocument source = new XmlDocument();
			source.Load(ConsoleTests.Source);
			XmlDocument target = new XmlDocument();
			target.Load(ConsoleTests.Target);
			ManagementPack src = new ManagementPack();
			src.ParseXml(source);
			ManagementPack tgt = new ManagementPack();
			tgt.ParseXml(target);
			DiffEngine engine = new DiffEngine(src, tgt, false, false);
			engine.Execute();

			XslCompiledTransform stylesheet = new XslCompiledTransform();
			stylesheet.Load(Path.Combine(ConsoleTests.Here, "DiffOutToHTML.xslt"));
			StringWriter page = new StringWriter();
			// The engine's XML result is transformed with no stylesheet arguments, and the page is
			// written to a string so the asserts can search it.
			stylesheet.Transform(engine.ToXml(), null, new XmlTextWriter(page));

			string html = page.ToString();
			Assert.Contains("<h2>Operators</h2>", html);
			// Each item row lists the id, then the name, then a state cell that holds that part's
			// description in a pre element.
			Assert.Contains("<td>op-admin</td><td>Administrator</td><td>Changed<pre>EmailAddress has changed from \"admin@example.com\" to \"ops@example.com\"", html);
			// An unchanged part renders its empty description as a self-closed pre element.
			Assert.Contains("<td>op-night</td><td>Night shift</td><td>Unchanged<pre /></td><td>Unchanged", html);
		}
	}
}
