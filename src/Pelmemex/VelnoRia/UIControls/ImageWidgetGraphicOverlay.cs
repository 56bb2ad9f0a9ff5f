/*
 * Holds one shape drawn over an image, together with its position, colours, selection state, grid
 * row and column, tags and tooltip lines. The shape is a cross, an ellipse, an outline or filled
 * rectangle, or a set of polygons. Draw first recomputes the hit rectangle from location and size
 * and skips the shape when it lies outside an enlarged clip. Otherwise it strokes the shape with
 * the normal or selected colour and clears the invalidated flag. The IImageOverlayMoveable methods
 * let a host move the overlay and find the area to repaint; InvalidateRect reads the hit
 * rectangle, so it reflects the geometry of the last Draw that got past the clip check.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Pelmemex.VelnoRia.UIControls
{
	public class ImageWidgetGraphicOverlay : IImageOverlayMoveable
	{
		#region Members
		protected ArrayList arToolTips = new ArrayList();
		string name = "";
		int index = -1;

		Point ptLocation = new Point(0,0);
		Size szSize = new Size(0,0);

		Color color = Color.Black;
		Color color2 = Color.Black;
		/// <summary>
		/// Packed ARGB value that is fully opaque with only the green channel set; Draw uses it for
		/// the pen instead of color when the overlay is selected and selection is to be shown.
		/// </summary>
		Color selectedcolor = Color.FromArgb(unchecked(((int)(((byte)(255)))<<24)|((int)(((byte)(0)))<<16)|((int)(((byte)(255)))<<8)|((int)(((byte)(0))))));
		int column = -1;
		int row = -1;

		/// <summary>
		/// When the type is Polygons, Draw casts each element to Point[] and draws it as one closed
		/// polygon.
		/// </summary>
		ArrayList polygons;

		public enum GraphicType
		{
			Cross,
			Ellipse,
			Rectangle,
			FilledRectangle,
			Polygons,
		}
		GraphicType type;
		bool bMovable;
		bool bSelectable;

		float lineWidth = 1.0f;

		/// <summary>
		/// Set by the IsSelected setter and by InvalidateObject, and cleared at the end of a Draw
		/// that actually paints; a Draw that returns early at the clip check leaves it as it was.
		/// </summary>
		bool invalidated = false;
		bool isselected = false;
		/// <summary>
		/// Only Draw assigns this; until the first Draw it is the empty rectangle at the origin.
		/// </summary>
		Rectangle hitRect = new Rectangle();
		#endregion
		#region CTors
		public ImageWidgetGraphicOverlay()
			:this("")
		{
		}
		public ImageWidgetGraphicOverlay(String name)
		{
			this.name = name;
		}
		#endregion
		#region Properties
		public ArrayList OveralyPolygons
		{
			set
			{
				polygons = value;	
			}
			get
			{
				return polygons;
			}
		}
		#endregion
		/// <summary>
		/// Appends grid coordinates only when both are set, e.g. name "Spot", row 2, column 3 gives
		/// "Spot R2 C3"; a default -1 in either leaves just the name.
		/// </summary>
		public override string ToString()
		{
			if(row >= 0 && column >= 0)
				return (name + " R"+  row + " C" + column);
			else
				return name;
		}
		#region GraphicInformation
		public GraphicType OverlayType
		{
			set 
			{
				type = value;
			}
			get 
			{
				return type;
			}
		}
		public bool Movable
		{
			set
			{
				bMovable = value;
			}
			get
			{
				return bMovable;
			}
		}
		public bool Selectable
		{
			set
			{
				bSelectable = value;
			}
			get
			{
				return bSelectable;
			}
		}
		/// <summary>
		/// Selectable is checked first, so an overlay that is both selectable and movable shows the
		/// cross cursor.
		/// </summary>
		public Cursor GetCursor()
		{
			if(Selectable)
				return Cursors.Cross;
			else if (Movable)
				return Cursors.Hand;
			return Cursors.Arrow;
		}
		public String Name
		{
			set 
			{
				name = value;
			}
			get 
			{
				return name;
			}
		}
		public int Index 
		{
			set 
			{
				index = value;
			}
			get 
			{
				return index;
			}
		}
		public Point OverlayLocation
		{
			set 
			{
				ptLocation = value;
			}
			get 
			{
				return ptLocation;
			}
		}
		public Size OverlaySize
		{
			set 
			{
				szSize = value;
			}
			get 
			{
				return szSize;
			}
		}
		public Color OverlayColor
		{
			set 
			{
				color = value;
			}
			get
			{
				return color;
			}
		}
		public Color OverlayColor2
		{
			set 
			{
				color2 = value;
			}
			get
			{
				return color2;
			}
		}
		public Color SelectedColor
		{
			set 
			{
				selectedcolor = value;
			}
			get
			{
				return selectedcolor;
			}
		}
		public Boolean IsInvalidated
		{
			set 
			{
				invalidated = value;
			}
			get 
			{
				return invalidated;
			}
		}
		/// <summary>
		/// Setting this, even to the value it already has, also marks the overlay invalidated.
		/// </summary>
		public Boolean IsSelected
		{
			set 
			{
				isselected = value;
				invalidated = true;
			}
			get
			{
				return isselected;
			}
		}
		public Rectangle HitRect
		{
			get
			{
				return hitRect;
			}
		}
		public int Column
		{
			get
			{
				return column;
			}
			set
			{
				column = value;
			}
		}
		public int Row
		{
			get
			{
				return row;
			}
			set
			{
				row = value;
			}
		}
		object tag = null;
		public object Tag
		{
			get
			{
				return tag;
			}
			set
			{
				tag = value;
			}
		}
		object tag2 = null;
		public object Tag2
		{
			get
			{
				return tag2;
			}
			set
			{
				tag2 = value;
			}
		}
		public float OverlayLineWidth
		{
			set 
			{
				lineWidth = value;
			}
			get
			{
				return lineWidth;
			}
		}
		#endregion
		#region Tooltips
		public ArrayList ToolTips
		{
			get
			{
				return arToolTips;
			}
		}

		public void AddTooltip(String str)
		{
			arToolTips.Add(str);
		}
		/// <summary>
		/// Appends every stored tooltip line, in insertion order, to the form's list box without
		/// clearing what is already there; each entry is cast to string.
		/// </summary>
		public void PopulateTooltipControl(TooltipForm form)
		{
			for (int i=0; i<this.ToolTips.Count; i++)
			{
				string	toolTipText = (string)ToolTips[i];
				form.TipListBox.Items.Add(toolTipText);
			}
		}


		#endregion

		#region Drawing
		/// <summary>
		/// Cross and Ellipse treat OverlayLocation as the centre, the other types as the top-left
		/// corner: location (100,50) and size (10,20) give a cross hit rectangle of (95,40,10,20)
		/// but a rectangle one of (100,50,10,20).
		/// </summary>
		public void Draw(Graphics gc, Rectangle Clip, bool showSelection)
		{
			switch(type)
			{
					case GraphicType.Cross :
					{
						hitRect = new Rectangle(ptLocation.X - szSize.Width/2, ptLocation.Y - szSize.Height/2, szSize.Width, szSize.Height);
					}
					break;
					case GraphicType.Ellipse :
					{
						hitRect = new Rectangle(ptLocation.X - szSize.Width/2, ptLocation.Y - szSize.Height/2, szSize.Width, szSize.Height);
					}
					break;
					case GraphicType.Rectangle :
					{
						hitRect = new Rectangle(ptLocation, szSize);
					}
					break;
					case GraphicType.FilledRectangle :
					{
						hitRect = new Rectangle(ptLocation, szSize);
					}
					break;
					case GraphicType.Polygons :
					{
						hitRect = new Rectangle(ptLocation, szSize);
					}
					break;
			}
			// Clip is a copy, so growing it by the overlay's own width and height on each side
			// leaves the caller's rectangle unchanged; the shape is drawn only when it fits wholly
			// inside this enlarged area, so one straddling the clip edge still paints.
			Clip.Inflate(hitRect.Width, hitRect.Height);
			if(Clip.Contains(hitRect) == false)
				return;
			// The selected colour is used only when the overlay is selected and the caller asks
			// for selection to be shown.
			Pen p = null;
			if(isselected && showSelection == true)
				p = new Pen(selectedcolor, lineWidth);
			else
				p = new Pen(color, lineWidth);
			switch(type)
			{
					case GraphicType.Cross :
					{
						// Draws a vertical then a horizontal stroke through the centre of the hit
						// rectangle; for (95,40,10,20) they run at x=100 from y=40 to 60 and at
						// y=50 from x=95 to 105.
						gc.DrawLine(p, hitRect.Left + hitRect.Width/2, hitRect.Top , hitRect.Left + hitRect.Width/2, hitRect.Bottom); 
						gc.DrawLine(p, hitRect.Left, hitRect.Top + hitRect.Height/2, hitRect.Right, hitRect.Top + hitRect.Height/2); 
					}
					break;
					case GraphicType.Ellipse :
					{
						gc.DrawEllipse(p,  hitRect);
					}
					break;
					case GraphicType.Rectangle :
					{
						// Shifting by half a pixel and shrinking by one keeps a one-pixel outline
						// inside the location/size box instead of spilling past its right and
						// bottom edges.
						gc.DrawRectangle(p, ptLocation.X + 0.5f, ptLocation.Y + 0.5f, szSize.Width - 1, szSize.Height - 1);
					}
					break;
					case GraphicType.FilledRectangle :
					{
						// The fill uses the second colour, and the outline drawn over it uses the
						// pen.
						SolidBrush brush = new SolidBrush(color2);
						gc.FillRectangle(brush, ptLocation.X + 0.5f, ptLocation.Y + 0.5f, szSize.Width - 1, szSize.Height - 1);
						gc.DrawRectangle(p, ptLocation.X + 0.5f, ptLocation.Y + 0.5f, szSize.Width - 1, szSize.Height - 1);
						brush.Dispose();
					}
					break;
					case GraphicType.Polygons :
					{
						for(int i = 0; i < polygons.Count; i++ )
						{
							Point[] points = (Point[])polygons[i];
							gc.DrawPolygon(p, points);
						}
					}
					break;
			}
			p.Dispose();
			invalidated = false;
		}
		#endregion
		#region IImageOverlayMoveable impl
		public Point Location()
		{
			return ptLocation;
		}
		public Boolean IsMovable()
		{
			return bMovable;
		}
		/// <summary>
		/// Overwrites the stored point without flagging invalidation; the hit rectangle follows
		/// only on the next Draw. The coordinates mean the centre for Cross and Ellipse and the
		/// top-left corner otherwise.
		/// </summary>
		public void Move(int X, int Y)
		{
			ptLocation.X = X;
			ptLocation.Y = Y;
		}
		/// <summary>
		/// Builds a rectangle offset by half its own size: size (10,20) gives (5,10,10,20).
		/// </summary>
		public Rectangle Size()
		{
			return new Rectangle(szSize.Width/2, szSize.Height/2, szSize.Width, szSize.Height);
		}
		/// <summary>
		/// Grows the hit rectangle from the last Draw by five pixels on every side, e.g.
		/// (95,40,10,20) becomes (90,35,20,30).
		/// </summary>
		public Rectangle InvalidateRect()
		{
			Rectangle ret = hitRect;
			ret.Inflate(5,5);
			return ret;
		}
		public void InvalidateObject()
		{
			IsInvalidated = true;
		}
		public object GetObject()
		{
			return this;
		}
		#endregion
	}
}
