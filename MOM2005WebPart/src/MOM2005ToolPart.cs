/*
 * Builds a SharePoint tool part that edits the settings of the selected MOM2005_Web_Part:
 * management server, web console address, poll rate, and an alert filter. The filter is either one
 * computer name, or a computer group plus an optional owner and a set of severities.
 * CreateChildControls builds the form and fills it from the web part's fields. It also loads the
 * scoped computer groups from the MOM administration object into a tree view and records the
 * client IDs that RenderToolPart's script needs, so it must run before rendering. ApplyChanges
 * finds the controls again by ID and writes their values back onto the web part.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI.WebControls;
using System.Xml;
using Microsoft.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebPartPages;
using System.Web.UI;
using System.Web.UI.HtmlControls;


namespace MOM2005_Web_Part
{
	public class MOM2005ToolPart : Microsoft.SharePoint.WebPartPages.ToolPart
	{
		/// <summary>
		/// Obtained once in the constructor; CreateChildControls reads the scoped computer-group
		/// XML and the scope name from it.
		/// </summary>
		Microsoft.EnterpriseManagement.Mom.Administration momAdmin;
        
		/// <summary>
		/// Both stay empty until CreateChildControls sets them; RenderToolPart embeds them in the
		/// client script, so an empty value yields a script that looks up an element with an empty
		/// ID.
		/// </summary>
		public string strTreeviewClID = "", strTxtCGClID = "";
		/// <summary>
		/// Filled by RecurseTreeView, and nothing here clears it, so repeated calls keep appending.
		/// </summary>
		private ArrayList aSelected = new ArrayList();


		/// <summary>
		/// Gets the administration object at construction, so each tool part instance holds its own
		/// reference from the start.
		/// </summary>
		public MOM2005ToolPart()
		{
            momAdmin = Microsoft.EnterpriseManagement.Mom.Administration.GetAdministrationObject();
			Title = "MOM2005ToolPart";
		}

		/// <summary>
		/// Walks the tree depth first, visiting a node before its children, and appends the text of
		/// every checked node; checked descendants of an unchecked node are still collected.
		/// </summary>
		public void RecurseTreeView(Microsoft.Web.UI.WebControls.TreeNodeCollection NodeChecked)
		{
			foreach (Microsoft.Web.UI.WebControls.TreeNode TN in NodeChecked)
			{
				if (TN.Checked)
				{
					aSelected.Add(TN.Text);
				}

				RecurseTreeView(TN.Nodes);
			}
		}
		
		/// <summary>
		/// Sets either the specific-computer filter or the computer-group filter, and the computer
		/// text box takes priority. If it is non-empty, the method stores it, clears the group and
		/// severities, and returns before the owner is read, so the owner keeps its earlier value.
		/// </summary>
		public override void ApplyChanges() 
		{
            // Edits the web part currently selected in the tool pane; the cast assumes that part
            // is a MOM2005_Web_Part.
            MOM2005_Web_Part MOM2005WP = (MOM2005_Web_Part)ParentToolPane.SelectedWebPart;

            // Clear out the computergroup property
            MOM2005WP.strcg = "";

            // Read in the values entered by the user from the ASP Controls 
            TextBox MOM2005txtMgmtServer = (TextBox)FindControl("MOM2005txtMgmtServer");
            MOM2005WP.strMgmtSrvr = MOM2005txtMgmtServer.Text;
            TextBox MOM2005txtwebconsole = (TextBox)FindControl("MOM2005txtwebconsole");
            MOM2005WP.strWebConsole = "";
            MOM2005WP.strWebConsole = MOM2005txtwebconsole.Text;
            TextBox MOM2005txtPollRate = (TextBox)FindControl("MOM2005txtPollRate");
            MOM2005WP.strPollRate = MOM2005txtPollRate.Text;
            TextBox MOM2005txtComputer = (TextBox)FindControl("MOM2005txtComputer");
            // Any text, including a wildcard such as "web*", switches the filter to the
            // single-computer mode.
            if (MOM2005txtComputer.Text != "")
            {
                MOM2005WP.strspecserver = MOM2005txtComputer.Text;
                MOM2005WP.strcg = "";
                MOM2005WP.arAlertSeverity.Clear();
                return;
            }

            // Group mode: the group name comes from the plain HTML input that the client script
            // fills when a tree node is clicked; it is trimmed, and the specific computer is
            // cleared so the two modes never both hold values.
            HtmlInputText MOM2005txtCompGroups = (HtmlInputText)this.FindControl("MOM2005txtCompGroups");
            MOM2005WP.strcg = MOM2005txtCompGroups.Value.Trim();
            MOM2005WP.strspecserver = "";
            MOM2005WP.strOwnerSelected = "";
            // The owner is kept only while its check box is ticked; otherwise it stays the empty
            // string set just above.
            CheckBox MOM2005chkOwner = (CheckBox)FindControl("MOM2005chkOwner");
			if (MOM2005chkOwner.Checked)
			{
				TextBox MOM2005txtOwner = (TextBox)FindControl("MOM2005txtOwner");
				MOM2005WP.strOwnerSelected = MOM2005txtOwner.Text;
			}
            // The severity list is rebuilt from scratch on each apply. Each list has one item, and
            // checked items are appended from Success to Service Unavailable. For example, ticking
            // Warning and Critical Error gives ["30", "50"].
            MOM2005WP.arAlertSeverity.Clear();
            CheckBoxList MOM2005chkSuccess = (CheckBoxList)FindControl("MOM2005chkSuccess");
            CheckBoxList MOM2005chkInfo = (CheckBoxList)FindControl("MOM2005chkInfo");
            CheckBoxList MOM2005chkWarn = (CheckBoxList)FindControl("MOM2005chkWarn");
            CheckBoxList MOM2005chkError = (CheckBoxList)FindControl("MOM2005chkError");
            CheckBoxList MOM2005chkCrit = (CheckBoxList)FindControl("MOM2005chkCrit");
            CheckBoxList MOM2005chkSecurity = (CheckBoxList)FindControl("MOM2005chkSecurity");
            CheckBoxList MOM2005chkService = (CheckBoxList)FindControl("MOM2005chkService");

			if (MOM2005chkSuccess.Items[0].Selected == true)
				MOM2005WP.arAlertSeverity.Add(MOM2005chkSuccess.Items[0].Value.ToString());
			if (MOM2005chkInfo.Items[0].Selected == true)
				MOM2005WP.arAlertSeverity.Add(MOM2005chkInfo.Items[0].Value.ToString());
			if (MOM2005chkWarn.Items[0].Selected == true)
				MOM2005WP.arAlertSeverity.Add(MOM2005chkWarn.Items[0].Value.ToString());
			if (MOM2005chkError.Items[0].Selected == true)
				MOM2005WP.arAlertSeverity.Add(MOM2005chkError.Items[0].Value.ToString());
			if (MOM2005chkCrit.Items[0].Selected == true)
				MOM2005WP.arAlertSeverity.Add(MOM2005chkCrit.Items[0].Value.ToString());
			if (MOM2005chkSecurity.Items[0].Selected == true)
                MOM2005WP.arAlertSeverity.Add(MOM2005chkSecurity.Items[0].Value.ToString());
			if (MOM2005chkService.Items[0].Selected == true)
                MOM2005WP.arAlertSeverity.Add(MOM2005chkService.Items[0].Value.ToString());
		}


		/// <summary>
		/// Left empty, so the form shows the web part's values only through the prefilling done in
		/// CreateChildControls.
		/// </summary>
		public override void SyncChanges() 
		{

		}

		/// <summary>
		/// Empty, so cancelling leaves the web part's fields untouched.
		/// </summary>
		public override void CancelChanges() 
		{
		}
        
		/// <summary>
		/// Mirrors an XML node's children as tree nodes, recursing so the tree keeps the XML
		/// nesting. A node's label is its Value if it has one (text nodes), else its first
		/// attribute's value, else its element name. For example, &lt;ComputerGroup
		/// Name="Servers"&gt; gets the label "Servers".
		/// </summary>
		private void 
			populateTreeControl( System.Xml.XmlNode document, Microsoft.Web.UI.WebControls.TreeNodeCollection nodes )
		{
            foreach( System.Xml.XmlNode currentNode in document.ChildNodes)
            {
                string nodeText = currentNode.Value != null ? currentNode.Value : ((currentNode.Attributes != null && currentNode.Attributes.Count > 0) ? currentNode.Attributes[0].Value : currentNode.Name) ;

       
                Microsoft.Web.UI.WebControls.TreeNode newNode = new Microsoft.Web.UI.WebControls.TreeNode();
                newNode.Text = nodeText;
                nodes.Add( newNode );

         
                populateTreeControl(currentNode, newNode.Nodes);
            }
		}



		/// <summary>
		/// Creates every control, prefills each from the selected web part, and adds them to
		/// Controls in display order.
		/// </summary>
		protected override void CreateChildControls() 
		{

            MOM2005_Web_Part parentWP = (MOM2005_Web_Part)ParentToolPane.SelectedWebPart;

            //Create label and textbox for specifying the management server to connect to.
            Label Mgmtsrvrlbl = new Label();
            Mgmtsrvrlbl.Text = "Management Server Name:";
            TextBox MOM2005MgmtSrvr = new TextBox();
            MOM2005MgmtSrvr.ID = "MOM2005txtMgmtServer";

			// An empty stored server leaves the text box blank, with no default.
			if (parentWP.strMgmtSrvr != "")
			{
				MOM2005MgmtSrvr.Text = parentWP.strMgmtSrvr.ToString();
			}

            // Create label and textbox for the URL to the MOM Enterprise Web Console.
            Label WebConsolelbl = new Label();
            WebConsolelbl.Text = "MOM Web Console Server Name & Port:";
            TextBox MOM2005WebConsole = new TextBox();
            MOM2005WebConsole.ID = "MOM2005txtwebconsole";
			// Starts from a default web console address, which a stored non-empty value replaces.
			MOM2005WebConsole.Text = "localhost:1272";
			if (parentWP.strWebConsole != "")
			{
				MOM2005WebConsole.Text = parentWP.strWebConsole;
			}

            // Create the label and text box for the polling rate. This determines how often the web part
            // looks for new alerts.
            Label PollRatelbl = new Label();
            PollRatelbl.Text = "Time (sec.) to check for alerts: ";
            TextBox MOM2005txtPollRate = new TextBox();
            MOM2005txtPollRate.ID = "MOM2005txtPollRate";
            MOM2005txtPollRate.Width = Unit.Pixel(40);
			// Defaults to 90 seconds between alert checks unless a poll rate has been stored.
			MOM2005txtPollRate.Text = "90";
			if (parentWP.strPollRate != "")
			{
				MOM2005txtPollRate.Text = parentWP.strPollRate;
			}

            // Create the label for the monitoring filter options.
            Label lblMonitorOptions = new Label();
            lblMonitorOptions.Text = "Select Monitoring Filter Options:";
            lblMonitorOptions.Font.Bold = true;

            // Create a label and textbox for a specific computer.
            Label MOM2005lblComputer = new Label();
            MOM2005lblComputer.Text = "Alerts for a specific Computer/Wildcard(*):";
            TextBox MOM2005txtComputer = new TextBox();
            MOM2005txtComputer.ID = "MOM2005txtComputer";
			// Shows the stored specific computer; when it is non-empty, the group box is cleared
			// further down.
			MOM2005txtComputer.Text = parentWP.strspecserver;


            // Create a label that reads "OR..."
            Label or = new Label();
            or.Text = "OR...";
            or.Font.Bold = true;
            
            // Create a label to indicate that they can use the tree view to filter alerts for a CG.
            Label MOM2005lblCG = new Label();
            MOM2005lblCG.Text = "Filter Alerts for a Computer Group:";

            // Since they don't want to select for a managed computer, the rest of the toolpart
            // just falls through to filtering for a computer group.
			Microsoft.Web.UI.WebControls.TreeView MOM2005tvCG = new Microsoft.Web.UI.WebControls.TreeView();
			MOM2005tvCG.ID = "MOM2005tvCG";
			string strCG = momAdmin.GetScopedComputerGroups();
			// ASP.NET forms a child's client ID as the container's client ID, an underscore and
			// the child ID; the script written in RenderToolPart uses this value to find the tree
			// in the browser.
			strTreeviewClID = this.ClientID + "_" + MOM2005tvCG.ID;

			// Every click on the tree runs the script function, which copies the selected node's
			// text into the group text box.
			MOM2005tvCG.Attributes.Add("onClick","GetSelectedNode()");
			// take out the extra head on there for this
			strCG = strCG.Remove(0,16);
			// Trims a fixed 16 characters from the front, then removes 17 characters that end just
			// before the last one. For a 100-character string that removes indexes 82 to 98 and
			// keeps index 99.
			strCG = strCG.Remove(strCG.Length - 18,17);

			// Wraps the groups in a ComputerGroups root holding one ComputerGroup named after the
			// scope. The tree's first top-level node therefore shows the scope name, and the
			// returned groups sit beneath it.
			strCG = "<ComputerGroups><ComputerGroup Name=\"" + momAdmin.ScopeName + "\" >" + strCG + "</ComputerGroup></ComputerGroups>";

			System.Xml.XmlDocument doc;
			doc = new XmlDataDocument();
			// With no resolver, loading the XML fetches no external resources such as DTDs.
			doc.XmlResolver = null;
			doc.LoadXml(strCG);

			// Starts from the root element's children, so the ComputerGroups root itself gets no
			// tree node.
			populateTreeControl( doc.DocumentElement, MOM2005tvCG.Nodes );

			HtmlInputText MOM2005txtCompGroups = new HtmlInputText();
			MOM2005txtCompGroups.Size = 50;
			MOM2005txtCompGroups.ID= "MOM2005txtCompGroups";
			// Recorded the same way as the tree's client ID, so the script can write the clicked
			// node's text into this input.
			strTxtCGClID = this.ClientID + "_" + MOM2005txtCompGroups.ID;

			// With no stored group, the box defaults to the scope node's label, meaning the whole
			// scope.
			if (parentWP.strcg == "")
			{
				MOM2005txtCompGroups.Value = MOM2005tvCG.Nodes[0].Text;
			}
			else
			{
				MOM2005txtCompGroups.Value = parentWP.strcg;
			}

			// A stored specific computer wins over any group, so the group box is blanked to match
			// the mode that ApplyChanges saved.
			if (parentWP.strspecserver  != "")
			{
				MOM2005txtCompGroups.Value = "";
			}
           
            // Create a label that reads "And..."
            Label and = new Label();
            and.Text = "And...";
            and.Font.Bold = true;

            // Create an label and check box for filtering an alert by owner.
            Label MOM2005lblOwner = new Label();
            MOM2005lblOwner.Text = "With Owner:";
            CheckBox MOM2005chkOwner = new CheckBox();
            MOM2005chkOwner.ID = "MOM2005chkOwner";
            TextBox MOM2005txtOwner = new TextBox();
            MOM2005txtOwner.ID = "MOM2005txtOwner";

            // If there is an owner that's been selected, go ahead and set the checkbox to be checked
            if (parentWP.strOwnerSelected != null && parentWP.strOwnerSelected != "")
            {
                MOM2005chkOwner.Checked = true;
                MOM2005txtOwner.Text = parentWP.strOwnerSelected;
            }

            // Create a label to tell them they should use the check boxes to specify a severity.
            Label MOM2005lblSeverity = new Label();
            MOM2005lblSeverity.Text = "with Severity:";

            // Create the check boxes for selecting the alert severity
            CheckBoxList MOM2005chkSuccess = new CheckBoxList();
            // Each severity is a one-item list whose item value is the code stored in
            // arAlertSeverity; ApplyChanges reads Items[0] of each list.
            MOM2005chkSuccess.Items.Add("Success");
            MOM2005chkSuccess.Items[0].Value = "10";
            MOM2005chkSuccess.ID = "Mom2005chkSuccess";
            CheckBoxList MOM2005chkInfo = new CheckBoxList();
            MOM2005chkInfo.Items.Add("Information");
            MOM2005chkInfo.Items[0].Value = "20";
            MOM2005chkInfo.ID = "Mom2005chkInfo";
            CheckBoxList MOM2005chkWarn = new CheckBoxList();
            MOM2005chkWarn.Items.Add("Warning");
            MOM2005chkWarn.Items[0].Value = "30";
            MOM2005chkWarn.ID = "Mom2005chkWarn";
            CheckBoxList MOM2005chkError = new CheckBoxList();
            MOM2005chkError.Items.Add("Error");
            MOM2005chkError.Items[0].Value = "40";
            MOM2005chkError.ID = "Mom2005chkError";
            CheckBoxList MOM2005chkCrit = new CheckBoxList();
            MOM2005chkCrit.Items.Add("Critical Error");
            MOM2005chkCrit.Items[0].Value = "50";
            MOM2005chkCrit.ID = "Mom2005chkCrit";
            CheckBoxList MOM2005chkSecurity = new CheckBoxList();
            MOM2005chkSecurity.Items.Add("Security Breach");
            MOM2005chkSecurity.Items[0].Value = "60";
            MOM2005chkSecurity.ID = "Mom2005chkSecurity";
            CheckBoxList MOM2005chkService = new CheckBoxList();
            MOM2005chkService.Items.Add("Service Unavailable");
            MOM2005chkService.Items[0].Value = "70";
            MOM2005chkService.ID = "Mom2005chkService";


		// Ticks each box whose value appears in the stored list; stored codes that match no box
		// are ignored, and duplicates just tick the same box again.
		for (int i=0; i < parentWP.arAlertSeverity.Count; i++)
		{
			if (parentWP.arAlertSeverity[i].ToString() == MOM2005chkCrit.Items[0].Value)
				MOM2005chkCrit.Items[0].Selected = true;
			if (parentWP.arAlertSeverity[i].ToString() == MOM2005chkError.Items[0].Value)
				MOM2005chkError.Items[0].Selected = true;
			if (parentWP.arAlertSeverity[i].ToString() == MOM2005chkInfo.Items[0].Value)
				MOM2005chkInfo.Items[0].Selected = true;
			if (parentWP.arAlertSeverity[i].ToString() == MOM2005chkSecurity.Items[0].Value)
				MOM2005chkSecurity.Items[0].Selected = true;
			if (parentWP.arAlertSeverity[i].ToString() == MOM2005chkService.Items[0].Value)
				MOM2005chkService.Items[0].Selected = true;
			if (parentWP.arAlertSeverity[i].ToString() == MOM2005chkSuccess.Items[0].Value)
				MOM2005chkSuccess.Items[0].Selected = true;
			if (parentWP.arAlertSeverity[i].ToString() == MOM2005chkWarn.Items[0].Value)
				MOM2005chkWarn.Items[0].Selected = true;
		}
		// Compares the stored group only with the direct children of the scope node. On a match
		// the box gets that name; deeper groups are not checked here.
		for (int i=0; i < MOM2005tvCG.Nodes[0].Nodes.Count; i++)
		{
			if (MOM2005tvCG.Nodes[0].Nodes[i].Text == parentWP.strcg)
			{
					MOM2005txtCompGroups.Value = parentWP.strcg;
			}
		}
            // Create a bucket of line breaks
            HtmlGenericControl LineBreak1 = new HtmlGenericControl();
            // Each break is a separate control because a control instance can sit in only one
            // place in the control tree.
            LineBreak1.InnerHtml = "<br></br>";
            HtmlGenericControl LineBreak2 = new HtmlGenericControl();
            LineBreak2.InnerHtml = "<br></br>";
            HtmlGenericControl LineBreak3 = new HtmlGenericControl();
            LineBreak3.InnerHtml = "<br></br>";
            HtmlGenericControl LineBreak4 = new HtmlGenericControl();
            LineBreak4.InnerHtml = "<br></br>";
            HtmlGenericControl LineBreak5 = new HtmlGenericControl();
            LineBreak5.InnerHtml = "<br></br>";
            HtmlGenericControl LineBreak6 = new HtmlGenericControl();
            LineBreak6.InnerHtml = "<br></br>";
            HtmlGenericControl LineBreak7 = new HtmlGenericControl();
            LineBreak7.InnerHtml = "<br></br>";
            HtmlGenericControl LineBreak8 = new HtmlGenericControl();
            LineBreak8.InnerHtml = "<br></br>";
            HtmlGenericControl LineBreak9 = new HtmlGenericControl();
            LineBreak9.InnerHtml = "<br></br>";
            HtmlGenericControl LineBreak10 = new HtmlGenericControl();
            LineBreak10.InnerHtml = "<br></br>";
            HtmlGenericControl LineBreak11 = new HtmlGenericControl();
            LineBreak11.InnerHtml = "<br></br>";
            HtmlGenericControl LineBreak12 = new HtmlGenericControl();
            LineBreak12.InnerHtml = "<br></br>";
            HtmlGenericControl LineBreak13 = new HtmlGenericControl();
            LineBreak13.InnerHtml = "<br></br>";
            // And a pair of horizontal rules
            HtmlGenericControl HorizontalRule1 = new HtmlGenericControl();
            HorizontalRule1.InnerHtml = "<hr></hr>";
            HtmlGenericControl HorizontalRule2 = new HtmlGenericControl();
            HorizontalRule2.InnerHtml = "<hr></hr>";

            // Control tree setup to draw on the toolpane:
            //   MOM Management server
            //   MOM Web console server and port
            //   Polling rate
            //   <Horizontal Rule>
            //   Alerts for a specific computer: 
            //   <Horizontal Rule>
            //   OR...
            //   Filter Alerts in a Computer Group
            //   <Line Break>
            //   And...
            //   LABEL: With owner: 
            //   With Severity:
            //     CHECK BOX: Success
            //     CHECK BOX: Information
            //     CHECK BOX: Warning
            //     CHECK BOX: Error
            //     CHECK BOX: Critical Error
            //     CHECK BOX: Security Breach
            //     CHECK BOX: Service unavailable
            // End

            Controls.Add(Mgmtsrvrlbl);
			// The order of these Add calls is the order in which the controls render, which
			// produces the layout described in the comment above.
			Controls.Add(LineBreak1);
            Controls.Add(MOM2005MgmtSrvr);
            Controls.Add(LineBreak2);
            Controls.Add(WebConsolelbl);
            Controls.Add(LineBreak3);
            Controls.Add(MOM2005WebConsole);
            Controls.Add(LineBreak13);
            Controls.Add(PollRatelbl);
            Controls.Add(MOM2005txtPollRate);
            Controls.Add(HorizontalRule1);
            Controls.Add(lblMonitorOptions);
            Controls.Add(LineBreak4);
            Controls.Add(MOM2005lblComputer);
            Controls.Add(LineBreak5);
            Controls.Add(MOM2005txtComputer);
            Controls.Add(HorizontalRule2);
            Controls.Add(or);
            Controls.Add(LineBreak6);
            Controls.Add(MOM2005lblCG);
            Controls.Add(LineBreak7);
			Controls.Add(MOM2005txtCompGroups);
			Controls.Add(LineBreak8);
			Controls.Add(MOM2005tvCG);
			
            Controls.Add(LineBreak9);
            Controls.Add(and);
            Controls.Add(LineBreak10);
            Controls.Add(MOM2005lblOwner);
            Controls.Add(LineBreak11);
            Controls.Add(MOM2005chkOwner);
            Controls.Add(MOM2005txtOwner);
            Controls.Add(LineBreak12);
            Controls.Add(MOM2005lblSeverity);
            Controls.Add(MOM2005chkSuccess);
            Controls.Add(MOM2005chkInfo);
            Controls.Add(MOM2005chkWarn);
            Controls.Add(MOM2005chkError);
            Controls.Add(MOM2005chkCrit);
            Controls.Add(MOM2005chkSecurity);
            Controls.Add(MOM2005chkService);



		}
        
		/// <summary>
		/// Writes the GetSelectedNode function before the child controls. It reads the tree's
		/// selectedNodeIndex and copies that node's Text attribute into the group input, finding
		/// both elements with document.all by the client IDs stored during CreateChildControls.
		/// </summary>
		protected override void RenderToolPart(HtmlTextWriter output)
		{

			output.Write("\r");
			// The markup is split into string pieces, and the body is wrapped in an HTML comment.
			output.Write("<" + "script" + ">" + "<!--" + "\r");

			output.Write("function GetSelectedNode()" + "\r");
			output.Write("{" + "\r");
			string strTemp = "var node = document.all(\"" + strTreeviewClID + "\").selectedNodeIndex;";
			string strTemp2 = "document.all(\"" + strTxtCGClID + "\").value = document.all(\"" + 
				strTreeviewClID + "\").getTreeNode(node).getAttribute(\"Text\");";

			output.Write(strTemp);
			output.Write("\r");
			output.Write(strTemp2);
			output.Write("\r");
			output.Write("}");
			output.Write("\r");

			output.Write("// --" + ">" + "" + "<" + "/script" + ">");
			output.Write("\r");

			// Renders the form after the script, so GetSelectedNode is already defined when the
			// tree's onClick handler runs.
			RenderChildren(output);
		}
	}
}
