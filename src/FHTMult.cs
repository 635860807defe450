/*
 * Multiplies large numbers by convolving their digit arrays with a fast Hartley transform. FHT0
 * transforms an array whose upper half is zero, starting with RevbinPermute0 and then running
 * radix-4 passes; FHT transforms any array after RevbinPermute. FHTConvolution0 runs FHT0 on its
 * inputs, multiplies the spectra in FHTConvolutionCore, and runs FHT on the product to bring it
 * back. ConvolutionRound then turns the entries into integers, and ConvolutionCarry brings each
 * one below radix. All state is static: the constructor fills the constants the transforms read,
 * callers set radix before carrying, and the transforms poll MultiID for aborts and progress
 * requests.
 */
using System;

namespace MyNamespace {
    public class FHTMult {

        /// <summary>
        /// These constants are set only by the constructor and hold 0 until then, so an FHTMult
        /// must be built before FHT0 runs; radix is also overwritten by callers before
        /// ConvolutionCarry.
        /// </summary>
        public static double cosPiO8, piO4, radix, sinPiO8, sqrt1O2, sqrt2;

        /// <summary>
        /// Length of the cumulative-mask table in both permutations; 32 covers every bit of an int
        /// index. It must be set by the constructor before either permutation runs, because the
        /// table's first slot is written unconditionally.
        /// </summary>
        public static int bitsPerInt;

        public static String dateTimeString;

        /// <summary>
        /// Picks the default carry base from MultiID.muDMax: baseMr when it is 8 and baseM
        /// otherwise, the same choice XIMul makes on its first attempt.
        /// </summary>
        public FHTMult () {
            if (MultiID.muDMax != 8)
                radix = MultiID.baseM;
            else
                radix = MultiID.baseMr;

            sqrt2 = Math.Sqrt(2);
            sqrt1O2 = Math.Sqrt(0.5);
            piO4 = Math.PI / 4;
            cosPiO8 = Math.Cos(Math.PI / 8);
            sinPiO8 = Math.Sin(Math.PI / 8);
            bitsPerInt = 32;
        }

        /// <summary>
        /// Moves x into y and zeroes x, discarding y's old value. RevbinPermute0 calls it only
        /// where y lies in the all-zero upper half, so the result matches a true swap; x=5, y=0
        /// gives x=0, y=5.
        /// </summary>
        public static void Swap0 (ref double x, ref double y) {
            y = x;
            x = 0;
        }

        public static void Swap (ref double x, ref double y) {
            double t = y;
            y = x;
            x = t;
        }

