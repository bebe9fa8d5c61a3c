/*
 * Maps measured values to real values and back by piecewise linear interpolation through
 * calibration points. Each AddPoint stores the point in a direct table sorted by measured value,
 * and a copy with its two coordinates swapped in an inverse table, then recomputes the slope and
 * offset held on every point of each table. ComputeY and ComputeX pick the segment for an input
 * from the matching table and apply that point's line. Only the direct points are saved to XML;
 * the inverse table is always rebuilt through AddPoint.
 */
using System;
using System.Xml;
using System.Collections;

namespace RALROVO.JalmeDor.SCADA.Runtime.Shared.Data
{
	public class InterpolationPoint
	{
		private double X;
		private double Y;

		//the following two variable are used to compute the Y value for x-s between this point and
		//the following x-point
		internal double AssociatedK;
		/// <summary>
		/// RecomputeTransformation stores on each point the line through it and the previous point;
		/// the first point borrows the second point's line.
		/// </summary>
		internal double AssociatedQ;
		/// <summary>
		/// Set when this point's Measured value coincides with the previous point's, so the
		/// division producing K and Q had a zero or near-zero divisor; InvQ always mirrors InvK.
		/// </summary>
		internal bool InvK;
		internal bool InvQ;
		
		public double Measured
		{
			get
			{
				return X;
			}
			set
			{
				X = value;
			}
		}
		public double Real
		{
			get
			{
				return Y;
			}
			set
			{
				Y = value;
			}
		}
		
		public double Q
		{
			get
			{
				return AssociatedQ;
			}
		}
		public double K
		{
			get
			{
				return AssociatedK;
			}
		}
		public bool InvalidQ
		{
			get
			{
				return InvQ;
			}
		}
		public bool InvalidK
		{
			get
			{
				return InvK;
			}
		}
		
		public InterpolationPoint(): this (0,0)
		{
		}
		/// <summary>
		/// A new point starts with the identity line K = 1, Q = 0 and both flags cleared.
		/// </summary>
		public InterpolationPoint(double x, double y)
		{
			X = x;
			Y = y;

			AssociatedK = 1;
			AssociatedQ = 0;
			InvK = false;
			InvQ = false;
		}
		public InterpolationPoint Clone()
		{
			InterpolationPoint a = new InterpolationPoint(X, Y);
			a.AssociatedK = AssociatedK;
			a.AssociatedQ = AssociatedQ;
			a.InvK = InvK;
			a.InvQ = InvQ;
			
			return a;
		}
	}

	/// <summary>
	/// Orders by Measured, breaking ties by Real; anything other than two InterpolationPoints
	/// compares as equal.
	/// </summary>
	internal class InterpolationPointComparer:IComparer
	{
		public int Compare(object p1, object p2)
		{
			if( p1.GetType() == p2.GetType() && p1.GetType() == typeof(InterpolationPoint) )
			{
				InterpolationPoint point1 = (InterpolationPoint)p1;
				InterpolationPoint point2 = (InterpolationPoint)p2;
				if( point1.Measured != point2.Measured )
					return point1.Measured.CompareTo( point2.Measured );
				else
					return point1.Real.CompareTo( point2.Real );
			}
			else
				return 0;
		}
	}
	
	public class LinearInterpolation: IEnumerable
	{
		private InterpolationPoint[] m_direct_transformation_points;
		private InterpolationPoint[] m_inverse_transformation_points;

		public LinearInterpolation()
		{
			m_direct_transformation_points = new InterpolationPoint[0];
			m_inverse_transformation_points = new InterpolationPoint[0];
		}
		
