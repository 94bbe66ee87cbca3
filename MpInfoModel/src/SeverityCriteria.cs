/*
 * Two text fields, set from same-named child elements by Fill.
 */
namespace MpInfoModel
{
	public class SeverityCriteria
	{
		public string Criteria;
		public string Severity;
	}
}
