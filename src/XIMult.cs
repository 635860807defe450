/*
 * Multiplies or squares numbers stored as MultiUI limb arrays by convolution through FHTMult.
 * XIMul and XISquare size the transform with FHTnLdn and spread each limb over one, two or four
 * doubles. They then convolve, round and carry, and pack the entries back into limbs. Each result
 * is checked by comparing SumOfDigits checksums and by the largest rounding error. A failing
 * result is recomputed up to twice, and when MultiID.muDMax is 8 the last try uses base-100 parts.
 */
using System;

namespace MyNamespace {
    public class XIMult {

        public XIMult () { 
        }

        /// <summary>
        /// Picks n = 2^ldn as the smallest power of two that is at least 2*max(xN, yN). That size
        /// holds all xN+yN product entries without wraparound and keeps each input in the lower
        /// half, as FHT0 requires. The check below steps back once if Math.Log of an exact power of
        /// two comes out just above the integer. For example, xN=5, yN=3 gives n=16, and xN=yN=4
        /// gives n=8.
        /// </summary>
        public static void FHTnLdn (int xN, int yN, out int n, out int ldn) {
        // n >= 2*max(xN,yN) not 2*(xN+yN)
            int maxN = 2 * Math.Max (xN, yN);
            ldn = (int)Math.Ceiling (Math.Log (maxN, 2.0));
            n = 1 << ldn;

            if (n >= maxN + maxN) {
                ldn = ldn - 1;
                n = 1 << ldn;
            }
        }

        /// <summary>
        /// Sums the limbs V[0..N-1] modulo MultiID.maxDigit, subtracting at most once per step.
        /// This stays exact only while every limb is below maxDigit. The callers compare this
        /// checksum of the product against the product of the inputs' checksums.
        /// </summary>
        private static int SumOfDigits (MultiUI x) {
            int mod99 = 0;
            for (int i = 0; i < x.N; i++) {
                mod99 += x.V[i];
                if (mod99 >= MultiID.maxDigit)
                    mod99 -= MultiID.maxDigit;
            }
            return mod99;
        }

