/*
 * Read as the ResolutionState object of a ViewCriteria; it has three text fields.
 */
namespace MpInfoModel
{
	public class ResolutionState
	{
		public string CompareType;
		public string CompareWith;
		public string UseCompareWith;
	}
}
