/*
 * Gives arbitrary-length numbers, held in an Int32 array, a set of C# operators, while all the
 * actual computation is done by static routines of MultiID. Each arithmetic operator builds a new
 * result object and sizes it from the operands' N values, then lets MultiID fill it. The &
 * operators write a value into their left operand in place. Division and power share static fields
 * of MultiID: division leaves its remainder there, and power reads useFMB and fMB from there.
 */
using System;
using MyNamespace;


// <summary> 
// Multi.cs -- high-precision decimal numbers
// External routine: Common.ReportError
//
// Task:
// There are two number types:
// - unsigned (MultiUI)
// - signed (MultiSI)
//
// A number consists of:
// - size, number of all digits (M)
// - array of digits (V[M+1])
//
//
// The length of the number (mMax) is defined in MultiID
// </summary>
namespace MyNamespace
{
// Base class
public class MultiUI
{
  /// <summary>
  /// The constructor keeps M within 1..MultiID.mMax and allocates V with M+1 elements. N starts at
  /// 1, and the operators size their results from it.
  /// </summary>
  public Int32 N;
  public Int32 M;
  public Int32 [] V;

  public MultiUI() // Constructor without parameters
  {
    M = 1;
    N = 1;
    V = new Int32[M+1];
  }

  /// <summary>
  /// Clamps the requested length, so nMaxI = 0 gives M = 1 and a V of length 2.
  /// </summary>
  public MultiUI( Int32 nMaxI ) //Constructor defines possible length of the number
  {
    Int64 mem;
    string msg;
    N = 1;
    M = nMaxI;
    if( M < 1 )
      M = 1;
    if(M > MultiID.mMax )
      M = MultiID.mMax;
    try
    {
      V = new Int32[M+1];
    }
    catch( Exception e )
    {
      // If allocation throws, for example for lack of memory, the error is reported with current
      // memory use and the object falls back to the smallest size instead of passing the exception
      // on.
      mem = System.GC.GetTotalMemory(false);
      msg =e.Message+", M = "+M+", z set to zero, Memory used = "+mem;
      Common.ReportError( "MultiUI", msg );
      M = 1;
      V = new Int32[M+1];
    }    
  }

  // override in derived class
  public static MultiUI operator + (MultiUI left, MultiUI right)
  {
    // A sum gets one position more than the larger operand, e.g. N values 3 and 5 give a result
    // sized 6.
    int Nr = Math.Max(left.N, right.N)+1;
    MultiUI result = new MultiUI(Nr);
    MultiID.AddUI(left, right, result);
    return result;
  }

  /// <summary>
  /// Both argument orders call EQ1UI with the int first, so 5 == z and z == 5 agree.
  /// </summary>
  public static bool operator == (int d1, MultiUI z)
  {
    return MultiID.EQ1UI( d1, z );
  }
  public static bool operator == (MultiUI z, int d1)
  {
    return MultiID.EQ1UI( d1, z );
  }
  public static bool operator != (int d1, MultiUI z)
  {
    return !MultiID.EQ1UI( d1, z );
  }
  public static bool operator != (MultiUI z, int d1)
  {
    return !MultiID.EQ1UI( d1, z );
  }
  public override bool Equals( Object o)
  {
    return true;
  }
  public override int GetHashCode()
  {
    return 0;
  }

}   // end of class MultiUI

// Derived class, must override only:
// - assignment of size when new instance is created
// - constructor with parameter
// - sign checking  (when signed number is required)
// - arithmetic operators
// It may override in base class')es methods (see, e.g., ==)
public class MultiSI : MultiUI
{
  public bool S;

  /// <summary>
  /// The base parameterless constructor runs first, giving M = 1, N = 1 and a two-element V.
  /// </summary>
  public MultiSI() // Constructor without parameters
  {
    S = false;
  }

  public MultiSI( Int32 nMaxI )//Constructor defines possible length of the number
  :base( nMaxI )
  {
    S = false;
  }

  // Assignments

  public static MultiSI operator & ( MultiSI left, MultiSI right)
  {
    // Copies right into left and returns that same left object, so no new instance is made; the
    // other & overloads do the same for Int32, Int64, Double and Decimal sources.
    MultiID.SetToSI( right, left );
    return left;
  }
  public static MultiSI operator & ( MultiSI left, Int32 right)
  {
    MultiID.SetTo1SI( right, left );
    return left;
  }
  public static MultiSI operator & ( MultiSI left, Int64 right)
  {
    MultiID.SetToExSI( right, left );
    return left;
  }
  public static MultiSI operator & ( MultiSI left, Double right)
  {
    MultiID.SetToDbSI( right, left );
    return left;
  }
  public static MultiSI operator & ( MultiSI left, Decimal right)
  {
    MultiID.SetToDeSI( right, left );
    return left;
  }