        /// <summary>
        /// Reorders f[0..n-1] in place so that each entry moves to the index with its bits
        /// reversed, for n a power of two. Sizes 8 and 4 use fixed swaps, and smaller sizes need no
        /// change. For n=16, index 1 (0001) trades with 8 (1000) and index 3 (0011) trades with 12
        /// (1100).
        /// </summary>
        public static void RevbinPermute (double[] f, int n) {
            if (n > 8) {
                int halfN, forward, inverse, inverseIndex, index, mask, i;
                int[] cumulativeBits;
                double t;

                halfN = n >> 1;
                mask = halfN;
                // cumulativeBits[i] has the top i+1 of the index bits set. It is the mask to XOR
                // into the reversed index when incrementing index flips its low i+1 bits. For n=16
                // the table starts 8, 12, 14, 15, and repeats 15 once mask reaches 0.
                cumulativeBits = new int[bitsPerInt];
                cumulativeBits[0] = halfN;

                for (i = 1; i < bitsPerInt && mask != 0; i++) {
                    mask >>= 1;
                    cumulativeBits[i] = cumulativeBits[i - 1] ^ mask;
                }

                // *** N>8 ***

                for (forward = 0, index = 0; index < n / 2; ) {

                    // forward always equals the bit reversal of index, and only indices below n/2
                    // are walked, four per pass, since n/2 is a multiple of 4 for n of 16 or more.
                    // The forward > index test makes each pair swap only once. For an even index,
                    // both members lie in the lower half, and their complements against n-1 form a
                    // reversed pair wholly in the upper half that index never reaches, so that
                    // pair is swapped here too.
                    if (forward > index) {
                        t = f[forward];
                        f[forward] = f[index];
                        f[index] = t;
                        inverse = (n - 1) ^ forward ;
                        inverseIndex = (n - 1) ^ index ;
                        t = f[inverse];
                        f[inverse] = f[inverseIndex];
                        f[inverseIndex] = t;
                    }

                    // Going from an even to an odd index sets bit 0, which is the top bit in
                    // reversed order, so XOR with halfN updates forward.
                    forward ^= halfN ;
                    index++;

                    // For an odd index below n/2, forward has its top bit set, and the complement
                    // pair's odd lower-half member is visited directly by the loop, so no mirror
                    // swap is needed here.
                    if (forward > index) {
                        t = f[forward];
                        f[forward] = f[index];
                        f[index] = t;
                    }

                    // Going from odd to even clears index's run of trailing ones and sets the next
                    // bit. i counts that run, with bit 0 known to be set, and cumulativeBits[i]
                    // flips the same number of top bits in forward. For n=16, index 1→2 turns
                    // forward 8 into 8^12 = 4, the reversal of 2.
                    mask = 2;
                    i = 1;
                    while ((mask & index) != 0) {
                        mask <<= 1;
                        i++;
                    }
                    forward ^= cumulativeBits[i];
                    index ++;

                    if (forward > index) {
                        t = f[forward];
                        f[forward] = f[index];
                        f[index] = t;
                        inverse = (n - 1) ^ forward ;
                        inverseIndex = (n - 1) ^ index ;
                        t = f[inverse];
                        f[inverse] = f[inverseIndex];
                        f[inverseIndex] = t;
                    }

                    forward ^= halfN ;
                    index++;

                    if (forward > index) {
                        t = f[forward];
                        f[forward] = f[index];
                        f[index] = t;
                    }

                    // Here index is 3 mod 4, so bits 0 and 1 are known to be set and the count
                    // starts at bit 2. For n=16, index 3→4 turns forward 12 into 12^14 = 2, the
                    // reversal of 4.
                    mask = 4;
                    i = 2;
                    while ((mask & index) != 0) {
                        mask <<= 1;
                        i++;
                    }
                    forward ^= cumulativeBits[i];
                    index++;
                }
            } else if (n == 8) {
                // For n=8, only 1↔4 and 3↔6 differ from their reversals; for n=4, only 1↔2.
                Swap (ref f[1], ref f[4]);
                Swap (ref f[3], ref f[6]);

            } else if (n == 4) {
                Swap (ref f[1], ref f[2]);
            }
        }

        /// <summary>
        /// Performs the same bit reversal as RevbinPermute, but f[n/2..n-1] must be zero on entry.
        /// Mirror swaps are dropped, because both their members lie in the zero half. Where forward
        /// lands in the upper half, the value is moved there and its old slot is zeroed. Afterwards
        /// every odd index holds zero, since each upper-half source reverses to an odd index; FHT0
        /// depends on this.
        /// </summary>
        public static void RevbinPermute0 (double[] f, int n) {
            if (n > 8) {
                int halfN, forward, index, mask, i;
                int[] cumulativeBits;
                double t;

                halfN = n >> 1;
                mask = halfN;
                cumulativeBits = new int[bitsPerInt];
                cumulativeBits[0] = halfN;

                for (i = 1; i < bitsPerInt && mask != 0; i++) {
                    mask >>= 1;
                    cumulativeBits[i] = cumulativeBits[i - 1] ^ mask;
                }

                // *** N>8 ***

                for (forward = 0, index = 0; index < n / 2; ) {

                    if (forward > index) {
                        t = f[forward];
                        f[forward] = f[index];
                        f[index] = t;
                    }

                    forward ^= halfN ;
                    index ++;
                    // An odd index below n/2 always maps to a forward of at least n/2, which still
                    // holds zero, so a move replaces the swap.
                    if (forward > index) {
                        f[forward] = f[index];
                        f[index] = 0;
                    }

                    mask = 2;
                    i = 1;
                    while ((mask & index) != 0) {
                        mask <<= 1;
                        i++;
                    }
                    forward ^= cumulativeBits[i];
                    index++;

                    if (forward > index) {
                        t = f[forward];
                        f[forward] = f[index];
                        f[index] = t;
                    }

                    forward ^= halfN ;
                    index++;

                    if (forward > index) {
                        f[forward] = f[index];
                        f[index] = 0;
                    }

                    mask = 4;
                    i = 2;
                    while ((mask & index) != 0) {
                        mask <<= 1;
                        i++;
                    }
                    forward ^= cumulativeBits[i];
                    index++;
                }
            } else if (n == 8) {
                // Swap0 is enough because f[4] and f[6] lie in the zero half.
                Swap0(ref f[1], ref f[4]);
                Swap0(ref f[3], ref f[6]);

            } else if (n == 4) {
                Swap0(ref f[1], ref f[2]);
            }
        }

