// Stand-in for the portal host, which is served nowhere: it does the host's part for the MOM 2005
// web part and no more. It asks the web part for its tool parts, puts them in a tool pane, prints
// the pane's HTML, fills the fields from its arguments as a user would type and tick them, applies
// the changes and prints the web part's settings.
// Each argument names a field by its id: id=text types into a text box, a bare id ticks a box.
using System;
using System.IO;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Microsoft.SharePoint.WebPartPages;

public class PortalHost
{
	/// <summary>
	/// Puts the web part's tool parts in a tool pane whose selected web part it is, and renders the
	/// pane's HTML.
	/// </summary>
	public static ToolPane Show(WebPart webPart, TextWriter html)
	{
		ToolPane pane = new ToolPane();
		pane.ID = "ToolPane";
		pane.SelectedWebPart = webPart;
		foreach (ToolPart part in webPart.GetToolParts())
		{
			pane.Controls.Add(part);
		}
		pane.RenderControl(new HtmlTextWriter(html));
		return pane;
	}

	public static void Main(string[] args)
	{
		MOM2005_Web_Part.MOM2005_Web_Part webPart = new MOM2005_Web_Part.MOM2005_Web_Part();
		ToolPane pane = Show(webPart, Console.Out);
		Console.WriteLine();
		Console.WriteLine();

		foreach (ToolPart part in pane.Controls)
		{
			foreach (string arg in args)
			{
				string[] field = arg.Split(new char[] { '=' }, 2);
				Control control = part.FindControl(field[0]);
				if (control is TextBox)
					((TextBox)control).Text = field[1];
				else if (control is HtmlInputText)
					((HtmlInputText)control).Value = field[1];
				else if (control is CheckBox)
					((CheckBox)control).Checked = true;
				else if (control is CheckBoxList)
					((CheckBoxList)control).Items[0].Selected = true;
				else
					Console.WriteLine("No field: " + field[0]);
			}
			part.ApplyChanges();
		}

		Console.WriteLine("Management server: " + webPart.strMgmtSrvr);
		Console.WriteLine("Web console:       " + webPart.strWebConsole);
		Console.WriteLine("Poll rate:         " + webPart.strPollRate);
		Console.WriteLine("Computer:          " + webPart.strspecserver);
		Console.WriteLine("Computer group:    " + webPart.strcg);
		Console.WriteLine("Owner:             " + webPart.strOwnerSelected);
		Console.WriteLine("Severities:        " + string.Join(",", (string[])webPart.arAlertSeverity.ToArray(typeof(string))));
	}
}
