/*
 * Provides a fixed-length vector of doubles for numeric work. Values are stored in a zero-based
 * array but indexed from 1 through the indexer. The arithmetic operators build new vectors through
 * the copy constructor and throw when lengths differ. Add, NormalizeL1, NormalizeL2 and Null
 * change the vector in place.
 */
using System;

namespace RALROVO.EvaluationEngine.XMath
{
	public class XVector
	{
		private long n;
		public long N { get{ return n; } }
		private double[] p;

		public XVector( long n )
		{
			// The array starts with n zeros. The one, two and three value constructors set n to
			// match their argument count.
			this.n = n;
			p = new double[ this.n];
		}

		// copy constructor
		public XVector( XVector x )
		{
			n = x.Getn();
			p = new double[n];

			for (long i = 0; i <= n-1; i++)
			{
				p[i] = x.p[i];
			}
		}

		public XVector ( double x1 )
		{
			n=1;
			p=new double[n];
			p[0]=x1;
		}

		public XVector ( double x1, double x2 )
		{
			n=2;
			p=new double[n];
			p[0]=x1;
			p[1]=x2;
		}

		public XVector ( double x1, double x2, double x3 )
		{
			n=3;
			p=new double[n];
			p[0]=x1;
			p[1]=x2;
			p[2]=x3;
		}

		/// <summary>
		/// Public positions run from 1 to n and map to p[i-1]. Position 0 or n+1 throws a plain
		/// Exception that names i and n.
		/// </summary>
		public double this[long i]
		{
			get{if(i<1 || i>n) {string s;s="double this [ int i ] :get ( i < 1 ) || ( i > n ) , i ="+i.ToString()+", n ="+n.ToString(); throw new Exception(s);} else return p[i-1];}
			set{if(i<1 || i>n) {string s;s="double this [ int i ] :set ( i < 1 ) || ( i > n ) , i ="+i.ToString()+", n ="+n.ToString(); throw new Exception(s);} else p[i-1]=value;}
		}

		// vector sum
		public static XVector operator +( XVector l, XVector r)
		{
			if( l.n != r.n ) // error
			{
				throw new Exception("XVector operator + : l.n != r.n");
			}
			XVector xout = new XVector( l );

			for (int i = 1; i <= xout.n; i++)
			{
				xout.p[i-1] += r.p[i-1];
			}

			return xout;
		}

		// vector difference
		public static XVector operator -( XVector l, XVector r)
		{
			if( l.n != r.n ) // error
			{
				throw new Exception("XVector operator - : l.n != r.n");
			}
			XVector xout = new XVector( l );

			for (int i = 1; i <= xout.n; i++)
			{
				xout.p[i-1] -= r.p[i-1];
			}

			return xout;
		}

		// scalar multiplication
		public static double operator *( XVector l, XVector r)
		{
			if( l.n != r.n ) // error
			{
				throw new Exception("XVector operator * : l.n != r.n");
			}
			// Accumulates the dot product, so (1,2,3)*(4,5,6) gives 4+10+18 = 32.
			double result = 0.0;

			for (int i = 1; i <= l.n; i++)
			{
				result += l.p[i-1] * r.p[i-1];
			}

			return result;
		}

		// vector times scalar multiplication
		public static XVector operator *( XVector l, double r)
		{
			XVector xout = new XVector( l );

			for (int i = 1; i <= xout.n; i++)
			{
				xout.p[i-1] *= r;
			}
			return xout;
		}

		public static XVector operator *( double l, XVector r)
		{
			XVector xout = new XVector( r );

			for (int i = 1; i <= xout.n; i++)
			{
				xout.p[i-1] *= l;
			}
			return xout;
		}

		public double GetL1()
		{
			double result=0.0;

			for(int i=1; i<=n; i++)
				result += Math.Abs(p[i-1]);

			return result;
		}

		public double GetL2()
		{
			double result=0.0;

			// Returns the sum of squares without a square root, so (3,4) gives 25.
			for(int i=1; i<=n; i++)
				result += (p[i-1]*p[i-1]);

			return result;
		}	