        /// <summary>
        /// Computes the Hartley transform of f[0..2^ldn-1] in place, with no 1/tn scaling;
        /// FHTConvolutionCore supplies that factor. After the bit-reversal permutation, pass lm
        /// merges pairs of transforms of length mh into transforms of length m = 2^lm. On an abort
        /// it returns early and leaves f partly transformed.
        /// </summary>
        public static void FHT (double[] f, int ldn) {
            int tn=1<<ldn;
	    RevbinPermute (f, tn);

            for (int lm = 1; lm <= ldn; lm++) {
                int m = 1 << lm;
                int mh = m >> 1;
                int mq = mh >> 1;
                double theta = Math.PI / mh;

                // Offsets 0 and mq of each half need no rotation, so they get plain sum and
                // difference butterflies. mq is 0 when m=2, where only offset 0 exists.
                for (int k = 0; k < tn; k = k + m) {      // k = r*m + s
                    int km = k + mh;
                    double t1 = f[k];
                    double t2 = f[km];
                    f[k] = t1 + t2;
                    f[km] = t1 - t2;
                    if (mq != 0) {
                        int kmq = k + mq;
                        km = kmq + mh;
                        t1 = f[kmq];
                        t2 = f[km];
                        f[kmq]= t1 + t2;
                        f[km] = t1 - t2;
                    }
                }
                // l and ml always sum to mh and walk inward as a pair, because the rotation by
                // pi*l/mh mixes upper-half entries l and mh-l. The walk stops when they meet at
                // mq, which was handled above. For m=8, theta is pi/4 and only the pair l=1, ml=3
                // is rotated.
                int l = 1;
                int ml = mh - 1;
                while (l < ml) {
                    double s = Math.Sin(theta * l);
                    double c = Math.Cos(theta * l);
                    for (int k = 0; k < tn; k = k + m) {  // k = r*m + s
                        int jm1 = k + mh + l;
                        int jm2 = k + mh + ml;
                        double t1c = f[jm1];
                        double t1s = f[jm2];
                        f[jm1] = t1c * c + t1s * s;
                        f[jm2] = t1c * s - t1s * c;
                        int km = k + l;
                        int jm = jm1;
                        double t1 = f[km];
                        double t2 = f[jm];
                        f[km] = t1 + t2;
                        f[jm] = t1 - t2;
                        km = k + ml;
                        jm = jm2;
                        t1 = f[km];
                        t2 = f[jm];
                        f[km]= t1 + t2;
                        f[jm] = t1 - t2;
                    }
                    // Abort and progress are polled once per rotation step, so passes with m of 2
                    // or 4 contain no poll.
                    MultiID.MuInterrupt();
                    if (MultiID.muAbort)
                        return;
                    if (MultiID.statReq) {
                        // The percentage is the current pass over ldn, rounded down; pass 3 of 12
                        // reports 25.
                        MultiID.Write("FHT: " +
                        Math.Floor(100.0 * lm / ldn).ToString() + " Percent done");
                        MultiID.TimeDel();
                        MultiID.statReq = false;
                    }
                    l++;
                    ml--;
                }
            }
        }

