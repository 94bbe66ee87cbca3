using System.Windows.Forms;
using System.Drawing;

namespace MpDiff
{
	public class DataGridDiffStatusColumn : DataGridTextBoxColumn
	{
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
			Size sz = new Size(75, 16);
			return (sz);
		}
		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int row)
		{
			Brush BackBrush = new SolidBrush(System.Drawing.Color.White);
			Brush ForeBrush = new SolidBrush(System.Drawing.Color.Black);

			string s = (string)GetColumnValueAtRow(source, row);
			if (s == null) return;
			switch(s)
			{
				case "Changed":
					BackBrush = new SolidBrush(Color.FromArgb(255, 255, 192));
					ForeBrush = new SolidBrush(Color.FromArgb(90, 90, 0));
					break;
				case "Added":
					BackBrush = new SolidBrush(Color.FromArgb(192, 255, 192));
					ForeBrush = new SolidBrush(Color.FromArgb(48, 90, 0));
					break;
				case "Deleted":
					BackBrush = new SolidBrush(Color.FromArgb(255, 153, 153));
					ForeBrush = new SolidBrush(Color.FromArgb(144, 0, 48));
					break;
			}
			g.FillRectangle(BackBrush, bounds.X, bounds.Y, bounds.Width, bounds.Height);
			Font dgfont = new Font(FontFamily.GenericSansSerif, 8.25f);
			g.DrawString(s, dgfont, ForeBrush, (float)bounds.X, (float)bounds.Y);
		}
		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int row, bool alignToRight)
		{
			Brush BackBrush = new SolidBrush(System.Drawing.Color.White);
			Brush ForeBrush = new SolidBrush(System.Drawing.Color.Black);

			string s = (string)GetColumnValueAtRow(source, row);
			if (s == null) return;
			switch(s)
			{
				case "Changed":
					BackBrush = new System.Drawing.SolidBrush(Color.FromArgb(255, 255, 192));
					ForeBrush = new System.Drawing.SolidBrush(Color.FromArgb(90, 90, 0));
					break;
				case "Added":
					BackBrush = new SolidBrush(Color.FromArgb(192, 255, 192));
					ForeBrush = new SolidBrush(Color.FromArgb(48, 90, 0));
					break;
				case "Deleted":
					BackBrush = new SolidBrush(Color.FromArgb(255, 153, 153));
					ForeBrush = new SolidBrush(Color.FromArgb(144, 0, 48));
					break;
			}
			g.FillRectangle(BackBrush, bounds.X, bounds.Y, bounds.Width, bounds.Height);
			Font dgfont = new Font(FontFamily.GenericSansSerif, 8.25f);
			g.DrawString(s, dgfont, ForeBrush, (float)bounds.X, (float)bounds.Y);
		}
		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int row, Brush backBrush, Brush foreBrush, bool alignToRight)
		{
			string s = (string)GetColumnValueAtRow(source, row);
			if (s == null) return;
			switch(s)
			{
				case "Changed":
					backBrush = new SolidBrush(Color.FromArgb(255, 255, 192));
					foreBrush = new SolidBrush(Color.FromArgb(90, 90, 0));
					break;
				case "Added":
					backBrush = new SolidBrush(Color.FromArgb(192, 255, 192));
					foreBrush = new SolidBrush(Color.FromArgb(48, 90, 0));
					break;
				case "Deleted":
					backBrush = new SolidBrush(Color.FromArgb(255, 153, 153));
					foreBrush = new SolidBrush(Color.FromArgb(144, 0, 48));
					break;
			}
			g.FillRectangle(backBrush, bounds.X, bounds.Y, bounds.Width, bounds.Height);	    
			Font dgfont = new Font(FontFamily.GenericSansSerif, 8.25f);
			g.DrawString(s, dgfont, foreBrush, (float)bounds.X, (float)bounds.Y);
		}
	}
}