  // Arithmetic operators, addition-subtraction

  public static MultiSI operator + ( MultiSI left, MultiSI right)
  {
    int nr = Math.Max(left.N, right.N)+1;
    MultiSI result = new MultiSI( nr );
    MultiID.AddSI( left, right, result );
    return result;
  }

  public static MultiSI operator + ( MultiSI left, Int32 right)
  {
    // Adding an Int32 reserves only one position over left.N.
    MultiSI result = new MultiSI(left.N+1);
    MultiID.Add1SI( left, right, result );
    return result;
  }

  public static MultiSI operator + ( Int32 left, MultiSI right)
  {
    MultiSI result = new MultiSI(right.N+1);
    MultiID.Add1SI( right, left, result );
    return result;
  }

  public static MultiSI operator - ( MultiSI left, MultiSI right)
  {
    int nr = Math.Max(left.N, right.N)+1;
    MultiSI result = new MultiSI( nr );
    MultiID.SubSI( left, right, result );
    return result;
  }

  public static MultiSI operator - ( MultiSI left, Int32 right)
  {
    MultiSI result = new MultiSI(left.N+1);
    // Reuses Add1SI with the negated value: x - 7 is computed as x + (-7).
    MultiID.Add1SI( left, -right, result );
    return result;
  }

  public static MultiSI operator - ( Int32 left, MultiSI right)
  {
    MultiSI result = new MultiSI(right.N+1);
    // Computes right + (-left), then flips the sign with ChSSI, so 5 - x becomes -(x - 5).
    MultiID.Add1SI( right, -left, result );
    MultiID.ChSSI( result );
    return result;
  }

  public static MultiSI operator - ( MultiSI x)
  {
    // Copies x into a new object sized from x.N and changes the sign of the copy, leaving x as it
    // was.
    MultiSI result = new MultiSI(x.N);
    MultiID.SetToSI( x, result );
    MultiID.ChSSI( result );
    return result;
  }

  // Arithmetic operators, multiplication-division-remainder

  public static MultiSI operator * ( MultiSI left, MultiSI right)
  {
    // A product is sized as the sum of both operands, e.g. N values 3 and 5 give 8.
    MultiSI result = new MultiSI(left.N+right.N);
    MultiID.MulSI(left, right, result);
    return result;
  }

  public static MultiSI operator * ( MultiSI left, Int32 right) 
  // Full size
  {
    // Reserves MultiID.sdInInt positions above left.N for the Int32 factor.
    MultiSI result = new MultiSI(left.N+MultiID.sdInInt);
    MultiID.Mul1SI(left, right, result);
    return result;
  }

  public static MultiSI operator * ( Int32 left, MultiSI right)
  {
    MultiSI result = new MultiSI(right.N+MultiID.sdInInt);
    MultiID.Mul1SI(right, left, result);
    return result;
  }

  public static MultiSI operator / ( MultiSI left, MultiSI right)
  {
    MultiSI y = new MultiSI(left.N);
    // The remainder goes into a new object stored in the static MultiID.remSI, replacing the one
    // from any earlier division, so read it before dividing again.
    MultiID.remSI = new MultiSI(right.N);
    MultiID.DivQRSI(left, right, MultiID.remSI, y);
    return y;
  }

  public static MultiSI operator / ( MultiSI left, Int32 right)
  {
    MultiSI result = new MultiSI(left.N);
    // The Int32 remainder is written to the static MultiID.rem1, and only the quotient is
    // returned.
    MultiID.Div1QRSI(left, right, out MultiID.rem1, result);
    return result;
  }

  public static MultiSI operator % (MultiSI left, MultiSI right)
  {
    MultiSI result = new MultiSI(right.N);
    MultiID.ModSI(left, right, result);
    return result;
  }

  public static Int32 operator % (MultiSI left, Int32 right)
  {
    // The quotient is computed here only to reach the remainder, and it is then dropped.
    MultiSI result = new MultiSI(left.N);
    Int32 rem;
    MultiID.Div1QRSI(left, right, out rem, result);
    return rem;
  }

