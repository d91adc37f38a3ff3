/*
 * Stands in for the remote modelling service that rason2pbi (-a) and the add-in call over HTTP.
 * Usage: mono ModelService.exe <port> [model folder]
 * Listens on http://127.0.0.1:<port>/ and answers from the model files (*.json, *.rason) in the
 * model folder (default: the current directory) until Enter is pressed or the process ends.
 */
using System;
using System.IO;

namespace ModelService
{
    class Program
    {
        static int Main(string[] args)
        {
            int port;
            if (args.Length < 1 || !int.TryParse(args[0], out port))
            {
                Console.WriteLine("Usage: ModelService <port> [model folder]");
                return 1;
            }
            string modelDir = args.Length > 1 ? args[1] : Directory.GetCurrentDirectory();

            var server = new Server(port, modelDir);
            server.Start();
            Console.WriteLine("Model service on " + server.BaseAddress + " serving models from " + Path.GetFullPath(modelDir));
            // Without a console (started in the background) ReadLine returns null at once, so the
            // server then waits until the process is ended.
            if (Console.ReadLine() == null) { System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite); }
            server.Stop();
            return 0;
        }
    }
}
