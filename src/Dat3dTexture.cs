/*
 * Loads a volume of unsigned 16-bit samples from a binary file and rescales it to floats from 0 to
 * 1 using the file's own minimum and maximum. On first request it also derives a gradient from
 * those floats. The gradient code reads the dimensions and the scaled array set by the
 * constructor.
 */
using System;
using System.IO;

namespace Taltalia
{
    public class Dat3dTexture
    {
        /// <summary>
        /// Scaled values with x varying fastest, then y, then z: index = (z * dimy + y) * dimx + x.
        /// </summary>
        private float[] dataarr;
        private int dimx, dimy, dimz;
        /// <summary>
        /// Stays null until the gradient is first requested; after that it holds three floats per
        /// voxel.
        /// </summary>
        private float[] gradarr = null;

        public Dat3dTexture(String FileName)
        {
            // The file is closed when the constructor ends, also when a read or the check throws.
            using (FileStream filestream = new FileStream(FileName, FileMode.Open, FileAccess.Read))
            {
                BinaryReader br = new BinaryReader(filestream);
                // The header is three counts in x, y, z order, read little-endian like every value
                // after it.
                dimx = br.ReadUInt16();
                dimy = br.ReadUInt16();
                dimz = br.ReadUInt16();
                int anzahl = dimx * dimy * dimz;

                UInt16[] templist = new UInt16[anzahl];
                UInt16 minGrau = UInt16.MaxValue;
                UInt16 maxGrau = 0;
                int i;

                // A file shorter than the header promises makes ReadUInt16 throw
                // EndOfStreamException.
                for (i = 0; i < anzahl; i++)
                {
                    templist[i] = br.ReadUInt16();
                    if (templist[i] < minGrau)
                        minGrau = templist[i];
                    if (templist[i] > maxGrau)
                        maxGrau = templist[i];
                }

                // A constant volume would make the divisor below zero, so it is rejected.
                if (maxGrau == minGrau)
                    throw new ArgumentException("Die geladene Datei hat keine darstellbaren Daten");

                dataarr = new float[anzahl];

                double dif = maxGrau - minGrau;
                for (i = 0; i < templist.Length; i++)
                {
                    // Example: with min 100 and max 300, a raw 200 gives (200 - 100) / 200 = 0.5.
                    dataarr[i] = (float)((templist[i] - minGrau) / dif);
                }
            }
        }

        private void initGradArr()
        {
            // Border voxels keep 0.5, which the mapping below gives for a zero difference.
            gradarr = new float[dimx * dimy * dimz * 3];
            for (int i = 0; i < gradarr.Length; i++)
                gradarr[i] = 0.5f;

            // Each loop skips the first and last slice so that every neighbour index stays inside
            // the array.
            for (int z = 1; z < dimz - 1; z++)
                for (int y = 1; y < dimy - 1; y++)
                    for (int x = 1; x < dimx - 1; x++)
                    {
                        int index = (z * dimy + y) * dimx + x;
                        int lx = index - 1, rx = index + 1;
                        int uy = index - dimx, by = index + dimx;
                        int bz = index - dimx * dimy, fz = index + dimx * dimy;

                        // Central difference mapped from [-1, 1] to [0, 1]: right 0.8 and left 0.2
                        // give (0.6 + 1) / 2 = 0.8.
                        gradarr[3 * index] = (float)((dataarr[rx] - dataarr[lx] + 1) / 2);
                        gradarr[3 * index + 1] = (float)((dataarr[by] - dataarr[uy] + 1) / 2);
                        gradarr[3 * index + 2] = (float)((dataarr[fz] - dataarr[bz] + 1) / 2);
                    }
        }

        public float[] getTexture()
        {
            return dataarr;
        }

        private float[] getGradientImage()
        {
            if (gradarr == null)
                initGradArr();
            return gradarr;
        }

        public int X
        {
            get { return dimx; }
        }

        public int Y
        {
            get { return dimy; }
        }

        public int Z
        {
            get { return dimz; }
        }
    }
}
