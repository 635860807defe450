using System;
using System.Diagnostics;
using System.Numerics;
using MyNamespace;


// <summary>
// MultiID.cs -- the routines behind the MultiUI and MultiSI operators
//
// A number holds N words V[0..N-1] of muDMax decimal digits each, least significant first; M is
// its capacity in words and S (MultiSI) true means negative. Every result is normalized: N >= 1,
// the top word non-zero unless the value is 0, and 0 is never negative. A result object may also
// be an operand. A result that does not fit in z.M words is reported and z is cleared.
// </summary>
namespace MyNamespace
{
public class MultiID
{
  // Constants
  public static Int32 muDMax = 8;          // decimal digits in a word
  public static Int32 baseM = 100000000;   // 10^muDMax
  public static Int32 baseMr = 10000;      // the half-word base of the FHT multiply
  public static Int32 maxDigit = 99999999; // the largest word, baseM - 1
  public static Int32 sdInInt = 2;         // words an Int32 spans
  public static Int32 mMax = 1000000;      // the most words a number may have

  // State
  public static bool muErr;                // set by every error, reset by the caller
  public static bool muErrRep = true;      // Common.ReportError prints only when set
  public static bool muAbort;              // Escape was pressed
  public static bool statReq;              // another key was pressed: FHT reports its progress
  public static bool useFMB = false;       // ^ works modulo fMB
  public static MultiSI fMB = new MultiSI();
  public static MultiSI sZero = new MultiSI();
  public static MultiSI sTwo = Ex( 2 );
  public static MultiSI remSI = new MultiSI();  // remainder of the last MultiSI / MultiSI
  public static Int32 rem1;                // remainder of the last MultiSI / Int32
  public static Int32 outS;                // the screen's channel

  static Stopwatch clock = Stopwatch.StartNew();
  static double lastDel;
  static long nextKey;

  static MultiID()
  {
    // FHTMult's constructor sets the constants that its transforms need.
    new FHTMult();
  }

  // Output, to the console

  public static void Write( string s )
  {
    Console.Write( s );
  }
  public static void WriteLn( string s )
  {
    Console.WriteLine( s );
  }
  public static void WriteLn( Int32 outB )
  {
    Console.WriteLine();
  }
  public static void WriteSLn( string s )
  {
    Common.SingleSpace();
    WriteLn( s );
  }
  public static void WriteDLn( string s )
  {
    Common.DoubleSpace();
    WriteLn( s );
  }
  public static void WriteTLn( string s )
  {
    WriteLn( "   " + s );
  }
  public static void MuWriteErr( string s )
  {
    WriteLn( s );
    muErr = true;
  }

  public static double TimerF()
  {
    return clock.Elapsed.TotalSeconds;
  }
  public static void TimeDel()
  {
    double t = TimerF();
    WriteLn( ", " + (t - lastDel).ToString("0.000") + " s" );
    lastDel = t;
  }

  public static void MuInterrupt()
  {
    // The console is looked at no more than ten times a second.
    if( Console.IsInputRedirected || Environment.TickCount64 < nextKey )
      return;
    nextKey = Environment.TickCount64 + 100;
    while( Console.KeyAvailable )
    {
      if( Console.ReadKey( true ).Key == ConsoleKey.Escape )
        muAbort = true;
      else
        statReq = true;
    }
  }

  // Helpers on magnitudes

  // Words in use without the zero words on top, at least 1
  static Int32 Len( MultiUI x )
  {
    Int32 n = x.N;
    while( n > 1 && x.V[n-1] == 0 )
      n--;
    return n;
  }

  static bool IsZero( MultiUI x )
  {
    return Len( x ) == 1 && x.V[0] == 0;
  }

  // -1, 0 or 1 as |x| is less than, equal to or greater than |y|
  static Int32 CmpMag( MultiUI x, MultiUI y )
  {
    Int32 nx = Len( x ), ny = Len( y );
    if( nx != ny )
      return nx < ny ? -1 : 1;
    for( Int32 i = nx-1; i >= 0; i-- )
      if( x.V[i] != y.V[i] )
        return x.V[i] < y.V[i] ? -1 : 1;
    return 0;
  }

