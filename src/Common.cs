/*
 * Static helpers shared by the program: opening files for reading, writing or appending with
 * console reports, changing directory from a quoted name at the front of a command string, setting
 * thread priority, resizing int arrays, and shifting the digit array of a MultiSI. All output goes
 * through MultiID's write methods, and failures go through ReportError, which sets MultiID.muErr.
 * OpenRead falls back to homeDir when the file is not in the current directory, then restores the
 * working directory. FileNm and DelNPBls work together to consume a quoted name from the front of
 * a command string in place.
 */
#pragma warning disable 164, 219, 414, 162
using System;
using System.IO;
using System.Text;
using System.Threading;

namespace MyNamespace
{
public class Common
    {
    /// <summary>
    /// DelNPBls resets this to false on every call.
    /// </summary>
    public static bool noChange;
    public static bool quiet;
    public static int fMC;
    public static int nMax;
    /// <summary>
    /// SetPriority stores the accepted value from 2 to -2 here, with any other input stored as 0.
    /// </summary>
    public static int pri; // for priority
    /// <summary>
    /// Fixed at static initialization to the working directory of that moment, and used as the
    /// fallback and reference directory by OpenRead and ChangeDir.
    /// </summary>
    public static string homeDir = Environment.CurrentDirectory;
    public static string nL;
    /// <summary>
    /// nL is static but set by the instance constructor, so it stays null until a Common object is
    /// created.
    /// </summary>
    public Common() { nL = Environment.NewLine; }

    public static void SingleSpace()
        { SingleSpace(MultiID.outS); }
    public static void SingleSpace(int outB)
        { }

    public static void DoubleSpace(int outB)
        { MultiID.WriteLn(outB); }
    public static void DoubleSpace()
        { DoubleSpace(MultiID.outS); }

    /// <summary>
    /// dir receives the directory the file was found in, or "" on failure; both exception messages
    /// are reported when both attempts fail.
    /// </summary>
    public static bool OpenRead(out StreamReader inF, string fName, out string dir)
        {
        bool ok1, ok2;
        string stEx1, stEx2 = "";
        string curDir = Environment.CurrentDirectory;
        if (!quiet) DoubleSpace();
        dir = curDir;
        inF = null;
        ok1 = OpenReadFile(out inF, fName, out stEx1);
        if (ok1)
            {
            if (!quiet)
                {
                MultiID.WriteDLn("File \"" + fName + "\" opened for reading");
                WCurDir(fName);
                }
            return true;
            }
        // The second attempt happens only when the two directories differ; otherwise stEx2 stays
        // "" and no second message is printed.
        if (curDir != homeDir)
            {
            dir = homeDir;
            Directory.SetCurrentDirectory(homeDir);
            ok2 = OpenReadFile(out inF, fName, out stEx2);
            if (ok2)
                {
                if (!quiet)
                    {
                    MultiID.WriteLn("File \"" + fName + "\" opened for reading");
                    WCurDir(fName);
                    }
                // The working directory is restored before returning so the caller's directory is
                // unchanged; the reader is already open and is unaffected.
                Directory.SetCurrentDirectory(curDir);
                return true;
                }
            Directory.SetCurrentDirectory(curDir);
            }
        dir = "";
        MultiID.WriteLn("Cannot open file \"" + fName + "\" for input");
        MultiID.WriteTLn("Not in current directory " + curDir);
        ReportError("OpenRead", stEx1);
        if (curDir != homeDir)
            {
            MultiID.WriteTLn("Not in home directory " + homeDir);
            ReportError("OpenRead", stEx2);
            }
        return false;
        }

    /// <summary>
    /// Prints nothing: on an exception it returns false and passes the message back in stEx.
    /// </summary>
    public static bool OpenReadFile(out StreamReader inF, string fName, out string stEx)
        {
        inF = null;
        stEx = "";
        try
            {
            inF = new StreamReader(fName);
            return true;
            }
        catch (Exception efr)
            {
            stEx = efr.Message;
            return false;
            }
        }

    /// <summary>
    /// Overwrites any existing file and writes ASCII, so characters outside ASCII are written as
    /// '?'.
    /// </summary>
    public static bool OpenWrite(out StreamWriter outF, string fName)
        {
        outF = null;
        try
            {
            outF = new StreamWriter(fName, false, Encoding.ASCII);
            if (!quiet)
                {
                MultiID.WriteDLn("File \"" + fName + "\" opened for writing");
                WCurDir(fName);
                }
            return true;
            }
        catch (Exception efw)
            {
            MultiID.WriteDLn("Cannot open file \"" + fName + "\" for output");
            WCurDir(fName);
            ReportError("OpenWrite", efw.Message);
            return false;
            }
        }

