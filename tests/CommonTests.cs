/*
 * Checks the helpers in Common: shifting a number by whole words, opening files to write, append
 * and read (falling back to the home folder), changing folder and splitting quoted names, setting
 * thread priority, and resizing arrays. Console output is captured with Output and values are read
 * with Big, both from MultiTests. Each test that changes the current folder or the priority
 * restores it in a finally block.
 */
using System;
using System.IO;
using System.Numerics;
using System.Threading;
using MyNamespace;
using Xunit;
using static MyNamespace.Tests.MultiTests;

namespace MyNamespace.Tests
{
public class CommonTests
{
  /// <summary>
  /// Each call makes a new, uniquely named folder under the temp path, and the caller deletes it.
  /// </summary>
  static string NewFolder()
  {
    string d = Path.Combine( Path.GetTempPath(), "multi-" + Guid.NewGuid().ToString( "N" ) );
    Directory.CreateDirectory( d );
    return d;
  }

  [Fact]
  public void ShiftLeftAndRight()
  {
    // The capacity is 6 words. -123456789 takes 2, and shifting left by 2 makes 4, so it fits;
    // each word shifted is a factor of 10^8.
    MultiSI z = new MultiSI( 6 ) & -123456789;
    BigInteger v = -123456789;
    Common.ShiftL( 2, z );
    Assert.Equal( v * BigInteger.Pow( 10, 16 ), Big( z ) );
    Common.ShiftR( 1, z );
    Assert.Equal( v * BigInteger.Pow( 10, 8 ), Big( z ) );
    Common.ShiftL( -1, z );
    Assert.Equal( v, Big( z ) );

    MultiID.muErr = false;
    // Back at 2 words, a left shift of 5 would need 7 words, more than 6, so the error flag is set
    // and z is cleared.
    Output( () => Common.ShiftL( 5, z ) );
    Assert.True( MultiID.muErr );
    Assert.True( z == 0 );

    // A zero shifted left keeps zero words on top, which the operators accept.
    Common.ShiftL( 3, z );
    Assert.True( z == 0 );
    Assert.True( z + 5 == 5 );
  }

  [Fact]
  public void OpenWriteAppendAndRead()
  {
    string dir = NewFolder(), home = Common.homeDir, cur = Directory.GetCurrentDirectory();
    string name = "multi-" + Guid.NewGuid().ToString( "N" ) + ".txt";
    StreamWriter w = null;
    StreamReader r = null;
    string found = null;
    try
    {
      Output( () =>
      {
        // The file is written and then appended to in the home folder, so it holds two lines.
        Assert.True( Common.OpenWrite( out w, Path.Combine( home, name ) ) );
        w.WriteLine( "one" );
        w.Close();
        Assert.True( Common.OpenAppend( ref w, Path.Combine( home, name ) ) );
        w.WriteLine( "two" );
        w.Close();
      } );

      // Not in the current folder, so found in the home folder
      Directory.SetCurrentDirectory( dir );
      Output( () => Assert.True( Common.OpenRead( out r, name, out found ) ) );
      Assert.Equal( home, found );
      Assert.Equal( "one", r.ReadLine() );
      Assert.Equal( "two", r.ReadLine() );
      r.Close();

      MultiID.muErr = false;
      bool ok = true;
      // A file found in neither folder makes OpenRead return false, print a message, set muErr and
      // give an empty folder.
      string s = Output( () => ok = Common.OpenRead( out r, "missing-" + name, out found ) );
      Assert.False( ok );
      Assert.Contains( "Cannot open file", s );
      Assert.Equal( "", found );
      Assert.True( MultiID.muErr );
    }
    finally
    {
      Directory.SetCurrentDirectory( cur );
      File.Delete( Path.Combine( home, name ) );
      Directory.Delete( dir, true );
    }
  }

  [Fact]
  public void ChangeDirAndNames()
  {
    string dir = Path.Combine( NewFolder(), "a b" ), cur = Directory.GetCurrentDirectory();
    Directory.CreateDirectory( dir );
    try
    {
      // The folder name has a space, so it is quoted; ChangeDir takes it off the front of the
      // string and leaves the rest.
      string st = "\"" + dir + "\" rest";
      Output( () => Common.ChangeDir( ref st ) );
      Assert.Equal( dir, Directory.GetCurrentDirectory() );
      Assert.Equal( "rest", st );
    }
    finally
    {
      Directory.SetCurrentDirectory( cur );
      Directory.Delete( Path.GetDirectoryName( dir ), true );
    }

    string t = "\"a b\" \"c d\"";
    Assert.Equal( "a b", Common.FileNm( ref t ) );
    Assert.Equal( "c d", Common.FileNm( ref t ) );
    Assert.Equal( "", t );

    // Per these asserts, " name. more" becomes "name.txt", while "name.dat" is kept as it is.
    string f = " name. more";
    Common.FixFName( ref f, "txt" );
    Assert.Equal( "name.txt", f );
    f = "name.dat";
    Common.FixFName( ref f, "txt" );
    Assert.Equal( "name.dat", f );

    string d = "abc   def";
    // Three characters go, then the blanks after them. Asking for more than remain leaves an empty
    // string.
    Common.DelNPBls( ref d, 3 );
    Assert.Equal( "def", d );
    Common.DelNPBls( ref d, 5 );
    Assert.Equal( "", d );
  }

  [Fact]
  public void SetAndDisplayPriority()
  {
    try
    {
      Common.SetPriority( -1 );
      Assert.Equal( ThreadPriority.BelowNormal, Thread.CurrentThread.Priority );
      Assert.Equal( -1, Common.pri );
      Assert.Contains( "Priority is BelowNormal", Output( Common.DisplayPriority ) );
      // 7 is taken as out of range here: the priority goes back to Normal and pri to 0.
      Common.SetPriority( 7 );
      Assert.Equal( ThreadPriority.Normal, Thread.CurrentThread.Priority );
      Assert.Equal( 0, Common.pri );
    }
    finally
    {
      Thread.CurrentThread.Priority = ThreadPriority.Normal;
    }
  }

  [Fact]
  public void ReDimPreserveGrowsAndShrinks()
  {
    int [] v = { 1, 2, 3 };
    Common.ReDimPreserve( ref v, 5 );
    Assert.Equal( new[] { 1, 2, 3, 0, 0 }, v );
    // Shrinking keeps the leading elements. A negative size is reported and sets muErr.
    Common.ReDimPreserve( ref v, 2 );
    Assert.Equal( new[] { 1, 2 }, v );

    MultiID.muErr = false;
    string s = Output( () => Common.ReDimPreserve( ref v, -1 ) );
    Assert.True( MultiID.muErr );
    Assert.Contains( "ReDimPreserve: ", s );
  }
}
}
