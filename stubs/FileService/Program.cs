// Starts the file-service stand-in: FileService.exe <base address> [max synchronous upload bytes]
using System;
using System.ServiceModel;

namespace FileService
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: FileService.exe <base address, e.g. http://127.0.0.1:47611/files/> [max synchronous upload bytes]");
                return 2;
            }

            long maxSynchronousUploadSize = args.Length > 1 ? long.Parse(args[1]) : 1024 * 1024;
            using (ServiceHost host = FileServiceStandIn.Open(new Uri(args[0]), maxSynchronousUploadSize))
            {
                Console.WriteLine($"File service listening at {args[0]}upload and {args[0]}download; Ctrl+C or kill to stop.");
                System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }

            return 0;
        }
    }
}
