/*
 * Shows a borderless, topmost pop-up of 32 fixed colour swatches in rows of eight, plus a More
 * button that opens the standard colour dialog, and reports the picked colour through ItemClick.
 * Initialize must run before the first Show to build the buttons and size the form. Picking a
 * colour, losing focus or a user close only hides the form, so one instance can be shown again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Pelmemex.VelnoRia
{
	public class ColorPaletteItemClickEventArgs : EventArgs
	{
		public Color SelectedColor;

		public ColorPaletteItemClickEventArgs(Color color)
		{
			SelectedColor = color;
		}
	}

	public delegate void ColorPaletteItemClickEventHandler(object sender, ColorPaletteItemClickEventArgs e);

	/// <summary>
	/// Borderless pop-up with a grid of colour swatches and a "More..." button for the system
	/// colour dialog. A click raises ItemClick with the colour and closes the pop-up.
	/// </summary>
	public class ColorPaletteDialog : Form
	{
		private static readonly Color[] paletteColors =
		{
			Color.Black, Color.DimGray, Color.Gray, Color.Silver, Color.Gainsboro, Color.White, Color.Brown, Color.Maroon,
			Color.Red, Color.OrangeRed, Color.Orange, Color.Gold, Color.Yellow, Color.YellowGreen, Color.Lime, Color.Green,
			Color.DarkGreen, Color.Teal, Color.Cyan, Color.DeepSkyBlue, Color.Blue, Color.Navy, Color.Indigo, Color.Purple,
			Color.Magenta, Color.HotPink, Color.Pink, Color.Salmon, Color.Khaki, Color.LightGreen, Color.LightBlue, Color.Lavender
		};
		private const int SwatchSize = 18;
		private const int Columns = 8;

		public event ColorPaletteItemClickEventHandler ItemClick;

		public ColorPaletteDialog()
		{
			FormBorderStyle = FormBorderStyle.FixedToolWindow;
			ControlBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			TopMost = true;
		}

		/// <summary>
		/// Builds the swatch buttons.
		/// </summary>
		public void Initialize()
		{
			// Clearing first lets Initialize run again without adding a second set of buttons.
			Controls.Clear();
			for (int i = 0; i < paletteColors.Length; i++)
			{
				Button swatch = new Button();
				swatch.FlatStyle = FlatStyle.Flat;
				swatch.BackColor = paletteColors[i];
				swatch.Tag = paletteColors[i];
				// Swatch i sits at column i % 8 and row i / 8 inside a 2-pixel margin; e.g. i = 10
				// lands at (2+36, 2+18) = (38, 20).
				swatch.SetBounds(2 + (i % Columns) * SwatchSize, 2 + (i / Columns) * SwatchSize, SwatchSize, SwatchSize);
				swatch.Click += new EventHandler(swatch_Click);
				Controls.Add(swatch);
			}
			// Ceiling division: 32 colours in 8 columns give 4 rows, so the button starts at y = 4
			// + 72 = 76.
			int rows = (paletteColors.Length + Columns - 1) / Columns;
			Button more = new Button();
			more.Text = "More...";
			more.SetBounds(2, 4 + rows * SwatchSize, Columns * SwatchSize, 23);
			more.Click += new EventHandler(more_Click);
			Controls.Add(more);
			// The width is the 144-pixel grid plus 2 pixels on each side; the height ends 2 pixels
			// below the button.
			ClientSize = new Size(4 + Columns * SwatchSize, more.Bottom + 2);
		}

		/// <summary>
		/// Shows the palette with its top-left corner at the given screen point.
		/// </summary>
		public void Show(int x, int y)
		{
			Location = new Point(x, y);
			Show();
			Activate();
		}

		/// <summary>
		/// Activating any other window deactivates the pop-up and so hides it.
		/// </summary>
		protected override void OnDeactivate(EventArgs e)
		{
			base.OnDeactivate(e);
			Hide();
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// The owner reuses the pop-up, so closing only hides it.
			if (e.CloseReason == CloseReason.UserClosing)
			{
				e.Cancel = true;
				Hide();
			}
			base.OnFormClosing(e);
		}

		private void swatch_Click(object sender, EventArgs e)
		{
			Pick((Color)((Control)sender).Tag);
		}

		private void more_Click(object sender, EventArgs e)
		{
			// The pop-up is hidden first; cancelling the colour dialog leaves it hidden and raises
			// no event.
			Hide();
			using (ColorDialog dlg = new ColorDialog())
			{
				dlg.FullOpen = true;
				if (dlg.ShowDialog() == DialogResult.OK)
					Pick(dlg.Color);
			}
		}

		private void Pick(Color color)
		{
			// Hides before raising ItemClick, so handlers see the pop-up already gone; with no
			// subscriber the pick is dropped.
			Hide();
			if (ItemClick != null)
				ItemClick(this, new ColorPaletteItemClickEventArgs(color));
		}
	}
}
