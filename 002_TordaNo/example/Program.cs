using System;
using System.IO;

namespace TordaNo.Example
{
    // Usage: ThetaExample.exe <camera address, e.g. 127.0.0.1:8085> <user> <password> <output file>
    // Takes one picture with the camera at the given address and saves it to the output file.
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length != 4)
            {
                Console.Error.WriteLine("usage: ThetaExample <address:port> <user> <password> <output file>");
                return 2;
            }

            var camera = new theta(args[1], args[2], args[0]);
            string url = camera.TakePicture().Result;
            Console.WriteLine(url);

            using (Stream picture = camera.GetPicture(url))
            using (FileStream file = File.Create(args[3]))
            {
                picture.CopyTo(file);
            }
            return 0;
        }
    }
}
