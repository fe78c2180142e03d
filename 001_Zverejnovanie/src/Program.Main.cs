/*
 * Entry point: switches console output to UTF-8, logs Start, prints a blank line, awaits
 * Cyvatro.Submit, then logs End only if Submit did not throw.
 */
using System;
using System.Text;
using System.Net.Http;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using NLog;
using System.Net.Http.Formatting;
using ZaltaTro;

namespace Zverejnovanie
{
    public partial class Program
    {
        public static async System.Threading.Tasks.Task Main(string[] args)
        {
            Console.OutputEncoding = Encoding.UTF8;
            Logger Logger = LogManager.GetCurrentClassLogger();

            Logger.Info("Start");
            
            Console.WriteLine(" ");
             
            // AddDays(-1) keeps the current time of day, so at 14:30 this passes yesterday at
            // 14:30, not yesterday's midnight.
            await ZaltaTro.Cyvatro.Submit(DateTime.Now.AddDays(-1));

            Logger.Info("End");
        }
    }
}
