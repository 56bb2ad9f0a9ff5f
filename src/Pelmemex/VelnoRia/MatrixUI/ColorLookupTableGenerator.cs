/*
 * Builds a color lookup table for a MatrixGridCtrl from a short ordered list of key colors, and
 * saves or loads its settings as XML. The key colors are kept in ColorArray as SerializableColor
 * items, which turn each Color into text such as NamedColor:Red or ARGBColor:255:10:20:30 so
 * XmlSerializer can store it. GenerateColorLookups copies the key colors, calls GenerateTable to
 * interpolate them into a Hashtable keyed 0 to steps-1 in RGB or HSL, then writes one ColorLookup
 * per value band into the control, plus two slots for data outside the control's valid range. The
 * HSL path ends in the two-color GenerateTable, which walks hue around a wheel that wraps at 0 and
 * 1.
 */
using System;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;

namespace Pelmemex.VelnoRia.MatrixUI
{
	[Serializable]
	public class ColorLookupTableGenerator 
	{
		[XmlIgnore]
		public string FilePath = "";
		private string tablename = "";

		/// <summary>
		/// Wraps a Color for XmlSerializer; the color field is ignored and XmlColor carries its
		/// text form instead.
		/// </summary>
		public class SerializableColor
		{
			[XmlIgnore]
			public Color color = Color.Black;

			public SerializableColor(Color clr)
			{
				color = clr;
			}

			public SerializableColor(SerializableColor clr)
			{
				color = clr.color;
			}


			public SerializableColor()
			{
			}

			/// <summary>
			/// Named colors keep their name, so Color.Red gives NamedColor:Red; any other color
			/// writes alpha, red, green and blue in that order, such as ARGBColor:255:0:128:64.
			/// </summary>
			public string SerializeColor(Color color)
			{
				if(color.IsNamedColor)
				{
					return string.Format("{0}:{1}",ColorLookupTableGenerator.ColorFormat.NamedColor, color.Name);
				}
				else
				{
					return string.Format("{0}:{1}:{2}:{3}:{4}",ColorLookupTableGenerator.ColorFormat.ARGBColor, color.A,  color.R, color.G, color.B);



				}
			}

			/// <summary>
			/// Splits on colons and parses the first part as a ColorFormat name ignoring case, so
			/// both forms from SerializeColor read back; an unknown name makes Enum.Parse throw,
			/// and a channel outside 0-255 makes Byte.Parse throw.
			/// </summary>
			public Color DeserializeColor(string color)
			{
				string[] args=color.Split(new Char[] {':'});
				ColorLookupTableGenerator.ColorFormat format=(ColorLookupTableGenerator.ColorFormat)Enum.Parse(typeof(ColorLookupTableGenerator.ColorFormat),args[0],true);

			 
				switch(format)
				{
					case ColorLookupTableGenerator.ColorFormat.NamedColor:
					

						return Color.FromName(args[1]);

						
					case ColorLookupTableGenerator.ColorFormat.ARGBColor:
						byte alpha=Byte.Parse(args[1]);
						byte red=Byte.Parse(args[2]);
						byte green=Byte.Parse(args[3]);
						byte blue=Byte.Parse(args[4]);
						return Color.FromArgb(alpha,red,green,blue);
					default:
						return Color.Empty;

				}
			
			}
			/// <summary>
			/// XmlSerializer reads and writes this string in place of the ignored color field, so
			/// setting it during load rebuilds color.
			/// </summary>
			[XmlElement("Color")]
			public string XmlColor
			{
				get
				{
					return SerializeColor(color);
				}
				set
				{
					color=DeserializeColor(value);
				}
			}

		}
		/// <summary>
		/// Key colors in order from the lowest value band to the highest; the attribute tells
		/// XmlSerializer what type the untyped ArrayList items are.
		/// </summary>
		[XmlArrayItem(typeof(SerializableColor))]
		public ArrayList ColorArray=new ArrayList();
		public  enum ColorFormat
		{
			NamedColor = 0,
			ARGBColor,
		};

