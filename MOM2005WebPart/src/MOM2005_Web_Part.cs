using System.Collections;
using Microsoft.SharePoint.WebPartPages;

namespace MOM2005_Web_Part
{
	/// <summary>
	/// The portal web part for MOM 2005 alerts. Its settings are edited in MOM2005ToolPart, which
	/// it hands to the portal host; each text setting is "" until set.
	/// </summary>
	public class MOM2005_Web_Part : WebPart
	{
		public string strMgmtSrvr = "";
		public string strWebConsole = "";
		public string strPollRate = "";
		public string strspecserver = "";
		public string strcg = "";
		public string strOwnerSelected = "";
		public ArrayList arAlertSeverity = new ArrayList();

		public override ToolPart[] GetToolParts()
		{
			return new ToolPart[] { new MOM2005ToolPart() };
		}
	}
}
