/*
 * Shrinks a large point set for clustering, then maps the result back onto it. DownSample buckets
 * MegaCluster's first two coordinates into a grid of about 100 by 100 cells. Each occupied
 * interior cell becomes one averaged point, and every point in any other cell is kept unchanged;
 * the result goes into SmallCluster. After SmallCluster has been labelled, UpSample reuses the
 * same grid, so the grid bounds and cell sizes from DownSample must still hold. Each original
 * point takes the label of its cell, and the centres are then recomputed from the full data.
 */
namespace Pelmemex.VelnoRia.Common.ImagingProcessing
{
    public class SamplingCluster
    {
        public SamplingCluster()
        {
        
        }

        /// <summary>
        /// These cell sizes are replaced by GetMaxMin when DownSample runs.
        /// </summary>
        public SamplingCluster(double deltaX,double deltaY)
        {
          DELTAX = deltaX;
          DELTAY = deltaY;
        }

        private ClusterInfo megaClusterPrivate;
        public ClusterInfo MegaCluster
        {
            get { return megaClusterPrivate; }
            set { megaClusterPrivate = value; }
        }

        private ClusterInfo smallClusterPrivate;
        public ClusterInfo SmallCluster
        {
            get { return smallClusterPrivate; }
            set { smallClusterPrivate = value; }
        }

        int NX;
        int NY;
        double xmin;
        double ymin;
        double xmax = 1;
        double ymax = 1;
        double DELTAX = 0.01;
        double DELTAY = 0.01;
        double[,] gridXcoords;
        double[,] gridYcoords;
        int[,] gridCounts;
        Clustering.CallTypes[,] gridCalls;
        bool[,] gridInterior;
        
        /// <summary>
        /// Two passes in the same order: the first counts the output points so the array can be
        /// sized, and the second fills it. Cell averages come first, followed by the points kept
        /// individually.
        /// </summary>
        public void DownSample()
        {
            if (MegaCluster == null) return;
            InitializeGrid();
            int numRetainedPoints = 0;
            int i_x;
            int i_y;
            for (i_y = 0; i_y < NY; i_y++)
            {
                for (i_x = 0; i_x < NX; i_x++)
                {
                    if (gridCounts[i_y, i_x] == 0) continue;
                    if (!gridInterior[i_y, i_x]) continue;
                    numRetainedPoints++;
                }
            }
            for (int i = 0; i < MegaCluster.numPoints; i++)
            {
                double x = MegaCluster.dataPoints[i][0];
                double y = MegaCluster.dataPoints[i][1];
                int i_xpt = (int)((x - xmin) / DELTAX);
                int i_ypt = (int)((y - ymin) / DELTAY);
                // Every point lies in an occupied cell, so this counts exactly the points that are
                // kept unchanged.
                if (!gridInterior[i_ypt, i_xpt]) numRetainedPoints++;
            }
            double[][] CXYdataPoints = new double[numRetainedPoints][];
            numRetainedPoints = 0;
            for (i_y = 0; i_y < NY; i_y++)
            {
                for (i_x = 0; i_x < NX; i_x++)
                {
                    if (gridCounts[i_y, i_x] == 0) continue;
                    if (!gridInterior[i_y, i_x]) continue;
                    CXYdataPoints[numRetainedPoints] = new double[2];
                    // The summed coordinates divided by the count give the cell's centroid, which
                    // lies inside that cell.
                    CXYdataPoints[numRetainedPoints][0] = gridXcoords[i_y, i_x] / gridCounts[i_y, i_x];
                    CXYdataPoints[numRetainedPoints][1] = gridYcoords[i_y, i_x] / gridCounts[i_y, i_x];
                    numRetainedPoints++;
                }
            }
            for (int i = 0; i < MegaCluster.numPoints; i++)
            {
                double x = MegaCluster.dataPoints[i][0];
                double y = MegaCluster.dataPoints[i][1];
                int i_xpt = (int)((x - xmin) / DELTAX);
                int i_ypt = (int)((y - ymin) / DELTAY);
                if (gridInterior[i_ypt, i_xpt]) continue;
                CXYdataPoints[numRetainedPoints] = new double[2];
                CXYdataPoints[numRetainedPoints][0] = x;
                CXYdataPoints[numRetainedPoints][1] = y;
                numRetainedPoints++;
            }
            SmallCluster = new ClusterInfo();
            SmallCluster.dataPoints = CXYdataPoints;
            // Assigning the point rows has already set numDimensions to 2, and the cluster-count
            // setter sizes the centres using that value before numDimensions is overwritten with
            // MegaCluster's.
            SmallCluster.numSpecifiedClusters = MegaCluster.numSpecifiedClusters;
            SmallCluster.numDimensions = MegaCluster.numDimensions;
            SmallCluster.numMaxClusters = MegaCluster.numMaxClusters;
            SmallCluster.numMinClusters = MegaCluster.numMinClusters;
        }

