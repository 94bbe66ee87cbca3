/*
 * A text-only record: ManagementPack.Fill copies each same-named child element's inner text, and a
 * field with no matching element stays null.
 */
namespace MpInfoModel
{
	public class ComputerRule
	{
		public string AutoConfig;
		public string ClassId;
		public string ComputerRuleId;
		public string ComputerSpec;
		public string Description;
		public string DomainSpec;
		public string Expression;
		public string IsAllComputers;
		public string Name;
		public string TypeMask;
	}
}