  // The sign of y - x, x and y with the signs xs and ys
  static Int32 Comp( MultiUI x, bool xs, MultiUI y, bool ys )
  {
    Int32 c = CmpMag( y, x );
    if( c == 0 && IsZero( x ) )
      return 0;
    if( xs != ys )
      return xs ? 1 : -1;
    return xs ? -c : c;
  }

  // z = the first n words of w, negative when neg; reported and cleared when it doesn't fit
  static void Store( Int32 [] w, Int32 n, bool neg, MultiUI z )
  {
    while( n > 1 && w[n-1] == 0 )
      n--;
    if( n > z.M )
    {
      MuWriteErr( "Result of " + n + " words > z.M = " + z.M + ", z set to zero" );
      ClearUI( z );
      return;
    }
    Array.Copy( w, z.V, n );
    z.N = n;
    if( z is MultiSI s )
      s.S = neg && (n > 1 || w[0] != 0);
  }

  // w = the n words of a times m; returns the words of w in use
  static Int32 MulWords( Int32 [] a, Int32 n, long m, Int32 [] w )
  {
    long c = 0;
    Int32 i;
    for( i = 0; i < n; i++ )
    {
      c += a[i] * m;
      w[i] = (Int32)(c % baseM);
      c /= baseM;
    }
    for( ; c != 0; i++ )
    {
      w[i] = (Int32)(c % baseM);
      c /= baseM;
    }
    return i;
  }

  // q = the n words of a divided by d; q may be a; returns the remainder
  static long DivWords( Int32 [] a, Int32 n, long d, Int32 [] q )
  {
    long r = 0;
    for( Int32 i = n-1; i >= 0; i-- )
    {
      r = r * baseM + a[i];
      q[i] = (Int32)(r / d);
      r %= d;
    }
    return r;
  }

  // |x| = q*|y| + r, |y| not 0 (Knuth's algorithm D)
  static void DivMag( MultiUI x, MultiUI y, out Int32 [] q, out Int32 [] r )
  {
    Int32 nx = Len( x ), ny = Len( y ), i, j;
    if( nx < ny )
    {
      q = new Int32[1];
      r = new Int32[nx];
      Array.Copy( x.V, r, nx );
      return;
    }
    q = new Int32[nx];
    if( ny == 1 )
    {
      r = new Int32[] { (Int32)DivWords( x.V, nx, y.V[0], q ) };
      return;
    }
    // Both are multiplied by f, which brings the divisor's top word to baseM/2 or above.
    long f = baseM / (y.V[ny-1] + 1L), b = baseM;
    Int32 [] u = new Int32[nx+1], v = new Int32[ny];
    MulWords( x.V, nx, f, u );
    MulWords( y.V, ny, f, v );
    for( j = nx-ny; j >= 0; j-- )
    {
      long num = u[j+ny] * b + u[j+ny-1];
      long qh = num / v[ny-1], rh = num % v[ny-1];
      while( qh >= b || qh * v[ny-2] > rh * b + u[j+ny-2] )
      {
        qh--;
        rh += v[ny-1];
        if( rh >= b )
          break;
      }
      // u[j..j+ny] -= qh * v
      long c = 0, t = 0;
      for( i = 0; i < ny; i++ )
      {
        c += qh * v[i];
        t += u[i+j] - c % b;
        c /= b;
        u[i+j] = (Int32)((t + b) % b);
        t = t < 0 ? -1 : 0;
      }
      t += u[j+ny] - c;
      if( t < 0 )
      {
        // qh was one too large: add v back.
        qh--;
        c = 0;
        for( i = 0; i < ny; i++ )
        {
          c += u[i+j] + (long)v[i];
          u[i+j] = (Int32)(c % b);
          c /= b;
        }
        t += c;
      }
      u[j+ny] = (Int32)t;
      q[j] = (Int32)qh;
    }
    r = new Int32[ny];
    DivWords( u, ny, f, r );
  }