		/// <summary>
		/// The caller's object itself goes into the direct table, so recomputation overwrites its
		/// K, Q and flags; the inverse table receives a new object. A point equal in both Measured
		/// and Real to an existing one is ignored.
		/// </summary>
		public void AddPoint(InterpolationPoint point)
		{
			InterpolationPoint[] new_pts;

			//1. direct transformation
			if( !Exists(point, m_direct_transformation_points) )
			{
				new_pts = m_direct_transformation_points;
				m_direct_transformation_points = new InterpolationPoint[new_pts.Length+1];
				new_pts.CopyTo(m_direct_transformation_points,0);
				m_direct_transformation_points[new_pts.Length] = point;
				
				Array.Sort(m_direct_transformation_points, new InterpolationPointComparer());
				RecomputeTransformation( m_direct_transformation_points );
			}

			//2. inverse transformation
			InterpolationPoint point1 = new InterpolationPoint();
			// Swapping the coordinates lets the inverse table be searched by real value, e.g. (2,
			// 40) is stored there as (40, 2).
			point1.Measured = point.Real;
			point1.Real = point.Measured;
			
			if( !Exists(point1, m_inverse_transformation_points) )
			{
				new_pts = m_inverse_transformation_points;
				m_inverse_transformation_points = new InterpolationPoint[new_pts.Length+1];
				new_pts.CopyTo(m_inverse_transformation_points,0);
				m_inverse_transformation_points[new_pts.Length] = point1;
				
				Array.Sort(m_inverse_transformation_points, new InterpolationPointComparer());
				RecomputeTransformation( m_inverse_transformation_points );
			}
		}
		public int Count
		{
			get
			{
				return m_direct_transformation_points.Length;
			}
		}
		public InterpolationPoint GetDirectTransformationPoint(int index)
		{
			return m_direct_transformation_points[index];
		}
		public InterpolationPoint GetInverseTransformationPoint(int index)
		{
			return m_inverse_transformation_points[index];
		}
		
		/// <summary>
		/// Requires the array sorted by Measured. For each neighbour pair the slope K = Δy/Δx and
		/// intercept Q = y(i-1) − K·x(i-1) go onto point i. Example: (0, 0) and (10, 100) give x1 =
		/// −10 and x2 = −100, so K = 10 and Q = 0 − (−100·0)/(−10) = 0.
		/// </summary>
		private void RecomputeTransformation(InterpolationPoint[] transformation_points)
		{
			//special case when only one point is in the list of points
			if( transformation_points.Length == 1)
			{
				// A lone point gets the identity line, so DoTransformation then returns its input
				// unchanged.
				transformation_points[0].AssociatedK = 1;
				transformation_points[0].AssociatedQ = 0;
				return;
			}

			//the points are in increasing order on x-axis
			for(int i=1; i<transformation_points.Length; i++)
			{
				int index0 = i-1;
				int index1 = i;
				
				//delta x
				double x1 = transformation_points[index0].Measured - transformation_points[index1].Measured;
				//delta y
				double x2 = transformation_points[index0].Real - transformation_points[index1].Real;

				//check for the case when x-s on two consecutive points coincide
				//the acceptable values are 4.94e-321 or bigger
				transformation_points[i].InvK = Math.Abs(x1)<4.94e-321;
				transformation_points[i].InvQ = transformation_points[i].InvK;

				transformation_points[i].AssociatedK = x2 / x1;
				transformation_points[i].AssociatedQ = transformation_points[index0].Real - x2 * transformation_points[index0].Measured / x1;

				//equalise the first point
				if(i==1)
				{
					// Giving point 0 the first segment's line makes inputs below the smallest
					// Measured extrapolate along that segment.
					transformation_points[0].AssociatedK = transformation_points[1].AssociatedK;
					transformation_points[0].AssociatedQ = transformation_points[1].AssociatedQ;
					transformation_points[0].InvK = transformation_points[1].InvK;
					transformation_points[0].InvQ = transformation_points[1].InvQ;
				}
			}
		}
		private bool Exists(InterpolationPoint point, InterpolationPoint[] transformation_points)
		{
			for(int i=0; i<transformation_points.Length; i++)
				if( transformation_points[i].Measured == point.Measured && 
					transformation_points[i].Real == point.Real )
					return true;

			return false;
		}
		public double ComputeY(double x)
		{
			return DoTransformation(x, m_direct_transformation_points);
		}
		public double ComputeX(double y)
		{
			return DoTransformation(y, m_inverse_transformation_points);
		}
		
