/*
 * Holds a symmetric proximity matrix with a zero diagonal as a jagged lower triangle. Row r pairs
 * element r+1 with elements 0..r, so n elements need n-1 rows. RemovePair drops two elements,
 * keeps the rest in order, and adds a final zero-filled slot, so the count falls by one.
 */
using DotNetMatrix;

namespace Pelmemex.VelnoRia.AnalysisEngine.HierarchicalClustering
{
    public class ProximityMatrix
    {
        #region Properties
        private double[][] proximities;

        private double[][] copy;

        /// <summary>
        /// Both index orders reach the same cell, e.g. [3,1] and [1,3] use proximities[2][1];
        /// diagonal reads return 0 and diagonal writes are ignored.
        /// </summary>
        public double this[int i, int j]
        {
            get
            {
                if (i == j) return 0.0;
                if (i < j)
                {
                    return proximities[j - 1][i];
                }
                else
                {
                    return proximities[i - 1][j];
                }
            }
            set 
            {
                if (i == j) return;
                if (i < j)
                {
                    proximities[j - 1][i] = value;
                }
                else
                {
                    proximities[i - 1][j] = value;
                }
            }
        }
        #endregion

        #region Constructor
        public ProximityMatrix(int size)
        {
            proximities = new double[size - 1][];
            for (int i = 0; i < size - 1; i++)
            {
                proximities[i] = new double[i + 1];
            }
        }
        #endregion

        #region Public Methods
        public void RemovePair(int index1, int index2)
        {
            if (index1 == index2) return;
            if (index1 > index2)
            {
                int temp = index1;
                index1 = index2;
                index2 = temp;
            }

            // The old triangle is kept in copy because proximities is reallocated below.
            Copy();

            int size = proximities.Length - 1;
            proximities = new double[size][];
            for (int i = 0; i < size; i++)
            {
                proximities[i] = new double[i + 1];
            }

            // The last row, for the new final element, is left at zero. Old index = new index
            // below index1, plus one up to index2 - 2, plus two after that; rows are offset by
            // one. Example: with five elements, removing (1,3) turns 0, 2, 4 into 0, 1, 2, and 3
            // is the new element.
            for (int i = 0; i < proximities.Length - 1; i++)
            {
                int index1Row = i;
                if (i >= (index1 - 1))
                {
                    index1Row = i + 1;
                    if (i >= (index2 - 2))
                    {
                        index1Row = i + 2;
                    }
                }

                for (int j = 0; j < (i + 1); j++)
                {
                    int index1Column = j;
                    if (j >= index1)
                    {
                        index1Column = j + 1;
                        if (j >= (index2 - 1))
                        {
                            index1Column = j + 2;
                        }
                    }
                    proximities[i][j] = copy[index1Row][index1Column];
                }
            }
        }
        #endregion

        #region Private Method
        private void Copy()
        {
            int size = proximities.Length;
            copy = new double[size][];
            for (int i = 0; i < size; i++)
            {
                copy[i] = new double[i + 1];
            }

            for (int i = 0; i < size; i++)
            {
                for (int j = 0; j < (i + 1); j++)
                {
                    copy[i][j] = proximities[i][j];
                }
            }
        }
        #endregion
    }
}
