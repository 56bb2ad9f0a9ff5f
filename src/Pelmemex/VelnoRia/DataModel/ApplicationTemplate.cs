/*
 * Holds an application template: a name, a description, an ordered list of probe type names and a
 * list of nested ProbeTypeGroup entries, each pairing probe types with operations such as union,
 * intersection or estimated ratio and difference. Templates are read from and saved to XML files
 * through XmlSerializer, while the [Serializable] and [OptionalField] markings let older
 * binary-serialized data that lacks some fields still load. ProbeTypeCheck matches a template
 * against a ChipRun's probe types, IsTheSame compares two templates field by field, and the static
 * ProbeTypeGroup helpers map each operation to a display name, a result type and an allowed range
 * of probe type counts.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;

namespace Pelmemex.VelnoRia.DataModel
{
	/// <summary>
	/// This class represents a template to define an application dialog, 
	/// specify what probetypes are important to the dialog, reporting, and the groups evaluated.
	/// 
	/// This class takes a set of probe types to operate on, groups ('intersection tables' or ways of 
	/// grouping and summarizing the results) and a name.
	/// 
	/// A set of default templates are provided, but users can create one with an XML text
	/// editor from templates from these templates
	/// </summary>
	[Serializable]
    public class ApplicationTemplate
	{
		/// <summary>
		/// Probe type names, kept as strings: ProbeTypeCheck casts each entry to string and treats
		/// a non-string entry as a mismatch.
		/// </summary>
		[OptionalField]
		private ArrayList arProbeTypes = new ArrayList();
		/// <summary>
		/// Not marked [OptionalField], so unlike the other fields it is expected to be present in
		/// binary-serialized data.
		/// </summary>
		private ArrayList arGroups = new ArrayList();
		[OptionalField]
		private string description = string.Empty;
		[OptionalField]
		private string name = string.Empty;

		// this copy constructor definitely doesn't guard against internal sharing
		public ApplicationTemplate(ApplicationTemplate copyFrom)
		{
			if (copyFrom != null)
			{
				description  = copyFrom.Description;
				name         = copyFrom.Name;
				// Each group goes through the ProbeTypeGroup copy constructor, so the copy gets
				// its own group objects with their own lists.
				for (int i=0; i<copyFrom.Groups.Count; i++)
				{
					arGroups.Add(new ProbeTypeGroup( copyFrom.Groups[i] as ProbeTypeGroup));
				}
				for (int i=0; i<copyFrom.ProbeTypes.Count; i++)
				{
					arProbeTypes.Add(copyFrom.ProbeTypes[i]);
				}
			}
		}

		public ApplicationTemplate()
		{}

		/// <summary>
		/// Falls back to a generic label when the name is null or empty, so list boxes showing
		/// templates never display a blank entry.
		/// </summary>
		public override string ToString()
		{
			if (string.IsNullOrEmpty(name))
			{
				return "Application Template";
			}
			return name;
		}

		[OnDeserialized]
		void Deserialize(StreamingContext sc)
		{
			// added optional to surpress breaking existing users.fsu files
			if (arProbeTypes == null)
			{
				// With [OptionalField], data saved without this field leaves it null after
				// deserialization; replacing it here lets every other member use
				// arProbeTypes.Count without a null check.
				arProbeTypes = new ArrayList();
			}
		}

        //---------------------------------------------------------------
        /// <summary>
        /// Generates a string of comma-delimited probe types present in this application
        /// template. This can be then be used to lookup the application everything the data 
        /// exactly matches with the template.
        /// </summary>
        /// <returns>String of probe types</returns>
        //----------------------------------------------------------------
		public string GetProbeTypeSignature()
		{
			string s = string.Empty;
			for (int i=0; i<arProbeTypes.Count; i++)
			{
				// A comma goes in only once something has been written, so for ["CD4", "CD8"] the
				// result is "CD4,CD8", with no leading or trailing comma; an empty list gives an
				// empty string.
				if (!string.IsNullOrEmpty(s))
				{
					s += ",";
				}

				s += arProbeTypes[i].ToString();
			}

			return s;
		}


        //[<summary>
        //Get the probe types.
        //</summary>
		[XmlArrayItem(typeof( System.String ))]
		public ArrayList ProbeTypes
		{
			// Returns the live list rather than a copy, so callers and XmlSerializer add entries
			// straight into the template.
			get { return arProbeTypes; }
		}

		[XmlArrayItem(typeof(ProbeTypeGroup))]
		public ArrayList Groups
		{
			get { return arGroups; }
		}

		public string Description
		{
			get { return description; }
			set { description = value; }
		}

		/// <summary>
		/// Returns true only if the chip run has exactly as many probe types as the template and
		/// every chip run probe name appears in the template, compared without regard to case. For
		/// template ["cd4", "CD8"] and chip run probes "CD4" and "cd8" the result is true; a null
		/// chip run gives false.
		/// </summary>
		public bool ProbeTypeCheck(ChipRun chipRun)
		{
			if (chipRun == null)
			{
				return false;
			}

			// Equal counts plus the per-probe lookup below stand in for set equality, so a
			// template with a different number of entries is rejected before any names are
			// compared.
			if (chipRun.probeTypeArray.Length != arProbeTypes.Count)
			{
				return false;
			}

			// verify that a probe exists in in our arProbeTypes for each probe in the chip run
			for (int i=0; i<chipRun.probeTypeArray.Length; i++)
			{
				bool found = false;

				// verify that this probe type name appears in our own list of known probes for an app template
				for (int j=0; j<arProbeTypes.Count; j++)
				{
					string s = arProbeTypes[j] as string;
					// A non-string entry in the template fails the whole check at once instead of
					// being skipped.
					if (s == null)
					{
						return false;
					}
					if (s.ToUpper() == chipRun.probeTypeArray[i].Name.ToUpper())
					{
						found = true;
					}
				}
				if (!found)
				{
					return false;
				}
			}

			return true;
		}

        //[<summary>
        //Get\Set the name of this application
        //</summary>
		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		//---------------------------
		// static functions
        //[<summary>
        //Test for equality
        //</summary>
		public static bool IsTheSame( ApplicationTemplate A, ApplicationTemplate B )
		{
			// Two nulls are not treated as the same; the result is false whenever either side is
			// null.
			if (A == null || B == null)
			{
				return false;
			}

			// Name and probe types are compared case-sensitively and in order, unlike
			// ProbeTypeCheck; Description is not compared at all.
			if (string.Compare(A.name,  B.name) != 0)
			{
				return false;
			}

			if (A.arProbeTypes.Count != B.arProbeTypes.Count)
			{
				return false;
			}
			if (A.arGroups.Count != B.arGroups.Count)
			{
				return false;
			}

			for (int i=0; i<A.arProbeTypes.Count; i++)
			{
				if (string.Compare( A.arProbeTypes[i].ToString(), B.arProbeTypes[i].ToString()) != 0)
				{
					return false;
				}
			}

			// Groups must match position by position, so the same groups in a different order make
			// the templates differ.
			for (int i=0; i<A.arGroups.Count; i++)
			{
				if (!ProbeTypeGroup.IsTheSame( A.arGroups[i] as ProbeTypeGroup, B.arGroups[i] as ProbeTypeGroup ))
				{
					return false;
				}
			}

			return true;
		}


        //[<summary>
        //Read in an application xml template file
        //</summary>
		public static ApplicationTemplate ReadFromFile(string strXMLFile)
		{

			ApplicationTemplate rslt = null;

			try
			{
				// Any failure, from a missing file to XML that does not fit the class, ends in the
				// catch below, so callers must check for a null result.
				FileStream fs = new FileStream(strXMLFile, System.IO.FileMode.Open, System.IO.FileAccess.Read);
				XmlSerializer s = new XmlSerializer(typeof(ApplicationTemplate));
				XmlReaderSettings settings = new XmlReaderSettings();
				// A null resolver stops the reader from loading external entities or DTDs
				// referenced by the file.
				settings.XmlResolver = null;
				XmlReader reader = XmlReader.Create(fs, settings);
				rslt = ( ApplicationTemplate )s.Deserialize(reader);
				fs.Close();
			}
			catch
			{
				rslt = null;
			}
			return rslt;
		}

        //[<summary>
        //Save an application xml template file
        //</summary>
		public bool SaveToFile(string strXMLFile)
		{

			try
			{
				// XmlSerializer writes every public read/write property and the get-only ArrayList
				// properties, so ProbeTypes, Groups, Description and Name all end up in the file.
				TextWriter writer = new StreamWriter(strXMLFile); 
				XmlSerializer s = new XmlSerializer(typeof(ApplicationTemplate)); 
				s.Serialize(writer, this);
				writer.Close();
			}
			catch(Exception ex)
			{
				// Failures are shown to the user in a message box here rather than passed on to
				// the caller.
				MessageBox.Show(ex.Message, "File Save", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			return true;
		}



        /// <summary>
        /// Data structure used to represents the ProbetypeGroups concept
        /// used the group results of an application.
        /// </summary>
        [Serializable]
		public class ProbeTypeGroup
		{
			/// <summary>
			/// The numeric values are fixed explicitly; Noop (-1) marks an operation that could not
			/// be recognized, as returned by OperationFromDisplayName.
			/// </summary>
			public enum ProbeTypeGroupOperation
			{
				Noop = -1,
				Union = 0,
				Intersection = 1,
				EstRatio = 2,
				EstRatioL95 = 3,
				EstRatioU95 = 4,
				EstDiff = 5,
				EstDiffL95 = 6,
				EstDiffU95 = 7
			}

			//--- static functions

			// a display name in a UI for Operation field
			public static string OperationDisplayName(ProbeTypeGroupOperation op, ProbeTypeGroup group )
			{
				// Ratio and difference labels use the first letter of the group's first two probe
				// types when the group has at least two, so a group with "Alpha" and "Beta" gives
				// "Est. Ratio (A/B)" and "Est. Diff (A-B)"; otherwise the generic "#1/#2" or
				// "#1-#2" label is used. Unknown values, including Noop, give an empty string.
				if (op == ProbeTypeGroupOperation.Union)
				{
					return "Union";
				}
				if (op == ProbeTypeGroupOperation.Intersection)
				{
					return "Intersection";
				}
				if (op == ProbeTypeGroupOperation.EstRatio)
				{
					if (group == null)
					{
						return "Est. Ratio (#1/#2)";
					}
					string s = "Est. Ratio (#1/#2)";
					if (group.arProbeTypes.Count >= 2)
					{
						s = "Est. Ratio (";
						// Substring(0,1) requires each of the first two probe type strings to be
						// at least one character long.
						s += group.arProbeTypes[0].ToString().Substring(0,1);
						s += "/";
						s += group.arProbeTypes[1].ToString().Substring(0,1);
						s += ")";
					}
					return s;
				}
				if (op == ProbeTypeGroupOperation.EstRatioL95)
				{
					if (group == null)
					{
						return "Est.R-95L (#1/#2)";
					}
					string s = "Est.R-95L (#1/#2)";
					if (group.arProbeTypes.Count >= 2)
					{
						s = "Est.R-95L (";
						s += group.arProbeTypes[0].ToString().Substring(0,1);
						s += "/";
						s += group.arProbeTypes[1].ToString().Substring(0,1);
						s += ")";
					}
					return s;
				}
				if (op == ProbeTypeGroupOperation.EstRatioU95)
				{
					if (group == null)
					{
						return "Est.R-95U (#1/#2)";
					}
					string s = "Est.R-95U (#1/#2)";
					if (group.arProbeTypes.Count >= 2)
					{
						s = "Est.R-95U (";
						s += group.arProbeTypes[0].ToString().Substring(0,1);
						s += "/";
						s += group.arProbeTypes[1].ToString().Substring(0,1);
						s += ")";
					}
					return s;
				}
				if (op == ProbeTypeGroupOperation.EstDiff)
				{
					if (group == null)
					{
						return "Est. Diff (#1-#2)";
					}
					string s = "Est. Diff (#1-#2)";
					if (group.arProbeTypes.Count >= 2)
					{
						s = "Est. Diff (";
						s += group.arProbeTypes[0].ToString().Substring(0,1);
						s += "-";
						s += group.arProbeTypes[1].ToString().Substring(0,1);
						s += ")";
					}
					return s;
				}
				if (op == ProbeTypeGroupOperation.EstDiffL95)
				{
					if (group == null)
					{
						return "Est.D-95L (#1-#2)";
					}
					string s = "Est.D-95L (#1-#2)";
					if (group.arProbeTypes.Count >= 2)
					{
						s = "Est.D-95L (";
						s += group.arProbeTypes[0].ToString().Substring(0,1);
						s += "-";
						s += group.arProbeTypes[1].ToString().Substring(0,1);
						s += ")";
					}
					return s;
				}
				if (op == ProbeTypeGroupOperation.EstDiffU95)
				{
					if (group == null)
					{
						return "Est.D-95U (#1-#2)";
					}
					string s = "Est.D-95U (#1-#2)";
					if (group.arProbeTypes.Count >= 2)
					{
						s = "Est.D-95U (";
						s += group.arProbeTypes[0].ToString().Substring(0,1);
						s += "-";
						s += group.arProbeTypes[1].ToString().Substring(0,1);
						s += ")";
					}
					return s;
				}

				return string.Empty;
			}

			/// <summary>
			/// Works by regenerating each label with the same group and comparing, so the group
			/// passed here must be the one the label was built from; a null or empty string, or a
			/// label that matches nothing, gives Noop.
			/// </summary>
			public static ProbeTypeGroupOperation OperationFromDisplayName(string op, ProbeTypeGroup group )
			{
				if (!string.IsNullOrEmpty(op))
				{
					if (OperationDisplayName(ProbeTypeGroupOperation.Union, group) == op)
					{
						return ProbeTypeGroupOperation.Union;
					}
					if (OperationDisplayName(ProbeTypeGroupOperation.Intersection, group) == op)
					{
						return ProbeTypeGroupOperation.Intersection;
					}
					if (OperationDisplayName(ProbeTypeGroupOperation.EstRatio, group) == op)
					{
						return ProbeTypeGroupOperation.EstRatio;
					}
					if (OperationDisplayName(ProbeTypeGroupOperation.EstRatioL95, group) == op)
					{
						return ProbeTypeGroupOperation.EstRatioL95;
					}
					if (OperationDisplayName(ProbeTypeGroupOperation.EstRatioU95, group) == op)
					{
						return ProbeTypeGroupOperation.EstRatioU95;
					}
					if (OperationDisplayName(ProbeTypeGroupOperation.EstDiff, group) == op)
					{
						return ProbeTypeGroupOperation.EstDiff;
					}
					if (OperationDisplayName(ProbeTypeGroupOperation.EstDiffL95, group) == op)
					{
						return ProbeTypeGroupOperation.EstDiffL95;
					}
					if (OperationDisplayName(ProbeTypeGroupOperation.EstDiffU95, group) == op)
					{
						return ProbeTypeGroupOperation.EstDiffU95;
					}
				}
				return ProbeTypeGroupOperation.Noop;
			}

			/// <summary>
			/// Union, Intersection and the three difference operations report int, the three ratio
			/// operations report double, and any other value, Noop included, falls through to int.
			/// </summary>
			public static Type OperationType( ProbeTypeGroupOperation op )
			{
				if (op == ProbeTypeGroupOperation.Union)
				{
					return typeof( int );
				}
				if (op == ProbeTypeGroupOperation.Intersection)
				{
					return typeof( int);
				}
				if (op == ProbeTypeGroupOperation.EstRatio)
				{
					return typeof( double );
				}
				if (op == ProbeTypeGroupOperation.EstRatioL95)
				{
					return typeof( double );
				}
				if (op == ProbeTypeGroupOperation.EstRatioU95)
				{
					return typeof( double );
				}
				if (op == ProbeTypeGroupOperation.EstDiff)
				{
					return typeof( int );
				}
				if (op == ProbeTypeGroupOperation.EstDiffL95)
				{
					return typeof( int );
				}
				if (op == ProbeTypeGroupOperation.EstDiffU95)
				{
					return typeof( int );
				}
				else
				{
					return typeof( int );
				}
			}

			/// <summary>
			/// Noop returns 999 here and in the maximum below, and any other unlisted value returns
			/// 0.
			/// </summary>
			public static int MiniumProbeTypesForOperationType( ProbeTypeGroupOperation op )
			{
				// minimum probe types to apply the operation - used in template building dialog
				if (op == ProbeTypeGroupOperation.Union)
				{
					return 0;
				}
				if (op == ProbeTypeGroupOperation.Intersection)
				{
					return 0;
				}
				if (op == ProbeTypeGroupOperation.EstRatio)
				{
					return 2;
				}
				if (op == ProbeTypeGroupOperation.EstRatioL95)
				{
					return 2;
				}
				if (op == ProbeTypeGroupOperation.EstRatioU95)
				{
					return 2;
				}
				if (op == ProbeTypeGroupOperation.EstDiff)
				{
					return 2;
				}
				if (op == ProbeTypeGroupOperation.EstDiffL95)
				{
					return 2;
				}
				if (op == ProbeTypeGroupOperation.EstDiffU95)
				{
					return 2;
				}
				if (op == ProbeTypeGroupOperation.Noop)
				{
					return 999;
				}
				return 0;
			}

			/// <summary>
			/// Ratio and difference operations take exactly two probe types (minimum and maximum
			/// both 2), while Union and Intersection allow from 0 up to 999.
			/// </summary>
			public static int MaximumProbeTypesForOperationType( ProbeTypeGroupOperation op )
			{
				// max number of probe types to apply the operation - used in template building dialog
				if (op == ProbeTypeGroupOperation.Union)
				{
					return 999;
				}
				if (op == ProbeTypeGroupOperation.Intersection)
				{
					return 999;
				}
				if (op == ProbeTypeGroupOperation.EstRatio)
				{
					return 2;
				}
				if (op == ProbeTypeGroupOperation.EstRatioL95)
				{
					return 2;
				}
				if (op == ProbeTypeGroupOperation.EstRatioU95)
				{
					return 2;
				}
				if (op == ProbeTypeGroupOperation.EstDiff)
				{
					return 2;
				}
				if (op == ProbeTypeGroupOperation.EstDiffL95)
				{
					return 2;
				}
				if (op == ProbeTypeGroupOperation.EstDiffU95)
				{
					return 2;
				}
				if (op == ProbeTypeGroupOperation.Noop)
				{
					return 999;
				}
				return 0;
			}


			// --- instance methods
			public ProbeTypeGroup()
			{}

			/// <summary>
			/// Entries are added one by one into this instance's own lists, so adding to or
			/// removing from the copy's lists leaves the source's lists unchanged.
			/// </summary>
			public ProbeTypeGroup(ProbeTypeGroup copyFrom)
			{
				if (copyFrom != null)
				{
					groupName   = copyFrom.GroupName;
					description = copyFrom.Description;
					for (int i=0; i<copyFrom.ProbeTypes.Count; i++)
					{
						arProbeTypes.Add(copyFrom.ProbeTypes[i]);
					}
					for (int i=0; i<copyFrom.Opererations.Count; i++)
					{
						arOpererations.Add(copyFrom.Opererations[i]);
					}
				}
			}

            //
            // fields
            //
            [OptionalField]
            private string description = string.Empty;
            private string  groupName = string.Empty;  // IF YOU RENAME THIS: change AutoGenerateGroupColumns constructor use of Property "GroupName" to match the new name 
            private ArrayList arProbeTypes = new ArrayList();
            /// <summary>
            /// Holds boxed ProbeTypeGroupOperation values; IsTheSame casts each entry back to that
            /// enum.
            /// </summary>
            private ArrayList arOpererations = new ArrayList();

            // 
			// Properties
            //
            [XmlArrayItem(typeof( string ))]
			public ArrayList ProbeTypes
			{
				get { return arProbeTypes; }
			}
			/// <summary>
			/// XmlArrayItem with the enum type lets XmlSerializer write and read the entries of
			/// this untyped ArrayList as enum names.
			/// </summary>
			[XmlArrayItem(typeof( ProbeTypeGroupOperation ))]
			public ArrayList Opererations
			{
				get { return arOpererations; }
			}
			public string Description
			{
				get { return description; }
				set { description = value; }
			}
			public string GroupName
			{
				get { return groupName; }
				set { groupName = value; }
			}

            //
            // Static methods
            //
            public static bool IsTheSame( ProbeTypeGroup A, ProbeTypeGroup B )
            {
                // The null checks on the lists guard against instances whose lists were never set,
                // returning false instead of throwing.
                if (A == null || B == null)
                {
                    return false;
                }

                if (A.arProbeTypes == null || B.arProbeTypes == null)
                {
                    return false;
                }
                if (A.arOpererations == null || B.arOpererations == null)
                {
                    return false;
                }
                // Group names are compared case-sensitively; Description is ignored.
                if (string.Compare( A.groupName, B.GroupName ) != 0)
                {
                    return false;
                }

                if (A.arProbeTypes.Count != B.arProbeTypes.Count)
                {
                    return false;
                }
                if (A.arOpererations.Count != B.arOpererations.Count)
                {
                    return false;
                }

                // Probe types and operations must match in the same order, and a non-string probe
                // type entry on either side makes the groups differ.
                for (int i=0; i<A.arProbeTypes.Count; i++)
                {
                    string a = A.arProbeTypes[i] as string;
                    string b = B.arProbeTypes[i] as string;
                    if (a == null || b == null)
                    {
                        return false;
                    }
                    if (string.Compare(a, b) != 0)
                    {
                        return false;
                    }
                }
                for (int i=0; i<A.arOpererations.Count; i++)
                {
                    ProbeTypeGroupOperation a = (ProbeTypeGroupOperation)A.arOpererations[i];
                    ProbeTypeGroupOperation b = (ProbeTypeGroupOperation)B.arOpererations[i];
                    if (a != b)
                    {
                        return false;
                    }
                }

                return true;
            }


		}	// end of ProbeTypeGroup class

    }	// end of ApplicationTemplate class
}
