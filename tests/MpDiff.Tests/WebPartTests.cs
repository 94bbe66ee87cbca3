/*
 * Checks the MOM2005_Web_Part tool part by rendering it in a ToolPane through PortalHost.Show and
 * reading the controls and HTML it produces. Most tests set the web part's public fields, render
 * it, and check what the fields show. Others edit the controls and call ApplyChanges to check what
 * is written back to the web part. The last test checks that the client script refers to the
 * rendered client ids.
 */
using System.IO;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Microsoft.SharePoint.WebPartPages;
using Xunit;

namespace MpDiff.Tests
{
	/// <summary>
	/// The web part's tool part, shown in a tool pane as a portal host shows it.
	/// </summary>
	public class WebPartTests
	{
		/// <summary>
		/// Shows the web part's tool part in a tool pane, as the example host does.
		/// </summary>
		static ToolPart Show(MOM2005_Web_Part.MOM2005_Web_Part webPart, out string html)
		{
			StringWriter page = new StringWriter();
			ToolPane pane = PortalHost.Show(webPart, page);
			html = page.ToString();
			// The tool part is taken as the pane's first control.
			return (ToolPart)pane.Controls[0];
		}

		static string Text(Control part, string id)
		{
			Control field = part.FindControl(id);
			// The group box is an HtmlInputText, read through Value; the other fields are
			// TextBoxes, read through Text.
			return field is TextBox ? ((TextBox)field).Text : ((HtmlInputText)field).Value;
		}

		static bool Ticked(Control part, string id)
		{
			// Only the first item of a severity list is read as that list's tick.
			return ((CheckBoxList)part.FindControl(id)).Items[0].Selected;
		}

		[Fact]
		public void The_pane_shows_the_current_settings_or_the_defaults()
		{
			string html;
			ToolPart part = Show(new MOM2005_Web_Part.MOM2005_Web_Part(), out html);
			// A fresh web part shows the defaults, and the group tree is rendered as nested HTML
			// lists.
			Assert.Equal("localhost:1272", Text(part, "MOM2005txtwebconsole"));
			Assert.Equal("90", Text(part, "MOM2005txtPollRate"));
			Assert.Equal("Managed Computers", Text(part, "MOM2005txtCompGroups"));
			Assert.Contains("<li>Managed Computers<ul>", html);
			Assert.Contains("<li>SQL Servers<ul>", html);
			Assert.Contains("<li>SQL Clusters</li>", html);

			MOM2005_Web_Part.MOM2005_Web_Part webPart = new MOM2005_Web_Part.MOM2005_Web_Part();
			webPart.strMgmtSrvr = "mom01";
			webPart.strWebConsole = "mom01:1272";
			webPart.strPollRate = "30";
			webPart.strcg = "SQL Servers";
			webPart.strOwnerSelected = "ops";
			// Severity "40" ticks only the error list; the group test below shows that warning
			// maps to "30" and critical to "50".
			webPart.arAlertSeverity.Add("40");
			part = Show(webPart, out html);
			Assert.Equal("mom01|mom01:1272|30|SQL Servers|ops", Text(part, "MOM2005txtMgmtServer") + "|" + Text(part, "MOM2005txtwebconsole") + "|" +
				Text(part, "MOM2005txtPollRate") + "|" + Text(part, "MOM2005txtCompGroups") + "|" + Text(part, "MOM2005txtOwner"));
			Assert.True(((CheckBox)part.FindControl("MOM2005chkOwner")).Checked);
			Assert.True(Ticked(part, "Mom2005chkError"));
			Assert.False(Ticked(part, "Mom2005chkWarn"));

			webPart = new MOM2005_Web_Part.MOM2005_Web_Part();
			webPart.strspecserver = "web01";
			part = Show(webPart, out html);
			Assert.Equal("web01", Text(part, "MOM2005txtComputer"));
			// When a computer is set, the group box is empty instead of showing the default group.
			Assert.Equal("", Text(part, "MOM2005txtCompGroups"));
		}