  // z = x + y, x and y with the signs xs and ys
  static void AddS( MultiUI x, bool xs, MultiUI y, bool ys, MultiUI z )
  {
    Int32 sg = (xs == ys) ? 1 : -1, c = 0;
    if( sg < 0 && CmpMag( x, y ) < 0 )
    {
      MultiUI t = x;
      x = y;
      y = t;
      xs = ys;
    }
    Int32 nx = Len( x ), ny = Len( y ), n = Math.Max( nx, ny )+1;
    Int32 [] w = new Int32[n];
    for( Int32 i = 0; i < n; i++ )
    {
      c += (i < nx ? x.V[i] : 0) + sg * (i < ny ? y.V[i] : 0);
      w[i] = (c + baseM) % baseM;
      c = (c < 0) ? -1 : c / baseM;
    }
    Store( w, n, xs, z );
  }

  // A number holding d
  static MultiSI Ex( long d )
  {
    MultiSI t = new MultiSI( 3 );
    SetToExSI( d, t );
    return t;
  }

  static void SetToBig( BigInteger b, MultiSI z )
  {
    Int32 [] w = new Int32[b.GetByteCount()/3 + 1];
    BigInteger m = BigInteger.Abs( b );
    Int32 n = 0;
    do
    {
      w[n++] = (Int32)(m % baseM);
      m /= baseM;
    } while( m != 0 );
    Store( w, n, b.Sign < 0, z );
  }

  // Unsigned

  public static void ClearUI( MultiUI z )
  {
    z.N = 1;
    z.V[0] = 0;
    if( z is MultiSI s )
      s.S = false;
  }

  public static void SetToUI( MultiUI x, MultiUI z )
  {
    if( !ReferenceEquals( x, z ) )
      Store( x.V, Len( x ), x is MultiSI s && s.S, z );
  }

  public static void AddUI( MultiUI x, MultiUI y, MultiUI z )
  {
    AddS( x, false, y, false, z );
  }

  public static bool EQ1UI( Int32 d, MultiUI z )
  {
    MultiSI t = Ex( d );
    return Comp( t, t.S, z, false ) == 0;
  }

  // Signed, assignments

  public static void ClearSI( MultiSI z )
  {
    ClearUI( z );
  }

  public static void SetToSI( MultiSI x, MultiSI z )
  {
    SetToUI( x, z );
  }

  public static void SetTo1SI( Int32 d, MultiSI z )
  {
    SetToExSI( d, z );
  }

  public static void SetToExSI( long d, MultiSI z )
  {
    SetToBig( d, z );
  }

  public static void SetToDbSI( double d, MultiSI z )
  {
    if( double.IsNaN( d ) || double.IsInfinity( d ) )
    {
      MuWriteErr( "SetToDbSI: " + d + " is not a number, z set to zero" );
      ClearSI( z );
      return;
    }
    SetToBig( new BigInteger( d ), z );
  }

  public static void SetToDeSI( decimal d, MultiSI z )
  {
    SetToBig( new BigInteger( d ), z );
  }

  // Signed, addition-subtraction

  public static void AddSI( MultiSI x, MultiSI y, MultiSI z )
  {
    AddS( x, x.S, y, y.S, z );
  }

  public static void SubSI( MultiSI x, MultiSI y, MultiSI z )
  {
    AddS( x, x.S, y, !y.S, z );
  }

  public static void Add1SI( MultiSI x, Int32 d, MultiSI z )
  {
    AddSI( x, Ex( d ), z );
  }

  public static void ChSSI( MultiSI z )
  {
    z.S = !z.S && !IsZero( z );
  }

  // Signed, comparisons

  // -1, 0 or 1 as y is less than, equal to or greater than x
  public static Int32 CompSI( MultiSI x, MultiSI y )
  {
    return Comp( x, x.S, y, y.S );
  }

