/*
 * Base for a controller that moves between installer pages. Each step gets a view model from the
 * repository, builds its page through the page factory, makes both current and raises PageChanged.
 * While a view model is current, the controller listens to its Navigated event, which it forwards
 * to the subclass's OnNavigated, and to its MinimizeRequested event, which it re-raises as its
 * own. The async variants build the next view model on a BackgroundWorker, so the calling thread
 * is not blocked while it loads.
 */
namespace Telerik.CommonInstaller.InstallerUIBase.Navigation
{
    using System;
    using System.ComponentModel;
    using Telerik.CommonInstaller.InstallerUIBase.ViewModels;

    public abstract class NavigationControllerBase
    {
        private readonly PageViewModelRepositoryBase pageViewModelFactory;
        private readonly INavigationPageFactory pageFactory;

        public NavigationControllerBase(PageViewModelRepositoryBase pageViewModelFactory, INavigationPageFactory pageFactory)
        {
            this.pageViewModelFactory = pageViewModelFactory;
            this.pageFactory = pageFactory;
        }

        public event EventHandler<PageChangedEventArgs> PageChanged;
        
        public event EventHandler MinimizeRequested;

        public INavigationPage CurrentPage { get; private set; }

        /// <summary>
        /// Assigning this directly skips the event wiring that NavigateToPage does.
        /// </summary>
        public NavigationPageViewModel CurrentPageViewModel { get; set; }
        
        /// <summary>
        /// The old view model is unhooked before the new one is hooked, so events from a page that
        /// was left no longer reach OnNavigated. CurrentPage and CurrentPageViewModel are both set
        /// before the view model's OnNavigated runs and before PageChanged is raised, so handlers
        /// already see the new page.
        /// </summary>
        protected virtual void NavigateToPage<TPage>(NavigationPageViewModel nextPageViewModel)
            where TPage : INavigationPage, new()
        {
            this.OnBeforePageChanged(nextPageViewModel);

            var page = this.pageFactory.Create<TPage>(nextPageViewModel);

            this.CurrentPageViewModel = nextPageViewModel;
            this.CurrentPageViewModel.Navigated += this.Navigated;
            this.CurrentPageViewModel.MinimizeRequested += this.OnMinimizeRequested;
            this.CurrentPage = page;
            this.CurrentPageViewModel.OnNavigated();

            this.OnAfterPageChanged(new PageChangedEventArgs(page));            
        }

        /// <summary>
        /// An override must call this base method, or the previous view model keeps its handlers
        /// and can still drive navigation.
        /// </summary>
        protected virtual void OnBeforePageChanged(NavigationPageViewModel nextPageViewModel)
        {
            if (this.CurrentPageViewModel != null)
            {
                this.CurrentPageViewModel.Navigated -= this.Navigated;
                this.CurrentPageViewModel.MinimizeRequested -= this.OnMinimizeRequested;
            }
        }

        protected virtual void OnAfterPageChanged(PageChangedEventArgs eventArgs)
        {
            if (this.PageChanged != null)
            {
                this.PageChanged(this, eventArgs);
            }
        }
        
        protected abstract void OnNavigated(object sender, NavigationEventArgsBase e);

        /// <summary>
        /// Runs synchronously on the caller's thread, unlike the async variants below.
        /// </summary>
        protected void GetViewModelAndNavigateToInitialPage<TPage, TViewModel>() 
            where TPage : INavigationPage, new()
            where TViewModel : NavigationPageViewModel
        {
            var viewModel = this.pageViewModelFactory.GetViewModel<TViewModel>();
            this.NavigateToPage<TPage>(viewModel);
        }

