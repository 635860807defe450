/*
 * Runs the library as a caller would: small signed numbers are built, added, subtracted and
 * compared, two long powers are multiplied, divided and reduced, and 2^1000 is raised plainly and
 * then modulo 1000000007. Two results go through a temporary file, and its first line is read
 * back. Every number is shown through Text.
 */
using System;
using System.IO;
using System.Text;
using MyNamespace;


// <summary>
// Program.cs -- the library used as a caller uses it; every result is printed in decimal
// </summary>
public class Example
{
  // The decimal text of x: the top word unpadded, every word below it 8 digits
  static string Text( MultiSI x )
  {
    // Worked: a negative number with N = 2, V = {5, 12} gives "-", then "12", then "00000005",
    // which is -1200000005. A normalized zero prints as "0".
    StringBuilder s = new StringBuilder( x.S ? "-" : "" );
    s.Append( x.V[x.N-1] );
    for( Int32 i = x.N-2; i >= 0; i-- )
      s.Append( x.V[i].ToString( "D8" ) );
    return s.ToString();
  }

  public static void Main()
  {
    MultiSI a = new MultiSI( 4 ) & 123456789;
    MultiSI b = new MultiSI( 4 ) & -98765432109876L;
    MultiSI c = new MultiSI( 4 ) & 6.02214076e23;
    Console.WriteLine( "a = " + Text( a ) + ", b = " + Text( b ) + ", c = " + Text( c ) );
    Console.WriteLine( "a + b = " + Text( a + b ) );
    Console.WriteLine( "c - a = " + Text( c - a ) );
    Console.WriteLine( "a < b: " + (a < b) + ", b < c: " + (b < c) + ", a == 123456789: " + (a == 123456789) );

    // Two numbers of over a thousand digits, multiplied by the FHT
    MultiSI x = (new MultiSI( 1 ) & 3) ^ 2500;
    MultiSI y = (new MultiSI( 1 ) & 7) ^ 1500;
    MultiSI p = x * y;
    string t = Text( p );
    Console.WriteLine( "3^2500 * 7^1500 = " + t.Substring( 0, 20 ) + "..." + t.Substring( t.Length-20 ) +
      " (" + t.Length + " digits, " + p.N + " words)" );

    // b is negative, so the quotient text starts with a minus sign and its length counts
    // characters, not digits. The remainder, read from MultiID.remSI, takes p's sign.
    string q = Text( p / b );
    Console.WriteLine( "p / b = " + q.Substring( 0, 20 ) + "... (" + q.Length + " characters), remainder " +
      Text( MultiID.remSI ) );
    Console.WriteLine( "p % 1000007 = " + (p % 1000007) );

    MultiSI two = new MultiSI( 1 ) & 2;
    string pow = Text( two ^ 1000 );
    Console.WriteLine( "2^1000 = " + pow );
    // While useFMB is set, ^ reduces modulo fMB, so the second result is a residue. Clearing the
    // flag afterwards keeps later powers exact.
    MultiID.useFMB = true;
    MultiID.fMB = new MultiSI( 2 ) & 1000000007;
    Console.WriteLine( "2^1000 mod 1000000007 = " + Text( two ^ 1000 ) );
    MultiID.useFMB = false;

    StreamWriter w;
    StreamReader r;
    string name = Path.Combine( Path.GetTempPath(), "multi-example.txt" ), dir;
    if( Common.OpenWrite( out w, name ) )
    {
      w.WriteLine( "2^1000 = " + pow );
      w.WriteLine( "3^2500 * 7^1500 = " + t );
      w.Close();
    }
    if( Common.OpenRead( out r, name, out dir ) )
    {
      Console.WriteLine( "Read back: " + r.ReadLine() );
      r.Close();
    }
  }
}
