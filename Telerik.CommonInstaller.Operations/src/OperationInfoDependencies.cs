/*
 * Builds, once at construction, a fixed table that says for each operation start info which
 * earlier infos in the same list it must wait for. The constructor rejects equal infos, then walks
 * the list in order and picks a rule by each info's runtime type. An action waits on the info just
 * before it, and an Exe or MSI installation waits on the nearest earlier installation and the
 * nearest earlier download. A download waits on nothing, and any other info waits on everything
 * before it. Every dependency points to a lower index, so the table has no cycles;
 * GetDependencies, Count and enumeration only read it after the constructor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Telerik.CommonInstaller.Operations.Download;
using Telerik.CommonInstaller.Operations.Installation.Exe;
using Telerik.CommonInstaller.Operations.Installation.Msi;
using Telerik.OperationFramework;
using Telerik.OperationFramework.Interfaces;
using Telerik.OperationFramework.Operation;

namespace Telerik.CommonInstaller.Operations
{
    /// <summary>
    /// Maps each operation info to the infos it must wait for, keeping the order of the list it was
    /// built from.
    /// </summary>
    public class OperationInfoDependencies : IOperationInfoDependencies
    {
        /// <summary>
        /// The field must exist before Initialize runs because Initialize appends to it. A null
        /// list throws ArgumentNullException from the Distinct call in Initialize.
        /// </summary>
        public OperationInfoDependencies(IList<OperationStartInfoBase> operationInfos)
        {
            this.operationInfoDependencies = new List<KeyValuePair<OperationStartInfoBase, IEnumerable<OperationStartInfoBase>>>();
            this.Initialize(operationInfos);
        }

        /// <summary>
        /// Equals the number of infos passed in, since Initialize adds exactly one entry per info.
        /// </summary>
        public int Count
        {
            get
            {
                return this.operationInfoDependencies.Count;
            }
        }

        /// <summary>
        /// Scans every entry with the key's Equals, so the cost grows with the list. Since equal
        /// infos are rejected at construction, at most one entry can match.
        /// </summary>
        public IEnumerable<OperationStartInfoBase> GetDependencies(OperationStartInfoBase operationInfo)
        {
            // Throws if the info was not passed to the constructor, since the filtered array is
            // then empty.
            return this.operationInfoDependencies.Where(kvp => kvp.Key.Equals(operationInfo)).ToArray()[0].Value;
        }

        /// <summary>
        /// The type checks run top to bottom and the first match wins. For example [Download D, Msi
        /// M, Exe E, Action A] gives D no dependencies, M {D}, E {M, D} and A {E}.
        /// </summary>
        private void Initialize(IList<OperationStartInfoBase> operationInfos)
        {
            // Distinct uses the infos' own equality, so two equal infos fail here even if they are
            // separate objects.
            if (operationInfos.Distinct().Count() != operationInfos.Count)
            {
                // The message lists the titles of all infos, not only the repeated ones.
                throw new ArgumentException(string.Format("Duplicate operationInfos not allowed ({0}).", string.Join(", ", operationInfos.Select(o => o.OperationTitle).ToArray())), "operationInfos");
            } 

            for (int i = 0; i < operationInfos.Count; i++)
            {
                // Every branch below replaces this default pair, so no empty key reaches the list.
                var kvp = new KeyValuePair<OperationStartInfoBase, IEnumerable<OperationStartInfoBase>>();

                // An action waits only on the step just before it, whatever its type.
                if (operationInfos[i] is ActionOperationStartInfo)
                {
                    var dependencies = this.GetActionInfoDependencies(i, operationInfos);
                    kvp = new KeyValuePair<OperationStartInfoBase, IEnumerable<OperationStartInfoBase>>(operationInfos[i], dependencies);
                }
                else if (operationInfos[i] is ExeInstallationOperationStartInfo)
                {
                    // Exe and MSI installations share one rule, so they form a single chain in
                    // list order whatever their mix.
                    var dependencies = this.GetInstallationInfoDependencies(i, operationInfos);
                    kvp = new KeyValuePair< OperationStartInfoBase, IEnumerable<OperationStartInfoBase>>(operationInfos[i], dependencies);
                }
                else if (operationInfos[i] is MsiInstallationOperationStartInfo)
                {
                    var dependencies = this.GetInstallationInfoDependencies(i, operationInfos);
                    kvp = new KeyValuePair<OperationStartInfoBase, IEnumerable<OperationStartInfoBase>>(operationInfos[i], dependencies);
                }
                else if (operationInfos[i] is DownloadOperationStartInfo)
                {
                    // With no dependencies, a download does not wait for any other info.
                    var dependencies = this.GetDownloadInfoDependencies();
                    kvp = new KeyValuePair<OperationStartInfoBase, IEnumerable<OperationStartInfoBase>>(operationInfos[i], dependencies);
                }
                else
                {
                    // Any type not matched above waits on all infos before it; at index 3 that is
                    // infos 0, 1 and 2.
                    var dependencies = this.GetDefaultDependencies(i, operationInfos);
                    kvp = new KeyValuePair<OperationStartInfoBase, IEnumerable<OperationStartInfoBase>>(operationInfos[i], dependencies);
                }

                // Entries are appended in input order, which Count, GetEnumerator and the
                // index-based rules all rely on.
                this.operationInfoDependencies.Add(kvp);
            }
        }

        /// <summary>
        /// Returns at most one info; an action at index 2 gets the info at index 1 whatever that
        /// info is.
        /// </summary>
        private List<OperationStartInfoBase> GetActionInfoDependencies(int actionInfoIndex, IList<OperationStartInfoBase> operationInfos)
        {
            var dependencies = new List<OperationStartInfoBase>();

            // A lone action or the first action in the list has nothing before it to wait for.
            if (operationInfos.Count < 2 || actionInfoIndex < 1)
            {
                return dependencies;
            }

            dependencies.Add(operationInfos[actionInfoIndex - 1]);

            return dependencies;
        }

        /// <summary>
        /// A new list on each call, so no two entries share one dependency list.
        /// </summary>
        private List<OperationStartInfoBase> GetDownloadInfoDependencies()
        {
            return new List<OperationStartInfoBase>();
        }

        /// <summary>
        /// Returns up to two infos, the nearest earlier installation first and then the nearest
        /// earlier download. For an Exe at 4 with a download at 0 and an MSI at 2 the result is
        /// {MSI at 2, download at 0}.
        /// </summary>
        private List<OperationStartInfoBase> GetInstallationInfoDependencies(int installationInfoIndex, IList<OperationStartInfoBase> operationInfos)
        {
            var dependencies = new List<OperationStartInfoBase>();
            
            // This guard also keeps TryGetPreviousOperationInfoIndex from throwing on a one-item
            // list.
            if (operationInfos.Count < 2)
            {
                return dependencies;
            }

            int previousInstallationInfoIndex;
            bool wasPreviousInstallationInfoIndexFound = this.TryGetPreviousInstallationInfoIndex(installationInfoIndex, out previousInstallationInfoIndex, operationInfos);

            if(wasPreviousInstallationInfoIndexFound)
            {
                dependencies.Add(operationInfos[previousInstallationInfoIndex]);
            }

            int previousDownloadInfoIndex;
            // This search is separate from the installation search, so the download found may lie
            // before the previous installation.
            bool wasPreviousDownloadInfoIndexFound = this.TryGetPreviousDownloadInfoIndex(installationInfoIndex, out previousDownloadInfoIndex, operationInfos);

            if (wasPreviousDownloadInfoIndexFound)
            {
                dependencies.Add(operationInfos[previousDownloadInfoIndex]);
            }

            return dependencies;
        }

        private IEnumerable<OperationStartInfoBase> GetDefaultDependencies(int infoIndex, IList<OperationStartInfoBase> operationInfos)
        {
            var dependencies = new List<OperationStartInfoBase>();

            // With one item the index is 0 and the loop adds nothing anyway, so this only returns
            // early.
            if (operationInfos.Count < 2 && infoIndex < 1)
            {
                return dependencies;
            }
            
            // Copies infos 0 to infoIndex - 1 in list order; for index 0 nothing is added.
            for (int i = 0; i < infoIndex; i++)
            {
                dependencies.Add(operationInfos[i]);
            }

            return dependencies;
        }

        /// <summary>
        /// Both searches always run; on false the out value stays -1, and on true it is the nearer
        /// of the two matches.
        /// </summary>
        private bool TryGetPreviousInstallationInfoIndex(int operationInfoIndex, out int previousInstallationInfoIndex, IList<OperationStartInfoBase> operationInfos)
        {
            previousInstallationInfoIndex = -1;

            int previousExeInstallationInfoIndex;
            bool wasPreviousExeInstallationInfoIndexFound = this.TryGetPreviousExeInstallationInfoIndex(operationInfoIndex, out previousExeInstallationInfoIndex, operationInfos);

            int previousMsiInstallationInfoIndex;
            bool wasPreviousMsiInstallationInfoIndexFound = this.TryGetPreviousMsiInstallationInfoIndex(operationInfoIndex, out previousMsiInstallationInfoIndex, operationInfos);

            // When both kinds exist earlier, the higher index is the nearer one; for example Exe
            // at 1 and MSI at 3 gives 3.
            if(wasPreviousExeInstallationInfoIndexFound && wasPreviousMsiInstallationInfoIndexFound)
            {
                if(previousExeInstallationInfoIndex < previousMsiInstallationInfoIndex)
                {
                    previousInstallationInfoIndex = previousMsiInstallationInfoIndex;
                }
                else
                {
                    previousInstallationInfoIndex = previousExeInstallationInfoIndex;
                }

                return true;
            }

            if(wasPreviousExeInstallationInfoIndexFound)
            {
                previousInstallationInfoIndex = previousExeInstallationInfoIndex;
                return true;
            }

            if(wasPreviousMsiInstallationInfoIndexFound)
            {
                previousInstallationInfoIndex = previousMsiInstallationInfoIndex;
                return true;
            }

            // No earlier Exe or MSI info exists, so the caller adds no installation dependency.
            return false;
        }

        private bool TryGetPreviousDownloadInfoIndex(int operationInfoIndex, out int previousDownloadInfoIndex, IList<OperationStartInfoBase> operationInfos)
        {
            // Delegates to the shared backward search with the download type.
            return this.TryGetPreviousOperationInfoIndex<DownloadOperationStartInfo>(operationInfoIndex, out previousDownloadInfoIndex, operationInfos);
        }

        private bool TryGetPreviousExeInstallationInfoIndex(int operationInfoIndex, out int previousExeInstallationInfoIndex, IList<OperationStartInfoBase> operationInfos)
        {
            // Delegates to the shared backward search with the Exe installation type.
            return this.TryGetPreviousOperationInfoIndex<ExeInstallationOperationStartInfo>(operationInfoIndex, out previousExeInstallationInfoIndex, operationInfos);
        }

        private bool TryGetPreviousMsiInstallationInfoIndex(int operationInfoIndex, out int previousMsiInstallationInfoIndex, IList<OperationStartInfoBase> operationInfos)
        {
            // Matches the MSI base type, so any MSI variant counts as an earlier install.
            return this.TryGetPreviousOperationInfoIndex<MsiInstallationOperationStartInfoBase>(operationInfoIndex, out previousMsiInstallationInfoIndex, operationInfos);
        }

        /// <summary>
        /// Walks back from the item just before the index and returns the nearest match of type T.
        /// </summary>
        private bool TryGetPreviousOperationInfoIndex<T>(int operationInfoIndex, out int previousOperationInfoIndex, IList<OperationStartInfoBase> operationInfos)
        {
            previousOperationInfoIndex = -1;

            // Callers check the count first, so a list of fewer than two never reaches this throw.
            if(operationInfos.Count < 2)
            {
                throw new ArgumentException("OperationStartInfoBase instances count must be greater than 1.");
            }

            // Starting at index - 1 means the info never matches itself, and at index 0 the loop
            // does not run and the method returns false.
            for (int i = operationInfoIndex - 1; i >= 0; i--)
            {
                // The is check also matches subclasses of T, and the first hit going backwards is
                // the nearest one.
                if (operationInfos[i] is T)
                {
                    previousOperationInfoIndex = i;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Yields the infos in their original order, not in dependency order.
        /// </summary>
        public IEnumerator<OperationStartInfoBase> GetEnumerator()
        {
            // Yields only the keys; the dependency lists are reached through GetDependencies.
            foreach (var dependency in operationInfoDependencies)
            {
                yield return dependency.Key;
            }
        }

        /// <summary>
        /// The non-generic enumerator forwards to the generic one so both yield the same sequence.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        /// <summary>
        /// A list of pairs keeps entries in input order; lookups are therefore linear scans rather
        /// than hashed.
        /// </summary>
        private readonly List<KeyValuePair<OperationStartInfoBase, IEnumerable<OperationStartInfoBase>>> operationInfoDependencies;
    }
}