        protected virtual void GetViewModelAndNavigateToSubsequentPageAsync<TPage, TViewModel>(NavigationPageViewModel previousPageViewModel)
            where TPage : INavigationPage, new()
            where TViewModel : NavigationPageViewModel
        {
            string prevPageName = previousPageViewModel.PageName;
            string nextPageName = string.Empty;

            // The previous view model is marked pending before the worker starts, and the flag is
            // cleared only after the new page has been shown.
            previousPageViewModel.SetNavigationPending(true);

            var worker = new BackgroundWorker();
                
            // DoWork runs on a thread-pool thread, so GetViewModel must not touch UI objects.
            // RunWorkerCompleted runs on the starting thread when that thread has a
            // synchronization context, such as the WPF dispatcher.
            worker.DoWork += (sender, args) =>
                {
                    args.Result = this.pageViewModelFactory.GetViewModel<TViewModel>();
                };

            worker.RunWorkerCompleted += (sender, args) =>
                {
                    // A failure in GetViewModel is rethrown here, before args.Result is read.
                    // nextPageName is still empty at this point, so the message names only the
                    // previous page.
                    if (args.Error != null)
                    {
                        this.ThrowNavigationException(prevPageName, nextPageName, args.Error);
                    }

                    try
                    {
                        // A result that is not a NavigationPageViewModel becomes null and fails on
                        // PageName, and the catch below handles that failure.
                        var viewModel = args.Result as NavigationPageViewModel;
                        nextPageName = viewModel.PageName;
                        this.NavigateToPage<TPage>(viewModel);

                        previousPageViewModel.SetNavigationPending(false);
                    }
                    catch (Exception exc)
                    {
                        // This throws from the completion handler, not to the caller of this
                        // method, which has already returned.
                        this.ThrowNavigationException(prevPageName, nextPageName, exc);
                    }
                };

            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Same flow as the overload above, but this one passes argument on to GetViewModel and is
        /// not virtual.
        /// </summary>
        protected void GetViewModelAndNavigateToSubsequentPageAsync<TPage, TViewModel>(NavigationPageViewModel previousPageViewModel, object argument)
            where TPage : INavigationPage, new()
            where TViewModel : NavigationPageViewModel
        {
            string prevPageName = previousPageViewModel.PageName;
            string nextPageName = string.Empty;

            previousPageViewModel.SetNavigationPending(true);

            var worker = new BackgroundWorker();

            worker.DoWork += (sender, args) =>
            {
                args.Result = this.pageViewModelFactory.GetViewModel<TViewModel>(argument);
            };

            worker.RunWorkerCompleted += (sender, args) =>
            {
                if (args.Error != null)
                {
                    this.ThrowNavigationException(prevPageName, nextPageName, args.Error);
                }

                try
                {
                    var viewModel = args.Result as NavigationPageViewModel;
                    nextPageName = viewModel.PageName;
                    this.NavigateToPage<TPage>(viewModel);

                    previousPageViewModel.SetNavigationPending(false);
                }
                catch (Exception exc)
                {
                    this.ThrowNavigationException(prevPageName, nextPageName, exc);
                }
            };

            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Always throws. With an empty next page name the message reads, for example, "Error
        /// navigating from PageA: NullReferenceException, ..."; otherwise it names both pages. The
        /// original stack trace string is passed along because the new exception is thrown from
        /// here.
        /// </summary>
        private void ThrowNavigationException(string previousPageName, string subsequentPageName, Exception exception)
        {
            var message = string.Empty;
            var exceptionTypeName = exception.GetType().Name;
            
            if (string.IsNullOrEmpty(subsequentPageName))
            {
                message = string.Format("Error navigating from {0}: {1}, {2}", previousPageName, exceptionTypeName, exception.Message);
            }
            else 
            {
                message = string.Format("Error navigating from {0} to {1}: {2}, {3}", 
                    previousPageName, subsequentPageName, exceptionTypeName, exception.Message);
            }

            throw new NavigationException(message, exception.StackTrace);
        }

        /// <summary>
        /// Re-raised with the controller as sender and a fresh EventArgs, so subscribers never see
        /// the view model.
        /// </summary>
        private void OnMinimizeRequested(object sender, EventArgs e)
        {
            if (this.MinimizeRequested != null)
            {
                this.MinimizeRequested(this, new EventArgs());
            }
        }

        private void Navigated(object sender, NavigationEventArgsBase e)
        {
            this.OnNavigated(sender, e);
        }
    }
}
