/*
 * A rule as ManagementPack.Fill reads it, with the parsing chosen by field type. CollectionRule,
 * ConsolidationRule, FilterRule and ThresholdRule are themselves ProcessingRule, so a nested
 * element with one of those names is read recursively and sets only the fields it carries.
 */
using System.Collections;

namespace MpInfoModel
{
	public class ProcessingRule
	{
		public string AlertConfigDescription;
		public string AlertConfigOwner;
		public string AlertConfigResolutionState;
		public string AlertConfigServerRole;
		public string AlertConfigServerRoleInstance;
		public string AlertConfigSeverity;
		public ArrayList AlertConfigSeverityCriteria = new ArrayList();
		public string AlertConfigSource;
		public string AlertConfigSubGroupRole;
		public string AlertSuppression;
		public Analyzer Analyzer;
		public string AuthorInfoDeleted;
		public string AuthorInfoEnabled;
		public string ClsId;
		public ProcessingRule CollectionRule;
		public string ConsolidationPeriod;
		public ProcessingRule ConsolidationRule;
		public ArrayList Criteria = new ArrayList();
		public string CustomField1;
		public ProcessingRule FilterRule;
		public string FilterType;
		public string GenerateAlert;
		public string KnowledgeBaseId;
		public string KpcType;
		public string Name;
		/// <summary>
		/// As a string, this takes the InnerText of the whole element, with all descendant text run
		/// together, unlike Script.Parameters, which is parsed as an object.
		/// </summary>
		public string Parameters;
		public ArrayList PrComments = new ArrayList();
		public string ProviderId;
		public ArrayList Responses = new ArrayList();
		public string RuleId;
		public string RuleOverride;
		public string RuleType;
		public ArrayList SuppressionProperties = new ArrayList();
		public ProcessingRule ThresholdRule;
	}
}
