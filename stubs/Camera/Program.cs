// Starts the camera stand-in: Camera.exe PORT BRAND USER PASSWORD. Each line typed on standard
// input is taken as the new alarm status in hex; the end of the input stops the camera.
using System;
using System.Globalization;

namespace CameraStub
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 4)
            {
                Console.Error.WriteLine("usage: Camera.exe PORT BRAND USER PASSWORD");
                return 2;
            }
            Camera camera = new Camera(int.Parse(args[0], CultureInfo.InvariantCulture), args[1], args[2], args[3]);
            camera.Start();
            Console.WriteLine("{0} camera at http://127.0.0.1:{1}/; type an alarm status in hex", args[1], args[0]);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                try
                {
                    camera.AlarmStatus = Convert.ToInt64(line.Trim(), 16);
                    Console.WriteLine("alarm status = {0:x}", camera.AlarmStatus);
                }
                catch (Exception)
                {
                    Console.WriteLine("not hex: {0}", line);
                }
            }
            camera.Stop();
            return 0;
        }
    }
}