		public enum ColorTransition
		{
			RGB = 0,
			HSL, 
		};

		public enum Direction
		{
			Uni_Directional=0,
			Bi_Directional,
		};

		private ColorTransition interpolationtype;
		private Direction datadirection;

		/// <summary>
		/// Stored through XmlInvalidColor; used for the two out-of-range slots.
		/// </summary>
		[XmlIgnore]
		public Color InvalidColor=Color.Black;

		/// <summary>
		/// Used only for uni-directional data; bi-directional data runs from -MaxValue to MaxValue.
		/// </summary>
		public float MinValue=0;
		public float MaxValue=40;

		/// <summary>
		/// Number of data bands; bi-directional generation raises an even count by one.
		/// </summary>
		public int NumberOfColors=16;




		public ColorLookupTableGenerator()
		{
		}

		/// <summary>
		/// Each key color gets a new SerializableColor, so adding to or removing from this list
		/// leaves src's list unchanged.
		/// </summary>
		public ColorLookupTableGenerator(ColorLookupTableGenerator src)
		{
			for(int  i = 0; i < src.ColorArray.Count ; i++ )
			{
				SerializableColor s=src.ColorArray[i] as SerializableColor;

				ColorArray.Add(new SerializableColor(s));
			}
			DataDirection=src.DataDirection;
			FilePath=src.FilePath;
			Interpolation=src.Interpolation;
			InvalidColor=src.InvalidColor;
			MaxValue=src.MaxValue;
			MinValue=src.MinValue;
			NumberOfColors=src.NumberOfColors;
			TableName=src.TableName;
		}

		public override string ToString()
		{
			return TableName;
		}


		public string TableName
		{
			get
			{
				return tablename;
			}
			set
			{
				tablename=value;
			}
		}


		/// <summary>
		/// Replaces the key colors with a preset chosen by DataDirection, so set that first; the
		/// bi-directional preset puts white at the middle step, which with an odd step count is the
		/// band spanning zero.
		/// </summary>
		public void CreateDefaultSpectrum()
		{
			ColorArray=new ArrayList();

			if(datadirection==ColorLookupTableGenerator.Direction.Bi_Directional)
			{
				ColorArray.Add(new SerializableColor(Color.Blue));
				ColorArray.Add(new SerializableColor(Color.White));
				ColorArray.Add(new SerializableColor(Color.Red));

  
			}
			else
			{
				ColorArray.Add(new SerializableColor(Color.Yellow));
				ColorArray.Add(new SerializableColor(Color.Orange));
				ColorArray.Add(new SerializableColor(Color.Purple));
				ColorArray.Add(new SerializableColor(Color.DarkBlue));

			}
			Interpolation=ColorLookupTableGenerator.ColorTransition.RGB;
		}

		/// <summary>
		/// Writes every public field and property not marked XmlIgnore; an exception is shown in a
		/// message box instead of being passed to the caller.
		/// </summary>
		public bool SaveToFile(string strXMLFile)
		{


			try
			{
				System.IO.TextWriter tw=new System.IO.StreamWriter(strXMLFile);
				XmlSerializer xmlSerializer=new XmlSerializer(typeof(ColorLookupTableGenerator));
				xmlSerializer.Serialize(tw,this);
				tw.Close();
			}
			catch(Exception e)
			{
				MessageBox.Show(e.Message,"File Save",MessageBoxButtons.OK,MessageBoxIcon.Error);
            
			}
			return true;
		}

		/// <summary>
		/// Returns null on any failure, such as a missing file or malformed XML, instead of
		/// throwing.
		/// </summary>
		public static ColorLookupTableGenerator ReadFromFile(string strXMLFile)
		{
			ColorLookupTableGenerator retObject=null;
			try
			{
				System.IO.FileStream fs=new System.IO.FileStream(strXMLFile,System.IO.FileMode.Open,System.IO.FileAccess.Read);
				
				XmlSerializer xmlSerializer=new XmlSerializer(typeof(ColorLookupTableGenerator));
				retObject=(ColorLookupTableGenerator)xmlSerializer.Deserialize(fs);
				fs.Close();

			}
			catch
			{
				retObject=null;
			}

			return retObject;
		}

