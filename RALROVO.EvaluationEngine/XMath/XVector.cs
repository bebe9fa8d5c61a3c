/*
 * A double vector with 1-based indexing, stored in a 0-based array whose length n is fixed at
 * construction. The arithmetic operators build new vectors through the copy constructor. Add, Null
 * and the two normalizations change the vector in place. Length mismatches and bad indexes throw a
 * plain Exception with the failing values in its message.
 */
using System;

namespace RALROVO.EvaluationEngine.XMath
{
    public class XVector
    {
        /// <summary>
        /// Element count, which is also the highest valid index.
        /// </summary>
        private long n;
        private double[] p;

        public long N { get { return n; } }

        public XVector( long n )
        {
            // Sets n and allocates in one step; a negative n makes the array allocation throw.
            p = new double[this.n = n];
        }
        //Funktion som tar in en vektor och stoppar in dem värden som finns i vektorn i denna
        public XVector( XVector x )
        {
            // Copies each element, so the new vector does not share storage with x.
            p = new double[n = x.Getn()];
            for( int j = 0; j <= n - 1; j++ )
            {
                p[j] = x.p[j];
            }
        }

        public XVector( double x1 )
        {
            p = new double[n = 1];
            p[0] = x1;
        }

        public XVector( double x1, double x2 )
        {
            p = new double[n = 2];
            p[0] = x1;
            p[1] = x2;
        }

        public XVector( double x1, double x2, double x3 )
        {
            p = new double[n = 3];
            p[0] = x1;
            p[1] = x2;
            p[2] = x3;
        }

        public double this[long i]
        {
            get
            {
                // Valid indexes run from 1 to n; index 1 maps to p[0], and index 0 throws.
                if( ( i < 1 ) || ( i > n ) )
                {
                    string s = "double this [ int i ] :get ( i < 1 ) || ( i > n ) , i =" + i.ToString() + ", n =" + n.ToString();
                    throw new Exception( s );
                }
                return p[i - 1];
            }
            set
            {
                if( ( i < 1 ) || ( i > n ) )
                {
                    string s = "double this [ int i ] :set ( i < 1 ) || ( i > n ) , i =" + i.ToString() + ", n =" + n.ToString();
                    throw new Exception( s );
                }
                p[i - 1] = value;
            }
        }

        public static XVector operator +( XVector l, XVector r )
        {
            if( l.n != r.n )
            {
                throw new Exception( "XVector operator + : l.n != r.n" );
            }
            // The length check runs first, then the left side is copied and the right side is
            // added into the copy.
            XVector res = new XVector( l );
            for( int i = 1; i <= res.n; i++ )
            {
                res.p[i - 1] += r.p[i - 1];
            }
            return res;
        }

        public static XVector operator -( XVector l, XVector r )
        {
            if( l.n != r.n )
            {
                throw new Exception( "XVector operator - : l.n != r.n" );
            }
            XVector res = new XVector( l );
            for( int i = 1; i <= res.n; i++ )
            {
                res.p[i - 1] -= r.p[i - 1];
            }
            return res;
        }

        /// <summary>
        /// Dot product; two empty vectors give 0.
        /// </summary>
        public static double operator *( XVector l, XVector r )
        {
            if( l.n != r.n )
            {
                throw new Exception( "XVector operator * : l.n != r.n" );
            }
            double res = 0;
            for( int i = 1; i <= l.n; i++ )
            {
                res += l.p[i - 1] * r.p[i - 1];
            }
            return res;
        }

        public static XVector operator *( XVector l, double r )
        {
            XVector res = new XVector( l );
            for( int i = 1; i <= res.n; i++ )
            {
                res.p[i - 1] *= r;
            }
            return res;
        }

        public static XVector operator *( double l, XVector r )
        {
            XVector res = new XVector( r );
            for( int i = 1; i <= res.n; i++ )
            {
                res.p[i - 1] *= l;
            }
            return res;
        }

        public double GetL1()
        {
            double l1 = 0.0;
            for( int i = 1; i <= n; i++ )
            {
                l1 += Math.Abs( p[i - 1] );
            }
            return l1;
        }

        /// <summary>
        /// Returns the sum of squares without the square root, so (3, 4) gives 25.
        /// </summary>
        public double GetL2()
        {
            double l2 = 0.0;
            for( int i = 1; i <= n; i++ )
            {
                l2 += p[i - 1] * p[i - 1];
            }
            return l2;
        }

