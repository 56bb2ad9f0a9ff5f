/*
 * Holds the data of one matrix cell: a numeric value with an optional label, a shape, an optional
 * list of colors, flags, three free tag objects, a location and a list of tooltip strings. It does
 * no drawing itself; the cell UI class reads the colors, the invalid flag and the tooltips when it
 * paints the cell or fills a tooltip.
 */
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;



namespace Pelmemex.VelnoRia.MatrixUI
{
	public class MatrixCell
	{
		public enum TagNumber
		{
			Tag1,
			Tag2,
			Tag3
		}
		protected float cellvalue;
		protected string cellvaluelabel;
		protected CellShape shape;
		protected bool useSpecifiedColors;
		protected List<Color> specifiedColors = new List<Color>();
		protected bool showCross;
		protected bool invalidOverride;
		protected object tag;
		protected object tag2;
		protected object tag3;
		protected int selectionborder;

		protected Point ptLocation = new Point(-1,-1);
		protected string label = "";
		protected string name = "";

		protected ArrayList arToolTips = new ArrayList();
		
		public MatrixCell()
		{
			
		}
		/// <summary>
		/// Returns the text of the first tag when one is set, otherwise the name, which starts as
		/// an empty string.
		/// </summary>
		public override string ToString()
		{
			if(tag != null)
			{
				return tag.ToString();
			}
			return Name;
		}
		public float Value
		{
			get{return cellvalue;}
			set{cellvalue = value;}
		}
		public string ValueLabel
		{
			get{return cellvaluelabel;}
			set{cellvaluelabel = value;}
		}
		public CellShape Shape
		{
			get{return shape;}
			set{shape = value;}
		}
		public bool UseSpecifiedColors
		{
			get{return useSpecifiedColors;}
			set{useSpecifiedColors = value;}
		}
		/// <summary>
		/// There is only a getter, so callers change the colors by editing this same list; drawing
		/// reads it only when UseSpecifiedColors is true.
		/// </summary>
		public List<Color> SpecifiedColors
		{
			get{return specifiedColors;}
		}
		public bool ShowCross
		{
			get { return showCross; }
			set { showCross = value; }
		}
		/// <summary>
		/// When true, the single-color drawing path paints the cell black instead of its UI color;
		/// the multi-color path does not read it.
		/// </summary>
		public bool InvalidOverride
		{
			get{ return invalidOverride; }
			set { invalidOverride = value; }
		}
		public object Tag
		{
			get { return tag; }
			set { tag = value; }
		}
		public object Tag2
		{
			get { return tag2; }
			set { tag2 = value; }
		}
		public Point Location
		{
			get { return ptLocation; }
			set { ptLocation = value; }
		}
		public object Tag3
		{
			get { return tag3; }
			set { tag3 = value; }
		}
		public int SelectionBorder
		{
			get{return selectionborder;}
			set{selectionborder = value;}
		}
		public string Label
		{
			get { return label; }
			set { label = value; }
		}
		public string Name
		{
			get { return name; }
			set { name = value; }
		}
		/// <summary>
		/// Entries are cast back to string when a tooltip is filled, so anything added here
		/// directly must be a string, as AddTooltip guarantees.
		/// </summary>
		public ArrayList ToolTips
		{
			get { return arToolTips; }
		}
		public void AddTooltip(string str)
		{
			arToolTips.Add(str);
		}
	}
}