		/// <summary>
		/// Same text format as SerializableColor.SerializeColor; here it serves InvalidColor.
		/// </summary>
		public string SerializeColor(Color color)
		{
			if(color.IsNamedColor)
			{
				return string.Format("{0}:{1}",ColorLookupTableGenerator.ColorFormat.NamedColor, color.Name);
			}
			else
			{
				return string.Format("{0}:{1}:{2}:{3}:{4}",ColorLookupTableGenerator.ColorFormat.ARGBColor, color.A,  color.R, color.G, color.B);



			}
		}

		public Color DeserializeColor(string color)
		{
			string[] args=color.Split(new Char[] {':'});
			ColorLookupTableGenerator.ColorFormat format=(ColorLookupTableGenerator.ColorFormat)Enum.Parse(typeof(ColorLookupTableGenerator.ColorFormat),args[0],true);

			 
			switch(format)
			{
				case ColorLookupTableGenerator.ColorFormat.NamedColor:
					

					return Color.FromName(args[1]);

						
				case ColorLookupTableGenerator.ColorFormat.ARGBColor:
					byte alpha=Byte.Parse(args[1]);
					byte red=Byte.Parse(args[2]);
					byte green=Byte.Parse(args[3]);
					byte blue=Byte.Parse(args[4]);
					return Color.FromArgb(alpha,red,green,blue);
				default:
					return Color.Empty;

			}
			
		}
		public ColorTransition Interpolation
		{
			get
			{
				return interpolationtype;
			}

			set
			{
				interpolationtype=value;
			}
		}

		public Direction DataDirection
		{
			get
			{
				return datadirection;
			}

			set
			{
				datadirection=value;
			}
		}

		[XmlElement("InvalidColor")]
		public string XmlInvalidColor
		{
			get
			{
				return SerializeColor(InvalidColor);
			}

			set
			{
				InvalidColor=DeserializeColor(value);
			}
		}