    /// <summary>
    /// On failure outF is left as it was, so the caller's existing writer is kept.
    /// </summary>
    public static bool OpenAppend(ref StreamWriter outF, string fName)
        {
        try
            {
            outF = new StreamWriter(fName, true, Encoding.ASCII);
            return true;
            }
        catch (Exception efa)
            {
            MultiID.WriteDLn("Cannot open file \"" + fName + "\" for output");
            WCurDir(fName);
            ReportError("OpenAppend", efa.Message);
            return false;
            }
        }

    /// <summary>
    /// muErr is set and a collection forced even when the message is empty; the message is printed
    /// only when muErrRep is on.
    /// </summary>
    public static void ReportError(string who, string errorMessage)
        {
        GC.Collect();
        MultiID.muErr = true;
        if (errorMessage == "") return;
        if (MultiID.muErrRep) MultiID.WriteTLn(who + ": " + errorMessage);
        }

    public static void ChangeDir(ref string st)
        {
        string fName;
        string curDir = "";
        // Wraps an unquoted name in quotes so FileNm can parse it; an empty string becomes a lone
        // quote, which FileNm turns into "" so no change is made.
        if (!(st.Length == 0 || st[0] == '"')) st = '"' + st + '"';
        if (st.Length == 0) st = "\"";
        fName = FileNm(ref st);
        try
            {
            if (!quiet) DoubleSpace();
            curDir = Environment.CurrentDirectory;
            // Asking for the current directory skips the change and is reported as "not changed".
            if (fName == curDir) fName = "";
            if (fName != "") Directory.SetCurrentDirectory(fName);
            }
        catch // could throw execption ArgumentNullException, ArgumentException, IOException, UnauthorizedAccessException, DirectoryNotFoundException, etc.
            {
            MultiID.WriteLn("Path not found!");
            }
        finally
            {
            // Runs after success or failure, comparing against the directory captured before the
            // change.
            if (!quiet)
                {
                if (Environment.CurrentDirectory != curDir)
                    {
                    MultiID.WriteTLn("Directory changed to \"" + Environment.CurrentDirectory + '"');
                    }
                else MultiID.WriteTLn("Directory not changed \"" + Environment.CurrentDirectory + '"');
                MultiID.WriteTLn("Home directory is \"" + homeDir + '"');
                }
            }
        }

    /// <summary>
    /// The first character is skipped as the opening quote; the name runs to the next quote or to
    /// the end. Example: "\"a b\" rest" gives i = 4, returns "a b", and DelNPBls(st, 5) leaves st
    /// as "rest".
    /// </summary>
    public static string FileNm(ref string st)
        {
        int i; string fName;
        if (st.Length == 0) { return ""; }
        i = st.IndexOf("\"", 1);
        if (i <= 0) i = st.Length;
        fName = st.Substring(1, i - 1);
        DelNPBls(ref st, i + 1);
        return fName;
        }

    /// <summary>
    /// Keeps the text up to the first inner space, drops trailing periods, and appends ext when no
    /// '.' follows the first backslash. Example: "data" with "txt" becomes "data.txt".
    /// </summary>
    public static void FixFName(ref string fName, string ext)
        {
        int j, i;
        fName = fName.Trim(new char[] { ' ' });
        i = fName.IndexOf(" ");
        if (i >= 0) fName = fName.Substring(0, i);
        fName = fName.TrimEnd(new char[] { '.' });  // delete a terminal period
        if (fName == "") return;
        j = fName.IndexOf("\\");
        i = fName.IndexOf('.', j + 1);
        if (i < 0 && ext != "") fName = fName + '.' + ext;
        // A dot right after ':' or '\' marks a drive or directory, so the added extension is cut
        // off: "C:" becomes "C:.txt" and then "C:" again, and "dir\" becomes "dir\".
        i = fName.IndexOf(":.");
        if (i < 0) i = fName.IndexOf("\\.");
        if (i >= 0) fName = fName.Substring(0, i + 1);
        }

    public static void WCurDir(string fName)
        {
        string cDir = Directory.GetCurrentDirectory();
        if (cDir.Substring(cDir.Length - 1) != "\\") cDir += '\\';
        // A ':' at index 1 marks a drive-qualified name, so only the directory is printed.
        if (fName.Length > 1 && fName[1] == ':')        // It's a full name
            {
            MultiID.WriteTLn("Directory name = \"" + cDir + '"');
            }
        else
            {
            MultiID.WriteTLn("Full name = \"" + cDir + fName + '"');
            }
        }

