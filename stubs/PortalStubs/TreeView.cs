// Stand-in for the tree control of Microsoft.Web.UI.WebControls, which no registry serves: it holds
// its nodes and renders them as nested HTML lists.
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Microsoft.Web.UI.WebControls
{
	public class TreeView : WebControl
	{
		private TreeNodeCollection nodes = new TreeNodeCollection();

		public TreeNodeCollection Nodes
		{
			get { return nodes; }
		}

		protected override HtmlTextWriterTag TagKey
		{
			get { return HtmlTextWriterTag.Div; }
		}

		protected override void RenderContents(HtmlTextWriter output)
		{
			nodes.Render(output);
		}
	}

	public class TreeNode
	{
		private TreeNodeCollection nodes = new TreeNodeCollection();

		public string Text { get; set; }

		public bool Checked { get; set; }

		public TreeNodeCollection Nodes
		{
			get { return nodes; }
		}
	}

	public class TreeNodeCollection : CollectionBase
	{
		public TreeNode this[int index]
		{
			get { return (TreeNode)List[index]; }
		}

		public void Add(TreeNode node)
		{
			List.Add(node);
		}

		internal void Render(HtmlTextWriter output)
		{
			if (Count == 0)
			{
				return;
			}
			output.RenderBeginTag(HtmlTextWriterTag.Ul);
			foreach (TreeNode node in this)
			{
				output.RenderBeginTag(HtmlTextWriterTag.Li);
				// The real tree control draws expand and collapse images; this stub writes only
				// each node's text, in nested lists.
				output.WriteEncodedText(node.Text);
				node.Nodes.Render(output);
				output.RenderEndTag();
			}
			output.RenderEndTag();
		}
	}
}