		/// <summary>
		/// Returns false without touching the control when ctrl is null or there are no key colors;
		/// otherwise it replaces the control's whole table and refreshes the cells.
		/// </summary>
		public bool GenerateColorLookups(MatrixGridCtrl ctrl)
		{

		
			if(ctrl==null)
				return false;

			if(ColorArray.Count==0)
				return false;


			Hashtable ht=new Hashtable();
			
			ArrayList colorlist=new ArrayList();
			int i=0;
			SerializableColor color;
			for(i=0; i<ColorArray.Count;i++ )
			{
				color=(SerializableColor)ColorArray[i];

				colorlist.Add(color.color);
			}

			int steps=NumberOfColors;
			// With 16 colors, bi-directional data uses 17 steps, so one band sits centered on
			// zero.
			if( datadirection==ColorLookupTableGenerator.Direction.Bi_Directional && (steps%2)==0)
			{
				//even add one
				steps=steps+1;
			}


		    

			GenerateTable(ht,colorlist,steps,interpolationtype);

			ctrl.ResetColorTable();

			float minvalue=MinValue; // (-) Values
			float maxvalue=MaxValue;  // (+)  Values

			if(datadirection==ColorLookupTableGenerator.Direction.Bi_Directional)
				minvalue=-MaxValue;
				
			// With MinValue 0, MaxValue 40 and 16 uni-directional steps this is 2.5 per band.
			float stepsize=(float)(maxvalue-minvalue)/(float)(steps);

			//////////////////
			//  invalid Min
			//
			float validmin=ctrl.ValidDataRangeMin;
			float validmax=ctrl.ValidDataRangeMax;





			// Slot 0 catches everything below the control's valid minimum and paints it
			// InvalidColor.
			ColorLookup lk=new ColorLookup();
			lk.minCompare=ColorLookup.Comparator.GreaterEqual;
			lk.maxCompare=ColorLookup.Comparator.Less;
			lk.minimum=float.NegativeInfinity; //-infinity to min val
			lk.maximum=validmin; 
			lk.label=string.Format("<{0:0.00}",validmin);
			lk.color=InvalidColor;
			ctrl.SetColorLookup(0,lk);




	  

			//
			// invalid Max
			/////////////////


			ColorLookup lk2=new ColorLookup();
			lk2.minimum=validmax;
			lk2.maximum=float.PositiveInfinity; //goto +infinity
			lk2.minCompare=ColorLookup.Comparator.Greater;
			lk2.maxCompare=ColorLookup.Comparator.LesserEqual;
			lk2.label=string.Format(">{0:0.00}",lk2.minimum);
			lk2.color=InvalidColor;
			// The data bands take slots 1 to steps, so the above-maximum slot comes right after
			// them.
			ctrl.SetColorLookup(steps+1,lk2);

			/////////////////
			//////  Data Table

			for(int k=0; k<steps;k++)
			{

				ColorLookup newlookup=new ColorLookup();
				// The first band starts at the valid minimum rather than minvalue, so all values
				// up to minvalue+stepsize share the first color; its label shows that upper bound,
				// such as <2.50.
				if(k==0)
				{
					newlookup.minimum=ctrl.ValidDataRangeMin; 
					newlookup.minCompare=ColorLookup.Comparator.GreaterEqual;
					newlookup.label=string.Format("<{0:0.00}",minvalue+stepsize);
		
				}
				else
				{
					// Middle bands are labelled by their center: with stepsize 2.5, k=3 starts at
					// 7.50 and is labelled 8.75.
					newlookup.minimum=minvalue+stepsize*(k);  
					newlookup.minCompare=ColorLookup.Comparator.GreaterEqual;
					newlookup.label=string.Format("{0:0.00}",((stepsize/2)+newlookup.minimum));
				}
				// The last band runs up to the valid maximum inclusive and is labelled by its
				// start, such as >37.50 for k=15; with a single step this also overrides the
				// first-band label.
				if(k==(steps-1))
				{
					newlookup.maximum=ctrl.ValidDataRangeMax;
					newlookup.maxCompare=ColorLookup.Comparator.LesserEqual;
					newlookup.label=string.Format(">{0:0.00}",newlookup.minimum);
				}
				else
				{
					newlookup.maximum=minvalue+stepsize*(k+1);
					newlookup.maxCompare=ColorLookup.Comparator.Less;
				}

				// GenerateTable fills keys 0 to steps-1, one per band.
				newlookup.color=(Color)ht[k];
				ctrl.SetColorLookup(k+1,newlookup);

			}

			ctrl.RefreshCellColors();


			return true;

		}

		/// <summary>
		/// Moves each channel from clr1 toward clr2 by that fraction of the difference, rounded;
		/// red 0 to 200 at 0.25 gives 50. Alpha is always 255.
		/// </summary>
		public static Color RGBCombine(Color clr1, Color clr2, float percentage)
		{
			int r=(int)System.Math.Round((double)((clr2.R-clr1.R)*percentage));
			int g=(int)System.Math.Round((double)((clr2.G-clr1.G)*percentage));
			int b=(int)System.Math.Round((double)((clr2.B-clr1.B)*percentage));

			Color newc=Color.FromArgb(255,clr1.R+r,clr1.G+g,clr1.B+b);

			return newc;

		}

		/// <summary>
		/// Builds a 100-entry shortest-hue ramp and takes entry percentage*100, truncated; keys run
		/// 0 to 99, so any key outside that, such as 100 from a percentage of 1, gives clr1.
		/// </summary>
		public static Color HSLCombine(Color clr1, Color clr2, float percentage)
		{
			int steps=100;
			Hashtable ht=new Hashtable();

			GenerateTable(ht,clr1,clr2,steps,true);
			int key=(int)(percentage*steps);

			if(ht.Contains(key))
			{
				return (Color)ht[key];
			}
			else
				return clr1;
		}

