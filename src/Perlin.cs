using System;

/// <summary>
/// Improved Perlin noise in three dimensions, scaled to 0..1. A positive repeat makes the noise
/// tile with that period on every axis; -1 means no tiling. The permutation is a fixed shuffle, so
/// every instance gives the same field.
/// </summary>
public class Perlin
{
    private readonly int repeat;
    private readonly int[] p = new int[512];

    public Perlin(int repeat)
    {
        this.repeat = repeat;

        int[] permutation = new int[256];
        for (int i = 0; i < permutation.Length; i++)
        {
            permutation[i] = i;
        }
        Random random = new Random(151);
        for (int i = permutation.Length - 1; i > 0; i--)
        {
            int j = random.Next(i + 1);
            int tmp = permutation[i];
            permutation[i] = permutation[j];
            permutation[j] = tmp;
        }
        // Doubled so lookups of an index plus an offset never run past the end.
        for (int i = 0; i < p.Length; i++)
        {
            p[i] = permutation[i & 255];
        }
    }

    public double perlin(double x, double y, double z)
    {
        if (repeat > 0)
        {
            x = Wrap(x);
            y = Wrap(y);
            z = Wrap(z);
        }

        double fx = Math.Floor(x);
        double fy = Math.Floor(y);
        double fz = Math.Floor(z);
        int xi = (int)fx & 255;
        int yi = (int)fy & 255;
        int zi = (int)fz & 255;
        double xf = x - fx;
        double yf = y - fy;
        double zf = z - fz;
        double u = Fade(xf);
        double v = Fade(yf);
        double w = Fade(zf);

        int x1 = Inc(xi);
        int y1 = Inc(yi);
        int z1 = Inc(zi);
        int aaa = p[p[p[xi] + yi] + zi];
        int aba = p[p[p[xi] + y1] + zi];
        int aab = p[p[p[xi] + yi] + z1];
        int abb = p[p[p[xi] + y1] + z1];
        int baa = p[p[p[x1] + yi] + zi];
        int bba = p[p[p[x1] + y1] + zi];
        int bab = p[p[p[x1] + yi] + z1];
        int bbb = p[p[p[x1] + y1] + z1];

        double a1 = Lerp(Grad(aaa, xf, yf, zf), Grad(baa, xf - 1, yf, zf), u);
        double a2 = Lerp(Grad(aba, xf, yf - 1, zf), Grad(bba, xf - 1, yf - 1, zf), u);
        double b1 = Lerp(a1, a2, v);
        a1 = Lerp(Grad(aab, xf, yf, zf - 1), Grad(bab, xf - 1, yf, zf - 1), u);
        a2 = Lerp(Grad(abb, xf, yf - 1, zf - 1), Grad(bbb, xf - 1, yf - 1, zf - 1), u);
        double b2 = Lerp(a1, a2, v);

        double noise = (Lerp(b1, b2, w) + 1.0) * 0.5;
        return noise < 0.0 ? 0.0 : (noise > 1.0 ? 1.0 : noise);
    }

    private double Wrap(double value)
    {
        value %= repeat;
        return value < 0 ? value + repeat : value;
    }

    private int Inc(int n)
    {
        n++;
        if (repeat > 0)
        {
            n %= repeat;
        }
        return n;
    }

    /// <summary>
    /// One of twelve cube-edge gradients picked by the hash, dotted with the offset.
    /// </summary>
    private static double Grad(int hash, double x, double y, double z)
    {
        int h = hash & 15;
        double u = h < 8 ? x : y;
        double v = h < 4 ? y : (h == 12 || h == 14 ? x : z);
        return ((h & 1) == 0 ? u : -u) + ((h & 2) == 0 ? v : -v);
    }

    /// <summary>
    /// 6t^5 - 15t^4 + 10t^3, flat at both ends.
    /// </summary>
    private static double Fade(double t)
    {
        return t * t * t * (t * (t * 6 - 15) + 10);
    }

    private static double Lerp(double a, double b, double t)
    {
        return a + t * (b - a);
    }
}
