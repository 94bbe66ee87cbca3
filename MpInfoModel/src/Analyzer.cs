/*
 * Filled by ManagementPack.Fill: each field takes the text of its same-named child element.
 */
namespace MpInfoModel
{
	public class Analyzer
	{
		public string ClsId;
		public string Direction;
		public string OverrideName;
		public string Samples;
		public string Threshold;
	}
}