		/// <summary>
		/// Generates a lookup table of colors in a given hashtable that given the number of steps and colors.
		/// </summary>
		public static bool GenerateTable(Hashtable hashtable, ArrayList arColors, int steps, ColorTransition interpolationmode)
		{
			if(hashtable==null)
				hashtable=new Hashtable();

			if(arColors.Count==0)
				return false;

			// A single step takes the first key color unchanged.
			if(steps==1)
			{
				hashtable[0]=(Color)arColors[0];
				return true;
			}



			if(interpolationmode==ColorTransition.RGB)  //  RGB 
			{
				int index=0;
				for(int  i = 0; i < steps; i++ )
				{

					// pos runs 0 to 1 across the steps, start1 is the key color segment it falls
					// in and pc its fraction through that segment. With 5 steps and 3 colors, i=1
					// gives pos 0.25, segment 0 and pc 0.5; i=4 gives pos 1, start1 2, and end1 is
					// pulled back to 2 so the last color is used as is.
					float pos=1.0f/(steps-1)*i;
				

					int start1=(int)System.Math.Floor(pos*(arColors.Count-1));

					int end1=start1+1;

					float pc=1.0f;

					if(end1>arColors.Count-1)
					{
						end1=start1;

					}
					else
					{
						float start1pos=(float)start1/(arColors.Count-1);
						float end1pos=(float)end1/(arColors.Count-1);
						pc=1.0f-((end1pos-pos)/(end1pos-start1pos));
					}

					Color clr1=(Color)arColors[start1];
					Color clr2=(Color)arColors[end1];


					Color clr3=RGBCombine(clr1,clr2, pc);

					hashtable[index++]=clr3;





				}


			}
			else	// HSL
			{
				// Two key colors go straight to the two-color HSL table, with bForceShorttrack
				// false.
				if(arColors.Count==2) 
				{

					return GenerateTable(hashtable,(Color)arColors[0],(Color)arColors[1], steps,false);

				}
				else
				{



					int index=0;
					for(int  i = 0; i < steps; i++ )
					{

						float pos=1.0f/(steps-1)*i;
				

						int start1=(int)System.Math.Floor(pos*(arColors.Count-1));

						int end1=start1+1;

						float pc=1.0f;

						if(end1>arColors.Count-1)
						{
							end1=start1;

						}
						else
						{
							float start1pos=(float)start1/(arColors.Count-1);
							float end1pos=(float)end1/(arColors.Count-1);
							pc=1.0f-((end1pos-pos)/(end1pos-start1pos));
						}

						Color clr1=(Color)arColors[start1];
						Color clr2=(Color)arColors[end1];


						// Same segment walk as the RGB branch, but each step blends along the
						// shorter hue direction through HSLCombine.
						Color clr3=HSLCombine(clr1,clr2, pc);

						hashtable[index++]=clr3;





					}

				}



			}

			return true;
			
		}

		/// <summary>
		/// Splits totalsteps at percentToMid: 10 steps at 0.3 give 3 steps start to middle and 7
		/// middle to end, written to keys 0-2 and 3-9; any missing key is filled with white.
		/// </summary>
		public static bool GenerateTable(Hashtable hashtable,Color clrStart, Color clrMiddle, Color clrEnd, int totalsteps, float percentToMid)
		{


			if(hashtable==null)
				hashtable=new Hashtable();


			if(percentToMid<0)
				percentToMid=0;

			if(percentToMid>1)
				percentToMid=1;

			int firstsStep=(int)System.Math.Floor(totalsteps*percentToMid);
			
			int lastsStep=totalsteps-firstsStep;

			Hashtable hs1=new Hashtable();
			bool b1=GenerateTable(hs1,clrStart,clrMiddle,firstsStep,true);

			Hashtable hs2=new Hashtable();
			b1=b1 | GenerateTable(hs2,clrMiddle,clrEnd,lastsStep,true);

			for(int  i = 0; i < firstsStep; i++ )
			{
				Color newc=Color.White;
				if(hs1.Contains(i))
					newc=(Color)hs1[i];

				hashtable[i]=newc;
			}

			for(int  i = 0; i < lastsStep; i++ )
			{
				Color newc=Color.White;
				if(hs2.Contains(i))
					newc=(Color)hs2[i];

				hashtable[i+firstsStep]=newc;
			}

			return b1;
		}



