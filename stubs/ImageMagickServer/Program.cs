using System;
using System.Diagnostics;

namespace ImageMagickServer
{
    /// <summary>
    /// Stand-in for the image conversion helper: ImageMagickServer "in" "out" converts in to the
    /// format of out's extension by handing both to ImageMagick (convert; magick on Windows) and
    /// returns its exit code.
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
            ProcessStartInfo info = new ProcessStartInfo(tool, "\"" + args[0] + "\" \"" + args[1] + "\"");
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
    }
}