		public double GetMaxNorm()
		{
			// Starts from the first element, so a zero-length vector throws
			// IndexOutOfRangeException here, and GetMin and GetMax behave the same way.
			double temp=Math.Abs(p[0]);
			for(long i=1;i<=(n-1);i++)
				if(Math.Abs(p[i])>temp) temp=Math.Abs(p[i]);
			return temp;
		}

		public double GetMin()
		{
			double temp=p[0];

			for(long i=1;i<=(n-1);i++)
				if(p[i]<temp) temp=p[i];

			return temp;
		}

		public double GetMax()
		{
			double temp=p[0];

			for(long i=1;i<=(n-1);i++)
				if(p[i]>temp) temp=p[i];

			return temp;
		}

		/// <summary>
		/// Averages positions i through j inclusive, counted from 1. For (2,4,6,8), GetAverage(2,3)
		/// gives (4+6)/2 = 5.
		/// </summary>
		public double GetAverage(int i, int j)
		{
			if(j<i) 
				throw new Exception("GetAverage( int i, int j ): j < i");
			if(i<1) 
				throw new Exception("GetAverage( int i, int j ): i < 1");
			if(j>n) 
				throw new Exception("GetAverage( int i, int j ): j > n");
			double temp=p[i-1];

			for(int k=i+1; k<=j; k++)
				temp+= p[k-1];

			return (temp/(j-i+1));
		}

		public void Add(XVector x)
		{
			// Reads x through its 1-based indexer, so an x shorter than this vector throws. Extra
			// elements of a longer x are ignored.
			for(int i=1;i<=n;i++) p[i-1]+=x[i];
		}

		public long Getn()
		{
			return n;
		}

		// the result is always a 3D XVector
		public XVector VectorMultiplication(XVector x)
		{
			// Computes the cross product from positions 1 to 3 only. Both vectors need at least
			// three elements, or the indexer throws.
			XVector temp = new XVector (  this[2]*x[3] - this[3]*x[2],
				this[3]*x[1] - this[1]*x[3],
				this[1]*x[2] - this[2]*x[1] );
			return temp;
		}

		// round result to "des_mista"
		public string ToString(int des_mista)
		{
			string result="(";

			// Rounds each element to des_mista decimals and joins them with ", ", so (1.234,
			// 5.678) with 1 gives (1.2, 5.7).
			for(int i=1; i<=n-1; i++)
			{
				result+= Math.Round(p[i-1],des_mista).ToString() + ", ";
			}

			result+=Math.Round(p[n-1],des_mista).ToString();
			result+=")";

			return result;
		}

		public double GetInterpolation(double i)
		{
			// Values of i below 1 or above n return the end values, and a whole-number i returns
			// that element directly. Otherwise it weights the two neighbours, so for (10,20) an i
			// of 1.25 gives 0.75*10 + 0.25*20 = 12.5.
			if(i<1.0){
				return p[0];
			}
			else if(i>n){
				return p[n-1];
			}
			else if(Math.Ceiling(i)==Math.Floor(i)){
				return p[(int)i-1];
			}
			else{
				return (Math.Ceiling(i)-i)*p[(int)Math.Floor(i)-1]+(i-Math.Floor(i))*p[(int)Math.Ceiling(i)-1];
			}

		}

		// normalize to have L1 equal to 1.0
		public XVector NormalizeL1()
		{
			// Divides in place and returns this same instance, not a copy. An all-zero vector
			// throws instead of being divided by zero.
			double s = GetL1();
			if(s!=0.0)
			{
				for(long i=0; i<=n-1; i++)
					p[i]/=s;
				return this;
			}
			else
				throw (new Exception("XVector.NormalizeL1(): Vector has L1 norm = 0"));
		}
		
		// normalize to have L2 equal to 1.0
		public XVector NormalizeL2()
		{
			// Takes the square root here because GetL2 returns the squared length, so (3,4)
			// becomes (0.6,0.8).
			double s = Math.Sqrt(GetL2());
			if(s!=0.0)
			{
				for(long i=0; i<=n-1; i++)
					p[i]/=s;
				return this;
			}
			else
				throw (new Exception("XVector.NormalizeL2(): Vector has L2 norm = 0"));
		}

		public void Null()
		{
			for(int i=1;i<=n;i++) p[i-1]=0.0;
		}
	}
}
