/*
 * Serializable integer X/Y pair compared by value, with a hash built from the squared coordinates.
 */
using System;

namespace Pelmemex.VelnoRia.DataModel.AnalysisResult
{
    [Serializable]
    public class Point : PelmemexAppData
    {
        private int m_nX;
        private int m_nY;

        public Point(int x, int y) {
            m_nX = x;
            m_nY = y;
        }
    
        public Point() {
            m_nX = 0;
            m_nY = 0;
        }

        public int X {
            get { return m_nX; }
            set { m_nX = value; }
        }

        public int Y {
            get { return m_nY; }
            set { m_nY = value; }
        }


        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            return (((Point)obj).m_nX == m_nX) && (((Point)obj).m_nY == m_nY);
        }

        /// <summary>
        /// Squaring removes the sign, so (2,3) and (-2,3) share a hash; for (2,3): 13 + 4*3 + 9*37
        /// = 358. Equal points always hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            int id = 13 + (m_nX*m_nX) * 3 + (m_nY * m_nY)*37;

            return id;
        }
    }
}
