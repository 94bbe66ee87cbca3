/*
 * Its flat text fields and the nested EventLogProvider, PerformanceProvider, WMIProvider and
 * TimedEventProviderSynchronization objects fill separately, so a CounterName element sets only
 * the field at the level where it appears.
 */
using System.Collections;

namespace MpInfoModel
{
	public class Provider
	{
		public string ClsId;
		public string Computer;
		public string CounterName;
		public string CounterType;
		public EventLogProvider EventLogProvider;
		public ArrayList Instances = new ArrayList();
		public string IsPredefined;
		public string LogName;
		public string LogType;
		public string Name;
		public string ObjectName;
		public PerformanceProvider PerformanceProvider;
		public string ProviderId;
		public string SampleFrequency;
		public string ScaleFactor;
		public string ScaleLegend;
		public string TimedEventProviderSampleFrequency;
		public Synchronization TimedEventProviderSynchronization;
		public string Type;
		public WMIProvider WMIProvider;
	}
}
