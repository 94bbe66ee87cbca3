// Stand-in for the portal host's web part classes (Microsoft.SharePoint.WebPartPages), which no
// registry serves: only the members that the MOM 2005 web part and its tool part call.
using System.Web.UI;

namespace Microsoft.SharePoint.WebPartPages
{
	/// <summary>
	/// A part of the tool pane that edits the settings of the pane's selected web part.
	/// </summary>
	public abstract class ToolPart : Control, INamingContainer
	{
		public string Title { get; set; }

		public ToolPane ParentToolPane
		{
			get { return Parent as ToolPane; }
		}

		public virtual void ApplyChanges()
		{
		}

		public virtual void SyncChanges()
		{
		}

		public virtual void CancelChanges()
		{
		}

		protected virtual void RenderToolPart(HtmlTextWriter output)
		{
			RenderChildren(output);
		}

		protected override void Render(HtmlTextWriter output)
		{
			EnsureChildControls();
			RenderToolPart(output);
		}
	}

	/// <summary>
	/// The pane that holds the tool parts of the web part being edited.
	/// </summary>
	public class ToolPane : Control, INamingContainer
	{
		public WebPart SelectedWebPart { get; set; }
	}

	/// <summary>
	/// A web part, which hands its own tool parts to the host.
	/// </summary>
	public abstract class WebPart : Control
	{
		public virtual ToolPart[] GetToolParts()
		{
			return new ToolPart[0];
		}
	}
}
