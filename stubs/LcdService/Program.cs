/*
 * Stand-in for the hardware service (FVision2.exe) and the screens it drives, so the program and
 * the tests can run without the real service or a screen. Usage: LcdService.exe [port]; the port
 * defaults to the program's ServicePort setting. It listens on 127.0.0.1 until Enter is pressed.
 */
using System;

namespace LcdService
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var server = new LcdServer();
            server.Start(args.Length > 0 ? int.Parse(args[0]) : LcdServer.DefaultPort);
            Console.WriteLine("LcdService stand-in listening on 127.0.0.1:" + server.Port + " (Enter stops it)");
            if (Console.ReadLine() == null)
            {
                // No console input (started in the background): serve until the process is ended.
                System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
            server.Stop();
        }
    }
}
