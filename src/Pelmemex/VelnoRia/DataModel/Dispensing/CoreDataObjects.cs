using System;

namespace Pelmemex.VelnoRia.DataModel.Dispensing
{
	/// <summary>
	/// A ContainerWell defines a specific dispensing destination for a given assay.
	/// The Index for a well always starts at 1 and extends to the size of the grid.
	/// Column and Row indices for a well always start at 1 and extend to the number
	/// of columns or number of rows in the reagent container.
	/// </summary>
	[Serializable]
	public class ContainerWell
	{
        /// <summary>
        /// The parameterless constructor leaves Label empty. The other constructor derives it, for
        /// example row "B" and column 3 gives "B3".
        /// </summary>
        public ContainerWell() { }

        public ContainerWell(string strRow, int nCol)
        {
            strRowIndex = strRow;
            nColumnIndex = nCol;
            strLabel = strRowIndex + nColumnIndex;
        }

        public override string ToString()
        {
            return (strRowIndex + nColumnIndex.ToString());
        }

        /// <summary>
        /// Equality ignores Label, Type and RowNumericIndex. A null argument throws
        /// NullReferenceException. GetHashCode is not overridden to match, so equal wells may hash
        /// differently in hashed collections.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj.GetType() == typeof(ContainerWell))
            {
                ContainerWell well = (ContainerWell)obj;
                if (well.nColumnIndex == this.nColumnIndex && well.RowIndex == this.RowIndex && well.Index == this.Index)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            } 
        }

        
		public enum WellType
		{
			Reagent,Sample,Any
		}

        private int nColumnIndex;

        private int nRowNumericIndex;

        private int index;

        private WellType type = WellType.Any;
        
        private string strLabel = string.Empty;

        // for the image acquisition machine
		private string strRowIndex = string.Empty;

        public WellType Type
        {
            get { return type; }
            set { type = value; }
        }

        public string Label
        {
            get { return strLabel; }
            set { strLabel = value; }
        }

        public int ColumnIndex
        {
            get { return nColumnIndex; }
            set { nColumnIndex = value; }
        }

        public string RowIndex
        {
            get { return strRowIndex; }
            set { strRowIndex = value; }
        }

        public int RowNumericIndex
        {
            get { return nRowNumericIndex; }
            set { nRowNumericIndex = value; }
        }

        public int Index
        {
            get { return index; }
            set { index = value; }
        }
	}
	
	/// <summary>
	/// Pairs a dispensing destination with its source well. Both references may be null after the
	/// parameterless constructor.
	/// </summary>
	[Serializable]
	public class WellMap
	{
		public WellMap() {}

		public WellMap(ContainerWell target, ContainerWell source)
		{
			targetWell = target;
			sourceWell = source;
		}

		private ContainerWell targetWell;
		private ContainerWell sourceWell;

		public ContainerWell TargetWell
		{
			get { return targetWell; }
			set { targetWell = value; }
		}
		public ContainerWell SourceWell
		{
			get { return sourceWell; }
			set { sourceWell = value; }
		}
	}
}
