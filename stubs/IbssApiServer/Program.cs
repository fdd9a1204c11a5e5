// Stands in for the building services API and the tenant's sign-in service, as a program:
//   IbssApiServer [--port N] [--seed FILE]
// The port comes from --port, else the environment variable SELROVIK_API_PORT, else 0 (a free
// port). Once listening it prints SELROVIK_API_URL=https://127.0.0.1:PORT/{code} and
// SELROVIK_API_CODE=CODE, and runs until stopped (Ctrl+C or SIGTERM).
using System;
using System.Threading.Tasks;

namespace IbssApiServer
{
    public static class Program
    {
        public static async Task<int> Main(string[] args)
        {
            var port = Environment.GetEnvironmentVariable("SELROVIK_API_PORT");
            string seed = null;
            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port")
                    port = args[i + 1];
                else if (args[i] == "--seed")
                    seed = args[i + 1];
            }
            if (!int.TryParse(string.IsNullOrEmpty(port) ? "0" : port, out var portNumber) || portNumber < 0 || portNumber > 65535)
            {
                Console.Error.WriteLine("usage: IbssApiServer [--port N] [--seed FILE]  (N from 0 to 65535, 0 = a free port)");
                return 2;
            }

            await using var server = await ApiServer.StartAsync(portNumber, seed);
            Console.WriteLine($"SELROVIK_API_URL={server.ApiUrl}");
            Console.WriteLine($"SELROVIK_API_CODE={server.ApiCode}");

            var stopped = new TaskCompletionSource();
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stopped.TrySetResult(); };
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => stopped.TrySetResult();
            using var sigterm = System.Runtime.InteropServices.PosixSignalRegistration.Create(System.Runtime.InteropServices.PosixSignal.SIGTERM, c => { c.Cancel = true; stopped.TrySetResult(); });
            await stopped.Task;
            return 0;
        }
    }
}
