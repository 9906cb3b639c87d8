/*
 * Samples the noise at a point by summing octaves, where GetValue2D is the same sum taken at y =
 * 0. FillMap3D samples a whole-number grid offset by (x, 0, z), with j as the height. Noise finds
 * the unit cell around a point, hashes its eight corners through Lattice, and blends them with
 * smoothed weights. The seed is the only state, so the same seed and point give the same value.
 */
using System;

/// <summary>
/// Seeded value noise: a value in [-1, 1] at each whole-number point, smoothly blended between
/// them. Each octave doubles the frequency and halves the amplitude, and the octaves are summed.
/// </summary>
public class ChunkNoise
{
    private readonly uint seed;

    public ChunkNoise(int seed)
    {
        // The cast keeps the bits, so -1 becomes 4294967295 and negative seeds work.
        this.seed = (uint)seed;
    }

    public float GetValue2D(float x, float z, int octaves, float startFrequency, float startAmplitude)
    {
        return GetValue3D(x, 0, z, octaves, startFrequency, startAmplitude);
    }

    public float GetValue3D(float x, float y, float z, int octaves, float startFrequency, float startAmplitude)
    {
        float value = 0;
        float frequency = startFrequency;
        float amplitude = startAmplitude;
        // The sum stays within startAmplitude times (2 - 2^(1 - octaves)). For example, 3 octaves
        // at amplitude 1 stay within [-1.75, 1.75], and 0 octaves give 0.
        for (int i = 0; i < octaves; i++)
        {
            value += amplitude * Noise(x * frequency, y * frequency, z * frequency);
            frequency *= 2;
            amplitude /= 2;
        }
        return value;
    }

    /// <summary>
    /// Fills map[i, j, k] with the value at (x + i, j, z + k).
    /// </summary>
    public void FillMap3D(float[,,] map, int x, int z, int octaves, float startFrequency, float startAmplitude)
    {
        for (int i = 0; i < map.GetLength(0); i++)
        {
            for (int j = 0; j < map.GetLength(1); j++)
            {
                for (int k = 0; k < map.GetLength(2); k++)
                {
                    // With an integer frequency every sample falls on a lattice point, where the
                    // smoothed fraction is 0, so each value is just Lattice's corner value.
                    map[i, j, k] = GetValue3D(x + i, j, z + k, octaves, startFrequency, startAmplitude);
                }
            }
        }
    }

    private float Noise(float x, float y, float z)
    {
        // Floor, not truncation: x = -0.25 gives x0 = -1 and a fraction of 0.75, so negative
        // points land in the right cell.
        int x0 = (int)MathF.Floor(x);
        int y0 = (int)MathF.Floor(y);
        int z0 = (int)MathF.Floor(z);
        float sx = Smooth(x - x0);
        float sy = Smooth(y - y0);
        float sz = Smooth(z - z0);
        float near = Lerp(Lerp(Lattice(x0, y0, z0), Lattice(x0 + 1, y0, z0), sx),
                          Lerp(Lattice(x0, y0 + 1, z0), Lattice(x0 + 1, y0 + 1, z0), sx), sy);
        float far = Lerp(Lerp(Lattice(x0, y0, z0 + 1), Lattice(x0 + 1, y0, z0 + 1), sx),
                         Lerp(Lattice(x0, y0 + 1, z0 + 1), Lattice(x0 + 1, y0 + 1, z0 + 1), sx), sy);
        return Lerp(near, far, sz);
    }

    // The seeded value at a whole-number point, in [-1, 1].
    private float Lattice(int x, int y, int z)
    {
        uint h = seed;
        // Each coordinate is folded in after the previous one has been mixed.
        h = Mix(h ^ (uint)x);
        h = Mix(h ^ (uint)y);
        h = Mix(h ^ (uint)z);
        // h over uint.MaxValue lies in [0, 1] and is scaled to [-1, 1]: h = 0 gives -1 and
        // uint.MaxValue gives 1.
        return h / (float)uint.MaxValue * 2 - 1;
    }

    private static uint Mix(uint h)
    {
        h ^= h >> 16;
        h *= 0x7FEB352D;
        h ^= h >> 15;
        h *= 0x846CA68B;
        h ^= h >> 16;
        return h + 0x9E3779B9;
    }

    private static float Smooth(float t)
    {
        // Smoothstep: 0 gives 0, 0.25 gives 0.15625 and 1 gives 1. Its slope is zero at both ends,
        // so neighbouring cells join without creases.
        return t * t * (3 - 2 * t);
    }

    private static float Lerp(float a, float b, float t)
    {
        return a + (b - a) * t;
    }
}
