/*
 * Splits one image into up to four PNG files, one per selected channel. Alpha is written as
 * grayscale, and red, green and blue each keep their own component with the other two set to zero.
 * Main takes the input path from the last argument, loads it as a Bitmap, reads channel flags from
 * the arguments before it, then fills the selected output bitmaps pixel by pixel and saves each
 * under a name derived from the input path. A missing path, missing file, load failure or unknown
 * flag ends the run before anything is written, while save failures are reported one file at a
 * time.
 */
using System;
using System.IO;
using System.Drawing;

namespace ChannelSplit
{
    class Program
    {
        static void Main(string[] Args)
        {
            bool bDoAlpha = false, bDoRed = false, bDoBlue = false, bDoGreen = false;

            string sInputFile = "";

            string sOutputFileAlpha;
            string sOutputFileRed;
            string sOutputFileGreen;
            string sOutputFileBlue;

            Bitmap bSource;

            int i;

            int ySource;
            int xSource;

            Bitmap bAlpha;
            Bitmap bRed;
            Bitmap bBlue;
            Bitmap bGreen;

            int x;
            int y;

            // The input path is always the last argument, and any flags come before it. With no
            // arguments the path stays empty, so the usage message below is shown.
            if (Args.Length > 0)
            {
                sInputFile = Args[Args.Length - 1];
            }

             if (sInputFile == "")
             {
                 Console.WriteLine("Error! No file specified.\nUsage: ChannelSplit.exe [-a] [-r] [-b] [-g] <input file>");
                 return;
             }

            // Output names drop the last four characters of the input path, which fits a dot plus
            // three-letter extension: "photo.png" becomes "photo.Alpha.png", "photo.Red.png" and
            // so on.
            sOutputFileAlpha = sInputFile.Substring(0, sInputFile.Length - 4) + ".Alpha.png";
            sOutputFileRed = sInputFile.Substring(0, sInputFile.Length - 4) + ".Red.png";
            sOutputFileBlue = sInputFile.Substring(0, sInputFile.Length - 4) + ".Blue.png";
            sOutputFileGreen = sInputFile.Substring(0, sInputFile.Length - 4) + ".Green.png";

            if (File.Exists(sInputFile))
            {
                // Any exception while loading, such as an unreadable format, is caught and turned
                // into the list of supported types.
                try
                {
                    bSource = new Bitmap(sInputFile);
                }
                catch
                {
                    Console.WriteLine("Error! Unable to load input file.\n" +
                    "The following image types are supported:");
                    Console.WriteLine(" * PNG (8-, 24- and 32-bit)");
                    Console.WriteLine(" * BMP (8-, 24- and 32-bit)");
                    Console.WriteLine(" * TIF (8-, 24- and 32-bit)");
                    Console.WriteLine(" * JPG");
                    return;
                }
            }
            else
            {
                Console.WriteLine("Error: File " + sInputFile + " not found.");
                return;
            }

            // A lone argument can only be the input file, so all four channels are selected.
            // Otherwise every argument except the last must be one of the four flags, and
            // repeating a flag just sets it again.
            if (Args.Length == 1)
            {
                bDoAlpha = bDoRed = bDoGreen = bDoBlue = true;
            }
            else
            {
                for (i = 0; i < Args.Length - 1; i++)
                {
                    if (Args[i] == "-a") bDoAlpha = true;
                    if (Args[i] == "-r") bDoRed = true;
                    if (Args[i] == "-g") bDoGreen = true;
                    if (Args[i] == "-b") bDoBlue = true;

                    if (Args[i] != "-a" && Args[i] != "-r" && Args[i] != "-g" && Args[i] != "-b")
                    {
                        Console.WriteLine("Error: Unknown argument " + Args[i] + " specified. ChannelSplit will now quit.");
                        return;
                    }
                }
            }

            xSource = bSource.Width;
            ySource = bSource.Height;

            // All four output bitmaps are created at the source size whatever was selected;
            // unselected ones are never filled or saved.
            bAlpha = new Bitmap(xSource, ySource);
            bRed = new Bitmap(xSource, ySource);
            bGreen = new Bitmap(xSource, ySource);
            bBlue = new Bitmap(xSource, ySource);

            // Alpha extraction needs the source format to be exactly 32bpp ARGB. Any other format,
            // including other alpha-bearing ones, drops the alpha request with a warning while the
            // colour channels still go ahead.
            if (bDoAlpha && (bSource.PixelFormat != System.Drawing.Imaging.PixelFormat.Format32bppArgb))
            {
                bDoAlpha = false;
                Console.WriteLine("Warning: No alpha channel found in " + sInputFile + ".\n" +
                "Alpha channel extraction ignored.");
            }

            // Walks every pixel column by column, and each selected channel reads the source pixel
            // again with its own GetPixel call.
            for (x = 0; x < xSource; x++)
            {
                for (y = 0; y < ySource; y++)
                {
                    int Alpha;
                    int Red;
                    int Green;
                    int Blue;

                    if (bDoAlpha)
                    {
                        Alpha = bSource.GetPixel(x, y).A;
                        // The alpha value becomes a grey level, so an opaque pixel (A=255) turns
                        // white and a fully transparent one turns black. The three-argument
                        // FromArgb makes the result opaque.
                        bAlpha.SetPixel(x, y, Color.FromArgb(Alpha, Alpha, Alpha));
                    }

                    if (bDoRed)
                    {
                        Red = bSource.GetPixel(x, y).R;
                        // Only the red component is kept, so a source pixel (200,30,40) becomes
                        // (200,0,0) and is opaque.
                        bRed.SetPixel(x, y, Color.FromArgb(Red, 0, 0));
                    }

                    if (bDoGreen)
                    {
                        Green = bSource.GetPixel(x, y).G;
                        bGreen.SetPixel(x, y, Color.FromArgb(0, Green, 0));
                    }

                    if (bDoBlue)
                    {
                        Blue = bSource.GetPixel(x, y).B;
                        bBlue.SetPixel(x, y, Color.FromArgb(0, 0, Blue));
                    }
                }
            }

            // Each save has its own try block, so if one channel fails to write, the remaining
            // channels are still attempted. Output is always PNG whatever the input format was.
            if (bDoAlpha)
            {
                try
                {
                    bAlpha.Save(sOutputFileAlpha, System.Drawing.Imaging.ImageFormat.Png);
                    Console.WriteLine(sOutputFileAlpha + " successfully written.");
                }
                catch
                {
                    Console.WriteLine("Error: Unable to save file " + sOutputFileAlpha + ".\n");
                }
            }

            if (bDoRed)
            {
                try
                {
                    bRed.Save(sOutputFileRed, System.Drawing.Imaging.ImageFormat.Png);
                    Console.WriteLine(sOutputFileRed + " successfully written.");
                }
                catch
                {
                    Console.WriteLine("Error: Unable to save file " + sOutputFileRed + ".\n");
                }
            }

            if (bDoGreen)
            {
                try
                {
                    bGreen.Save(sOutputFileGreen, System.Drawing.Imaging.ImageFormat.Png);
                    Console.WriteLine(sOutputFileGreen + " successfully written.");
                }
                catch
                {
                    Console.WriteLine("Error: Unable to save file " + sOutputFileGreen + ".\n");
                }
            }

            if (bDoBlue)
            {
                try
                {
                    bBlue.Save(sOutputFileBlue, System.Drawing.Imaging.ImageFormat.Png);
                    Console.WriteLine(sOutputFileBlue + " successfully written.");
                }
                catch
                {
                    Console.WriteLine("Error: Unable to save file " + sOutputFileBlue + ".\n");
                }
            }
        }
    }
}
