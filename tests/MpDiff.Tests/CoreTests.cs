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
			Assert.Equal("3", disk.Analyzer.Samples);
			Assert.Null(disk.Analyzer.Threshold);
			Assert.Null(((ProcessingRule)pack.ProcessingRules[1]).Analyzer);
			Assert.Null(pack.Description);
			Assert.Empty(group.Members);
			Assert.Empty(pack.Views);
		}

		[Fact]
		public void Matched_items_report_an_object_now_defined_and_a_child_added()
		{
			DiffEngine engine = new DiffEngine(
				Pack("<ProcessingRules><ProcessingRule><RuleId>{pr}</RuleId></ProcessingRule></ProcessingRules>" +
					"<KnowledgeBases><KnowledgeBase><KnowledgeBaseId>{kb}</KnowledgeBaseId></KnowledgeBase></KnowledgeBases>"),
				Pack("<ProcessingRules><ProcessingRule><RuleId>{pr}</RuleId><Analyzer><Samples>2</Samples></Analyzer></ProcessingRule></ProcessingRules>" +
					"<KnowledgeBases><KnowledgeBase><KnowledgeBaseId>{kb}</KnowledgeBaseId>" +
					"<KbComments><KBComment><KnowledgeBaseCommentId>{c}</KnowledgeBaseCommentId></KBComment></KbComments></KnowledgeBase></KnowledgeBases>"),
				false, false);
			engine.Execute();

			DiffItem rule = (DiffItem)((DiffSet)engine.Sets["ProcessingRules"]).Items["{pr}"];
			Assert.Equal(DiffState.Changed, rule.Functional.State);
			Assert.Equal("Analyzer is now defined.\r\n", rule.Functional.Description);
			DiffItem kb = (DiffItem)((DiffSet)engine.Sets["KnowledgeBases"]).Items["{kb}"];
			Assert.Equal(DiffState.Unchanged, kb.Functional.State);
			Assert.Equal(DiffState.Changed, kb.Informational.State);
			Assert.Contains("Child KBComment \"{c}\" has been added to KbComments", kb.Informational.Description);
		}

		[Fact]
		public void The_stylesheet_shows_each_set_with_its_items_as_a_page()
		{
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
			stylesheet.Transform(engine.ToXml(), null, new XmlTextWriter(page));

			string html = page.ToString();
			Assert.Contains("<h2>Operators</h2>", html);
			Assert.Contains("<td>op-admin</td><td>Administrator</td><td>Changed<pre>EmailAddress has changed from \"admin@example.com\" to \"ops@example.com\"", html);
			Assert.Contains("<td>op-night</td><td>Night shift</td><td>Unchanged<pre /></td><td>Unchanged", html);
		}
	}
}