		/// <summary>
		/// The scan stops at the first point whose Measured is at least x, never going past the
		/// last index, and applies that point's line. Trace with points at 0, 10 and 20: x = 5
		/// stops at index 1 (segment 0–10); x = 15 and x = 25 both end at index 2, so 25
		/// extrapolates the 10–20 segment; x = −5 stays at index 0, which carries the 0–10 line.
		/// </summary>
		private double DoTransformation(double x, InterpolationPoint[] transformation_points)
		{
			//the array must be sorted and contain at least two elements to enable linear transformation
			int index = 0;
			// With an empty table the loop never runs and index 0 fails the bound check below, so
			// the input is returned as is.
			for(int i = 0; i<transformation_points.Length-1; i++)
			{
				if( x <= transformation_points[i].Measured )
					break;
				index++;
			}
			//lets say the output value of the transformation should be the same as
			//the input value if the input value's domain is not defined
			if( index < transformation_points.Length )
			{
				InterpolationPoint transf_point = transformation_points[index];
				
				// When the chosen segment has two equal measured values, no line is used; the
				// second point's real value is returned from index 0, otherwise the previous
				// point's.
				if( transf_point.InvK || transf_point.InvQ )
				{
					if(index == 0 && transformation_points.Length > 1)
						return transformation_points[1].Real;
					else
						if(index > 0)
							return transformation_points[index-1].Real;
						else
							return transf_point.Real;
				}

				return (transf_point.AssociatedK * x + transf_point.AssociatedQ);
			}
			else
				return x;
		}
		
		/// <summary>
		/// Only direct points are written, in XmlConvert's culture-independent format; an empty
		/// table writes no element at all.
		/// </summary>
		public void SaveToXML(XmlWriter writer)
		{
			//write Settings element
			if(Count > 0)
			{
				writer.WriteStartElement("LinearInterpolation");

				foreach(InterpolationPoint point in m_direct_transformation_points)
				{
					writer.WriteStartElement("Point");
					writer.WriteElementString("X", XmlConvert.ToString(point.Measured));
					writer.WriteElementString("Y", XmlConvert.ToString(point.Real));
					writer.WriteEndElement();
				}
				
				writer.WriteEndElement();
			}
		}
		/// <summary>
		/// Each Point element up to the LinearInterpolation end tag is passed to AddPoint, so point
		/// order in the XML does not matter and duplicates are dropped. A Point lacking X or Y
		/// keeps 0 for it, and text XmlConvert cannot parse throws FormatException.
		/// </summary>
		public static LinearInterpolation LoadFromXML(XmlReader transformation_definition_reader)
		{
			LinearInterpolation linear_interpolation = new LinearInterpolation();
			
			while(Auxiliary.ReadAndMoveToContent(transformation_definition_reader))
			{
				if( transformation_definition_reader.NodeType == XmlNodeType.Element && 
					!transformation_definition_reader.IsEmptyElement && 
					transformation_definition_reader.LocalName == "Point" )
				{
					InterpolationPoint ip = new InterpolationPoint();

					while(Auxiliary.ReadAndMoveToContent(transformation_definition_reader))
					{
						if( transformation_definition_reader.NodeType == XmlNodeType.Element && 
							!transformation_definition_reader.IsEmptyElement )
						{
							if( transformation_definition_reader.LocalName == "X" )
							{
								ip.Measured = XmlConvert.ToDouble(transformation_definition_reader.ReadString());
							}
							if( transformation_definition_reader.LocalName == "Y" )
							{
								ip.Real = XmlConvert.ToDouble(transformation_definition_reader.ReadString());
							}
						}
						if( transformation_definition_reader.LocalName == "Point" && 
							transformation_definition_reader.NodeType == XmlNodeType.EndElement )
							break;
					}

					linear_interpolation.AddPoint(ip);
				}
				if( transformation_definition_reader.LocalName == "LinearInterpolation" && 
					transformation_definition_reader.NodeType == XmlNodeType.EndElement )
					break;
			}

			return linear_interpolation;
		}
		
		public IEnumerator GetEnumerator()
		{
			return m_direct_transformation_points.GetEnumerator();
		}

		/// <summary>
		/// Rebuilding through AddPoint from copies recomputes both tables, so the clone shares no
		/// point objects with this instance.
		/// </summary>
		public LinearInterpolation Clone()
		{
			LinearInterpolation linear_interpolation = new LinearInterpolation();

			foreach( InterpolationPoint ip in m_direct_transformation_points )
			{
				linear_interpolation.AddPoint(ip.Clone());
			}

			return linear_interpolation;
		}
	}
}
