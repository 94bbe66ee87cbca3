/*
 * Read as a ViewCriteria's TimeRange; its five text fields come from same-named children.
 */
namespace MpInfoModel
{
	public class TimeRange
	{
		public string After;
		public string Before;
		public string DynamicTimeRangeUnits;
		public string DynamicTimeRangeValue;
		public string IsDynamic;
	}
}
