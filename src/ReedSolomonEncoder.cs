using System;


namespace Barcode.QRCode2
{
/// <summary>
/// ===========================================================================
/// ReedSolomonEncoder - Galois field arithmetic and generator polynomials
///
/// This file is part of QRCode10
/// ============================================================================
/// </summary>
internal partial class ReedSolomonEncoder
{
    // static constructor

    // ReedSolomonEncoder.ReedSolomonEncoder
    static ReedSolomonEncoder ()
    {
        // gexp[i] is alpha^i in GF(256) with the field polynomial x^8+x^4+x^3+x^2+1 (0x11D), and
        // glog is its inverse.
        gexp = new int[256];
        glog = new int[256];
        int value = 1;
        for (int i = 0; i < 255; i++)
        {
            gexp[i] = value;
            glog[value] = i;
            value <<= 1;
            if (value > 255)
                value ^= 0x11D;
        }

        ReedSolomonEncoder encoder = new ReedSolomonEncoder ();
        // The generator of degree n is (x - alpha^0)(x - alpha^1)…(x - alpha^(n-1)). Its
        // coefficients are kept from the highest power down, without the leading 1, which is the
        // order ComputeCheckBytes reads them in.
        int[] generator (int degree)
        {
            int[] g = new int[degree + 1];
            g[0] = 1;
            for (int i = 0; i < degree; i++)
                for (int m = i + 1; m > 0; m--)
                    g[m] ^= encoder.multiply (g[m - 1], gexp[i]);
            int[] coefficients = new int[degree];
            Array.Copy (g, 1, coefficients, 0, degree);
            return coefficients;
        }

        gexpOffset7 = generator (7);
        gexpOffset10 = generator (10);
        gexpOffset13 = generator (13);
        gexpOffset15 = generator (15);
        gexpOffset16 = generator (16);
        gexpOffset17 = generator (17);
        gexpOffset18 = generator (18);
        gexpOffset20 = generator (20);
        gexpOffset22 = generator (22);
        gexpOffset24 = generator (24);
        gexpOffset26 = generator (26);
        gexpOffset28 = generator (28);
        gexpOffset30 = generator (30);
        gexpOffset32 = generator (32);
        gexpOffset34 = generator (34);
        gexpOffset36 = generator (36);
        gexpOffset40 = generator (40);
        gexpOffset42 = generator (42);
        gexpOffset44 = generator (44);
        gexpOffset46 = generator (46);
        gexpOffset48 = generator (48);
        gexpOffset50 = generator (50);
        gexpOffset52 = generator (52);
        gexpOffset54 = generator (54);
        gexpOffset56 = generator (56);
        gexpOffset58 = generator (58);
        gexpOffset60 = generator (60);
        gexpOffset62 = generator (62);
        gexpOffset64 = generator (64);
        gexpOffset66 = generator (66);
        gexpOffset68 = generator (68);
    }    // ReedSolomonEncoder.ReedSolomonEncoder

    // instance methods


    // ReedSolomonEncoder.multiply
    private int multiply (int i, int j)
    {
        // The product is alpha^(log i + log j); a zero factor has no logarithm and gives 0.
        if (i == 0 || j == 0)
            return 0;
        return gexp[convertToPosRange (glog[i] + glog[j])];
    }
}    // End Of ReedSolomonEncoder
}   // End Of Namespace