		/// <summary>
		/// Saturation and lightness change by equal steps so step steps-1 reaches clr2's values;
		/// hue moves up or down by a fixed step chosen below.
		/// </summary>
		public static bool GenerateTable(Hashtable hashtable,Color clr1, Color clr2, int steps, bool bForceShorttrack)
		{
			if(hashtable==null)
				hashtable=new Hashtable();


			AdobeColors.AdobeColors.HSL hsl1=AdobeColors.AdobeColors.RGB_to_HSL(clr1);
			AdobeColors.AdobeColors.HSL hsl2=AdobeColors.AdobeColors.RGB_to_HSL(clr2);

			float saturationstep=(float)(hsl2.S-hsl1.S)/(steps-1);
			float lightnessstep=(float)(hsl2.L-hsl1.L)/(steps-1);
			
			
			float deltahs1=(float)(hsl2.H-hsl1.H);
			float deltahs2=(float)(1-(hsl2.H-hsl1.H));
	


			// deltahs1 becomes the distance going up from hsl1.H to hsl2.H around the wheel, for
			// example 0.9 to 0.1 gives 0.2.
			if(deltahs1<0)
				deltahs1=1.0f-System.Math.Abs(deltahs1);


			// deltahs2 becomes the distance going down; for 0.1 to 0.3 it is 0.8.
			if(deltahs2>1)
				deltahs2=System.Math.Abs(deltahs2)-1;



			// longway true means hue increases each step, false means it decreases.
			bool longway=true;

			float hdiferencestep=System.Math.Abs(deltahs1/(steps-1));

			
			if(bForceShorttrack)
			{
				float ds1=(float)(hsl2.H-hsl1.H);
				float ds2=(float)(1-(hsl2.H-hsl1.H));

				if(deltahs2==deltahs1)
				{
					if(ds2<ds1)
					{
						hdiferencestep=System.Math.Abs(deltahs2/(steps-1));
						longway=false;
					}
					else
					{
						longway=true;
						hdiferencestep=System.Math.Abs(deltahs1/(steps-1));
					}
			
				}

				// Picks the smaller distance: for hue 0.1 to 0.3, up by 0.2 beats down by 0.8, so
				// hue rises.
				if(deltahs2<deltahs1)
				{
					hdiferencestep=System.Math.Abs(deltahs2/(steps-1));
					longway=false;

				}
				else
				{
					longway=true;
					hdiferencestep=System.Math.Abs(deltahs1/(steps-1));
				}



			}
			else
			{
				// Picks the larger distance, going down on a tie: for hue 0.1 to 0.3 it goes down
				// 0.8 through 0.
				longway=true;
				hdiferencestep=System.Math.Abs(deltahs1/(steps-1));
				if(deltahs2>=deltahs1)
				{
					hdiferencestep=System.Math.Abs(deltahs2/(steps-1));
					longway=false;
				

				}

			}
	


			float hue=(float) (hsl1.H) ;

			float saturation=(float) (hsl1.S);
			float lightness=(float) (hsl1.L);




			for(int  i = 0; i < steps; i++ )
			{
				AdobeColors.AdobeColors.HSL hsl=new AdobeColors.AdobeColors.HSL();;
				hsl.H=hue;
				hsl.L=lightness;
				hsl.S=saturation;
		
				Color clr= AdobeColors.AdobeColors.HSL_to_RGB(hsl);

				hashtable[i]=clr;
				if(longway)
					hue=hue+hdiferencestep;
				else
					hue=hue-hdiferencestep;

				// Wraps hue back into 0 to 1: 1.05 becomes 0.05 and -0.05 becomes 0.95.
				if(hue<0)
					hue=1.0f-System.Math.Abs(hue);
				else if(hue>1.0f)
					hue=System.Math.Abs(hue)-1;

				saturation=saturation+saturationstep;
				lightness=lightness+lightnessstep;

			}



			return true;
			
		}



	}
}
