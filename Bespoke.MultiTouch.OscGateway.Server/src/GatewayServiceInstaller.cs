/*
 * Lets install tooling find the service through RunInstaller(true), registering it under
 * GatewayService.SERVICE_NAME to run as LocalSystem and start manually.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace Bespoke.MultiTouch.OscGateway.Server
{
  [RunInstaller(true)]
  public class GatewayServiceInstaller : Installer
  {
    ServiceProcessInstaller mServiceProcessInstaller;
    ServiceInstaller mServiceInstaller;

    /// <summary>
    /// This instantiates All Installer for service
    /// </summary>
    public GatewayServiceInstaller()
    {
      mServiceProcessInstaller = new ServiceProcessInstaller();
      mServiceProcessInstaller.Account = ServiceAccount.LocalSystem;

      mServiceInstaller = new ServiceInstaller();
      // The same constant Run uses as its event log source.
      mServiceInstaller.ServiceName = GatewayService.SERVICE_NAME;
      mServiceInstaller.StartType = ServiceStartMode.Manual;
      mServiceInstaller.Description = "Provides remote access to Multi-Touch surface interaction.";

      // The process installer supplies the account and the service installer supplies the service
      // entry.
      Installers.AddRange(new Installer[] { mServiceProcessInstaller, mServiceInstaller });
    }
  }
}
