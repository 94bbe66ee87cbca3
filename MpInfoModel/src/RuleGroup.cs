/*
 * Fill gives each of the six lists the text of every Value child and one object per child that
 * names an MpInfoModel class; children that are neither are dropped.
 */
using System.Collections;

namespace MpInfoModel
{
	public class RuleGroup
	{
		public string AllowReplace;
		public string ClsId;
		public ArrayList ComputerRuleIDs = new ArrayList();
		public ArrayList DeletedMembers = new ArrayList();
		public ArrayList DeletedRulesMembers = new ArrayList();
		public string Description;
		public string Enabled;
		public string KnowledgeBaseId;
		public string KpcType;
		public ArrayList Members = new ArrayList();
		public string Name;
		public ArrayList PrComments = new ArrayList();
		public string RuleGroupId;
		public ArrayList RulesMembers = new ArrayList();
	}
}
