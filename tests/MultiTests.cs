/*
 * Checks MultiSI and MultiUI arithmetic against System.Numerics.BigInteger. Operands come from
 * Num, which sets words directly, and every result goes back through Big, which also asserts the
 * normal form. So a wrong word, a zero top word or a negative zero all fail. Error cases run
 * inside Output to capture the report, with muErr cleared before and checked after; static
 * switches such as useFMB and muAbort are reset in finally blocks.
 */
using System;
using System.IO;
using System.Numerics;
using MyNamespace;
using Xunit;

// The library's state is static (MultiID, Common, the current folder), so no two tests run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MyNamespace.Tests
{
public class MultiTests
{
  static readonly BigInteger baseM = 100000000;

  // The value of x, read word by word; a result must be normalized.
  internal static BigInteger Big( MultiUI x )
  {
    // Worked: N = 2, V = {5, 12} gives 12*10^8 + 5 = 1200000005.
    BigInteger r = 0;
    for( int i = x.N-1; i >= 0; i-- )
      r = r * baseM + x.V[i];
    Assert.True( x.N == 1 || x.V[x.N-1] != 0, "top word is zero" );
    bool neg = x is MultiSI s && s.S;
    Assert.False( neg && r == 0, "negative zero" );
    return neg ? -r : r;
  }

  // A number holding b, its words set directly
  internal static MultiSI Num( BigInteger b )
  {
    BigInteger m = BigInteger.Abs( b );
    // floor(digits/8) + 1 words always covers the ceil(digits/8) words the value needs. For
    // example, 9 digits give 2 words, and 8 digits give 2 with one spare.
    MultiSI z = new MultiSI( (int)(m.ToString().Length / 8) + 1 );
    // The do-while writes at least one word, so 0 becomes N = 1, V[0] = 0. z.S is false for 0, so
    // no negative zero is built.
    z.N = 0;
    do
    {
      z.V[z.N++] = (int)(m % baseM);
      m /= baseM;
    } while( m != 0 );
    z.S = b < 0;
    return z;
  }

  internal static string Output( Action a )
  {
    TextWriter old = Console.Out;
    StringWriter w = new StringWriter();
    Console.SetOut( w );
    // The finally restores the console even when the action throws, so a failing assert inside
    // does not leave output captured.
    try { a(); }
    finally { Console.SetOut( old ); }
    return w.ToString();
  }

  static readonly BigInteger a = BigInteger.Parse( "123456789012345678901234567890123" );
  static readonly BigInteger b = BigInteger.Parse( "-99999999000000009999999999" );

  [Fact]
  public void AssignFromInt32Int64DoubleDecimalAndNumber()
  {
    MultiSI z = new MultiSI( 40 ), y = new MultiSI( 40 );
    Assert.Equal( Int32.MinValue, Big( z & Int32.MinValue ) );
    Assert.Equal( Int64.MinValue, Big( z & Int64.MinValue ) );
    // 2^70 is exact in a double. A double or decimal with a fraction is truncated toward zero:
    // -2.9 to -2, 12.99 to 12.
    Assert.Equal( BigInteger.Parse( "1180591620717411303424" ), Big( z & Math.Pow( 2, 70 ) ) );
    Assert.Equal( -2, Big( z & -2.9 ) );
    Assert.Equal( BigInteger.Parse( "-79228162514264337593543950335" ), Big( z & Decimal.MinValue ) );
    Assert.Equal( 12, Big( z & 12.99m ) );
    Assert.Equal( 12, Big( y & z ) );

    MultiID.muErr = false;
    Output( () => z = z & Double.NaN );
    Assert.True( MultiID.muErr );
    Assert.Equal( 0, Big( z ) );
  }

  [Fact]
  public void AddAndSubtract()
  {
    // 10^40 - 1 is five words of 99999999, so adding 1 carries through every word. Each value is
    // paired with every other, in both orders.
    BigInteger [] v = { a, b, -a, 0, BigInteger.Pow( 10, 40 ) - 1, 1 };
    foreach( BigInteger p in v )
      foreach( BigInteger q in v )
      {
        Assert.Equal( p + q, Big( Num( p ) + Num( q ) ) );
        Assert.Equal( p - q, Big( Num( p ) - Num( q ) ) );
      }
    MultiSI x = Num( b );
    Assert.Equal( b + 7, Big( x + 7 ) );
    Assert.Equal( b + 7, Big( 7 + x ) );
    Assert.Equal( b - 7, Big( x - 7 ) );
    Assert.Equal( 7 - b, Big( 7 - x ) );
    Assert.Equal( -b, Big( -x ) );
    x++;
    Assert.Equal( b + 1, Big( x ) );
    x--;
    x--;
    Assert.Equal( b - 1, Big( x ) );

    MultiUI u = Num( BigInteger.Pow( 10, 40 ) - 1 );
    Assert.Equal( BigInteger.Pow( 10, 40 ) + a, Big( u + Num( a + 1 ) ) );
  }

  [Fact]
  public void Compare()
  {
    // a and a + 1 differ only in the lowest word, while -1, 0 and 1 test sign against magnitude.
    BigInteger [] v = { -a, b, -1, 0, 1, a, a + 1 };
    foreach( BigInteger p in v )
      foreach( BigInteger q in v )
      {
        MultiSI x = Num( p ), y = Num( q );
        Assert.Equal( p == q, x == y );
        Assert.Equal( p != q, x != y );
        Assert.Equal( p < q, x < y );
        Assert.Equal( p > q, x > y );
        Assert.Equal( p <= q, x <= y );
        Assert.Equal( p >= q, x >= y );
      }
    Assert.True( Num( -5 ) == -5 );
    Assert.True( 5 != Num( -5 ) );
    Assert.True( Num( Int64.MinValue ) == Int64.MinValue );
    Assert.False( 3000000000L == Num( 3000000001L ) );
    Assert.True( (MultiUI)Num( 300000000 ) == 300000000 );
    Assert.True( -1 != (MultiUI)Num( 1 ) );
  }

  [Fact]
  public void Multiply()
  {
    // The operands are about 3,600 and 4,200 words, far longer than the other cases.
    BigInteger p = BigInteger.Pow( 3, 60000 ), q = -BigInteger.Pow( 7, 40000 );
    Assert.Equal( p * q, Big( Num( p ) * Num( q ) ) );
    Assert.Equal( a * b, Big( Num( a ) * Num( b ) ) );
    Assert.Equal( 0, Big( Num( 0 ) * Num( b ) ) );
    // The magnitude of Int32.MinValue is one more than Int32.MaxValue.
    Assert.Equal( b * Int32.MinValue, Big( Num( b ) * Int32.MinValue ) );
    Assert.Equal( -3 * a, Big( -3 * Num( a ) ) );

    // The product in place, into one of the operands
    MultiSI x = new MultiSI( 20 ) & 99999999;
    MultiID.MulSI( x, Num( a ), x );
    Assert.Equal( 99999999 * a, Big( x ) );
  }

  [Fact]
  public void ResultsThatDoNotFitAreReportedAndCleared()
  {
    MultiID.muErr = false;
    MultiSI z = new MultiSI( 1 ) & 5;
    // 99999999 + 1 = 10^8 needs 2 words, one more than z holds.
    Output( () => MultiID.AddSI( Num( 99999999 ), Num( 1 ), z ) );
    Assert.True( MultiID.muErr );
    Assert.Equal( 0, Big( z ) );

    MultiID.muErr = false;
    z = new MultiSI( 4 ) & 5;
    // a has 33 digits, so a*a has 65 and needs 9 words, more than z's 4.
    Output( () => MultiID.MulSI( Num( a ), Num( a ), z ) );
    Assert.True( MultiID.muErr );
    Assert.Equal( 0, Big( z ) );

    // 10^16 * 10^16 takes 5 words, one fewer than the two operands' 6: it fits in 5.
    MultiID.muErr = false;
    BigInteger t = BigInteger.Pow( 10, 16 );
    z = new MultiSI( 5 );
    MultiID.MulSI( Num( t ), Num( t ), z );
    Assert.False( MultiID.muErr );
    Assert.Equal( t * t, Big( z ) );
  }

  [Fact]
  public void Divide()
  {
    // Subtracting 12345 keeps the divisor's low words non-zero. The cases mix signs, put a smaller
    // dividend over a larger divisor (b over a gives quotient 0), and use 300000000, which takes
    // two words.
    BigInteger p = BigInteger.Pow( 3, 3000 ), q = -BigInteger.Pow( 7, 700 ) - 12345;
    BigInteger [][] cases =
    {
      new BigInteger [] { p, q },
      new BigInteger [] { -p, q },
      new BigInteger [] { a, b },
      new BigInteger [] { b, a },
      new BigInteger [] { -a, 300000000 },
      // The first estimate of the quotient word is one too large, and the divisor is added back.
      new BigInteger [] { BigInteger.Parse( "1500000000000000300000000" ), BigInteger.Parse( "500000000000000199999999" ) },
    };
    foreach( BigInteger [] c in cases )
    {
      MultiSI x = Num( c[0] ), y = Num( c[1] );
      // BigInteger.Divide truncates toward zero and Remainder takes the dividend's sign, the same
      // rule DivQRSI keeps. remSI is read right after x / y has set it.
      Assert.Equal( BigInteger.Divide( c[0], c[1] ), Big( x / y ) );
      Assert.Equal( BigInteger.Remainder( c[0], c[1] ), Big( MultiID.remSI ) );
      Assert.Equal( BigInteger.Remainder( c[0], c[1] ), Big( x % y ) );
    }
    MultiSI z = Num( -a );
    Assert.Equal( BigInteger.Divide( -a, -7 ), Big( z / -7 ) );
    // Division by an Int32 leaves its remainder in MultiID.rem1, with the dividend's sign.
    Assert.Equal( (int)BigInteger.Remainder( -a, -7 ), MultiID.rem1 );
    Assert.Equal( (int)BigInteger.Remainder( -a, Int32.MinValue ), z % Int32.MinValue );
  }

  [Fact]
  public void DivideByZeroIsReported()
  {
    MultiID.muErr = false;
    MultiSI q = null, r = null;
    int m = 1;
    // Three divisions by zero are made; every result, and remSI, must be 0, and the report must
    // mention zero.
    string s = Output( () => { q = Num( a ) / Num( 0 ); r = Num( a ) % Num( 0 ); m = Num( a ) % 0; } );
    Assert.True( MultiID.muErr );
    Assert.Contains( "zero", s );
    Assert.Equal( 0, Big( q ) );
    Assert.Equal( 0, Big( MultiID.remSI ) );
    Assert.Equal( 0, Big( r ) );
    Assert.Equal( 0, m );
  }

  [Fact]
  public void Power()
  {
    MultiSI two = new MultiSI( 1 ) & 2;
    Assert.Equal( BigInteger.Pow( 2, 1000 ), Big( two ^ 1000 ) );
    Assert.Equal( BigInteger.Pow( b, 2 ), Big( Num( b ) ^ 2 ) );
    Assert.Equal( BigInteger.Pow( b, 13 ), Big( Num( b ) ^ Num( 13 ) ) );
    Assert.Equal( 1, Big( Num( b ) ^ 0 ) );

    // m has 31 digits and e = a*a has 65, so only reducing at each step keeps the numbers small.
    // The finally turns modular mode off for later tests.
    BigInteger m = BigInteger.Parse( "1000000000000000000000000000057" ), e = a * a;
    MultiID.useFMB = true;
    MultiID.fMB = Num( m );
    try
    {
      Assert.Equal( BigInteger.ModPow( b, e, m ), Big( Num( b ) ^ Num( e ) ) );
      Assert.Equal( BigInteger.ModPow( b, 12345, m ), Big( Num( b ) ^ 12345 ) );
      Assert.Equal( BigInteger.ModPow( b, 2, m ), Big( Num( b ) ^ 2 ) );
    }
    finally
    {
      MultiID.useFMB = false;
      MultiID.fMB = new MultiSI();
    }

    MultiID.muErr = false;
    Output( () => two = Num( b ) ^ -1 );
    Assert.True( MultiID.muErr );
    Assert.Equal( 0, Big( two ) );
  }

  [Fact]
  public void XIMulAndXISquare()
  {
    BigInteger p = BigInteger.Pow( 3, 5000 ), q = BigInteger.Pow( 5, 3000 ) + 1;
    MultiUI x = Num( p ), y = Num( q ), z = new MultiUI( x.N + y.N );
    XIMult.XIMul( x, y, z );
    Assert.Equal( p * q, Big( z ) );

    z = new MultiUI( 2 * x.N );
    XIMult.XISquare( x, z );
    Assert.Equal( p * p, Big( z ) );

    // x times itself into x: the product is built aside and copied back.
    MultiUI w = new MultiUI( 2 * x.N );
    // w is then both operands and the result.
    MultiID.SetToUI( x, w );
    XIMult.XIMul( w, w, w );
    Assert.Equal( p * p, Big( w ) );

    // With muAbort set, the multiply gives up and z must read 0. The flag is static, so it is
    // cleared in finally.
    MultiID.muAbort = true;
    try
    {
      XIMult.XIMul( x, y, z );
    }
    finally
    {
      MultiID.muAbort = false;
    }
    Assert.Equal( 0, Big( z ) );
  }

  [Fact]
  public void FHTConvolutionOfShortSequences()
  {
    // n = 32, and only the first 16 entries of f and g are non-zero. The product's indices
    // therefore reach only 30 and nothing wraps round; c is the convolution computed directly.
    int ldn = 5, n = 1 << ldn;
    double [] f = new double[n], g = new double[n], c = new double[n];
    for( int i = 0; i < n / 2; i++ )
    {
      f[i] = (i * 37 + 11) % 100;
      g[i] = (i * 53 + 7) % 100;
    }
    for( int i = 0; i < n / 2; i++ )
      for( int j = 0; j < n / 2; j++ )
        c[i + j] += f[i] * g[j];
    FHTMult.FHTConvolution0( f, g, ldn );
    for( int i = 0; i < n; i++ )
      Assert.Equal( c[i], g[i], 6 );
  }
}
}
