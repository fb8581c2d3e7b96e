using System;
using System.Diagnostics;

namespace ImageMagickServer
{
    /// <summary>
    /// Stand-in for the image conversion helper: ImageMagickServer "in" "out" converts in to the
    /// format of out's extension by handing both to ImageMagick (convert; magick on Windows) and
    /// returns its exit code. Its DPX files hold blue and red in each other's place: the program
    /// takes the codec's DPX component order to be the reverse of this helper's, and has the
    /// codec swap red and blue whenever the other side is not DPX (DSCCodec: -rbswp, -rbswpo).
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: ImageMagickServer \"in\" \"out\"");
                return 1;
            }
            string tool = Environment.OSVersion.Platform == PlatformID.Win32NT ? "magick" : "convert";
            // red and blue trade places when exactly one side is DPX
            bool swap = IsDpx(args[0]) != IsDpx(args[1]);
            ProcessStartInfo info = new ProcessStartInfo(tool, "\"" + args[0] + "\"" +
                (swap ? " -color-matrix \"0 0 1 0 1 0 1 0 0\"" : "") + " \"" + args[1] + "\"");
            info.UseShellExecute = false;
            try
            {
                using (Process p = Process.Start(info))
                {
                    p.WaitForExit();
                    return p.ExitCode;
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("ImageMagickServer: can't run " + tool + ": " + e.Message);
                return 1;
            }
        }

        static bool IsDpx(string fn)
        {
            return fn.EndsWith(".dpx", StringComparison.OrdinalIgnoreCase);
        }
    }
}
