/*
 * Fill gives each field the text of the matching child; other children are ignored.
 */
namespace MpInfoModel
{
	public class Criteria
	{
		public string ClassId;
		public string CompareType;
		public string Days;
		public string EndTime;
		public string InRange;
		public string Property;
		public string StartTime;
		public string ValueOrPattern;
	}
}