        /// <summary>
        /// Computes the same unscaled transform as FHT, but f's upper half must be zero on entry.
        /// RevbinPermute0 leaves every odd entry zero, so the first length-2 pass reduces to
        /// copying each even entry into its odd neighbour. The remaining passes are grouped in
        /// pairs as radix-4 steps.
        /// </summary>
        public static void FHT0 (double[] f, int ldn) {
            // For 2 or 4 entries, the result is written straight from f[0] and f[1] without
            // permuting: [p, q, 0, 0] becomes [p+q, p+q, p-q, p-q], and [p, 0] becomes [p, p].
            // When ldn is 0, f is unchanged.
            if (ldn <= 2) {
                if (ldn == 1) {
                    f[1] = f[0];
                }
                else if (ldn == 2) {
                    double t1 = f[0];
                    double t2 = f[1];
                    double a = t1 + t2;
                    double b = t1 - t2;
                    f[1] = f[0] = a;
                    f[3] = f[2] = b;
                }
                return;
            }

            int tn = 1 << ldn;
            RevbinPermute0(f, tn);

            int l;
            // The first block covers four stages when ldn is even and three when it is odd. This
            // leaves an even number of stages for the radix-4 loop, which does two per pass and so
            // ends exactly at ldn. For example, ldn=7 runs the 8-entry block and then passes at
            // l=3 and l=5.
            int lm = ldn % 2;
            if (lm == 0) {
                // Even ldn: each 16-entry block is carried through four stages at once. Four
                // length-4 transforms are built first by copying sums and differences into the
                // zero odd slots. Two more stages then combine them using the fixed factors sqrt2,
                // sqrt1O2, cos(pi/8) and sin(pi/8).
                for (int i = 0; i < tn; i += 16) {
                    double t1 = f[i];
                    double t2 = f[2 + i];
                    f[i] = t1 + t2;
                    f[2 + i] = t1 - t2;
                    f[3 + i] = f[2 + i];
                    f[1 + i] = f[i];
                    t1 = f[4 + i];
                    t2 = f[6 + i];
                    f[4 + i] = t1 + t2;
                    f[6 + i] = t1 - t2;
                    f[7 + i] = f[6 + i];
                    f[5 + i] = f[4 + i];
                    t1 = f[8 + i];
                    t2 = f[10 + i];
                    f[8 + i] = t1 + t2;
                    f[10 + i] = t1 - t2;
                    f[11 + i] = f[10 + i];
                    f[9 + i] = f[8 + i];
                    t1 = f[12 + i];
                    t2 = f[14 + i];
                    f[12 + i] = t1 + t2;
                    f[14 + i] = t1 - t2;
                    f[15 + i] = f[14 + i];
                    f[13 + i] = f[12 + i];
                    t1 = f[i];
                    t2 = f[4 + i];
                    double a = t1 + t2;
                    double b = t1 - t2;
                    t1 = f[8 + i];
                    t2 = f[12 + i];
                    double c = t1 + t2;
                    double d = t1 - t2;
                    f[i] = a + c;
                    f[8 + i] = a - c;
                    f[4 + i] = b + d;
                    f[12 + i] = b - d;
                    t1 = f[2 + i];
                    t2 = f[6 + i];
                    a = t1 + t2;
                    b = t1 - t2;
                    d = sqrt2 * f[14 + i];
                    c = sqrt2 * f[10 + i];
                    f[2 + i] = a + c;
                    f[10 + i] = a - c;
                    f[6 + i] = b + d;
                    f[14 + i] = b - d;
                    t1 = f[5 + i];
                    t2 = f[7 + i];
                    double e = t1 + t2;
                    double x = t1 - t2;
                    e *= sqrt1O2;
                    x *= sqrt1O2;
                    t1 = f[1 + i];
                    a = t1 + e;
                    b = t1 - e;
                    t1 = f[3 + i];
                    double g = t1 + x;
                    double h = t1 - x;
                    t1 = f[13 + i];
                    t2 = f[15 + i];
                    e = t1 + t2;
                    x = t1 - t2;
                    e *= sqrt1O2;
                    x *= sqrt1O2;
                    t1 = f[9 + i];
                    c = t1 + e;
                    d = t1 - e;
                    t1 = f[11 + i];
                    double k = t1 + x;
                    double m = t1 - x;
                    double cos = cosPiO8;
                    double sin = sinPiO8;
                    x = c * sin - m * cos;
                    e = c * cos + m * sin;
                    f[1 + i] = a + e;
                    f[9 + i] = a - e;
                    f[7 + i] = h + x;
                    f[15 + i] = h - x;
                    x = k * cos - d * sin;
                    e = k * sin + d * cos;
                    f[3 + i] = g + e;
                    f[11 + i] = g - e;
                    f[5 + i] = b + x;
                    f[13 + i] = b - x;
                }
                l = 4;
            }
            else {
                // Odd ldn: each 8-entry block goes through three stages at once and reads only the
                // even entries, since the odd ones are zero.
                for (int i = 0; i < tn; i += 8) {
                    double t1 = f[i];
                    double t2 = f[2 + i];
                    double a = t1 + t2;
                    double b = t1 - t2;
                    double tsq2 = f[4 + i] * sqrt2;
                    double tsq6 = f[6 + i] * sqrt2;
                    t1 = f[4 + i];
                    t2 = f[6 + i];
                    double c = t1 + t2;
                    double d = t1 - t2;
                    f[i] = a + c;
                    f[4 + i] = a - c;
                    f[2 + i] = b + d;
                    f[6 + i] = b - d;
                    f[1 + i] = a + tsq2;
                    f[5 + i] = a - tsq2;
                    f[3 + i] = b + tsq6;
                    f[7 + i] = b - tsq6;
                }
                l = 3;
            }

            // Each pass merges the four length-m transforms at offsets 0, m, 2m and 3m of a block
            // of fh = 4m entries into one length-4m transform. For example, l=3 gives m=8 and
            // blocks of 32 entries.
            for (; l < ldn; l+=2) {
                int m = 1 << l;
                int mh = m >> 1;
                int ihm = m << 1;
                int th = ihm + m;
                int fh = ihm << 1;

                // At offsets 0 and mh the rotation factors are trivial (1, or a sqrt2 scaling), so
                // these entries are handled without trig calls.
                for (int i = 0, j = mh; i < tn; i += fh, j += fh) {
                    double t1 = f[i];
                    double t2 = f[m + i];
                    double a = t1 + t2;
                    double b = t1 - t2;
                    t1 = f[ihm + i];
                    t2 = f[th + i];
                    double c = t1 + t2;
                    double d = t1 - t2;
                    f[i] = a + c;
                    f[ihm + i] = a - c;
                    f[m + i] = b + d;
                    f[th + i] = b - d;
                    t1 = f[j];
                    t2 = f[m + j];
                    a = t1 + t2;
                    b = t1 - t2;
                    d = sqrt2 * f[th + j];
                    c = sqrt2 * f[ihm + j];
                    f[j] = a + c;
                    f[ihm + j] = a - c;
                    f[m + j] = b + d;
                    f[th + j] = b - d;
                }

                // theta is pi/(2m). Angle z*theta serves the merge from 2m to 4m, and the doubled
                // angle, built by the double-angle identities, serves the merge from m to 2m. This
                // needs only one Sin and one Cos call per z.
                double theta = piO4 / mh;

                for (int z = 1; z < mh; z++) {
                    double sin = Math.Sin(theta * z);
                    double cos = Math.Cos(theta * z);
                    double cos2 = cos * cos - sin * sin;
                    double sin2 = 2 * cos * sin;

                    // Entries z and m-z of each length-m transform are processed together, because
                    // the Hartley rotation couples them.
                    for (int i = z, j = m - z; i < tn; i += fh, j += fh) {
                        double x = f[m + i] * sin2 - f[m + j] * cos2;
                        double e = f[m + i] * cos2 + f[m + j] * sin2;
                        double t1 = f[i];
                        double a = t1 + e;
                        double b = t1 - e;
                        t1 = f[j];
                        double g = t1 + x;
                        double h = t1 - x;
                        x = f[th + i] * sin2 - f[th + j] * cos2;
                        e = f[th + i] * cos2 + f[th + j] * sin2;
                        t1 = f[ihm + i];
                        double c = t1 + e;
                        double d = t1 - e;
                        t1 = f[ihm + j];
                        double k = t1 + x;
                        double n = t1 - x;
                        x = c * sin - n * cos;
                        e = c * cos + n * sin;
                        f[i] = a + e;
                        f[ihm + i] = a - e;
                        f[m + j] = h + x;
                        f[th + j] = h - x;
                        x = k * cos - d * sin;
                        e = k * sin + d * cos;
                        f[j] = g + e;
                        f[ihm + j] = g - e;
                        f[m + i] = b + x;
                        f[th + i] = b - x;
                    }

                    // As in FHT, aborts are polled once per z, and an abort leaves f partly
                    // transformed.
                    MultiID.MuInterrupt();
                    if (MultiID.muAbort)
                        return;
                    if (MultiID.statReq) {
                        MultiID.Write("FHT0: " +
                        Math.Floor(100.0 * l / ldn).ToString() + " Percent done");
                        MultiID.TimeDel();
                        MultiID.statReq = false;
                    }
                }
            }
        }

