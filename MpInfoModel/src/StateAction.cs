/*
 * Four text fields, filled from same-named child elements by Fill.
 */
namespace MpInfoModel
{
	public class StateAction
	{
		public string Occurrences;
		public string Operation;
		public string Value;
		public string VariableName;
	}
}
