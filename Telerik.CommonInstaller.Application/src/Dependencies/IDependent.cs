namespace Telerik.CommonInstaller.Application.Dependencies
{
    /// <summary>
    /// An item that DependencyResolver disables while an item it depends on is active.
    /// </summary>
    public interface IDependent<T>
    {
        bool IsActive { get; }

        bool IsEnabled { get; }

        bool DependOn(T item);

        void Enable();

        void Disable();
    }
}