        /// <summary>
        /// Convolves f with g, both of which must hold data only in their lower halves. The cyclic
        /// convolution is left in g as floating-point values close to integers, and f keeps its own
        /// transform. The final inverse uses FHT rather than FHT0, because the product spectrum
        /// fills the whole array. An abort during either forward transform returns with g
        /// unfinished.
        /// </summary>
        public static void FHTConvolution0 (double[] f, double[] g, int ldn) {
            MultiID.statReq = false;
 	    FHT0(f, ldn);
	    if (MultiID.muAbort)
		return;
 	    FHT0(g, ldn);
	    if (MultiID.muAbort)
		return;
 	    FHTConvolutionCore(f, g, ldn, 0);
 	    FHT (g, ldn);
        }

        /// <summary>
        /// Squares g through the same steps, passing one array as both arguments to
        /// FHTConvolutionCore.
        /// </summary>
        public static void FHTConvolution0 (double[] g, int ldn) {
            MultiID.statReq = false;
 	    FHT0(g, ldn);
	    if (MultiID.muAbort)
		return;
 	    FHTConvolutionCore(g, g, ldn, 0);
 	    FHT (g, ldn);
        }

	/// <summary>
	/// Multiplies the Hartley spectra of f and g into g, so that transforming g again yields their
	/// cyclic convolution. Entries i and tn-i (tlm1 - i + 1 equals tn - i) are combined as a pair,
	/// while entries 0 and tn/2 pair with themselves. A v of 0 selects 1/tn, the factor that
	/// normalizes the inverse transform. For tn=8, entries 0 and 4 are scaled alone, and the pairs
	/// (1,7), (2,6) and (3,5) go through the loop.
	/// </summary>
	public static void FHTConvolutionCore (double[] f, double[] g, int ldn,
	  double v) {
            int i, tn = 1 << ldn, tnd2 = tn >> 1, tlm1 = tn - 1;
            double re1, re2, ree, reo, im1, im2;

 	    if (v == 0)
 	        v = 1.0 / tn;

	    g[0] *= v * f[0];
	    // tnd2 is 0 only when tn=1. The extra factor 0.5 belongs only to the paired formula, so v
	    // is halved after the two self-paired entries.
	    if (tnd2 > 0) {
	        g[tnd2] *= v * f[tnd2];
	        v *= 0.5;
	        // The loop stops when i reaches tn/2. Both values of a pair are read before either is
	        // written, so the squaring call with f and g as the same array still works.
	        for (i = 1; i < tlm1 - i + 1; i++) {
	            re1 = f[i];
	            re2 = f[tlm1 - i + 1];
	            ree = re1 + re2;
	            reo = re1 - re2;
	            im1 = g[i];
	            im2 = g[tlm1 - i + 1];
	            g[i] = (im1 * ree + im2 * reo) * v;
	            g[tlm1 - i + 1] = (im2 * ree - im1 * reo) * v;
	        }
	    }
	}

