/*
 * Lazily creates one Unity container the first time Instance is read and then returns that same
 * container to every caller.
 */
using Unity;

namespace Telerik.CommonInstaller.Application
{
    public class DependenciesContainer
    {
        static IUnityContainer container;
        public static IUnityContainer Instance
        {
            get
            {
                if (container == null)
                {
                    container = new UnityContainer();
                }
                return container;
            }
        }
    }
}
