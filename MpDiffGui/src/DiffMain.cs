/*
 * Main window of the comparison tool: it either validates and compares two management pack files
 * or reopens a saved comparison, and both paths end in InitializeData. InitializeData turns the
 * DiffEngine result into a DataSet holding a single "Results" table, then builds filtered
 * DataViews, tree nodes and grid table styles that all share one set of names: "All", "Added",
 * "Deleted", "Unchanged", "Changed" and each area key. Selecting a tree node renames that single
 * table to the node's text so the grid applies the table style of the same name, then binds the
 * view under that name. Clicking a cell looks up the matching DiffItem by area and id and shows
 * the description for the clicked category. Lock flags move between LockCollection and the four
 * lock columns of the table, in both directions.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Text;
using System.Windows.Forms;
using System.Xml.Schema;
using System.Xml;
using MpDiff;
using MpDiff.Core;
using MpDiff.LockSys;
using MpInfoModel;

namespace MpDiff
{
	/// <summary>
	/// Summary description for DiffMain.
	/// </summary>
	public class DiffMain : System.Windows.Forms.Form
	{
		/// <summary>
		/// Entry point; runs the message loop on a new main form until it closes.
		/// </summary>
		[STAThread]
		public static void Main(string[] args)
		{
			Application.Run(new DiffMain());
		}

		#region Member variables

		private FileInfo sourceMp;
		private FileInfo targetMp;
		private DiffEngine engine;
		private LockCollection locks;
		private TableStyleGenerator styleGenerator;
		private static StringBuilder errMsg = new StringBuilder();
		/// <summary>
		/// Checked after each schema pass over the source and target files; a false value ends the
		/// comparison before anything is parsed. It is static so the static validation handlers can
		/// reach it.
		/// </summary>
		private static bool validationStatus = true;
		private string exePath;

		/// <summary>
		/// The five counters are reset and recomputed by DataSetFromEngine and shown on the summary
		/// labels. One item can count in several of them, for example as both Changed and Moved.
		/// </summary>
		private int countAdded = 0;
		private int countDeleted = 0;
		private int countChanged = 0;
		private int countUnchanged = 0;
		private int countMoved = 0;
		/// <summary>
		/// Keys match tree node text exactly, because selectorTree_AfterSelect looks views up by
		/// SelectedNode.Text.
		/// </summary>
		Hashtable dataViews;

		private DataSet dataSetResults = null;
		/// <summary>
		/// Name of the table style and table currently shown; lock import and export also use it to
		/// find the result table. It starts as "Results", the table's name before any node is
		/// selected.
		/// </summary>
		private string renderTable = "Results";
		/// <summary>
		/// Current name of the single result table after the last rename; null means it is still
		/// called "Results".
		/// </summary>
		private string oldTableName = null;
		private TreeNode rootNode = null;
		private TreeNode detailsNode = null;
		private TreeNode summaryNode = null;
		/// <summary>
		/// Set by Save As, or by the first Save prompt, and reused by later Save calls.
		/// </summary>
		private string diffResultsFileName;
		#endregion

		#region Controls
		private System.Windows.Forms.StatusBar statusBar;
		private System.Windows.Forms.MainMenu mainMenu;
		private System.Windows.Forms.MenuItem fileMenu;
		private System.Windows.Forms.MenuItem fileCompareMPsMenuItem;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem fileExitMenuItem;
		private System.Windows.Forms.MenuItem fileSaveMenuItem;
		private System.Windows.Forms.MenuItem fileSaveAsMenuItem;
		private System.Windows.Forms.MenuItem fileOpenMenuItem;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.Panel treePanel;
		private System.Windows.Forms.Splitter splitter;
		private System.Windows.Forms.Panel dataPanel;
		private System.Windows.Forms.TreeView selectorTree;
		private System.Windows.Forms.DataGrid gridResults;
		private System.Windows.Forms.TextBox txtDesc;
		private System.Windows.Forms.Panel bottomPanel;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.Panel topPanel;
		private System.Windows.Forms.Label lblSummary;
		private System.Windows.Forms.Label lblChanged;
		private System.Windows.Forms.Label lblUnchanged;
		private System.Windows.Forms.Label lblAdded;
		private System.Windows.Forms.Label lblDeleted;
		private System.Windows.Forms.Label lblMoved;
		private System.Windows.Forms.Label lblValChanged;
		private System.Windows.Forms.Label lblValUnchanged;
		private System.Windows.Forms.Label lblValAdded;
		private System.Windows.Forms.Label lblValDeleted;
		private System.Windows.Forms.Label lblValMoved;
		private System.Windows.Forms.MenuItem fileLocking;
		private System.Windows.Forms.MenuItem fileLockingImport;
		private System.Windows.Forms.MenuItem fileLockingExport;
		private System.ComponentModel.IContainer components;
		#endregion

		#region Construction / Init
		/// <summary>
		/// Builds the fixed Results, Summary and Details nodes once; later comparisons only clear
		/// and refill the children of Summary and Details.
		/// </summary>
		public DiffMain()
		{
			// Required designer stuff
			InitializeComponent();
			
			// Generate our table style generator.
			styleGenerator = new TableStyleGenerator(gridResults);

			// Create our data view hash.
			dataViews = new Hashtable();

			// Use the EXE name to find our local directory.
			string p = Application.ExecutablePath;
			// Keeps the executable's folder, where the schema mommp.xsd is looked for.
			exePath = Path.GetDirectoryName(p);

			// Create our basic tree structure, add Results -> Summary, Results -> Details
			rootNode = new TreeNode("Results");
			// The tree's own font is bold, and a Font built from family and size alone is regular,
			// so these nodes are drawn non-bold. Later, area nodes are left bold only when they
			// hold differences.
			rootNode.NodeFont = new Font(selectorTree.Font.FontFamily, selectorTree.Font.Size);
			selectorTree.Nodes.Add(rootNode);
			summaryNode = new TreeNode("Summary");
			summaryNode.NodeFont = new Font(selectorTree.Font.FontFamily, selectorTree.Font.Size);
			rootNode.Nodes.Add(summaryNode);
			detailsNode =  new TreeNode("Details");
			detailsNode.NodeFont = new Font(selectorTree.Font.FontFamily, selectorTree.Font.Size);
			rootNode.Nodes.Add(detailsNode);
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Designer layout; the grid starts hidden and the Save, Save As and both locking items
		/// start disabled until InitializeData enables them.
		/// </summary>
		private void InitializeComponent()
		{
			this.statusBar = new System.Windows.Forms.StatusBar();
			this.mainMenu = new System.Windows.Forms.MainMenu();
			this.fileMenu = new System.Windows.Forms.MenuItem();
			this.fileCompareMPsMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.fileOpenMenuItem = new System.Windows.Forms.MenuItem();
			this.fileSaveMenuItem = new System.Windows.Forms.MenuItem();
			this.fileSaveAsMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.fileExitMenuItem = new System.Windows.Forms.MenuItem();
			this.treePanel = new System.Windows.Forms.Panel();
			this.selectorTree = new System.Windows.Forms.TreeView();
			this.splitter = new System.Windows.Forms.Splitter();
			this.dataPanel = new System.Windows.Forms.Panel();
			this.topPanel = new System.Windows.Forms.Panel();
			this.lblValMoved = new System.Windows.Forms.Label();
			this.lblValDeleted = new System.Windows.Forms.Label();
			this.lblValAdded = new System.Windows.Forms.Label();
			this.lblValUnchanged = new System.Windows.Forms.Label();
			this.lblValChanged = new System.Windows.Forms.Label();
			this.lblMoved = new System.Windows.Forms.Label();
			this.lblDeleted = new System.Windows.Forms.Label();
			this.lblAdded = new System.Windows.Forms.Label();
			this.lblUnchanged = new System.Windows.Forms.Label();
			this.lblChanged = new System.Windows.Forms.Label();
			this.lblSummary = new System.Windows.Forms.Label();
			this.gridResults = new System.Windows.Forms.DataGrid();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.bottomPanel = new System.Windows.Forms.Panel();
			this.txtDesc = new System.Windows.Forms.TextBox();
			this.fileLocking = new System.Windows.Forms.MenuItem();
			this.fileLockingImport = new System.Windows.Forms.MenuItem();
			this.fileLockingExport = new System.Windows.Forms.MenuItem();
			this.treePanel.SuspendLayout();
			this.dataPanel.SuspendLayout();
			this.topPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.gridResults)).BeginInit();
			this.bottomPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// statusBar
			// 
			this.statusBar.Location = new System.Drawing.Point(0, 435);
			this.statusBar.Name = "statusBar";
			this.statusBar.Size = new System.Drawing.Size(912, 22);
			this.statusBar.TabIndex = 0;
			this.statusBar.Text = "No management packs loaded.";
			// 
			// mainMenu
			// 
			this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.fileMenu,
																					 this.fileLocking});
			// 
			// fileMenu
			// 
			this.fileMenu.Index = 0;
			this.fileMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.fileCompareMPsMenuItem,
																					 this.menuItem2,
																					 this.fileOpenMenuItem,
																					 this.fileSaveMenuItem,
																					 this.fileSaveAsMenuItem,
																					 this.menuItem1,
																					 this.fileExitMenuItem});
			this.fileMenu.Text = "File";
			// 
			// fileCompareMPsMenuItem
			// 
			this.fileCompareMPsMenuItem.Index = 0;
			this.fileCompareMPsMenuItem.Text = "Compare Management Packs...";
			this.fileCompareMPsMenuItem.Click += new System.EventHandler(this.fileCompareMPsMenuItem_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 1;
			this.menuItem2.Text = "-";
			// 
			// fileOpenMenuItem
			// 
			this.fileOpenMenuItem.Index = 2;
			this.fileOpenMenuItem.Text = "Open...";
			this.fileOpenMenuItem.Click += new System.EventHandler(this.fileOpenMenuItem_Click);
			// 
			// fileSaveMenuItem
			// 
			this.fileSaveMenuItem.Enabled = false;
			this.fileSaveMenuItem.Index = 3;
			this.fileSaveMenuItem.Text = "Save";
			this.fileSaveMenuItem.Click += new System.EventHandler(this.fileSaveMenuItem_Click);
			// 
			// fileSaveAsMenuItem
			// 
			this.fileSaveAsMenuItem.Enabled = false;
			this.fileSaveAsMenuItem.Index = 4;
			this.fileSaveAsMenuItem.Text = "Save As...";
			this.fileSaveAsMenuItem.Click += new System.EventHandler(this.fileSaveAsMenuItem_Click);
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 5;
			this.menuItem1.Text = "-";
			// 
			// fileExitMenuItem
			// 
			this.fileExitMenuItem.Index = 6;
			this.fileExitMenuItem.Text = "Exit";
			this.fileExitMenuItem.Click += new System.EventHandler(this.fileExitMenuItem_Click);
			// 
			// treePanel
			// 
			this.treePanel.Controls.Add(this.selectorTree);
			this.treePanel.Dock = System.Windows.Forms.DockStyle.Left;
			this.treePanel.Location = new System.Drawing.Point(0, 0);
			this.treePanel.Name = "treePanel";
			this.treePanel.Size = new System.Drawing.Size(200, 435);
			this.treePanel.TabIndex = 1;
			// 
			// selectorTree
			// 
			this.selectorTree.Dock = System.Windows.Forms.DockStyle.Fill;
			this.selectorTree.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.selectorTree.ImageIndex = -1;
			this.selectorTree.Location = new System.Drawing.Point(0, 0);
			this.selectorTree.Name = "selectorTree";
			this.selectorTree.SelectedImageIndex = -1;
			this.selectorTree.Size = new System.Drawing.Size(200, 435);
			this.selectorTree.TabIndex = 0;
			this.selectorTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.selectorTree_AfterSelect);
			// 
			// splitter
			// 
			this.splitter.Location = new System.Drawing.Point(200, 0);
			this.splitter.Name = "splitter";
			this.splitter.Size = new System.Drawing.Size(3, 435);
			this.splitter.TabIndex = 2;
			this.splitter.TabStop = false;
			// 
			// dataPanel
			// 
			this.dataPanel.Controls.Add(this.topPanel);
			this.dataPanel.Controls.Add(this.splitter1);
			this.dataPanel.Controls.Add(this.bottomPanel);
			this.dataPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dataPanel.Location = new System.Drawing.Point(203, 0);
			this.dataPanel.Name = "dataPanel";
			this.dataPanel.Size = new System.Drawing.Size(709, 435);
			this.dataPanel.TabIndex = 3;
			// 
			// topPanel
			// 
			this.topPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.topPanel.Controls.Add(this.lblValMoved);
			this.topPanel.Controls.Add(this.lblValDeleted);
			this.topPanel.Controls.Add(this.lblValAdded);
			this.topPanel.Controls.Add(this.lblValUnchanged);
			this.topPanel.Controls.Add(this.lblValChanged);
			this.topPanel.Controls.Add(this.lblMoved);
			this.topPanel.Controls.Add(this.lblDeleted);
			this.topPanel.Controls.Add(this.lblAdded);
			this.topPanel.Controls.Add(this.lblUnchanged);
			this.topPanel.Controls.Add(this.lblChanged);
			this.topPanel.Controls.Add(this.lblSummary);
			this.topPanel.Controls.Add(this.gridResults);
			this.topPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.topPanel.Location = new System.Drawing.Point(0, 0);
			this.topPanel.Name = "topPanel";
			this.topPanel.Size = new System.Drawing.Size(709, 332);
			this.topPanel.TabIndex = 2;
			// 
			// lblValMoved
			// 
			this.lblValMoved.Location = new System.Drawing.Point(128, 144);
			this.lblValMoved.Name = "lblValMoved";
			this.lblValMoved.Size = new System.Drawing.Size(100, 16);
			this.lblValMoved.TabIndex = 10;
			// 
			// lblValDeleted
			// 
			this.lblValDeleted.Location = new System.Drawing.Point(128, 120);
			this.lblValDeleted.Name = "lblValDeleted";
			this.lblValDeleted.Size = new System.Drawing.Size(100, 16);
			this.lblValDeleted.TabIndex = 9;
			// 
			// lblValAdded
			// 
			this.lblValAdded.Location = new System.Drawing.Point(128, 96);
			this.lblValAdded.Name = "lblValAdded";
			this.lblValAdded.Size = new System.Drawing.Size(100, 16);
			this.lblValAdded.TabIndex = 8;
			// 
			// lblValUnchanged
			// 
			this.lblValUnchanged.Location = new System.Drawing.Point(128, 72);
			this.lblValUnchanged.Name = "lblValUnchanged";
			this.lblValUnchanged.Size = new System.Drawing.Size(100, 16);
			this.lblValUnchanged.TabIndex = 7;
			// 
			// lblValChanged
			// 
			this.lblValChanged.Location = new System.Drawing.Point(128, 48);
			this.lblValChanged.Name = "lblValChanged";
			this.lblValChanged.Size = new System.Drawing.Size(100, 16);
			this.lblValChanged.TabIndex = 6;
			// 
			// lblMoved
			// 
			this.lblMoved.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblMoved.Location = new System.Drawing.Point(48, 144);
			this.lblMoved.Name = "lblMoved";
			this.lblMoved.Size = new System.Drawing.Size(56, 16);
			this.lblMoved.TabIndex = 5;
			this.lblMoved.Text = "Moved:";
			// 
			// lblDeleted
			// 
			this.lblDeleted.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblDeleted.Location = new System.Drawing.Point(48, 120);
			this.lblDeleted.Name = "lblDeleted";
			this.lblDeleted.Size = new System.Drawing.Size(56, 16);
			this.lblDeleted.TabIndex = 4;
			this.lblDeleted.Text = "Deleted";
			// 
			// lblAdded
			// 
			this.lblAdded.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblAdded.Location = new System.Drawing.Point(48, 96);
			this.lblAdded.Name = "lblAdded";
			this.lblAdded.Size = new System.Drawing.Size(56, 16);
			this.lblAdded.TabIndex = 3;
			this.lblAdded.Text = "Added:";
			// 
			// lblUnchanged
			// 
			this.lblUnchanged.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblUnchanged.Location = new System.Drawing.Point(48, 72);
			this.lblUnchanged.Name = "lblUnchanged";
			this.lblUnchanged.Size = new System.Drawing.Size(72, 16);
			this.lblUnchanged.TabIndex = 2;
			this.lblUnchanged.Text = "Unchanged:";
			// 
			// lblChanged
			// 
			this.lblChanged.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblChanged.Location = new System.Drawing.Point(48, 48);
			this.lblChanged.Name = "lblChanged";
			this.lblChanged.Size = new System.Drawing.Size(64, 16);
			this.lblChanged.TabIndex = 1;
			this.lblChanged.Text = "Changed:";
			// 
			// lblSummary
			// 
			this.lblSummary.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblSummary.Location = new System.Drawing.Point(16, 16);
			this.lblSummary.Name = "lblSummary";
			this.lblSummary.Size = new System.Drawing.Size(96, 23);
			this.lblSummary.TabIndex = 0;
			this.lblSummary.Text = "Summary";
			// 
			// gridResults
			// 
			this.gridResults.CaptionFont = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.gridResults.DataMember = "";
			this.gridResults.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gridResults.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.gridResults.HeaderFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.gridResults.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.gridResults.Location = new System.Drawing.Point(0, 0);
			this.gridResults.Name = "gridResults";
			this.gridResults.Size = new System.Drawing.Size(705, 328);
			this.gridResults.TabIndex = 0;
			this.gridResults.Visible = false;
			this.gridResults.MouseUp += new System.Windows.Forms.MouseEventHandler(this.gridResults_MouseUp);
			// 
			// splitter1
			// 
			this.splitter1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.splitter1.Location = new System.Drawing.Point(0, 332);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(709, 3);
			this.splitter1.TabIndex = 1;
			this.splitter1.TabStop = false;
			// 
			// bottomPanel
			// 
			this.bottomPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.bottomPanel.Controls.Add(this.txtDesc);
			this.bottomPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.bottomPanel.Location = new System.Drawing.Point(0, 335);
			this.bottomPanel.Name = "bottomPanel";
			this.bottomPanel.Size = new System.Drawing.Size(709, 100);
			this.bottomPanel.TabIndex = 0;
			// 
			// txtDesc
			// 
			this.txtDesc.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.txtDesc.Dock = System.Windows.Forms.DockStyle.Fill;
			this.txtDesc.Location = new System.Drawing.Point(0, 0);
			this.txtDesc.Multiline = true;
			this.txtDesc.Name = "txtDesc";
			this.txtDesc.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.txtDesc.Size = new System.Drawing.Size(705, 96);
			this.txtDesc.TabIndex = 0;
			this.txtDesc.Text = "";
			this.txtDesc.WordWrap = false;
			// 
			// fileLocking
			// 
			this.fileLocking.Index = 1;
			this.fileLocking.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						this.fileLockingImport,
																						this.fileLockingExport});
			this.fileLocking.Text = "Locking";
			// 
			// fileLockingImport
			// 
			this.fileLockingImport.Enabled = false;
			this.fileLockingImport.Index = 0;
			this.fileLockingImport.Text = "Import Lockfile...";
			this.fileLockingImport.Click += new System.EventHandler(this.fileLockingImport_Click);
			// 
			// fileLockingExport
			// 
			this.fileLockingExport.Enabled = false;
			this.fileLockingExport.Index = 1;
			this.fileLockingExport.Text = "Export Lockfile...";
			this.fileLockingExport.Click += new System.EventHandler(this.fileLockingExport_Click);
			// 
			// DiffMain
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(912, 457);
			this.Controls.Add(this.dataPanel);
			this.Controls.Add(this.splitter);
			this.Controls.Add(this.treePanel);
			this.Controls.Add(this.statusBar);
			this.Menu = this.mainMenu;
			this.Name = "DiffMain";
			this.Text = "MpDiff";
			this.treePanel.ResumeLayout(false);
			this.dataPanel.ResumeLayout(false);
			this.topPanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.gridResults)).EndInit();
			this.bottomPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#endregion

		#region Data management methods
		/// <summary>
		/// Generates a DataSet containing all differences for a given DiffEngine execution.
		/// </summary>
		/// <param name="dEngine"></param>
		/// <param name="lc"></param>
		/// <returns></returns>
		private DataSet DataSetFromEngine (DiffEngine dEngine, LockCollection lc)
		{
			// Counters are zeroed because every call recounts from scratch for a new engine.
			countAdded = 0;
			countDeleted = 0;
			countUnchanged = 0;
			countChanged = 0;
			countMoved = 0;

			// The new DataSet's table is named "Results" again, so no earlier rename applies to
			// it, and lock import and export find it under that name.
			oldTableName = null;
			renderTable = "Results";

			DataSet ds = new DataSet();
			// Each of the four categories gets a Boolean lock column followed by a string state
			// column; the view filters and the lock import and export refer to these exact column
			// names.
			DataTable dt = new DataTable("Results");
			dt.Columns.Add(new DataColumn("id",			typeof(string)));
			dt.Columns.Add(new DataColumn("name",		typeof(string)));
			dt.Columns.Add(new DataColumn("area",		typeof(string)));
			dt.Columns.Add(new DataColumn("funcLock",	typeof(Boolean)));
			dt.Columns.Add(new DataColumn("func",		typeof(string)));
			dt.Columns.Add(new DataColumn("infoLock",	typeof(Boolean)));
			dt.Columns.Add(new DataColumn("info",		typeof(string)));
			dt.Columns.Add(new DataColumn("orgLock",	typeof(Boolean)));
			dt.Columns.Add(new DataColumn("org",		typeof(string)));
			dt.Columns.Add(new DataColumn("depLock",	typeof(Boolean)));
			dt.Columns.Add(new DataColumn("dep",		typeof(string)));
			ds.Tables.Add(dt);

			// Reused for every item and fully overwritten each time, so no flags carry over from
			// the previous item.
			Boolean[] locksAvail = new bool[4];
			foreach (string areaKey in dEngine.Sets.Keys) 
			{
				DiffSet diffSet = (DiffSet)dEngine.Sets[areaKey];
				if (diffSet != null) 
				{
					foreach (string diffKey in diffSet.Items.Keys) 
					{
						DiffItem diffItem = (DiffItem)diffSet.Items[diffKey];
						if (diffItem != null) 
						{
							// Locks are matched on the item identifier; an item without a LockItem
							// gets all four flags false.
							LockItem lockItem = (LockItem)lc.Items[diffItem.Identifier];
							if (lockItem != null) 
							{
								locksAvail[0] = lockItem.FunctionalLocked;
								locksAvail[1] = lockItem.InformationalLocked;
								locksAvail[2] = lockItem.OrganizationalLocked;
								locksAvail[3] = lockItem.DeploymentLocked;
							}
							else
							{
								locksAvail[0] = false;
								locksAvail[1] = false;
								locksAvail[2] = false;
								locksAvail[3] = false;
							}

							// Values must follow the column order above. States are stored as
							// their enum names, which is why the view filters compare text such as
							// 'Added'.
							dt.Rows.Add(new Object[]{diffItem.Identifier,
														diffItem.DisplayName,
														diffSet.Name,
														locksAvail[0],
														diffItem.Functional.State.ToString(),
														locksAvail[1],
														diffItem.Informational.State.ToString(),
														locksAvail[2],
														diffItem.Organizational.State.ToString(),
														locksAvail[3],
														diffItem.Deployment.State.ToString()
											});

							// Added and Deleted look only at the functional state, the same rule
							// the Added and Deleted views use.
							if (diffItem.Functional.State == DiffState.Added) 
							{
								countAdded++;
							}

							if (diffItem.Functional.State == DiffState.Deleted) 
							{
								countDeleted++;
							}

							// An item counts as unchanged only if all four categories are
							// Unchanged, while Changed and Moved need only one. For example, an
							// item with Functional Changed and Deployment Moved adds 1 to both
							// countChanged and countMoved, and 0 to countUnchanged.
							if (
								diffItem.Functional.State	 == DiffState.Unchanged &&
								diffItem.Informational.State == DiffState.Unchanged &&
								diffItem.Organizational.State == DiffState.Unchanged &&
								diffItem.Deployment.State	 == DiffState.Unchanged
								) 
							{
								countUnchanged++;
							}

							if (
								diffItem.Functional.State		 == DiffState.Changed ||
								diffItem.Organizational.State	 == DiffState.Changed ||
								diffItem.Informational.State	 == DiffState.Changed ||
								diffItem.Deployment.State		 == DiffState.Changed
								) 
							{
								countChanged++;
							}
							
							if (
								diffItem.Functional.State		 == DiffState.Moved ||
								diffItem.Informational.State	 == DiffState.Moved ||
								diffItem.Organizational.State	 == DiffState.Moved ||
								diffItem.Deployment.State		 == DiffState.Moved
								)
							{
								countMoved++;
							}
						}
					}
				}
			}

			// The labels are filled here, so the summary is current before any node is selected.
			lblValAdded.Text = countAdded.ToString();
			lblValDeleted.Text = countDeleted.ToString();
			lblValChanged.Text = countChanged.ToString();
			lblValUnchanged.Text = countUnchanged.ToString();
			lblValMoved.Text = countMoved.ToString();

			return ds;
		}

		/// <summary>
		/// Builds one DataView per tree node name over the single result table. The ContainsKey
		/// guards keep existing entries, which is why InitializeData clears the Hashtable first;
		/// otherwise views would stay bound to the previous DataSet's table. Moved items have no
		/// view of their own.
		/// </summary>
		private void InitializeDataViews(DiffEngine dEngine)
		{
			// Handle our global/total view
			if (!dataViews.ContainsKey("All"))
			{
				// "All" has no filter and shows every row.
				dataViews.Add("All", new DataView(dataSetResults.Tables["Results"]));
			}

			// Build the diff area tables
			foreach (string areaKey in dEngine.Sets.Keys) 
			{
				DiffSet diffSet = (DiffSet)dEngine.Sets[areaKey];
				if (diffSet != null) 
				{
					// Check and see if the view for this area already exists
					if (!dataViews.ContainsKey(areaKey))
					{
						DataView v = new DataView();
						v.Table = dataSetResults.Tables["Results"];
						// LIKE with no wildcard matches the whole value, so this selects rows
						// whose area equals the key. The area column holds diffSet.Name, so a set
						// appears here only when its Name equals its key.
						v.RowFilter = "area LIKE '" + areaKey + "'";
						dataViews.Add(areaKey, v);
					}
				}
			}

			// Handle our added resource areas

			if (!dataViews.ContainsKey("Added"))
			{
				DataView v = new DataView();
				v.Table = dataSetResults.Tables["Results"];
				v.RowFilter = "func LIKE 'Added'";
				dataViews.Add("Added", v);
			}

			// Handle our deleted resource areas

			if (!dataViews.ContainsKey("Deleted"))
			{
				DataView v = new DataView();
				v.Table = dataSetResults.Tables["Results"];
				v.RowFilter = "func LIKE 'Deleted'";
				dataViews.Add("Deleted", v);
			}

			// Handle our unchanged resource areas

			if (!dataViews.ContainsKey("Unchanged"))
			{
				DataView v = new DataView();
				v.Table = dataSetResults.Tables["Results"];
				// These two filters mirror the Unchanged and Changed counting rules in
				// DataSetFromEngine.
				v.RowFilter = "func LIKE 'Unchanged' AND info LIKE 'Unchanged' AND org LIKE 'Unchanged' AND dep LIKE 'Unchanged'";
				dataViews.Add("Unchanged", v);
			}

			// Handle our changed resource areas

			if (!dataViews.ContainsKey("Changed"))
			{
				DataView v = new DataView();
				v.Table = dataSetResults.Tables["Results"];
				v.RowFilter = "func LIKE 'Changed' OR info LIKE 'Changed' OR org LIKE 'Changed' OR dep LIKE 'Changed'";
				dataViews.Add("Changed", v);
			}

		}

		/// <summary>
		/// Returns early when the form's engine field is null; InitializeData passes that same
		/// field in as dEngine.
		/// </summary>
		private void CreateAreaNodes(DiffEngine dEngine) 
		{
			if (engine == null) 
			{
				return;
			}
			
			// Clearing the children first stops a second comparison from adding duplicate nodes.
			detailsNode.Nodes.Clear();
			summaryNode.Nodes.Clear();
			// Node texts must equal the dataViews keys and table style mapping names, since
			// selection uses the text for both lookups.
			TreeNode added = new TreeNode("Added");
			summaryNode.Nodes.Add(added);
			added.NodeFont = new Font(selectorTree.Font.FontFamily, selectorTree.Font.Size);
			TreeNode deleted = new TreeNode("Deleted");
			summaryNode.Nodes.Add(deleted);
			deleted.NodeFont = new Font(selectorTree.Font.FontFamily, selectorTree.Font.Size);
			TreeNode unchanged = new TreeNode("Unchanged");
			summaryNode.Nodes.Add(unchanged);
			unchanged.NodeFont = new Font(selectorTree.Font.FontFamily, selectorTree.Font.Size);
			TreeNode changed = new TreeNode("Changed");
			summaryNode.Nodes.Add(changed);
			changed.NodeFont = new Font(selectorTree.Font.FontFamily, selectorTree.Font.Size);
			// "All" gets no NodeFont, so it keeps the tree's bold font.
			TreeNode all = new TreeNode("All");
			detailsNode.Nodes.Add(all);

			foreach (string areaKey in dEngine.Sets.Keys)
			{
				DiffSet diffSet = (DiffSet)dEngine.Sets[areaKey];
				TreeNode node = new TreeNode(areaKey);
				detailsNode.Nodes.Add(node);
				// hasDifferences becomes true as soon as any item has any category that is not Unchanged.
				// For example, an area with three unchanged items and one item whose Deployment is
				// Changed ends true and keeps its bold font.
				Boolean hasDifferences = false;
				foreach (string diffKey in diffSet.Items.Keys) 
				{ 
					DiffItem diffItem = (DiffItem)diffSet.Items[diffKey];
					if (diffItem != null)
					{
						if (
							diffItem.Functional.State		 != DiffState.Unchanged ||
							diffItem.Organizational.State	 != DiffState.Unchanged ||
							diffItem.Informational.State	 != DiffState.Unchanged ||
							diffItem.Deployment.State		 != DiffState.Unchanged 
							) 
						{
							hasDifferences = true;
						}
					}
				}
				// Only areas in which every item is unchanged in all four categories are switched
				// to the regular font.
				if (!hasDifferences) 
				{
					node.NodeFont = new Font(selectorTree.Font.FontFamily, selectorTree.Font.Size);
				}
			}
		}

		/// <summary>
		/// Creates one grid style per view, with mapping names equal to the view keys. The grid
		/// picks the style whose MappingName equals the bound table's name, which is what the table
		/// rename in selectorTree_AfterSelect relies on.
		/// </summary>
		private void CreateTableStyles(DiffEngine engine) 
		{
			// Should always be there - 'All'
			// AreaDetails for --all-- defined areas
			// SimpleSummary for -Added/Deleted/Unchanged-
			// ComplexSummary for -Changed-
			if (engine == null) 
			{
				return;
			}

			this.styleGenerator.Generate(TableStyleType.AllDetails, "All");

			foreach (string areaKey in engine.Sets.Keys) 
			{
				this.styleGenerator.Generate(TableStyleType.AreaDetails, areaKey);
			}

			this.styleGenerator.Generate(TableStyleType.SimpleSummary, "Added");
			this.styleGenerator.Generate(TableStyleType.SimpleSummary, "Deleted");
			this.styleGenerator.Generate(TableStyleType.SimpleSummary, "Unchanged");
			this.styleGenerator.Generate(TableStyleType.ComplexSummary, "Changed");
		}

		private void InitializeData()
		{
			// Create and populate our lock collection
			locks = new LockCollection();
			// Locks have to exist before DataSetFromEngine, which reads them to fill the lock
			// columns.
			locks.PopulateFromDiffEngine(engine);

			// Now create and populate our data set
			dataSetResults = DataSetFromEngine(engine, locks);

			// Create all our data views from that data set
			dataViews.Clear();
			// The views bind to the table of the new dataSetResults, so this must run after that
			// table exists and after the Hashtable has been cleared.
			InitializeDataViews(engine);

			// Generate our area nodes
			CreateAreaNodes(engine);

			// Generate our table styles
			CreateTableStyles(engine);
			// Expands the rebuilt tree so the summary and area nodes are visible.
			selectorTree.ExpandAll();

			// Update the status bar
			statusBar.Text = "done";

			// Turn the save buttons back on..
			fileSaveMenuItem.Enabled = true;
			// Saving needs an engine, which both callers have set by this point.
			fileSaveAsMenuItem.Enabled = true;

			// Locks
			fileLockingImport.Enabled = true;
			// Locking needs dataSetResults, which exists from this point on.
			fileLockingExport.Enabled = true;

			// Reset the datagrid and tree to summary modes
			selectorTree.SelectedNode = summaryNode;
			// The grid is unbound and its caption cleared until a view node is selected. It gives up
			// the focus first: under Mono, a grid that loses the focus ends an edit on its list
			// manager, which is gone once it is unbound.
			selectorTree.Select();
			gridResults.DataSource = null;
			gridResults.CaptionText = "";
		}
		#endregion

		#region Event handling

		private void fileOpenMenuItem_Click(object sender, System.EventArgs e)
		{
			// Make sure we have a wait cursor
			Cursor.Current = Cursors.WaitCursor;

			// Find our saved diff results file
			OpenFileDialog openDiff = new OpenFileDialog();
			openDiff.Filter = "Diff results (*.xml)|*.xml";
			if (openDiff.ShowDialog() == DialogResult.OK)
			{
				// Load the diff result that was saved
				XmlDocument xDoc = new XmlDocument();
				// With a null resolver, external entities and DTDs referenced by the file are not
				// fetched.
				xDoc.XmlResolver = null;
				xDoc.Load(openDiff.FileName);
				engine = new DiffEngine();
				// Rebuilds the engine from saved XML; Execute is not called on this path.
				engine.FromXml(xDoc);

				// Now initialize the data for viewing
				InitializeData();
			}

			// Make sure our cursor is where it should be..
			Cursor.Current = Cursors.Arrow;

			// The checks below repeat the panel switching of selectorTree_AfterSelect, because
			// selecting a node that is already selected raises no AfterSelect event.
			if (selectorTree.SelectedNode == null)
			{
				return;
			}
			// Root and Details have no view, so the panels are left as they are.
			if (selectorTree.SelectedNode == rootNode || selectorTree.SelectedNode == detailsNode)
			{
				return;
			}
			if (selectorTree.SelectedNode.Text == "Summary") 
			{
				gridResults.Visible = false;
				lblSummary.Visible = true;
				lblAdded.Visible = true;
				lblChanged.Visible = true;
				lblDeleted.Visible = true;
				lblUnchanged.Visible = true;
				lblMoved.Visible = true;
				lblValAdded.Visible = true;
				lblValChanged.Visible = true;
				lblValDeleted.Visible = true;
				lblValMoved.Visible = true;
				lblValUnchanged.Visible = true;
				gridResults.Visible = false;
			}
			else
			{
				gridResults.Visible = true;
				lblSummary.Visible = false;
				lblAdded.Visible = false;
				lblChanged.Visible = false;
				lblDeleted.Visible = false;
				lblUnchanged.Visible = false;
				lblMoved.Visible = false;
				lblValMoved.Visible = false;
				lblValAdded.Visible = false;
				lblValChanged.Visible = false;
				lblValDeleted.Visible = false;
				lblValUnchanged.Visible = false;
				gridResults.Visible = true;
			}
		}

		private void fileCompareMPsMenuItem_Click(object sender, System.EventArgs e)
		{
			// Make sure we have a wait cursor
			Cursor.Current = Cursors.WaitCursor;

			// The validation state is static, so each compare starts from a clean one; the engine and
			// its result are replaced only once both packs are read.
			validationStatus = true;
			errMsg.Length = 0;
			statusBar.Text = "No management packs loaded.";
			OpenFileDialog source = new OpenFileDialog();
			if (source.ShowDialog() == DialogResult.OK)
			{
				sourceMp = new FileInfo(source.FileName);
			}
			else
			{
				// Cancel processing, source MP was required..
				return;
			}

			OpenFileDialog target = new OpenFileDialog();
			if (target.ShowDialog() == DialogResult.OK)
			{
				targetMp = new FileInfo(target.FileName);
			}
			else
			{
				// Cancel processing, target MP was required..
				return;
			}
			statusBar.Text = "Loading, and validating management packs...";

			// Without the schema beside the executable the application closes.
			FileInfo si = new FileInfo(Path.Combine(this.exePath, "mommp.xsd"));
			if (!si.Exists)
			{
				MessageBox.Show("The " + si.FullName + " file doesn't exist.");
				this.Close();
				Application.Exit();
				return;
			}

			XmlTextReader schemaReader = new XmlTextReader(Path.Combine(exePath, "mommp.xsd"));
			// Problems in the schema itself go to SchemaError instead of being thrown.
			XmlSchema schema = XmlSchema.Read(schemaReader, new ValidationEventHandler(SchemaError));
			schemaReader.Close();

			XmlTextReader xRead;
			XmlValidatingReader xValRead;
			try
			{
				// Load our source MP and validate its schematic accuracy against the XSD
				xRead = new XmlTextReader(sourceMp.FullName);
				xValRead = new XmlValidatingReader(xRead);
				xValRead.Schemas.Add(schema);
				xValRead.ValidationType = ValidationType.Schema;
				xValRead.ValidationEventHandler += new ValidationEventHandler(ValidationError);
				// The loop body is empty because only the read matters: validation happens during
				// each Read.
				while (xValRead.Read())
				{
				}
				xValRead.Close();
				if (validationStatus == false)
				{
					MessageBox.Show("The supplied Source XML file: " + sourceMp.FullName + ", is not a valid MP XML file.\r\nXML SCHEMA VIOLATIONS:\r\n" + errMsg.ToString());
					return;
				}
			}
			catch (Exception)
			{
				// Any exception, such as malformed XML or an unreadable file, ends the comparison
				// with a message naming the file.
				MessageBox.Show("Source file " + sourceMp.FullName + ", does not appear to be well-formed!");
				return;
			}

			// Load our target MP and validate its schematic accuracy against the XSD
			try
			{
				XmlTextReader xRead2 = new XmlTextReader(targetMp.FullName);
				XmlValidatingReader xValRead2 = new XmlValidatingReader(xRead2);
				xValRead2.Schemas.Add(schema);
				xValRead2.ValidationType = ValidationType.Schema;
				xValRead2.ValidationEventHandler += new ValidationEventHandler(ValidationError);
				while (xValRead2.Read())
				{
				}
				xValRead2.Close();
				if (validationStatus == false)
				{
					MessageBox.Show("The supplied Target XML file: " + targetMp.FullName + ", is not a valid MP XML file.\r\nXML SCHEMA VIOLATIONS:\r\n" + errMsg.ToString());
					return;
				}
			}
			catch (Exception)
			{
				MessageBox.Show("Target file " + targetMp.FullName + ", does not appear to be well-formed!");
				return;
			}

			// Now create our ManagementPackData items
			XmlDocument mpDocSrc = new XmlDocument();
			mpDocSrc.XmlResolver = null;
			mpDocSrc.Load(sourceMp.FullName);
			ManagementPack mpSrc = new ManagementPack();
			mpSrc.ParseXml(mpDocSrc);

			XmlDocument mpDocTgt = new XmlDocument();
			mpDocTgt.XmlResolver = null;
			mpDocTgt.Load(targetMp.FullName);
			ManagementPack mpTgt = new ManagementPack();
			mpTgt.ParseXml(mpDocTgt);

			statusBar.Text = "Diffing management packs...";
			// The two Boolean arguments are passed through to DiffEngine as they stand; Execute
			// then fills engine.Sets with one DiffSet per area.
			engine = new DiffEngine(mpSrc, mpTgt, false, false);
			engine.Execute();

			// Now initialize the data for viewing
			InitializeData();

			if (selectorTree.SelectedNode == null)
			{
				statusBar.Text = "Done";
				Cursor.Current = Cursors.Arrow;
				return;
			}
			if (selectorTree.SelectedNode == rootNode || selectorTree.SelectedNode == detailsNode)
			{
				return;
			}
			if (selectorTree.SelectedNode.Text == "Summary") 
			{
				gridResults.Visible = false;
				lblSummary.Visible = true;
				lblAdded.Visible = true;
				lblChanged.Visible = true;
				lblDeleted.Visible = true;
				lblUnchanged.Visible = true;
				lblMoved.Visible = true;
				lblValAdded.Visible = true;
				lblValChanged.Visible = true;
				lblValDeleted.Visible = true;
				lblValMoved.Visible = true;
				lblValUnchanged.Visible = true;
				gridResults.Visible = false;
				return;
			}
			else
			{
				gridResults.Visible = true;
				lblSummary.Visible = false;
				lblAdded.Visible = false;
				lblChanged.Visible = false;
				lblDeleted.Visible = false;
				lblUnchanged.Visible = false;
				lblMoved.Visible = false;
				lblValMoved.Visible = false;
				lblValAdded.Visible = false;
				lblValChanged.Visible = false;
				lblValDeleted.Visible = false;
				lblValUnchanged.Visible = false;
				gridResults.Visible = true;
			}
			statusBar.Text = "Done";

			// Make sure our cursor is where it should be..
			Cursor.Current = Cursors.Arrow;
		}

		private void fileExitMenuItem_Click(object sender, System.EventArgs e)
		{
			this.Close();
			Application.Exit();
		}

		/// <summary>
		/// The node's text selects both the view and the table style, so any node other than Root,
		/// Details or Summary must have a view and style of the same name.
		/// </summary>
		private void selectorTree_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			if (selectorTree.SelectedNode == rootNode || selectorTree.SelectedNode == detailsNode)
			{
				return;
			}

			if (selectorTree.SelectedNode.Text == "Summary") 
			{
				gridResults.Visible = false;
				lblSummary.Visible = true;
				lblAdded.Visible = true;
				lblChanged.Visible = true;
				lblDeleted.Visible = true;
				lblUnchanged.Visible = true;
				lblMoved.Visible = true;
				lblValAdded.Visible = true;
				lblValChanged.Visible = true;
				lblValDeleted.Visible = true;
				lblValMoved.Visible = true;
				lblValUnchanged.Visible = true;
				gridResults.Visible = false;
			}
			else
			{
				gridResults.Visible = true;
				lblSummary.Visible = false;
				lblAdded.Visible = false;
				lblChanged.Visible = false;
				lblDeleted.Visible = false;
				lblUnchanged.Visible = false;
				lblMoved.Visible = false;
				lblValMoved.Visible = false;
				lblValAdded.Visible = false;
				lblValChanged.Visible = false;
				lblValDeleted.Visible = false;
				lblValUnchanged.Visible = false;
				gridResults.Visible = true;
				gridResults.CaptionText = selectorTree.SelectedNode.Text;
				// If we add a table under another name instead of renaming this one
				// we get a runtime 'Table is already a member of the data set' error.
				if (oldTableName != null) 
				{
					dataSetResults.Tables[oldTableName].TableName = selectorTree.SelectedNode.Text;
				}
				else
				{
					dataSetResults.Tables["Results"].TableName = selectorTree.SelectedNode.Text;
				}
				// Hashtable indexing returns null for a missing key, which leaves the grid empty.
				gridResults.DataSource = dataViews[selectorTree.SelectedNode.Text];
				renderTable = selectorTree.SelectedNode.Text;
				oldTableName = renderTable;

				// Sums the row header and every column except the last. If the total is below the
				// client width minus the scroll bar, one column takes the difference: column 2 for
				// All and the summary views, column 1 for area views. Example: gridWidth 680,
				// header 40, three counted columns of 100 give 340, so the chosen column is set to
				// 340.
				int gridCols = gridResults.TableStyles[renderTable].GridColumnStyles.Count;
				int gridWidth = gridResults.ClientSize.Width - SystemInformation.VerticalScrollBarWidth - 4;
				int colWidthTotal = gridResults.TableStyles[renderTable].RowHeaderWidth;
				int col = 0;
				for (col = 0; col < (gridCols - 1); col++) 
				{
					colWidthTotal += gridResults.TableStyles[renderTable].GridColumnStyles[col].Width;
				}

				if (colWidthTotal < gridWidth) 
				{
					if (renderTable == "All") 
					{
						gridResults.TableStyles[renderTable].GridColumnStyles[2].Width = gridWidth - colWidthTotal;
					} 
					else if (renderTable == "Added" || renderTable == "Deleted" || renderTable == "Unchanged" || renderTable == "Changed") 
					{
						gridResults.TableStyles[renderTable].GridColumnStyles[2].Width = gridWidth - colWidthTotal;
					} 
					else 
					{
						gridResults.TableStyles[renderTable].GridColumnStyles[1].Width = gridWidth - colWidthTotal;
					}
				}
				
				// Clears any description left over from the previous view.
				txtDesc.Text = "";
			}
		}

		private void gridResults_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (renderTable == null || renderTable == "") 
			{
				return;
			}

			// We've tableStyles in the datagrid - we can index these with renderTable as a string. this will achieve
			// our table style output.
			// Get the cell position / column / row
			DataGrid.HitTestInfo  hitInfo = gridResults.HitTest(e.X, e.Y);
			// The cell the user clicked; it is restored at the end because the lookups below move
			// the current cell.
			DataGridCell ogc = new DataGridCell(hitInfo.Row, hitInfo.Column);

			// Before we do anything, make sure the user has something of value showing..
			DataGridTableStyle dataGridTableStyle = gridResults.TableStyles[renderTable];
			if (dataGridTableStyle == null) 
			{
				return;
			}

			// This gets more involved. Although we can index the datagridstyles with mapping names, this isn't
			// the same as the names of the tables within the database.

			// Check to see what the differ stat is.
			string currentDiffType = null;
			// All and Changed rows can come from any area, so the area name is read from column 1.
			// That column is made the current cell and the text selected in its edit TextBox is
			// taken.
			if (dataGridTableStyle.MappingName == "All" || dataGridTableStyle.MappingName == "Changed") 
			{
				// This is one of our variable named tables
				DataGridCell xc = new DataGridCell(hitInfo.Row, 1);
				gridResults.CurrentCell = xc;

				// Typecast to really find out what we need to do with this row
				DataGridTextBoxColumn keyCell = (DataGridTextBoxColumn)dataGridTableStyle.GridColumnStyles[gridResults.CurrentCell.ColumnNumber];
				if (keyCell == null) 
				{
					// If we can't figure it out - reset the cell and return..
					gridResults.CurrentCell = ogc;
					return;
				}

				currentDiffType = keyCell.TextBox.SelectedText;
				gridResults.CurrentCell = ogc;
			}
			else
			{
				// This is coming from a known table name.. hurrah
				currentDiffType = renderTable;
			}
			
			// Get the key value from the row we've selected so we can look up
			// the description in the details table - yeah.

			// Get a variable with the key value cell itself - the first cell.
			DataGridCell gc = new DataGridCell(hitInfo.Row, 0);
			// Column 0 holds the item id, read the same way as the area name.
			gridResults.CurrentCell = gc;
			DataGridTextBoxColumn keyField = (DataGridTextBoxColumn)dataGridTableStyle.GridColumnStyles[gridResults.CurrentCell.ColumnNumber];
			if (keyField == null) 
			{
				return;
			}

			// Set our string with the key value
			string currentDiffKey = keyField.TextBox.SelectedText;
			if (engine == null) 
			{
				// Hey - we didn't even bother generating the data yet.
				return;
			}
			// A null set, a set without Items or an unknown id each end the handler with no change
			// to the description.
			DiffSet dSet = (DiffSet)engine.Sets[currentDiffType];
			if (dSet == null) 
			{
				// Well, we can't find the requested diff set.
				return;
			}
			if (dSet.Items == null) 
			{
				// Well, the requested diff set has no items.
				return;
			}

			// Now that we're here, lets get the diff item going.
			
			DiffItem dItem = (DiffItem)dSet.Items[currentDiffKey];
			if (dItem == null) 
			{
				// Well, we don't have any diff item for this key..
				return;
			}

			// Cleared first, so a click outside the category columns shows no earlier row's description.
			txtDesc.Text = "";
			// All and Changed carry one more leading column, so their offsets are shifted down by
			// one. Example: in All, clicking grid column 4 gives 4 - 1 = 3, which is Functional.
			int columnOffset = 0;
			if (renderTable == "All" || renderTable == "Changed") 
			{
				columnOffset = 1;
			}
			// Covers All and every area view; in an area view columnOffset is 0, so column 3 is
			// Functional, 5 Informational, 7 Organizational and 9 Deployment.
			if (renderTable == "All" || (renderTable != "Changed" && renderTable != "Unchanged" && renderTable != "Added" && renderTable != "Deleted" ))
			{
				switch(hitInfo.Column - columnOffset)
				{
					case 3:	// Functional
						txtDesc.Text = dItem.Functional.Description;
						break;
					case 5: // Informational
						txtDesc.Text = dItem.Informational.Description;
						break;
					case 7: // Organizational
						txtDesc.Text = dItem.Organizational.Description;
						break;
					case 9: // Deployment
						txtDesc.Text = dItem.Deployment.Description;
						break;
				}
			}
			else if (renderTable == "Changed")
			{
				// In Changed the categories sit next to each other: column 3 gives 3 - 1 = 2,
				// which is Functional.
				switch(hitInfo.Column - columnOffset)
				{
					case 2:	// Functional
						txtDesc.Text = dItem.Functional.Description;
						break;
					case 3: // Informational
						txtDesc.Text = dItem.Informational.Description;
						break;
					case 4: // Organizational
						txtDesc.Text = dItem.Organizational.Description;
						break;
					case 5: // Deployment
						txtDesc.Text = dItem.Deployment.Description;
						break;
				}
			}

			// Reset our current cell	
			gridResults.CurrentCell = ogc;
			// Added, Deleted and Unchanged match neither branch; an empty description box then
			// shows the placeholder text.
			if (txtDesc.Text.Length < 1) 
			{
				txtDesc.Text = "No description";
			}
		}

		/// <summary>
		/// Prompts only the first time; after that, Save writes to the stored name. Errors from
		/// serializing or writing are shown in a message box.
		/// </summary>
		private void fileSaveMenuItem_Click(object sender, System.EventArgs e)
		{
			// Ask for a file name if we don't have one yet..
			if (diffResultsFileName == null) 
			{
				SaveFileDialog saveFile = new SaveFileDialog();
				saveFile.AddExtension = true;
				saveFile.Filter = "Diff results (*.xml)|*.xml";
				if (saveFile.ShowDialog() == DialogResult.OK)
				{
					diffResultsFileName = saveFile.FileName;
				}
				else
				{
					return;
				}
			}
			
			try 
			{
				XmlDocument diffXml = engine.ToXml();
				diffXml.Save(diffResultsFileName);
			}
			catch(Exception ex) 
			{
				MessageBox.Show("The diff results could not be saved to " + diffResultsFileName + ": " + ex.Message);
			}
		}

		/// <summary>
		/// Always prompts and replaces the stored name, so later Save calls write to the new file.
		/// </summary>
		private void fileSaveAsMenuItem_Click(object sender, System.EventArgs e)
		{
			SaveFileDialog saveFile = new SaveFileDialog();
			saveFile.AddExtension = true;
			saveFile.Filter = "Diff results (*.xml)|*.xml";
			if (saveFile.ShowDialog() == DialogResult.OK)
			{
				diffResultsFileName = saveFile.FileName;
			}
			else
			{
				return;
			}

			try 
			{
				XmlDocument diffXml = engine.ToXml();
				diffXml.Save(diffResultsFileName);
			}
			catch(Exception ex) 
			{
				MessageBox.Show("The diff results could not be saved to " + diffResultsFileName + ": " + ex.Message);
			}
		}

		/// <summary>
		/// Replaces the in-memory locks with the lock flags currently held in the result table and
		/// writes them to the chosen file.
		/// </summary>
		private void fileLockingExport_Click(object sender, System.EventArgs e)
		{
			// Ok, it looks like the User wants to save off a lockfile.

			// Prompt for a filename
			SaveFileDialog saveDiff = new SaveFileDialog();
			saveDiff.AddExtension = true;
			saveDiff.Filter = "Lock file (*.xml)|*.xml";
			string fileName = null;
			if (saveDiff.ShowDialog() == DialogResult.OK)
			{
				fileName = saveDiff.FileName;
			}
			else
			{
				return;
			}

			// Make sure we have a wait cursor
			Cursor.Current = Cursors.WaitCursor;
			statusBar.Text = "Saving lockfile: " + fileName;

			// Next step, traverse the current dataview, create lockitems from values as we go.
			locks.Items.Clear();
			// Reads the whole table by its current name, not the filtered view, so every row is
			// exported whichever node is shown.
			foreach (DataRow row in dataSetResults.Tables[renderTable].Rows) 
			{
				if (row != null) 
				{
					LockItem l = new LockItem();
					l.ID = (string)row["id"];
					l.Area = (string)row["area"];
					Object name = row["name"];
					if (name == null) 
					{
						l.DisplayName = "";
					}
					else
					{
						l.DisplayName = name.ToString();
					}
					l.FunctionalLocked = (bool)row["funcLock"];
					l.InformationalLocked = (bool)row["infoLock"];
					l.OrganizationalLocked = (bool)row["orgLock"];
					l.DeploymentLocked = (bool)row["depLock"];
					// Entries are keyed by item id, the same key DataSetFromEngine uses for its
					// lookups.
					locks.Items.Add(l.ID, l);
				}
			}

			// Finally, save this file off to a disk... no fancy logic needed here.
			locks.SaveToXmlFile(fileName);

			// Make sure our cursor is where it should be..
			Cursor.Current = Cursors.Arrow;
			statusBar.Text = "Done";
		}

		/// <summary>
		/// Replaces the in-memory locks with those read from a file and copies their flags onto
		/// table rows with the same id.
		/// </summary>
		private void fileLockingImport_Click(object sender, System.EventArgs e)
		{
			// We need to reset our current locks 
			// traverse the current dataview
			// key off of the ID, and load the lock state values into the dataset

			// Prompt for a filename
			string fileName = null;
			OpenFileDialog openLockFile = new OpenFileDialog();
			if (openLockFile.ShowDialog() == DialogResult.OK)
			{
				fileName = openLockFile.FileName;
				locks = new LockCollection();
			}
			else
			{
				return;
			}

			// The collection is created only after a file is chosen, so cancelling leaves the
			// previous locks as they were.
			locks.PopulateFromFile(fileName);

			if (locks == null) 
			{
				locks = new LockCollection();
				return;
			}

			// For each lock in our lock collection, update the identifier with the proper lock bits
			foreach (DataRow row in dataSetResults.Tables[renderTable].Rows) 
			{
				foreach (string key in locks.Items.Keys) 
				{
					LockItem l = (LockItem)locks.Items[key];
					if (l != null)
					{
						if (row["id"].ToString() == l.ID) 
						{
							row["funcLock"] = l.FunctionalLocked;
							row["infoLock"] = l.InformationalLocked;
							row["orgLock"] = l.OrganizationalLocked;
							row["depLock"] = l.DeploymentLocked;
						}
					}
				}
			}
		}
		#endregion

		#region Validation functions
		/// <summary>
		/// Registering a handler makes schema problems arrive here as events instead of exceptions;
		/// this handler takes no action.
		/// </summary>
		private static void SchemaError(Object sender, ValidationEventArgs args)
		{
		}

		/// <summary>
		/// Attached to both validating readers; validation errors come here during Read and are
		/// collected, and reading continues to the end of the file.
		/// </summary>
		private static void ValidationError(Object sender, ValidationEventArgs args)
		{
			errMsg.AppendFormat("Validation Error: {0}\n", args.Message);
			validationStatus = false;
		}
		#endregion
	}
}
