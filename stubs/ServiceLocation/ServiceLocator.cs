/*
 * Stand-in for the old Microsoft.Practices.ServiceLocation name of the Common Service Locator: it
 * forwards to CommonServiceLocator 2.0.5, whose IServiceLocator MvvmLightLibs 5.4.1.1's SimpleIoc
 * implements (SimpleIoc is built against 2.0.2: the programs' configs redirect it to 2.0.5;
 * CommonServiceLocator 1.0.0 keeps the old name, but SimpleIoc 5.4 does not implement its interface).
 */
namespace Microsoft.Practices.ServiceLocation
{
    public static class ServiceLocator
    {
        public static CommonServiceLocator.IServiceLocator Current
        {
            get { return CommonServiceLocator.ServiceLocator.Current; }
        }

        public static void SetLocatorProvider(CommonServiceLocator.ServiceLocatorProvider newProvider)
        {
            CommonServiceLocator.ServiceLocator.SetLocatorProvider(newProvider);
        }
    }
}