		[Fact]
		public void Applying_a_computer_clears_the_group_and_the_severities()
		{
			MOM2005_Web_Part.MOM2005_Web_Part webPart = new MOM2005_Web_Part.MOM2005_Web_Part();
			webPart.strcg = "Web Servers";
			webPart.arAlertSeverity.Add("30");
			string html;
			ToolPart part = Show(webPart, out html);
			((TextBox)part.FindControl("MOM2005txtMgmtServer")).Text = "mom01";
			((TextBox)part.FindControl("MOM2005txtComputer")).Text = "web01";
			// Applying with a computer clears the stored group and every severity, including the
			// "30" set above, while untouched fields keep their defaults.
			part.ApplyChanges();

			Assert.Equal("mom01|localhost:1272|90|web01|", webPart.strMgmtSrvr + "|" + webPart.strWebConsole + "|" + webPart.strPollRate + "|" + webPart.strspecserver + "|" + webPart.strcg);
			Assert.Empty(webPart.arAlertSeverity);
		}

		[Fact]
		public void Applying_a_group_takes_the_ticked_owner_and_severities()
		{
			MOM2005_Web_Part.MOM2005_Web_Part webPart = new MOM2005_Web_Part.MOM2005_Web_Part();
			webPart.strspecserver = "web01";
			string html;
			ToolPart part = Show(webPart, out html);
			((TextBox)part.FindControl("MOM2005txtComputer")).Text = "";
			((HtmlInputText)part.FindControl("MOM2005txtCompGroups")).Value = " SQL Servers ";
			((CheckBox)part.FindControl("MOM2005chkOwner")).Checked = true;
			((TextBox)part.FindControl("MOM2005txtOwner")).Text = "ops";
			((CheckBoxList)part.FindControl("Mom2005chkWarn")).Items[0].Selected = true;
			((CheckBoxList)part.FindControl("Mom2005chkCrit")).Items[0].Selected = true;
			// The padded group is stored trimmed, the ticks are stored as codes in list order
			// ("30" for warning, "50" for critical), and the emptied computer box clears the
			// stored computer.
			part.ApplyChanges();

			Assert.Equal("|SQL Servers|ops", webPart.strspecserver + "|" + webPart.strcg + "|" + webPart.strOwnerSelected);
			Assert.Equal(new object[] { "30", "50" }, webPart.arAlertSeverity.ToArray());

			((CheckBox)part.FindControl("MOM2005chkOwner")).Checked = false;
			// Unticking the owner box clears the stored owner even though its text box still reads
			// "ops".
			part.ApplyChanges();
			Assert.Equal("", webPart.strOwnerSelected);
		}

		[Fact]
		public void The_script_copies_the_chosen_node_by_the_client_ids_of_the_tree_and_the_group_box()
		{
			string html;
			Show(new MOM2005_Web_Part.MOM2005_Web_Part(), out html);

			// Client ids end in the server ids but carry a prefix from the containing controls, so
			// both ids are read from the rendered HTML.
			string tree = Regex.Match(html, "<div id=\"([^\"]+)\" onClick=\"GetSelectedNode\\(\\)\"").Groups[1].Value;
			string box = Regex.Match(html, "<input name=\"[^\"]+\" id=\"([^\"]+)\" type=\"text\" size=\"50\"").Groups[1].Value;
			Assert.EndsWith("MOM2005tvCG", tree);
			Assert.EndsWith("MOM2005txtCompGroups", box);
			// The script's lines are separated by carriage returns, and it copies the selected
			// tree node's Text attribute into the group box.
			Assert.Contains("<script><!--\rfunction GetSelectedNode()\r{\rvar node = document.all(\"" + tree + "\").selectedNodeIndex;\r" +
				"document.all(\"" + box + "\").value = document.all(\"" + tree + "\").getTreeNode(node).getAttribute(\"Text\");\r}", html);
		}
	}
}