  public static bool EQ1SI( Int32 d, MultiSI z )
  {
    return EQExSI( d, z );
  }

  public static bool EQExSI( long d, MultiSI z )
  {
    return CompSI( Ex( d ), z ) == 0;
  }

  // Signed, multiplication-division

  public static void MulSI( MultiSI x, MultiSI y, MultiSI z )
  {
    bool neg = x.S != y.S;
    // XIMul needs room for x.N + y.N words; a product one word shorter may still fit in z.
    MultiUI w = z;
    if( x.N + y.N > z.M )
      w = new MultiUI( x.N + y.N );
    XIMult.XIMul( x, y, w );
    Store( w.V, w.N, neg, z );
  }

  public static void Mul1SI( MultiSI x, Int32 d, MultiSI z )
  {
    Int32 nx = Len( x );
    Int32 [] w = new Int32[nx + sdInInt];
    Store( w, MulWords( x.V, nx, Math.Abs( (long)d ), w ), x.S != (d < 0), z );
  }

  // q = x / y toward zero, r = x - q*y with x's sign
  public static void DivQRSI( MultiSI x, MultiSI y, MultiSI r, MultiSI q )
  {
    if( IsZero( y ) )
    {
      MuWriteErr( "Division by zero, quotient and remainder set to zero" );
      ClearSI( q );
      ClearSI( r );
      return;
    }
    bool qs = x.S != y.S, rs = x.S;
    Int32 [] qw, rw;
    DivMag( x, y, out qw, out rw );
    Store( qw, qw.Length, qs, q );
    Store( rw, rw.Length, rs, r );
  }

  public static void Div1QRSI( MultiSI x, Int32 d, out Int32 rem, MultiSI q )
  {
    rem = 0;
    if( d == 0 )
    {
      MuWriteErr( "Division by zero, quotient and remainder set to zero" );
      ClearSI( q );
      return;
    }
    Int32 nx = Len( x );
    Int32 [] w = new Int32[nx];
    long r = DivWords( x.V, nx, Math.Abs( (long)d ), w );
    rem = (Int32)(x.S ? -r : r);
    Store( w, nx, x.S != (d < 0), q );
  }

  public static void ModSI( MultiSI x, MultiSI y, MultiSI z )
  {
    DivQRSI( x, y, z, new MultiSI( x.N ) );
  }

  // Power

  // a * c, reduced modulo m when mod is set
  static MultiSI MulMB( MultiSI a, MultiSI c, MultiSI m, bool mod )
  {
    MultiSI p = new MultiSI( a.N + c.N );
    MulSI( a, c, p );
    if( mod )
      ModSI( p, m, p );
    return p;
  }

  // z = x^y, every step reduced modulo m when m is not 0
  public static void PowMBSI( MultiSI x, MultiSI y, MultiSI m, MultiSI z )
  {
    if( y.S )
    {
      MuWriteErr( "PowMBSI: negative exponent, z set to zero" );
      ClearSI( z );
      return;
    }
    // The exponent is read before z, which may be y, is written.
    Int32 ne = Len( y );
    Int32 [] e = new Int32[ne];
    Array.Copy( y.V, e, ne );
    MultiSI b = new MultiSI( x.N ), r = Ex( 1 );
    SetToSI( x, b );
    bool mod = m != 0;
    if( mod )
    {
      ModSI( b, m, b );
      ModSI( r, m, r );
    }
    bool err = muErr;
    muErr = false;
    while( !muErr && !muAbort && (ne > 1 || e[0] != 0) )
    {
      if( DivWords( e, ne, 2, e ) != 0 )
        r = MulMB( r, b, m, mod );
      if( e[ne-1] == 0 && ne > 1 )
        ne--;
      if( ne > 1 || e[0] != 0 )
        b = MulMB( b, b, m, mod );
    }
    if( muErr || muAbort )
      ClearSI( z );
    else
      SetToSI( r, z );
    muErr |= err;
  }

}   // end of class MultiID

} // namespace MyNamespace
