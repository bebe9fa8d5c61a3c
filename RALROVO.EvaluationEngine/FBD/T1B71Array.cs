using System;

namespace RALROVO.EvaluationEngine.FBD
{
	/// <summary>
	/// Tato pomocna trida drzi v poli hodnot n-tice [ X , Y ] a provadi nad nimi tyto operace:
	/// 	- Sort()		... usporada body podle rostouci X
	/// 	- DeleteDuplicityRowsInFirstColumn()	... zrusi duplicitni body ( ty musi byt serazeny podle X )
	/// 					Z bodu se stejnym X zustane jen prvni.
	/// 	- SortANDDeleteDuplicitiesANDAddPointsIfNecessary() ... pokud po odstraneni duplicit
	/// 				  nema pole 4 prvky, tak jej doplni vhodne zvolenymi body, tak aby 
	/// 				  pole melo 4 body
	/// </summary>
	public class T1B71Array
	{
		/// <summary>
		/// Count of points in use, occupying rows 1..n of p; 0 after Create, 4 after the public
		/// Put.
		/// </summary>
		int n;
		/// <summary>
		/// Storage is 1-based: rows 1..4 hold points, column 1 is X and column 2 is Y; row 0 and
		/// column 0 stay unused.
		/// </summary>
		double[,] p;

		//! Konstruktor.
		public T1B71Array()
		{
			Create();
		}

		//! Konstruktor - kopirovac.
		T1B71Array( T1B71Array x )
		{
			Create();
			// compute
			this.n = 4;
			// Always copies four rows, whatever x.n is, since duplicate removal reads rows 2..4
			// from the copy.
			double[,] p = new double[5, 3];
			for ( int i = 1;  i <= 4;  i ++ )
			{
				for ( int j = 1;  j <= 2;  j ++ )
				{
					p[i,j] = x.Get(i,j);
				}
			}
			this.p = p;
		}

		//! Inicializaci promennych zajisti tato metoda.
		void Create()
		{
			p = new double[5, 3];
			n = 0;
		}

		//! Metoda put vezme n-tici z radku 'row' objektu x a ulozi ji na dalsi radek v matici p[][]
		void Put( T1B71Array x, int row )
		{
			// Pre-increment appends after the last kept point; at most four appends fit, because
			// row 5 is out of range.
			p[++n,1] = x.Get( row, 1 );
			p[n,2] = x.Get( row, 2 );
		}

		//! Metoda FindMinIndex vraci pozici bodu s nejmensi hodnotou X
		int FindMinIndex( int row_start, int row_stop )
		{
			if ( row_start > row_stop )
			{
				// Fires when called with an empty range, for example Sort with n = 0.
				throw new Exception( "T1B71Array.FindMinIndex( int row_start, int row_stop, int col_ ) : row_start > row_stop!");
			}
			if ( row_stop > n )
			{
				throw new Exception( "T1B71Array.FindMinIndex( int row_start, int row_stop, int col_ ) : row_stop > n!");
			}
			double min = p[row_start,1];
			int index = row_start;
			for ( int i = row_start + 1;  i <= row_stop;  i ++ )
			{
				if ( p[i,1] < min )
				{ index = i;  min = p[index,1]; }
			}
			return index;
		}

		//! Metoda swap vymeni 2 body mezi sebou - v obou rozdenlich matice
		void Swap( int row1, int row2 )
		{
			if ( row1 < 1 || row2 < 1 || row1 > n || row2 > n  )
				{ throw new Exception ( "T1B71Array.Swap( int row1, int row2 ) : This should never happen!" ); }

			if ( row1 != row2 )
			{
				for ( int i = 1;  i <= 2;  i ++ )
				{
					double temp = p[row1,i];
					p[row1,i] = p[row2,i];
					p[row2,i] = temp;
				}
			}
		}

		//! Razeni.
		void Sort()
		{
			// Selection sort; it is not stable, so the Y kept for a repeated X is whichever point
			// lands first.
			for ( int i = 1;  i <= n;  i ++ )
			{
				int min_index = FindMinIndex( i, n );
				Swap( min_index, i );
			}
		}

		
		//! Metoda zrusi body, jejichz X souradnice je stejna jako u predchoziho ponechaneho bodu.
		//! !!! Tato metoda negarantuje, ze bude ve vysledku jeste 4 body
		//! !!! Metodu je potreba aplikovat teprve po funkci Sort()
		void DeleteDuplicityRowsInFirstColumn()
		{
			// The copy is needed because Put overwrites rows of p that the loop still has to read.
			T1B71Array cp = new T1B71Array(this);	// pomocna kopie - novy objekt
			// ulozime rovnou prvni bod
			n = 1;
			// Reads row 1 even if the object was never filled, so callers must fill four points
			// first.
			double x1 = p[1,1];
			for ( int i = 2;  i <= 4;  i ++ )
			{
				// pokud se X lisi od predchoziho ponechaneho bodu
				if ( p[i,1] != x1 )
				{
					this.Put( cp, i );
					x1 = p[i,1];
				}
			} // for ()
		}


		//! Provede utrideni bodu, odstrani body ktere se vyskytji vice nez jednou a doplni vhodnymi 
		//! daty pokud je to treba
		public void SortANDDeleteDuplicitiesANDAddPointsIfNecessary()
		{
			// 1.retez: uspod vstupni data podle X
			this.Sort();
			// 2.retez: odstran duplicitni hodnoty
			this.DeleteDuplicityRowsInFirstColumn();
			// 3.retez: doplne prvky podle potreby
			for ( int i = n + 1;  i <= 4;  i ++ )
			{
				// Padding points are spaced 100 apart in X after the last distinct X with a flat
				// Y; for X values 0, 0, 5, 5 the result is 0, 5, 105, 205.
				p[i,1] = p[n,1] + 100 * ( i - n ); 
				p[i,2] = p[n,2];
			}
		}

		//! Vraci hodnotu s radek 'row' a sloupec 'col'. ( Zakazala bych samostane promenne,
		//! je treba pristupovat tolko metodami v teto tride a rozebehem programu to nesmi menit!!! )
		public double Get( int row, int col )
		{
			return p[row,col];
		}

		//! Ziskma bod-pole a vezme pole a udela z nej matici
		public void Put( double x1, double x2, double x3, double x4,
						 double y1, double y2, double y3, double y4 )
		{
			p[1,1] = x1;
			p[1,2] = y1;
			p[2,1] = x2;
			p[2,2] = y2;
			p[3,1] = x3;
			p[3,2] = y3;
			p[4,1] = x4;
			p[4,2] = y4;
			n = 4;
		}
	};
}
