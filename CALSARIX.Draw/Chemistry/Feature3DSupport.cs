using System;
using System.Collections;
using System.ComponentModel;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;

namespace CALSARIX.Draw.Chemistry
{
	/// <summary>
	/// Support routines for the Feature3D class.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public static class Feature3DSupport
	{
		// Support routines
		internal static double CalcLineVals(ArrayList objList, Point3d center, Point3d vector)
		{
			// A line needs at least two points; fewer return 0 and leave center and vector
			// unchanged.
			if (objList == null || objList.Count < 2)
				return 0;

			double[][] a = new double[3][], u = new double[3][];
			for (int i = 0; i < 3; i++)
			{
				a[i] = new double[3];
			}
			u = new double[3][];
			for (int i = 0; i < 3; i++)
			{
				u[i] = new double[3];
			}

			CalcSVD(objList, a, u, center);
			// The first column of u is the direction of largest spread, which is the line
			// direction.
			vector.x = u[0][0];
			vector.y = u[1][0];
			vector.z = u[2][0];

			double sumError;
			// Two points always lie on a line, so the error is 0.
			if (objList.Count == 2)
				sumError = 0.0;
			else
			{
				// The two smaller singular values measure the spread off the line. The divisor
				// takes away the two points that a line fit uses up; the result is then changed
				// from object units to angstroms.
				sumError = Math.Sqrt((a[1][1] + a[2][2]) / (objList.Count - 2));
				sumError *= SkcWriter.ANGSTROMS_PER_OBJECT_UNIT;
			}
			return sumError;
		}

		// Support routines
		internal static double CalcPlaneVals(ArrayList objList, Point3d center, double[][] u)
		{
			// A plane needs three points; fewer return 0 and leave u unchanged.
			if (objList == null || objList.Count < 3)
				return 0;

			double[][] a = new double[3][];
			for (int i = 0; i < 3; i++)
			{
				a[i] = new double[3];
			}

			CalcSVD(objList, a, u, center);

			double sumError;
			if (objList.Count == 3)
				sumError = 0.0;
			else
			{
				// The smallest singular value measures the spread off the plane. The third column
				// of u is the plane normal.
				sumError = Math.Sqrt(a[2][2] / (objList.Count - 3));
				sumError *= SkcWriter.ANGSTROMS_PER_OBJECT_UNIT;
			}
			return sumError;
		}

		/***********************************************************************
		/  CalcSVD
		/
		/ Sets up an orthonormal basis via singular value decomposition from
		/ a list of points with Cartesian coordinates.  It is assumed that
		/ the list is at least two points for line fits and MINPTSPLANE for 
		/ planes.  
		/***********************************************************************/
		public static void CalcSVD(ArrayList pointList, double[][] a, double[][] u,
			Point3d center)
		{
			if (pointList == null)
				return;
			// calculate centroid 
			Point3d centroid = new Point3d(0.0, 0.0);

			foreach (Node node in pointList)
			{
				// Any node that is not an Atom is cast to Feature3D, so other node types throw an
				// invalid cast exception.
				Point3d pt = (node is Atom) ? ((Atom)node).Xyz : ((Feature3D)node).xyz;
				centroid.Add(pt);
			}
			// An empty list gives a division by zero; the callers above never pass fewer than two
			// points.
			centroid.Divide(pointList.Count);
			if (center != null)
				center.Set(centroid);

			// calculate the values of of the upper diagonal matrix -- symetric so
			// only have to deal with the one half of the matrix.
			ZeroMatrix(a);
			Point3d point = new Point3d();
			foreach (Node node in pointList)
			{
				Point3d pt = (node is Atom) ? ((Atom)node).Xyz : ((Feature3D)node).xyz;
				point.Set(pt);
				point.Subtract(centroid);
				a[0][0] += point.x * point.x;
				a[0][1] += point.x * point.y;
				a[1][1] += point.y * point.y;
				a[1][2] += point.y * point.z;
				a[0][2] += point.x * point.z;
				a[2][2] += point.z * point.z;
			}
			// The lower half is copied from the upper half so that SVD gets the full symmetric
			// matrix.
			a[1][0] = a[0][1];
			a[2][0] = a[0][2];
			a[2][1] = a[1][2];

			double[][] v = new double[3][];
			for (int i = 0; i < 3; i++)
			{
				v[i] = new double[3];
			}
			SVD(a, u, v);
		}

		////////////////////////////////// Local functions ///////////////////////////
		private const double SVDTOL = 0.0001;

		// ***************************************************************
		// Function : zeromatrix
		// Purpose :  Defines a 3x3 matrix of type double to "0"
		// **************************************************************
		private static void ZeroMatrix(double[][] matrix)
		{
			for (int i = 0; i < 3; i++)
				for (int j = 0; j < 3; j++)
					matrix[i][j] = 0.0;
		}

		// ****************************************************************
		// Function : svd
		// Purpose : Main program for singular value decomposition
		// Note : incoming "a" must be a symmetric matrix and this function
		//        does not test for the condition so caveat emptor!
		// ****************************************************************
		private static void SVD(double[][] a, double[][] u, double[][] v)
		{
			int count;

			// Create u to be a 3x3 identiy matrix.
			for (int i = 0; i < 3; i++)
			{
				for (int j = 0; j < 3; j++)
				{
					if (i == j)
					{
						u[i][j] = 1.0;
						v[i][j] = 1.0;
					}
					else
					{
						u[i][j] = 0.0;
						v[i][j] = 0.0;
					}

				} /* j */
			} /* i */

			// These Givens rotations reduce a to upper bidiagonal form. Their left rotations are
			// gathered in u and their right rotations in v.
			PreGiv(a, 0, 1, 0, u);
			PreGiv(a, 0, 2, 0, u);
			PreGiv(a, 1, 2, 1, u);
			PreGiv(a, 1, 0, 2, u);
			PosGiv(a, 1, 0, 1, v);

			do
			{
				double anorm;
				int mr, mc, ml;
				double a11;
				double h11, h12, h22;
				double twohsq;
				double s;
				double pinv;
				double cos;
				double sin;
				double cs;

				anorm = 0.0;

				for (int i = 0; i < 3; i++)
					for (int j = 0; j < 3; j++)
						anorm = anorm + Math.Abs(a[i][j]);

				// Entries under 1e-4 times the mean absolute entry count as zero.
				anorm = anorm * (SVDTOL / 9);

				if (Math.Abs(a[0][1]) <= anorm)
					a[0][1] = 0.0;
				else
				{
					// A zero on the diagonal blocks the shifted step, so its row is rotated away
					// and the loop starts again.
					if (Math.Abs(a[0][0]) <= anorm)
					{
						a[0][0] = 0.0;
						PreGiv(a, 1, 0, 1, u);
						PreGiv(a, 2, 0, 2, u);
						continue; /* while((Math.Abs(a[0][1])) > anorm || (Math.Abs(a[1][2])) > anorm); */
					}
				}

				if (Math.Abs(a[1][2]) <= anorm)
					a[1][2] = 0.0;
				else
				{
					if (Math.Abs(a[1][1]) <= anorm)
					{
						a[1][1] = 0.0;
						PreGiv(a, 2, 1, 2, u);
						continue; /* while((Math.Abs(a[0][1])) > anorm || (Math.Abs(a[1][2])) > anorm); */
					}
				}

				if (a[0][1] == 0)
					ml = 1;
				else
					ml = 0;

				if (a[1][2] == 0)
					mr = 1;
				else
					mr = 2;

				// Both off-diagonal entries are zero, so a is diagonal and the loop ends.
				if (mr == ml)
					break;

				h11 = a[mr - 1][mr - 1] * a[mr - 1][mr - 1];
				if ((mr - ml == 2))
					h11 = h11 + a[0][1] * a[0][1];
				h12 = a[mr - 1][mr - 1] * a[mr - 1][mr];
				h22 = a[mr][mr] * a[mr][mr] + a[mr - 1][mr] * a[mr - 1][mr];
				twohsq = (h11 - h22) / 2;
				// The Wilkinson-style shift comes from the trailing 2x2 block of a transposed
				// times a, which speeds up convergence.
				s = h22 + twohsq - FtnSign(Math.Sqrt(twohsq * twohsq + h12 * h12),
					twohsq);
				a11 = a[ml][ml] * a[ml][ml] - s;
				pinv = a[ml][ml] * a[ml][ml + 1];

				for (count = ml; count < mr; count++)
				{
					ComGiv(pinv, a11, out sin, out cos);
					PosGMU(a, v, sin, cos, count, count + 1);
					PreGiv(a, count, count + 1, count, u);

					if (count < mr - 1)
					{
						a11 = a[count][count + 1];
						pinv = a[count][count + 2];
					}
				} /* fcount */
			} while (true); /* while((Math.Abs(a[0][1])) > anorm || (Math.Abs(a[1][2])) > anorm); */

			SVDiag(u, a, v);
		}


		// ***********************************************************
		// Support routines below.
		// All data structures have been changed to stay 3x3 at all times.
		// Matrix rows and columns start at 0
		// ***********************************************************
		private static double FtnSign(double a, double b)
		{
			// A NaN in b counts as negative here, so the result is negative.
			if (!(b >= 0))
				a = -Math.Abs(a);
			else
				a = Math.Abs(a);

			return a;
		}

		// Pregiv and posgiv:
		//       Make the givens rotation matrix and multiply in place. U is multiplied
		//       by the givens after its transpose in pregiv.
		//
		//       Input: rownum 1,2  for pregiv the rows to alter.
		//              colnum 1,2  for posgiv the columns to alter.
		//              u      the matrix for use in the computation
		//              zcol   the column used in computing the trig values
		//              zrow   the row used in computing the trig values

		private static void PreGiv(double[][] a, int row1, int row2, int zcol,
			double[][] b)
		{
			if (a[row2][zcol] != 0)
			{
				ComGiv(a[row2][zcol], a[row1][zcol], out double f, out double g);
				PreGMU(a, b, f, g, row1, row2);
			}
		}

		private static void PosGiv(double[][] a, int col1, int col2, int zrow,
			double[][] b)
		{
			if (a[zrow][col2] != 0)
			{
				ComGiv(a[zrow][col2], a[zrow][col1], out double f, out double g);
				PosGMU(a, b, f, g, col1, col2);
			}
		}

		// ***********************************************
		// Function : pregmu
		// Purpose : Multiplies givens matrices to
		//   incoming input
		// Return : Actual givens data structure will be replaced with
		//    given rotation matrix for upcoming compuation.
		// Note: only rows row1 to row2 are used in computation
		// ***********************************************
		private static void PreGMU(double[][] a, double[][] b,
			 double s, double c, int row1, int row2)
		{
			double d, e;
			for (int count = 0; count < 3; count++)
			{
				d = a[row1][count];
				e = a[row2][count];
				a[row1][count] = c * d + s * e;
				a[row2][count] = -s * d + c * e;

				d = b[count][row1];
				e = b[count][row2];
				b[count][row1] = c * d + s * e;
				b[count][row2] = -s * d + c * e;
			} // for
		} // pregmu

		// ***********************************************
		// Function : posgmu
		// Purpose : Multiplies givens matrices to
		//   incoming input
		// Return : Actual givens data structure will be replaced with
		//    given rotation matrix for upcoming compuation.
		// Note: only columns col1 to col2 are used in computation
		// ***********************************************
		private static void PosGMU(double[][] a, double[][] b,
			double s, double c, int col1, int col2)
		{
			double d, e;
			for (int count = 0; count < 3; count++)
			{
				d = a[count][col1];
				e = a[count][col2];
				a[count][col1] = c * d + s * e;
				a[count][col2] = -s * d + c * e;

				d = b[col1][count];
				e = b[col2][count];
				b[col1][count] = c * d + s * e;
				b[col2][count] = -s * d + c * e;
			} // for
		} // posgmu

		// **********************************************************
		// Function : comgiv
		// Purpose : To make the scaling factors to make (2,2)
		//	       element symetric.
		// **********************************************************
		private static void ComGiv(double z, double d, out double s, out double c)
		{
			double w;

			// The larger of z and d is used as the divisor so that w stays within [-1, 1] and
			// nothing overflows.
			if (Math.Abs(z) >= Math.Abs(d))
			{
				w = d / z;
				s = 1.0 / Math.Sqrt(1.0 + w * w);
				c = s * w;
			}
			else
			{
				w = z / d;
				c = 1.0 / Math.Sqrt(1.0 + w * w);
				s = c * w;
			}
		} // end of comgiv()

		// **********************************************************
		// Function : svdiag
		// Purpose : To order the singular values so that
		//      sekmat(1,1)>sekmat(2,2)>sekmat(3,3)
		// **********************************************************
		private static void SVDiag(double[][] u, double[][] d, double[][] v)
		{
			for (int count = 0; count < 3; count++)
			{
				// Negative diagonal values are made positive, and the sign is moved into the
				// matching row of v.
				if (d[count][count] < 0)
				{
					d[count][count] = d[count][count] * -1;
					v[count][0] = v[count][0] * -1;
					v[count][1] = v[count][1] * -1;
					v[count][2] = v[count][2] * -1;
				}
			}

			for (int i = 0; i < 2; i++)
			{
				for (int j = i + 1; j < 3; j++)
				{
					if (d[i][i] < d[j][j])
					{
						// A rotation with sine 1 and cosine 0 swaps rows and columns i and j, with
						// a sign change. This sorts the values from largest to smallest so that u
						// keeps its columns in the same order.
						PreGMU(d, u, 1, 0, i, j);
						PosGMU(d, v, 1, 0, i, j);
					}
				}
			}
		} // svdiag ends here

	}
}
