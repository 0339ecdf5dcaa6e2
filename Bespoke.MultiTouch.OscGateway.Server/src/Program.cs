/*
 * In a debugger it runs in the console until a key press stops it; otherwise the service
 * controller runs it.
 */
using System.Diagnostics;
using System.ServiceProcess;

namespace Bespoke.MultiTouch.OscGateway.Server
{
  public class Program
  {
    static void Main(string[] args)
    {
      var service = new GatewayService(args);

      if (Debugger.IsAttached)
      {
        service.Run();

        System.Console.WriteLine("Bespoke.MultiTouch.Gateway.Service\nPress any key to exit.");
        System.Console.ReadKey();
        service.Stop();
      }
      else
        ServiceBase.Run(service);
    }
  }
}
