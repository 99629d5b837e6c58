using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

// Burn's managed host looks for this attribute to create the bootstrapper application.
[assembly: BootstrapperApplication(typeof(Brarario.AppSetup.AppBA))]