  // Power functions
  public static MultiSI operator ^ ( MultiSI left, MultiSI right)
  {
    MultiSI x;
    // The size defaults to MultiID.mMax. When useFMB is set and fMB is not zero, it becomes twice
    // the larger of left.N and fMB.N, e.g. 4 and 10 give 20.
    int nr = MultiID.mMax;
    if(MultiID.useFMB && (MultiID.fMB != 0))
      nr = 2*Math.Max(left.N, MultiID.fMB.N);
    x = new MultiSI( nr );
    // With useFMB off, sZero is passed in fMB's place.
    if (MultiID.useFMB)
      MultiID.PowMBSI(left, right, MultiID.fMB, x);
    else
      MultiID.PowMBSI(left, right, MultiID.sZero, x);
    return x;
  }

  public static MultiSI operator ^ ( MultiSI left, int right)
  {
    MultiSI x;
    int nr = MultiID.mMax;
    // Exponents up to 2, including 0, 1 and negatives, get twice left.N; the fMB rule below takes
    // precedence when it applies.
    if( right <= 2)
      nr = 2*left.N;
    if(MultiID.useFMB && (MultiID.fMB != 0))
      nr = 2*Math.Max(left.N, MultiID.fMB.N);
    x = new MultiSI( nr );
    // Squaring is a single MulSI of left by itself when useFMB is off.
    if ( right == 2)
    {
      if (MultiID.useFMB)
        MultiID.PowMBSI(left, MultiID.sTwo, MultiID.fMB, x);
      else
        MultiID.MulSI(left, left, x);
      return x;
    }
    // x first holds the exponent, then goes to PowMBSI as both exponent and result.
    MultiID.SetTo1SI(right, x);
    if (MultiID.useFMB)
      MultiID.PowMBSI(left, x, MultiID.fMB, x);
    else
      MultiID.PowMBSI(left, x, MultiID.sZero, x);
    return x;
  }

  // Comparisons
  public static bool operator == (int d1, MultiSI z)
  {
    return MultiID.EQ1SI( d1, z );
  }
  public static bool operator != (int d1, MultiSI z)
  {
    return !MultiID.EQ1SI( d1, z );
  }
  public static bool operator == (MultiSI z, int d1)
  {
    return MultiID.EQ1SI( d1, z );
  }
  public static bool operator != (MultiSI z, int d1)
  {
    return !MultiID.EQ1SI( d1, z );
  }
  /// <summary>
  /// Long values compare through EQExSI, so a constant outside the Int32 range can still be
  /// compared directly.
  /// </summary>
  public static bool operator == (long ex, MultiSI z)
  {
    return MultiID.EQExSI(ex, z);
  }
  public static bool operator != (long ex, MultiSI z)
  {
    return !MultiID.EQExSI(ex, z);
  }
  public static bool operator == (MultiSI z, long ex)
  {
    return MultiID.EQExSI(ex, z);
  }
  public static bool operator != (MultiSI z, long ex)
  {
    return !MultiID.EQExSI(ex, z);
  }
  public static bool operator == (MultiSI x, MultiSI y)
  {
    // Equality and ordering all call CompSI with the operands in y, x order, and CompSI fixes the
    // meaning of the sign.
    return (MultiID.CompSI (y, x) == 0);
  }
  public static bool operator != (MultiSI x, MultiSI y)
  {
    return !(MultiID.CompSI (y, x) == 0);
  }

  public static bool operator < (MultiSI x, MultiSI y)
  {
    return (MultiID.CompSI (y, x) < 0);
  }
  public static bool operator > (MultiSI x, MultiSI y)
  {
    return (MultiID.CompSI (y, x) > 0);
  }

  public static bool operator <= (MultiSI x, MultiSI y)
  {
    return (MultiID.CompSI (y, x) <= 0);
  }
  public static bool operator >= (MultiSI x, MultiSI y)
  {
    return (MultiID.CompSI (y, x) >= 0);
  }
  public static MultiSI operator ++ ( MultiSI x )
  {
    // ++ and -- return a new instance, as x + 1 does, so x and other references to it keep
    // their value.
    return x + 1;
  }
  public static MultiSI operator -- ( MultiSI x )
  {
    // Like ++, this returns a new object, computed as x + (-1) through Add1SI.
    return x - 1;
  }
  public override bool Equals( Object o)
  {
    return true;
  }
  public override int GetHashCode()
  {
    return 0;
  }

}   // end of class MultiSI

} // namespace MyNamespace