        /// <summary>
        /// Rounds each of the 2^ldn entries to the nearest integer, with Math.Round's default of
        /// rounding .5 to even, and clamps negative results to 0. maxError returns the signed
        /// deviation of largest magnitude. The deviation is measured after clamping, so a value
        /// near -1 counts as an error near 1; callers treat anything above 0.45 as a failed
        /// product.
        /// </summary>
        public static void ConvolutionRound (double[] g, int ldn,
	  out double maxError) {
            int i, n = 1 << ldn;
            maxError = 0;
            for (i = 0; i < n; i++) {
                double round = Math.Round(g[i]);
		double diff;
		if (round < 0)
		    round = 0;
		diff = g[i] - round;
		g[i] = round;
		if (Math.Abs (diff) > Math.Abs (maxError))
		    maxError = diff;
            }
        }

        /// <summary>
        /// Rewrites g in base radix from the lowest entry upward. An entry at or above radix keeps
        /// its remainder and adds its quotient to the next entry, which is visited next, so carries
        /// chain along. With radix 100, [250, 99, 0] becomes [50, 1, 1]. Any exception is handed to
        /// Common.ReportError and leaves g carried only up to that point.
        /// </summary>
        public static void ConvolutionCarry (double[] g, int ldn) {
            try {
                long r;
                int i, n = 1 << ldn;
                // This reads the static radix, which the caller sets to the base its digits were
                // split into. The casts truncate, which is exact once ConvolutionRound has made
                // every entry an integer.
                long maxDigit = (long)(radix);
                for (i = 0; i < n; i++) {
                    if (g[i] >= radix) {
                        double tq = Math.DivRem((long)g[i], maxDigit, out r);
                        g[i] = r;
                        g[i + 1] += tq;
                    }
                }
            }
            catch (Exception ex) {
                Common.ReportError("ConvolutionCarry", ex.Message);
            }
        }

    }
}
