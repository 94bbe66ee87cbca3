/*
 * ResolutionState and TimeRange are read as objects; Values collects the text of each Value child
 * and an object for each class-named child.
 */
using System.Collections;

namespace MpInfoModel
{
	public class ViewCriteria
	{
		public string After;
		public string ComputerName;
		public string DomainName;
		public string Id;
		public string IsEnabled;
		public ResolutionState ResolutionState;
		public TimeRange TimeRange;
		public ArrayList Values = new ArrayList();
	}
}
