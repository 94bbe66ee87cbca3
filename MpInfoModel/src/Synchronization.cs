/*
 * Fill matches names case-sensitively, so ClsID needs an element spelled ClsID.
 */
namespace MpInfoModel
{
	public class Synchronization
	{
		public string ClsID;
		public string DayTimeDays;
		public string DayTimeEndTime;
		public string DayTimeInRange;
		public string DayTimeStartTime;
		public string Property;
	}
}
