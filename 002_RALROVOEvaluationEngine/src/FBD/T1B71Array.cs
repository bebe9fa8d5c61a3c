/*
 * Holds a small table of up to four (x, y) rows in a 1-based array, where row 0 and column 0 are
 * never used and n counts the valid rows. After the caller loads all four rows with the
 * eight-argument Put, SortANDDeleteDuplicitiesANDAddPointsIfNecessary first sorts the rows by x
 * with a selection sort built from FindMinIndex and Swap. It then removes rows whose x repeats,
 * using a snapshot made by the private copy constructor, and finally pads the table back to four
 * rows by extending x.
 */
using System;
using static System.Math;

namespace RALROVO.EvaluationEngine.FBD
{
  public class T1B71Array
  {
    private int n;
    private Double[,] p;
    
    /*  ---------------------------------------------------------  */
    
    //  Constructors
    public T1B71Array(){ Create(); }
    
    /// <summary>
    /// The snapshot always copies rows 1 to 4, whatever the current n is, and sets its own n to 4.
    /// </summary>
    private T1B71Array(T1B71Array x) { Create(); n=4; Double[,] pomo=new Double[5,3]; for(int i=1;i<=4;++i)for(int j=1;j<=2;++j)pomo[i,j]=x.Get(i,j); p=pomo; }
    
    /*  ---------------------------------------------------------  */
    
    //  Create the class
    void Create()
    {
      p = new Double[5, 3];
      
      n=0;
    }
    
    /*  ---------------------------------------------------------  */
    
    //  Put pseudo X1 to the table - row
    
    void Put(T1B71Array x, Int32 row)
    {
      // Appends after the current last row: n is incremented first, so the row is written at the
      // new n.
      p[++(n), 1] = x.Get(row,1);
      p[n,2] = x.Get(row,2);
    }
    
    /*  ---------------------------------------------------------  */
    
    //  Get the minimum index in the row and the column
    private Int32 FindMinIndex(Int32 row_start, Int32 row_stop)
    {
      if (row_start > row_stop)
      {
        throw new Exception("T1B71Array.FindMinIndex( int row_start, int row_stop, int col_ ) : row_start > row_stop!");
      }
      if (row_stop > n)
      {
        throw new Exception("T1B71Array.FindMinIndex( int row_start, int row_stop, int col_ ) : row_stop > n!");
      }
      Double vmin=p[row_start,1];
      Int32 index=row_start;
      // Uses a strict less-than, so on equal x values the first index in the range is returned.
      for (Int32 i=row_start+1; i<=row_stop;++i)
        if(p[i,1]<vmin)
        {
          vmin=p[index=i,1];
        }
      return index;
    }
    
    /*  ---------------------------------------------------------  */
    
    //  This meteoda changes tvo rows
    void Swap(Int32 row1, Int32 row2)
    {
      if (row1 < 1 || row2 < 1 || row1 > n || row2 > n) {
        throw new Exception("T1B71Array.Swap( int row1, int row2 ) : This should never happen!");
      }
      if (row1 != row2) {
        for (Int32 i = 1; i <= 2; i++) {
          Double s = p[row1,i];
          p[row1,i] = p[row2,i];
          p[row2,i] = s;
        }
      }
    }
    
    /*  ---------------------------------------------------------  */
    
    //  Sort ascending by the first column
    void Sort()
    {
      for (Int32 i = 1; i <= n; ++i) {
        Int32 index = FindMinIndex(i,n);
        Swap(index,i);
      }
    }
    
    /*  ---------------------------------------------------------  */
    
    // Delete duplicity rows in the first column
    
    void DeleteDuplicityRowsInFirstColumn()
    {
      // Row 1 stays in place and n restarts at 1. Each later row from the snapshot is appended
      // only if its x differs from the last kept x. Because the rows are sorted, equal x values
      // are adjacent, and the first of each run is kept.
      T1B71Array pkpn_pomocny=new T1B71Array(this);
      
      n = 1;
      Double hodnota=p[1, 1];
      
      for (Int32 i = 2; i <= 4; ++i) {
          if (p[i, 1] != hodnota){
            Put(pkpn_pomocny,i);
            hodnota = p[i, 1];
          }
      }
      
    }
    
    /*  ---------------------------------------------------------  */
    
    // Put into rows in our characteristic array
    public void Put(Double x1, Double x2, Double x3, Double x4, Double y1, Double y2, Double y3, Double y4) {
      p[1,1] = x1;
      p[1,2] = y1;
      p[2,1] = x2;
      p[2,2] = y2;
      p[3,1] = x3;
      p[3,2] = y3;
      p[4,1] = x4;
      p[4,2] = y4;
      n=4;
    }
    
    /*  ---------------------------------------------------------  */
    
    // Get the value from the row and the column
    public Double Get(Int32 row, Int32 col) {
      return p[row,col];
    }
    
    /*  ---------------------------------------------------------  */
    
    //  Sort table and delete duplicities
    public void SortANDDeleteDuplicitiesANDAddPointsIfNecessary(){
      Sort();
      DeleteDuplicityRowsInFirstColumn();
      // Missing rows are filled by stepping x up 100 per row from the last kept row and repeating
      // its y. Example: sorted x values 1, 2, 3, 3 become 1, 2, 3 with n = 3, and row 4 then gets
      // x = 103 and the same y as row 3.
      for(Int32 i=n+1; i<=4; ++i){
        p[i,1]=p[n,1]+100*(i-n);
        p[i,2]=p[n,2];
      }
    }
  }
}