        /// <summary>
        /// Writes x*y into z. When z is x or y, the product is built in a fresh w and copied into z
        /// at the end, so the inputs are not overwritten while they are still being read. If w
        /// cannot hold xn+yn limbs, the error is reported and nothing is computed.
        /// </summary>
        public static void XIMul (MultiUI x, MultiUI y, MultiUI z) {
            MultiUI w = z;
            if (ReferenceEquals(x, z) || ReferenceEquals(y, z))
                w = new MultiUI(x.N + y.N);

            int xn = x.N, yn = y.N, tmn, mres, n, ldn;
            tmn = xn + yn;

            if (tmn > w.M) {
                Common.ReportError("XIMul", "z.N " + tmn + " > z.M " + w.M);
                return;
            }

            // The same object passed twice is squared, which needs only one forward transform.
            if (ReferenceEquals(x, y)) {
                XISquare(x, w);
                MultiID.SetToUI(w, z);
                return;
            }

            // mud counts attempts from 0. When muDMax is 8, attempts 0 and 1 split limbs in base
            // baseMr and attempt 2 splits them into base-100 parts; other settings repeat the same
            // base every time. The loop ends when the checks pass or after attempt 2.
            int mud = -1;
            int sumDig1, sumDig2, sumDigProd, sumDig;
            double maxError, radix;

            do {
            // For automatic fail-over to safe radix 2^26 code or 2^25 radix
            // 100 code in case of broken FHT, broken hardware.
                mud += 1;
                if (MultiID.muDMax != 8)
                    radix = MultiID.baseM;
                else if (mud < 2)
                    radix = MultiID.baseMr;
                else
                    radix = 100;

                GC.Collect();
                double r1 = MultiID.TimerF ();

                // Splitting each limb into two or four parts multiplies the entry count by the
                // same factor, so the size is computed from the scaled counts.
                if (MultiID.muDMax != 8)
                    FHTnLdn(xn, yn, out n, out ldn);
                else if (mud < 2)
                    FHTnLdn(xn + xn, yn + yn, out n, out ldn);
                else
                    FHTnLdn(xn + xn + xn + xn, yn + yn + yn + yn, out n, out ldn);

                // A size above 2^25 entries is refused: z is cleared and muErr is set instead.
                if (n > 1 << 25) {
                    int vdigit;
                    vdigit = 8 * Math.Max (xn, yn);
                    if (mud < 2) {
                        MultiID.WriteLn ("Numbers too large for FHT multiply, digits = ");
                        MultiID.WriteLn (vdigit + " > 2^26 = 67,108,864");
                    }
                    else {
                        MultiID.WriteLn ("Numbers too large for radix 100 FHT multiply, digits = ");
                        MultiID.WriteLn(vdigit + " > 2^25 = 33,554,432");
                    }
                    MultiID.muErr = true;
                    MultiID.ClearUI (z);
                    return;
                }

                sumDig1 = SumOfDigits(x);
                sumDig2 = SumOfDigits(y);
                // Math.BigMul gives the full 64-bit product, so multiplying the two checksums
                // cannot overflow before the modulo.
                sumDigProd = (int)(Math.BigMul (sumDig1, sumDig2) % MultiID.maxDigit);
                double[] f;
                double[] g;
                // If either allocation fails, z itself, not w, is reset to a single zero limb.
                try {
                    f = new double[n];
                    g = new double[n];
                }
                catch (Exception ex) {
                    long tm = GC.GetTotalMemory (false);
                    String t = ex.Message + ", n = " + n + ", z set to zero, " +
                       "Memory used = " + tm;
                    Common.ReportError ("XIMul", t);
                    z.N = 1;
                    z.M = 1;
                    z.V = new int[2];
                    return;
                }

                int i;

                // New arrays are zero-filled, so after loading, only the lower entries hold data
                // and the upper half stays zero, as FHT0 requires.
                if (MultiID.muDMax != 8) {
                    for (i = 0; i < xn; i++)
                        f[i] = x.V[i];
                    for (i = 0; i < yn; i++)
                        g[i] = y.V[i];
                }
                else if (mud < 2) {   // MuBase 2^26
                    // Each limb becomes two entries, low part first: a limb equal to 7*baseMr + 3
                    // gives 3, then 7.
                    int r;
                    for (i = 0; i < xn; i++) {
                        r = Math.DivRem(x.V[i], MultiID.baseMr, out int t);
                        f[i + i] = t;
                        f[i + i + 1] = r;
                    }
                    for (i = 0; i < yn; i++) {
                        r = Math.DivRem(y.V[i], MultiID.baseMr, out int t);
                        g[i + i] = t;
                        g[i + i + 1] = r;
                    }
                }
                else {    // MuBase 100
                    // Each limb becomes four base-100 entries, lowest first. The quotient left
                    // after the fourth division is not stored, so a limb must be below 100,000,000
                    // to split fully; 12345678 gives 78, 56, 34, 12.
                    int r;
                    for (i = 0; i < xn; i++) {
                        r = Math.DivRem(x.V[i], 100, out int t);
                        f[4 * i] = t;
                        r = Math.DivRem(r, 100, out t);
                        f[4 * i + 1] = t;
                        r = Math.DivRem(r, 100, out t);
                        f[4 * i + 2] = t;
                        r = Math.DivRem(r, 100, out t);
                        f[4 * i + 3] = t;

                    }
                    for (i = 0; i < yn; i++) {
                        r = Math.DivRem(y.V[i], 100, out int t);
                        g[4 * i] = t;
                        r = Math.DivRem(r, 100, out t);
                        g[4 * i + 1] = t;
                        r = Math.DivRem(r, 100, out t);
                        g[4 * i + 2] = t;
                        r = Math.DivRem(r, 100, out t);
                        g[4 * i + 3] = t;
                    }
                }

                FHTMult.FHTConvolution0(f, g, ldn);
                if (MultiID.muAbort) {
                    MultiID.ClearUI (z);
                    return;
                }

                // ConvolutionCarry reads the static radix, so it is set to this attempt's base
                // before carrying.
                FHTMult.radix = radix;
                FHTMult.ConvolutionRound(g, ldn, out maxError);
                FHTMult.ConvolutionCarry(g, ldn);

                tmn = xn + yn;
                if (tmn > w.M) {
                    tmn = w.M;
                    MultiID.WriteLn ("FHT overflow, should not happen but it did!!!!!!!");
                }

                // A product of xn and yn limbs has either xn+yn or xn+yn-1 limbs, so at most one
                // zero top limb is trimmed.
                if (MultiID.muDMax != 8) {
                    if (g[tmn - 1] == 0)
                        tmn -= 1;
                    for (i = 0; i < tmn; i++)
                        w.V[i] = (int)g[i];
                    w.N = tmn;
                }
                else if (mud < 2) {
                    // Each limb is rebuilt from two carried entries as high part times baseMr plus
                    // low part. The four-part branch below weights its entries by 1, 100, 10,000
                    // and 1,000,000.
                    for (i = 0, mres = 0; i < tmn; i++) {
                        w.V[i] = (int)g[mres + 1] * MultiID.baseMr + (int)g[mres];
                        mres = mres + 2;
                    }
                    if (w.V[tmn - 1] == 0)
                        tmn -= 1;
                    w.N = tmn;
                }
                else {
                    for (i = 0, mres = 0; i < tmn; i++) {
                        w.V[i] = (int)g[mres + 3] * 1000000 + (int)g[mres + 2] * 10000 +
                           (int)g[mres + 1] * 100 + (int)g[mres];
                        mres = mres + 4;
                    }
                    if (w.V[tmn - 1] == 0)
                        tmn -= 1;
                    w.N = tmn;
                }

                // The product passes when its checksum equals the product of the input checksums
                // and no entry rounded by more than 0.45. Otherwise the failure is reported and,
                // while mud is below 2, the loop runs again.
                sumDig = SumOfDigits(w);

                if (sumDig != sumDigProd)
                    MultiID.WriteLn("FHT Sum-of-Digits failed, error in FHT multiply!!!!!!!");
                if (Math.Abs(maxError) > 0.45)
                    MultiID.WriteLn("FHT Max Error = " + maxError + ", probable error in FHT multiply!!!!!!!");

            } while (((sumDig != sumDigProd) || (Math.Abs(maxError) > 0.45)) && mud < 2);

            // A nonzero mud means at least one retry ran, so the outcome of the last attempt is
            // reported, and a remaining failure sets muErr. The last result is copied into z
            // either way.
            if (mud != 0) {
                if ((sumDig == sumDigProd) && (Math.Abs(maxError) <= 0.45))
                    MultiID.WriteLn("FHT Recovered from failure/probable error in FHT multiply");
                else {
                    MultiID.WriteLn("FHT cannot recover from failure/probable error in FHT multiply");
                    MultiID.muErr = true;
                }
            }

            MultiID.SetToUI(w, z);

        }

