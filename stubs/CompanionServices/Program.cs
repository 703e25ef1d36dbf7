// Starts the local stand-ins for the companion's sheet export and analytics endpoint for a try:
//   mono CompanionServices.exe SHEET.tsv EVENTS.jsonl [PORT]
// and prints the settings that point the companion at them. Stops on Enter or when killed.
using System;
using System.Threading;

namespace CompanionServices
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: CompanionServices.exe SHEET.tsv EVENTS.jsonl [PORT]");
                return 2;
            }
            using (var services = new LocalServices(args[0], args[1], args.Length > 2 ? int.Parse(args[2]) : 0))
            {
                Console.WriteLine("\"LocalizationSheetBaseUrl\": \"" + services.SheetBaseUrl + "\",");
                Console.WriteLine("\"AnalyticsCollectUrl\": \"" + services.CollectUrl + "\",");
                Console.Out.Flush();
                if (Console.In.ReadLine() == null)
                    Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
