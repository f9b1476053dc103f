using Xamarin.Forms;

namespace ESAnywhere.Core.IOC
{
    /// <summary>
    /// Finds the services the platform registers. It shares Xamarin.Forms' DependencyService, so a
    /// service registered once is found both here and through DependencyService.Get.
    /// </summary>
    public static class Resolver
    {
        public static T Resolve<T>() where T : class
        {
            return DependencyService.Get<T>();
        }
    }
}