        public double GetMaxNorm()
        {
            // Starts from p[0], so an empty vector throws IndexOutOfRangeException.
            double mn = Math.Abs( p[0] );
            for( int i = 1; i <= n - 1; i++ )
            {
                if( Math.Abs( p[i] ) > mn )
                {
                    mn = Math.Abs( p[i] );
                }
            }
            return mn;
        }

        public double GetMin()
        {
            double mn = p[0];
            for( int i = 1; i <= n - 1; i++ )
            {
                if( p[i] < mn )
                {
                    mn = p[i];
                }
            }
            return mn;
        }

        public double GetMax()
        {
            double mn = p[0];
            for( int i = 1; i <= n - 1; i++ )
            {
                if( p[i] > mn )
                {
                    mn = p[i];
                }
            }
            return mn;
        }

        public double GetAverage( int i, int j )
        {
            // The bounds are 1-based and inclusive; for (2, 4, 6, 8), i = 2 and j = 3 give (4 + 6)
            // / 2 = 5.
            if( j < i )
            {
                throw new Exception( "GetAverage( int i, int j ): j < i" );
            }
            if( i < 1 )
            {
                throw new Exception( "GetAverage( int i, int j ): i < 1" );
            }
            if( j > n )
            {
                throw new Exception( "GetAverage( int i, int j ): j > n" );
            }
            double mn = p[i - 1];
            for( int k = i + 1; k <= j; k++ )
            {
                mn += p[k - 1];
            }
            return mn / ( j - i + 1 );
        }

        public void Add( XVector x )
        {
            for( int i = 1; i <= n; i++ )
            {
                // Reads x through its indexer, so an x shorter than this vector throws, and extra
                // elements of a longer x are ignored.
                p[i - 1] += x[i];
            }
        }

        public long Getn()
        {
            return n;
        }

        public XVector VectorMultiplication( XVector x )
        {
            // Cross product of the first three components; for (1, 0, 0) and (0, 1, 0) it gives
            // (0, 0, 1), and a vector with fewer than three elements throws.
            return new XVector( this[2] * x[3] - this[3] * x[2], this[3] * x[1] - this[1] * x[3], this[1] * x[2] - this[2] * x[1] );
        }

        public String ToString( int des_mista )
        {
            String res = "(";
            for( int i = 1; i <= n - 1; i++ )
            {
                // Each element is rounded with Math.Round to des_mista places; the last element is
                // added without a trailing comma, and an empty vector throws on p[-1].
                res += Math.Round( p[i - 1], des_mista ) + ", ";
            }
            res += Math.Round( p[n - 1], des_mista );
            return res + ")";
        }

        public double GetInterpolation( double i )
        {
            // Positions outside 1 to n are clamped to the first or last element.
            if( i < 1 )
            {
                return p[0];
            }
            if( i > n )
            {
                return p[n - 1];
            }
            if( Math.Ceiling( i ) == Math.Floor( i ) )
            {
                return p[(int) i - 1];
            }
            // Linear blend of the two neighbouring elements; for (10, 20) at 1.25 it gives 0.75 *
            // 10 + 0.25 * 20 = 12.5.
            return ( Math.Ceiling( i ) - i ) * p[(int) Math.Floor( i ) - 1] + ( i - Math.Floor( i ) ) * p[(int) Math.Ceiling( i ) - 1];
        }

        public XVector NormalizeL1()
        {
            double l1 = GetL1();
            if( l1 == 0 )
            {
                throw new Exception( "XVector.NormalizeL1(): Vector has L1 norm = 0" );
            }
            else
            {
                // Divides in place and returns this, not a copy; (1, -3) has L1 norm 4 and becomes
                // (0.25, -0.75).
                for( int i = 0; i <= n - 1; i++ )
                {
                    p[i] /= l1;
                }
                return this;
            }
        }

        public XVector NormalizeL2()
        {
            // Takes the square root that GetL2 leaves out; (3, 4) becomes (0.6, 0.8).
            double l2 = Math.Sqrt( GetL2() );
            if( l2 == 0 )
            {
                throw new Exception( "XVector.NormalizeL2(): Vector has L2 norm = 0" );
            }
            else
            {
                for( int i = 0; i <= n - 1; i++ )
                {
                    p[i] /= l2;
                }
                return this;
            }
        }

        public void Null()
        {
            for( int i = 1; i <= n; i++ )
            {
                // Zeroes the elements in place and keeps the length.
                p[i - 1] = 0;
            }
        }
    }
}
