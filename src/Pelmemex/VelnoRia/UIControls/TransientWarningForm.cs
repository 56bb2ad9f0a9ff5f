using System;
using System.Drawing;
using System.Windows.Forms;

namespace Pelmemex.VelnoRia.UIControls
{
	/// <summary>
	/// Holds the short-lived message banner used by the image widget.
	/// </summary>
	public class TransientWarningForm
	{
		/// <summary>
		/// A label-like control that draws MessageText in MessageColor and can fade itself out.
		/// </summary>
		public class AutoHideTextBox : Control
		{
			private string messageText = string.Empty;
			private Color messageColor = Color.Red;
			private Font messageFont;
			private Timer fadeTimer = new Timer();
			private int alpha = 255;
			private int alphaStep = 255;

			public AutoHideTextBox()
			{
				SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
				messageFont = Font;
				fadeTimer.Interval = 25;
				fadeTimer.Tick += new EventHandler(fadeTimer_Tick);
			}

			public string MessageText
			{
				get { return messageText; }
				set { messageText = value; Invalidate(); }
			}

			public Color MessageColor
			{
				get { return messageColor; }
				set { messageColor = value; Invalidate(); }
			}

			public Font MessageFont
			{
				get { return messageFont; }
				set { messageFont = value; Invalidate(); }
			}

			/// <summary>
			/// Fades the text out over the given number of seconds, then hides the control.
			/// </summary>
			public void FadeAndHide(float seconds)
			{
				int steps = Math.Max(1, (int)(seconds * 1000 / fadeTimer.Interval));
				alphaStep = Math.Max(1, 255 / steps);
				fadeTimer.Start();
			}

			private void fadeTimer_Tick(object sender, EventArgs e)
			{
				alpha -= alphaStep;
				if (alpha <= 0)
				{
					fadeTimer.Stop();
					Visible = false;
					alpha = 255;
				}
				Invalidate();
			}

			protected override void OnVisibleChanged(EventArgs e)
			{
				if (Visible && !fadeTimer.Enabled)
					alpha = 255;
				base.OnVisibleChanged(e);
			}

			protected override void OnPaint(PaintEventArgs e)
			{
				base.OnPaint(e);
				using (Brush brush = new SolidBrush(Color.FromArgb(alpha, messageColor)))
				{
					e.Graphics.DrawString(messageText, messageFont, brush, ClientRectangle);
				}
			}

			protected override void Dispose(bool disposing)
			{
				if (disposing)
					fadeTimer.Dispose();
				base.Dispose(disposing);
			}
		}
	}
}