        /// <summary>
        /// Writes x*x into z using the one-array FHTConvolution0, with the same sizing, splitting,
        /// checks and retries as XIMul. It writes into z directly, and XIMul always passes it a w
        /// distinct from x. The result length is clamped to z.M if it would exceed it.
        /// </summary>
        public static void XISquare (MultiUI x, MultiUI z) {
            int sumDig, sumDigProd, i, mres;

            int mud = -1;
            double radix, maxError;
            do {
                mud += 1;
                if (MultiID.muDMax != 8)
                    radix = MultiID.baseM;
                else if (mud < 2)
                    radix = MultiID.baseMr;
                else
                    radix = 100;

                GC.Collect();

                double r1 = MultiID.TimerF ();

                int n, ldn;
                int xn = x.N;

                if (MultiID.muDMax != 8)
                    FHTnLdn(xn, xn, out n, out ldn);
                else if (mud < 2)
                    FHTnLdn(xn + xn, xn + xn, out n, out ldn);
                else
                    FHTnLdn(xn + xn + xn + xn, xn + xn + xn + xn, out n, out ldn);

                if (n > 1L << 25) {
                    int vdigit = 8 * xn;
                    // no value in trying again with lesser base
                    // as memory usage of this does not depend on that.
                    if (mud < 2) {
                        MultiID.WriteLn ("Numbers too large for FHT multiply, digits = ");
                        MultiID.WriteLn (vdigit + " > 2^26 = 67,108,864");
                    }
                    else {
                        MultiID.WriteLn ("Numbers too large for radix 100 FHT multiply, digits = ");
                        MultiID.WriteLn(vdigit + " > 2^25 = 33,554,432");
                    }
                    MultiID.muErr = true;
                    MultiID.ClearUI (z);
                    return;
                }

                sumDig = SumOfDigits(x);
                // Squaring the input checksum gives the checksum the square is expected to have.
                sumDigProd = (int)(Math.BigMul (sumDig, sumDig) % MultiID.maxDigit);
                double[] f;
                try {
                    f = new double[n];
                }
                catch (Exception ex) {
                    long tm = GC.GetTotalMemory (false);
                    String t = ex.Message + ", n = " + n + ", z set to zero, " +
                       "Memory used = " + tm;
                    Common.ReportError ("XIMul", t);
                    z.N = 1;
                    z.M = 1;
                    z.V = new int[2];
                    return;
                }

                if (MultiID.muDMax != 8) {
                    for (i = 0; i < xn; i++)
                        f[i] = x.V[i];
                }
                else if (mud < 2) {
                    int r;
                    for (i = 0; i < xn; i++) {
                        r = Math.DivRem (x.V[i], MultiID.baseMr, out int t);
                        f[i + i] = t;
                        f[i + i + 1] = r;
                    }
                }
                else {
                    int r;
                    for (i = 0; i < xn; i++) {
                        r = Math.DivRem (x.V[i], 100, out int t);
                        f[4 * i] = t;
                        r = Math.DivRem (r, 100, out t);
                        f[4 * i + 1] = t;
                        r = Math.DivRem (r, 100, out t);
                        f[4 * i + 2] = t;
                        r = Math.DivRem (r, 100, out t);
                        f[4 * i + 3] = t;
                    }
                }
                // Transforms f once, multiplies the spectrum by itself, and transforms it back in
                // place.
                FHTMult.FHTConvolution0(f, ldn);
                if (MultiID.muAbort) {
                    MultiID.ClearUI (z);
                    return;
                }

                FHTMult.radix = radix;
                FHTMult.ConvolutionRound(f, ldn, out maxError);
                FHTMult.ConvolutionCarry(f, ldn);
                int tmn = xn + xn;
                if (tmn > z.M) {
                    tmn = z.M;
                    MultiID.WriteLn ("FHT overflow, should not happen but it did!!!!!!!");
                }

                // As in XIMul, the square of xn limbs has 2*xn or 2*xn-1 limbs, so at most one
                // zero top limb is dropped.
                if (MultiID.muDMax != 8) {
                    if (f[tmn - 1] == 0)
                        tmn -= 1;
                    for (i = 0; i < tmn; i++)
                        z.V[i] = (int)f[i];
                    z.N = tmn;
                }
                else if (mud < 2) {
                    for (i = 0, mres = 0; i < tmn; i++) {
                        z.V[i] = (int)f[mres + 1] * MultiID.baseMr +
                                 (int)f[mres];
                        mres = mres + 2;
                    }
                    if (z.V[tmn - 1] == 0)
                        tmn -= 1;
                    z.N = tmn;
                }
                else {
                    for (i = 0, mres = 0; i < tmn; i++) {
                        z.V[i] = (int)f[mres + 3] * 1000000 + (int)f[mres + 2] * 10000 +
                           (int)f[mres + 1] * 100 + (int)f[mres];
                        mres = mres + 4;
                    }
                    if (z.V[tmn - 1] == 0)
                        tmn -= 1;
                    z.N = tmn;
                }

                sumDig = SumOfDigits(z);

                if (sumDig != sumDigProd)
                    MultiID.WriteLn("XISquare: FHT Sum-of-Digits failed, error in FHT multiply!!!!!!!");
                if (Math.Abs(maxError) > 0.45)
                    MultiID.WriteLn("XISquare: FHT Max Error = " + maxError + ", probable error in FHT multiply!!!!!!!");
            } while(((sumDig != sumDigProd) || (Math.Abs(maxError) > 0.45)) && mud < 2);

            // A nonzero mud means a retry ran: a pass on the last attempt is reported as
            // recovered, and a failure sets muErr while leaving that attempt's result in z.
            if (mud != 0) {
                if ((sumDig == sumDigProd) && (Math.Abs(maxError) <= 0.45))
                    MultiID.WriteLn("FHT Recovered from failure/probable error in FHT multiply");
                else {
                    MultiID.WriteLn("FHT cannot recover from failure/probable error in FHT multiply");
                    MultiID.muErr = true;
                }
            }
        }

    }
}