    public static void DelNPBls(ref string st, int n) // delete n prefix characters and blanks
        {
        noChange = false;
        // Returning "" here avoids Substring throwing when n is past the end.
        if (n >= st.Length) {st = ""; return;}
        st = st.Substring(n).TrimStart(new char[] {' '});
        }

    public static void DisplayPriority()
        {
        string st = Thread.CurrentThread.Priority.ToString();
        MultiID.WriteSLn("Priority is " + st);
        }
    public static void SetPriority(int p) // number typed in is 2, 1, 0, -1, -2
        {
        if (p == 2) Thread.CurrentThread.Priority = ThreadPriority.Highest;
        else if (p == 1) Thread.CurrentThread.Priority = ThreadPriority.AboveNormal;
        else if (p == -1) Thread.CurrentThread.Priority = ThreadPriority.BelowNormal;
        else if (p == -2) Thread.CurrentThread.Priority = ThreadPriority.Lowest;
        else { p = 0; Thread.CurrentThread.Priority = ThreadPriority.Normal; }
        pri = p;
        }

    /// <summary>
    /// Copies the first min(n, length) entries into a new array of size n; extra entries are zero.
    /// Example: length 5 and n 3 keeps v[0..2]. A negative n or lack of memory throws, and then v
    /// becomes a two-element zero array.
    /// </summary>
    public static void ReDimPreserve(ref int[] v, int n)
        {
        int min, i; int[] vSafe; long H; string st;
        if (n == v.GetLength(0)) return;
        min = Math.Min(n, v.GetLength(0));
        try
            {
            vSafe = new int[min];
            for (i = 0; i < min; i++) vSafe[i] = v[i];
            v = new int[n];
            for (i = 0; i < min; i++) v[i] = vSafe[i];
            }
        catch (Exception efr)
            {     // Maybe no memory is available.
            H = GC.GetTotalMemory(false); // Heap memory used
            st = efr.Message + ", M = " + n + ", v set to zero, Memory used = " + H;
            ReportError("ReDimPreserve", st);
            v = new int[2];
            }
        }

    /// <summary>
    /// Moves the N used elements of V up by iL positions and zeroes the vacated low positions; the
    /// shift must fit within M, or z is cleared. Example: N = 3, M = 10, iL = 2 gives V[2..4] = old
    /// V[0..2], V[0..1] = 0, N = 5.
    /// </summary>
    public static void ShiftL(long iL, MultiSI z)    // z = z<<iL; if iL < 0, shift right
        {
        int i, ii;
        if (iL == 0) return;
        if (iL < 0) { ShiftR(-iL, z); return; }
        if (iL > int.MaxValue) iL = int.MaxValue;
        if (iL < int.MinValue) iL = int.MinValue;
        ii = (int)iL; // iL is long and can be anything; ii fits in an int
        if (ii > z.M - z.N)
            {
            MultiID.MuWriteErr("Signed Integer shift left overflow, continuing...");
            MultiID.ClearSI(z);
            return;
            }
        // Copies from the top down so no element is overwritten before it has moved.
        for (i = z.N - 1; i >= 0; i--) z.V[i + ii] = z.V[i]; // Z.N may be also 0!
        for (i = 0; i < ii; i++) z.V[i] = 0;    // Fill the left side with zeroes.
        z.N += ii;
        }

    /// <summary>
    /// Drops the lowest iR elements; shifting by N or more clears z. Example: N = 5, iR = 2 gives
    /// V[0..2] = old V[2..4], V[3..4] = 0, N = 3.
    /// </summary>
    public static void ShiftR(long iR, MultiSI z)    // z = z>>iR; if iR < 0, shift left
        {
        int i, ii;
        if (iR == 0) return;
        if (iR < 0) { ShiftL(-iR, z); return; }
        if (iR > int.MaxValue) iR = int.MaxValue;
        if (iR < int.MinValue) iR = int.MinValue;
        ii = (int)iR;
        if (ii >= z.N)
            {
            MultiID.ClearSI(z);
            return;
            }
        // Copies from the bottom up, since every read is ahead of the write position.
        for (i = 0; i < z.N - ii; i++) z.V[i] = z.V[i + ii];
        for (i = z.N - ii; i < z.N; i++) z.V[i] = 0;    // Fill the right side with zeroes.
        z.N -= ii;
        }
    }
}
