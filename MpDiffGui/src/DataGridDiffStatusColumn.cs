/*
 * Paints a read-only DataGrid column whose cells show a diff status string, with colors picked by
 * whether the value is "Changed", "Added" or "Deleted". Each Paint overload reads the row's value
 * through the CurrencyManager, paints nothing when it is null, fills the whole cell and draws the
 * text at its top-left corner. Edit and Abort do nothing, and Commit returns true without writing
 * to the source, so cell edits have no effect.
 */
using System.Windows.Forms;
using System.Drawing;

namespace MpDiff
{
	public class DataGridDiffStatusColumn : DataGridTextBoxColumn
	{
		// Made once and shared by every paint, so painting allocates no brush or font.
		private static Brush changedBackBrush = new SolidBrush(Color.FromArgb(255, 255, 192));
		private static Brush changedForeBrush = new SolidBrush(Color.FromArgb(90, 90, 0));
		private static Brush addedBackBrush = new SolidBrush(Color.FromArgb(192, 255, 192));
		private static Brush addedForeBrush = new SolidBrush(Color.FromArgb(48, 90, 0));
		private static Brush deletedBackBrush = new SolidBrush(Color.FromArgb(255, 153, 153));
		private static Brush deletedForeBrush = new SolidBrush(Color.FromArgb(144, 0, 48));
		/// <summary>
		/// This font is used for every cell, whatever font the grid itself has.
		/// </summary>
		private static Font dgfont = new Font(FontFamily.GenericSansSerif, 8.25f);

		public DataGridDiffStatusColumn() 
		{
		}
		protected override void Abort(int rowNum)
		{
		}
		protected override bool Commit(CurrencyManager dataSource, int rowNum)
		{
			return true;
		}
		protected override void Edit(CurrencyManager Source, int Rownum, Rectangle Bounds, bool ReadOnly, string InstantText, bool CellIsVisible)
		{
		}
		/// <summary>
		/// The heights and the 75 by 16 size are fixed and ignore the value and the font.
		/// </summary>
		protected override int GetMinimumHeight()
		{
			return 16;
		}
		protected override int GetPreferredHeight(Graphics g, object value)
		{
			return 16;
		}
		protected override Size GetPreferredSize(Graphics g, object value)
		{
			return new Size(75, 16);
		}
		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int row)
		{
			Brush BackBrush = Brushes.White;
			Brush ForeBrush = Brushes.Black;

			// Column values must be strings or null, because any other type, such as DBNull, makes
			// this cast throw.
			string s = (string)GetColumnValueAtRow(source, row);
			// A null value leaves the cell unpainted, not even filled with white.
			if (s == null) return;
			// The match is exact and case-sensitive, so a value like "added" keeps the white and
			// black defaults.
			switch(s)
			{
				case "Changed":
					BackBrush = changedBackBrush;
					ForeBrush = changedForeBrush;
					break;
				case "Added":
					BackBrush = addedBackBrush;
					ForeBrush = addedForeBrush;
					break;
				case "Deleted":
					BackBrush = deletedBackBrush;
					ForeBrush = deletedForeBrush;
					break;
			}
			g.FillRectangle(BackBrush, bounds.X, bounds.Y, bounds.Width, bounds.Height);
			g.DrawString(s, dgfont, ForeBrush, bounds.X, bounds.Y);
		}
		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int row, bool alignToRight)
		{
			Brush BackBrush = Brushes.White;
			Brush ForeBrush = Brushes.Black;

			string s = (string)GetColumnValueAtRow(source, row);
			if (s == null) return;
			switch(s)
			{
				case "Changed":
					BackBrush = changedBackBrush;
					ForeBrush = changedForeBrush;
					break;
				case "Added":
					BackBrush = addedBackBrush;
					ForeBrush = addedForeBrush;
					break;
				case "Deleted":
					BackBrush = deletedBackBrush;
					ForeBrush = deletedForeBrush;
					break;
			}
			g.FillRectangle(BackBrush, bounds.X, bounds.Y, bounds.Width, bounds.Height);
			// The alignToRight argument is ignored, so text always starts at the cell's left edge.
			g.DrawString(s, dgfont, ForeBrush, bounds.X, bounds.Y);
		}
		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int row, Brush backBrush, Brush foreBrush, bool alignToRight)
		{
			string s = (string)GetColumnValueAtRow(source, row);
			if (s == null) return;
			// Only the three known statuses replace the brushes the grid passed in; any other
			// string is painted with the caller's brushes.
			switch(s)
			{
				case "Changed":
					backBrush = changedBackBrush;
					foreBrush = changedForeBrush;
					break;
				case "Added":
					backBrush = addedBackBrush;
					foreBrush = addedForeBrush;
					break;
				case "Deleted":
					backBrush = deletedBackBrush;
					foreBrush = deletedForeBrush;
					break;
			}
			g.FillRectangle(backBrush, bounds.X, bounds.Y, bounds.Width, bounds.Height);	    
			g.DrawString(s, dgfont, foreBrush, bounds.X, bounds.Y);
		}
	}
}
