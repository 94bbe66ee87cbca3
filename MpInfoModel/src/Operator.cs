/*
 * OperatorSet compares these fields as strings; Fill sets each one from its same-named child
 * element.
 */
namespace MpInfoModel
{
	public class Operator
	{
		public string ClsId;
		public string EmailAddress;
		public string EmailEnabled;
		public string Name;
		public string OperatorId;
		public string PageAddress;
		public string PageEnabled;
	}
}
