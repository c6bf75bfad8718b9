using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using DRARERIA.Views;
using Xamarin.Forms;

namespace DRARERIA
{
    /// <summary>
    /// Bindable app-wide UI state: the current page, the subtitle, the back button, and a stack of
    /// undo actions that drives back navigation.
    /// </summary>
    public class DRARERIASession : ObservableObject
    {
        public object navigateLock = new object();

        /// <summary>
        /// Flags to ensure sync'ing of files from the server all happen once
        /// </summary>
        public bool didSyncButtonSettings { get; set; }
        public bool didSyncHymns { get; set; }
        public bool didSyncSchedules { get; set; }
        public bool didSyncMaps { get; set; }


        /// <summary>
        /// The currently visible top page (from the stack hold where the ContentStack is currently pointing)
        /// </summary>
        string _currentContentView = (string)Application.Current.Resources["DefaultSelectedPage"];
        /// <summary>
        /// Raises PropertyChanged on every set, even when the value is unchanged.
        /// </summary>
        public string CurrentContentView
        {
            get
            {
                return _currentContentView;
            }
            set
            {
                _currentContentView = value;
                RaisePropertyChangedEvent("CurrentContentView");
            }
        }


        /// <summary>
        /// The currently visible page (for translations) for returnning to
        /// the language that was being translated before
        /// </summary>
        /// <value>The current language.</value>
        string _currentSubTitle = "";
        public string CurrentSubTitle
        {
            get
            {
                return _currentSubTitle;
            }
            set
            {
                _currentSubTitle = value;
                RaisePropertyChangedEvent("CurrentSubTitle");
            }
        }


        /// <summary>
        /// User can change the ContentViews bu clicking on the icons in the menu view
        /// </summary>
        public ICommand ChangeContentViewCommand
        {
            get
            {
                // A new DelegateCommand is built on every read of this property.
                return new DelegateCommand(ChangeContentView);
            }
        }
        /// <summary>
        /// Unwinds the whole back stack, running each undo action, before switching. A menu
        /// selection therefore never leaves stale back entries. A parameter that is not a string
        /// sets the view to null.
        /// </summary>
        public void ChangeContentView(object aContentView)
        {
            NavigateAllBack();
            CurrentContentView = aContentView as string;
        }

        /// <summary>
        /// User can change the ContentViews bu clicking on the icons in the menu view
        /// </summary>
        public void ChangeContentViewWithBackButton(object aContentView)
        {
            // Leaves the navigation stack untouched, so back presses still walk through the
            // existing entries.
            CurrentContentView = aContentView as string;
        }


        /// <summary>
        /// The activity indicator for showing and hiding
        /// </summary>
        bool _isShowingActivityIndicator = false;
        public bool IsShowingActivityIndicator
        {
            get
            {
                return _isShowingActivityIndicator;
            }
            set
            {
                _isShowingActivityIndicator = value;
                RaisePropertyChangedEvent("IsShowingActivityIndicator");
            }
        }


        /// <summary>
        /// The back button for showing and hiding
        /// </summary>
        bool _isShowingBackButton = false;
        public bool IsShowingBackButton
        {
            get
            {
                return _isShowingBackButton;
            }
            set
            {
                _isShowingBackButton = value;
                RaisePropertyChangedEvent("IsShowingBackButton");
            }
        }

        ObservableCollection<NavigationWorker> _navigationStack;
        /// <summary>
        /// Created on demand, so assigning null leads to a new empty collection on the next read. A
        /// replaced collection does not update IsShowingBackButton until the next add or back
        /// press.
        /// </summary>
        public ObservableCollection<NavigationWorker> NavigationStack
        {
            get
            {
                if (_navigationStack == null)
                    _navigationStack = new ObservableCollection<NavigationWorker>();
                return _navigationStack;
            }
            set
            {
                _navigationStack = value;
                RaisePropertyChangedEvent("NavigationStack");
            }
        }

        /// <summary>
        /// ContentStack Helper Methods
        /// </summary>
        public void AddToNavigationStack(Action anAction, int popCount = 1)
        {
            // popCount sets how many entries a single back press undoes, starting from this one.
            // For example, popCount 2 also pops the entry below it.
            NavigationStack.Add(new NavigationWorker()
            {
                action = anAction,
                popCount = popCount
            });

            CheckNavigationStack();
        }

        void CheckNavigationStack()
        {
            if (NavigationStack.Count == 0)
            {
                IsShowingBackButton = false;
            }
            else
            {
                IsShowingBackButton = true;
            }
        }

        /// <summary>
        /// One back-navigation entry. action undoes the step, and popCount is the number of entries
        /// removed when this entry is on top.
        /// </summary>
        public class NavigationWorker
        {
            public Action action { get; set; }
            public int popCount { get; set; }
        }

        /// <summary>
        /// User can change the ContentStack index forwards and backwards
        /// </summary>
        public ICommand NavigateBackCommand
        {
            get
            {
                return new DelegateCommand(NavigateBack);
            }
        }
        public void NavigateBack()
        {
            // Monitor locks are reentrant on one thread, so NavigateAllBack can call this
            // repeatedly. Back presses from different threads run one at a time.
            lock (navigateLock)
            {
                if (NavigationStack.Count > 0)
                {
                    // Only the top entry's popCount is used. Entries popped beneath it have their
                    // actions run, but their own popCounts are ignored. popCount must not exceed
                    // the stack size, because Last() on an empty collection throws. A popCount of
                    // zero or less removes nothing.
                    var stackMemo = NavigationStack.Last();
                    var aPopCount = stackMemo.popCount;

                    while (aPopCount > 0)
                    {
                        stackMemo = NavigationStack.Last();
                        stackMemo.action();
                        NavigationStack.RemoveAt(NavigationStack.Count - 1);
                        aPopCount--;
                    }

                    CheckNavigationStack();
                }
            }
        }

        /// <summary>
        /// Used to back out when a menu is selected.
        /// </summary>
        void NavigateAllBack()
        {
            // The count is read once, and each NavigateBack may pop several entries. For example,
            // with three entries and a top popCount of 3, the first call empties the stack and the
            // other two do nothing.
            var aStackCount = NavigationStack.Count;

            for (var i = aStackCount; i > 0; i--)
            {
                NavigateBack();
            }
        }
    }

    /// <summary>
    /// ICommand wrapping either an Action or an Action&lt;object&gt;. It is always executable and
    /// never raises CanExecuteChanged.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        readonly Action<object> _paction;
        readonly Action _action;

        public DelegateCommand(Action action)
        {
            _action = action;
        }
        public DelegateCommand(Action<object> paction)
        {
            _paction = paction;
        }

        #region ICommand Members
        public void Execute(object parameter)
        {
            // When only the parameterless action was given, the command parameter is ignored.
            if (_paction == null)
            {
                _action();
            }
            else
            {
                _paction(parameter);
            }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }
        #endregion
    }
}
