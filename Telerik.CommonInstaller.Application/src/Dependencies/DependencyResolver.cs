/*
 * Disables and re-enables dependent items as a given item is switched on or off. The resolver
 * remembers which dependents it disabled because of which item. On deactivation it re-enables only
 * those dependents. Items that were already disabled for another reason are never recorded, so
 * they stay disabled.
 */
using System.Collections.Generic;
using System.Linq;

namespace Telerik.CommonInstaller.Application.Dependencies
{
    public class DependencyResolver<T> where T : IDependent<T>
    {
        private readonly IEnumerable<IDependent<T>> dependentItems;

        /// <summary>
        /// Maps an item to the dependents this resolver disabled on its behalf. A key exists only
        /// while its list is non-empty.
        /// </summary>
        private readonly Dictionary<IDependent<T>, IList<IDependent<T>>> registeredDependencies;

        public DependencyResolver(IEnumerable<IDependent<T>> dependentItems)
        {
            this.dependentItems = dependentItems;
            this.registeredDependencies = new Dictionary<IDependent<T>, IList<IDependent<T>>>();
        }

        /// <summary>
        /// The item's IsActive flag picks the direction. Because T implements IDependent&lt;T&gt;,
        /// the item itself serves as the dictionary key.
        /// </summary>
        public void ResolveDependencies(T item)
        {
            if (item.IsActive)
            {
                ApplyDependencies(item);
            }
            else
            {
                ReleaseDependencies(item);
            }
        }

        /// <summary>
        /// Only dependents that are enabled at this moment are disabled and recorded. For example,
        /// if A and B both depend on X and B is already disabled, activating X disables A and
        /// records X to [A].
        /// </summary>
        protected virtual void ApplyDependencies(T item)
        {
            foreach (var dependent in this.dependentItems)
            {
                if (dependent.DependOn(item) && dependent.IsEnabled)
                {
                    dependent.Disable();
                    this.RegisterDependency(item, dependent);
                }
            }
        }

        /// <summary>
        /// Continuing that example, deactivating X re-enables A and removes the X entry, while B
        /// stays disabled because it was never registered under X.
        /// </summary>
        protected virtual void ReleaseDependencies(T item)
        {
            foreach (var dependent in this.dependentItems)
            {
                if (dependent.DependOn(item) && this.IsDependencyRegistered(item, dependent))
                {
                    dependent.Enable();
                    this.UnregisterDependency(item, dependent);
                }
            }
        }

        /// <summary>
        /// The Contains check keeps a dependent from being listed twice under the same item when it
        /// is applied repeatedly.
        /// </summary>
        private void RegisterDependency(IDependent<T> item, IDependent<T> dependentItem)
        {
            if (this.registeredDependencies.ContainsKey(item))
            {
                if (!this.registeredDependencies[item].Contains(dependentItem))
                {
                    this.registeredDependencies[item].Add(dependentItem);
                }
            }
            else
            {
                this.registeredDependencies.Add(item, new List<IDependent<T>> { dependentItem });
            }
        }

        /// <summary>
        /// An emptied list is removed along with its key, so IsDependencyRegistered and later
        /// registrations never see stale empty entries.
        /// </summary>
        private void UnregisterDependency(IDependent<T> item, IDependent<T> dependentItem)
        {
            if (this.registeredDependencies.ContainsKey(item))
            {
                this.registeredDependencies[item].Remove(dependentItem);
                if (this.registeredDependencies[item].Count == 0)
                {
                    this.registeredDependencies.Remove(item);
                }
            }
        }

        private bool IsDependencyRegistered(IDependent<T> item, IDependent<T> dependentItem)
        {
            if (this.registeredDependencies.ContainsKey(item) == false)
            {
                return false;
            }

            return this.registeredDependencies[item].Contains(dependentItem);
        }
    }
}
