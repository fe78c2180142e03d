using System;
using System.Configuration;
using System.Net;

namespace MwUpdDown
{
  class Program
  {
    static void Main(string[] args)
    {
      // Wrong argument count exits with code 0, unlike a failed download.
      if (args.Length != 2)
      {
        return;
      }
      string buf_name = args[0];
      string buf_path = args[1];
      try
      {
        using (WebClient webClient = new WebClient())
        {
          // Plain concatenation, so the configured url and the path argument must already end with
          // their separators.
          webClient.DownloadFile(ConfigurationManager.AppSettings["url"] + buf_name, buf_path + buf_name);
        }
      }
      catch (Exception)
      {
        // A failed download ends with exit code 1, so the caller can tell that no file came.
        Environment.ExitCode = 1;
      }


    }

  }
}
