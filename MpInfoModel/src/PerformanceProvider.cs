/*
 * Read as the PerformanceProvider member of a Provider; Instances gets one object per class-named
 * child, so an Instance child becomes an Instance object.
 */
using System.Collections;

namespace MpInfoModel
{
	public class PerformanceProvider
	{
		public string Computer;
		public string CounterName;
		public string CounterType;
		public ArrayList Instances = new ArrayList();
		public string IsWildCard;
		public string ObjectName;
		public string SampleFrequency;
		public string ScaleFactor;
		public string ScaleLegend;
	}
}
