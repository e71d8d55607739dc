/*
 * Tests the ChannelSplit program end to end. Each test writes a 2x1 input image into its own
 * temporary folder and runs the program's entry point in-process with command-line arguments. It
 * then checks the captured console text and the per-channel PNG files written beside the input.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using Xunit;

namespace ChannelSplit.Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets a fresh GUID-named folder
        /// and cannot see another test's outputs.
        /// </summary>
        readonly string sDir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

        /// <summary>
        /// The first pixel is partly transparent and has distinct channel values, so each output
        /// image can be told apart; the second pixel is opaque.
        /// </summary>
        static readonly Color[] Pixels = { Color.FromArgb(40, 10, 20, 30), Color.FromArgb(255, 200, 150, 100) };

        string MakeImage(string sName, ImageFormat Format, PixelFormat Pixel)
        {
            string sPath = Path.Combine(sDir, sName);
            using (Bitmap bImage = new Bitmap(2, 1, Pixel))
            {
                for (int x = 0; x < 2; x++) bImage.SetPixel(x, 0, Pixels[x]);
                bImage.Save(sPath, Format);
            }
            return sPath;
        }

        static string Run(params string[] Args)
        {
            TextWriter Out = Console.Out;
            StringWriter Written = new StringWriter();
            Console.SetOut(Written);
            // The argument array is wrapped so that it reaches the entry point as its single
            // string[] parameter, and finally restores the console even if the program throws.
            try { Assembly.Load("ChannelSplit").EntryPoint.Invoke(null, new object[] { Args }); }
            finally { Console.SetOut(Out); }
            return Written.ToString();
        }

        /// <summary>
        /// Outputs are expected beside the input as name.Channel.png, whatever the input's
        /// extension.
        /// </summary>
        string Output(string sChannel) => Path.Combine(sDir, "photo." + sChannel + ".png");

        Color[] Read(string sChannel)
        {
            using (Bitmap bImage = new Bitmap(Output(sChannel)))
            {
                Assert.Equal(new Size(2, 1), bImage.Size);
                return new[] { bImage.GetPixel(0, 0), bImage.GetPixel(1, 0) };
            }
        }

        [Fact]
        public void SplitsAllChannels()
        {
            string sOut = Run(MakeImage("photo.png", ImageFormat.Png, PixelFormat.Format32bppArgb));

            foreach (string sChannel in new[] { "Alpha", "Red", "Green", "Blue" })
                Assert.Contains(Output(sChannel) + " successfully written.", sOut);
            // Alpha is written as grey, so alpha 40 gives (40,40,40); colour channels are not
            // scaled by alpha, so red stays 10.
            Assert.Equal(new[] { Color.FromArgb(40, 40, 40), Color.FromArgb(255, 255, 255) }, Read("Alpha"));
            Assert.Equal(new[] { Color.FromArgb(10, 0, 0), Color.FromArgb(200, 0, 0) }, Read("Red"));
            Assert.Equal(new[] { Color.FromArgb(0, 20, 0), Color.FromArgb(0, 150, 0) }, Read("Green"));
            Assert.Equal(new[] { Color.FromArgb(0, 0, 30), Color.FromArgb(0, 0, 100) }, Read("Blue"));
        }

        [Fact]
        public void SplitsChosenChannels()
        {
            Run("-b", "-r", MakeImage("photo.png", ImageFormat.Png, PixelFormat.Format32bppArgb));

            Assert.Equal(new[] { Color.FromArgb(10, 0, 0), Color.FromArgb(200, 0, 0) }, Read("Red"));
            Assert.Equal(new[] { Color.FromArgb(0, 0, 30), Color.FromArgb(0, 0, 100) }, Read("Blue"));
            // Only the flagged channels are written, whatever order the flags come in.
            Assert.False(File.Exists(Output("Alpha")) || File.Exists(Output("Green")));
        }

        [Theory]
        [InlineData("Png")]
        [InlineData("Bmp")]
        [InlineData("Jpeg")]
        public void WarnsWhenNoAlpha(string sFormat)
        {
            // Looks up the static property by name, so "Bmp" yields ImageFormat.Bmp.
            ImageFormat Format = (ImageFormat)typeof(ImageFormat).GetProperty(sFormat).GetValue(null);
            string sInput = MakeImage("photo.img", Format, PixelFormat.Format24bppRgb);

            // A 24-bit input has no alpha, so -a is skipped with a warning while -g still produces
            // output.
            Assert.Contains("Warning: No alpha channel found in " + sInput, Run("-a", "-g", sInput));
            Assert.False(File.Exists(Output("Alpha")));
            Assert.True(File.Exists(Output("Green")));
        }

        [Fact]
        public void ReportsErrors()
        {
            string sInput = MakeImage("photo.png", ImageFormat.Png, PixelFormat.Format32bppArgb);

            Assert.Contains("Usage: ChannelSplit.exe", Run());
            Assert.Contains("Error: Unknown argument -x", Run("-r", "-x", sInput));
            // A bad argument stops the run before any channel is saved, including the valid -r.
            Assert.Empty(Directory.GetFiles(sDir, "photo.*.png"));
            Assert.Contains("Error: File " + Path.Combine(sDir, "none.png") + " not found.", Run(Path.Combine(sDir, "none.png")));
            File.WriteAllText(Path.Combine(sDir, "text.txt"), "not an image");
            Assert.Contains("The following image types are supported:", Run(Path.Combine(sDir, "text.txt")));

            // A directory at the Red output path makes that save fail, and the Green check shows
            // that one failed channel does not stop the rest.
            Directory.CreateDirectory(Output("Red"));
            string sOut = Run("-r", "-g", sInput);
            Assert.Contains("Error: Unable to save file " + Output("Red"), sOut);
            Assert.Contains(Output("Green") + " successfully written.", sOut);
        }
    }
}