        /// <summary>
        /// Cells start as Outlier, so an original point whose cell received no label from
        /// SmallCluster ends up labelled Outlier.
        /// </summary>
        public void UpSample()
        {
            if (SmallCluster == null) return;
            if (MegaCluster == null) return;
            gridCalls = new Clustering.CallTypes[NY,NX];
            for(int y_index = 0; y_index < NY; y_index++)
            {
                for (int x_index = 0; x_index < NX; x_index++)
                {
                    gridCalls[y_index, x_index] = Clustering.CallTypes.Outlier;
                }
            }
            for (int i = 0; i < SmallCluster.numPoints; i++)
            {
                double x = SmallCluster.dataPoints[i][0] ;
                double y = SmallCluster.dataPoints[i][1] ;                
                int i_xpt = (int)((x - xmin) / DELTAX);
                int i_ypt = (int)((y - ymin) / DELTAY);
                // When several kept points share a non-interior cell, the last one written decides
                // the label for the whole cell. Integer labels are stored as CallTypes values and
                // cast back below.
                gridCalls[i_ypt, i_xpt] = (Clustering.CallTypes)SmallCluster.pointLabels[i];
            }

            for (int i = 0; i < MegaCluster.numPoints; i++)
            {
                double  x = MegaCluster.dataPoints[i][0] ;
                double  y = MegaCluster.dataPoints[i][1] ;                
                int i_xpt = (int)((x - xmin) / DELTAX);
                int i_ypt = (int)((y - ymin) / DELTAY);
                MegaCluster.pointLabels[i] = (int)gridCalls[i_ypt, i_xpt];
                
            }
            // This shares SmallCluster's centre array rather than copying it, so the recomputed
            // means also appear in SmallCluster.clusterCenters. A cluster with no points in
            // MegaCluster keeps the centre found on the small set.
            MegaCluster.clusterCenters = SmallCluster.clusterCenters;
            MegaCluster.ComputeClusterCenters();
            MegaCluster.numAutoClusters = SmallCluster.numAutoClusters;
        }
        

        /// <summary>
        /// A cell index is the floor of the offset divided by the cell size. With a range of 0 to 2
        /// and DELTAX of 0.02, x = 2 falls in index 100, and NX = 101 leaves room for it.
        /// </summary>
        private void InitializeGrid()
        {
            GetMaxMin();
            double x_diff = xmax - xmin;
            double y_diff = ymax - ymin;
            NX = (int)(x_diff / DELTAX) + 1;
            NY = (int)(y_diff / DELTAY) + 1;
            gridXcoords = new double[NY, NX];
            gridYcoords = new double[NY, NX];
            gridCounts = new int[NY, NX];
            gridInterior = new bool[NY, NX];
            for (int y_index = 0; y_index < NY; y_index++)
            {
                for (int x_index = 0; x_index < NX; x_index++)
                {
                    gridXcoords[y_index, x_index] = 0;
                    gridYcoords[y_index, x_index] = 0;
                    gridCounts[y_index, x_index] = 0;
                    gridInterior[y_index, x_index] = false;
                }
            }
            if (MegaCluster == null) return;
            for (int i = 0; i < MegaCluster.numPoints; i++)
            {
                double x = MegaCluster.dataPoints[i][0];
                double y = MegaCluster.dataPoints[i][1];
                int x_index = (int)((x - xmin) / DELTAX);
                int y_index = (int)((y - ymin) / DELTAY);
                gridXcoords[y_index, x_index] = gridXcoords[y_index, x_index] + x;
                gridYcoords[y_index, x_index] = gridYcoords[y_index, x_index] + y;
                gridCounts[y_index, x_index] = gridCounts[y_index, x_index] + 1;
            }
            // Edge rows and columns are never marked interior. An inner cell counts as interior
            // only if it is occupied and at least two of its four side neighbours are occupied, so
            // isolated and edge points are kept individually.
            for (int y_index = 1; y_index < NY - 1; y_index++)
            {
                for (int x_index = 1; x_index < NX - 1; x_index++)
                {
                    int numFilled = 0;
                    if (gridCounts[y_index - 1, x_index] > 0) numFilled++;
                    if (gridCounts[y_index + 1, x_index] > 0) numFilled++;
                    if (gridCounts[y_index, x_index -1] > 0) numFilled++;
                    if (gridCounts[y_index, x_index +1] > 0) numFilled++;
                    if (numFilled >= 2 && gridCounts[y_index,x_index] > 0)
                    {
                        gridInterior[y_index, x_index] = true;
                    }
                    else
                    {
                        gridInterior[y_index, x_index] = false;
                    }
                }
            }
        }

        /// <summary>
        /// The bounds start at the unit square and only widen, so the grid always covers 0 to 1 on
        /// both axes. Each cell size is one hundredth of the final range; for example, y values up
        /// to 3 give ymax 3 and DELTAY 0.03.
        /// </summary>
        private void GetMaxMin()
        {
            xmax = 1;
            ymax = 1;
            xmin = 0;
            ymin = 0;
            if (MegaCluster == null) return; 
            for (int i = 0; i < MegaCluster.numPoints; i++)
            {
                if (MegaCluster.dataPoints[i][0] > xmax)
                {
                    xmax = MegaCluster.dataPoints[i][0];
                }
                if (MegaCluster.dataPoints[i][1] > ymax)
                {
                    ymax = MegaCluster.dataPoints[i][1];
                }
                if (MegaCluster.dataPoints[i][0] < xmin)
                {
                    xmin = MegaCluster.dataPoints[i][0];
                }
                if (MegaCluster.dataPoints[i][1] < ymin)
                {
                    ymin = MegaCluster.dataPoints[i][1];
                }
            }
            if (xmax > xmin)
            {
                DELTAX = (xmax - xmin) / 100;
            }
            else DELTAX = 0.01;
            if (ymax > ymin)
            {
                DELTAY = (ymax - ymin) / 100;
            }
            else DELTAY = 0.01;
        }
    }
}
