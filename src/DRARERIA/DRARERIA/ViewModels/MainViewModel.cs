/*
 * Opens and closes the action buttons view from a dots label that turns to show which state it is
 * in.
 */
using DRARERIA.DataModels.Models;
using static DRARERIA.RestAPI.CRACRequest;
using static DRARERIA.RestAPI.CRACResponse;
using Plugin.Calendars.Abstractions;
using System;
using System.Web;
using Xamarin.Forms;

namespace DRARERIA.ViewModels
{
    public class MainViewModel : ViewModels.ObservableObject
    {
        #region Actions

        public System.Windows.Input.ICommand ShowActionsCommand
        {
            get
            {
                return new DelegateCommand(ShowActions);
            }
        }

        public async void ShowActions(object dotsLabel)
        {
            Session.IsShowingActivityIndicator = true;
            Xamarin.Forms.Label f = dotsLabel as Xamarin.Forms.Label;
            // A rotation of 0 means the actions view is closed. Opening it remembers the current
            // content view and registers a back step that restores that view and turns the label
            // back to 0. Any other rotation goes back through the navigation stack.
            if (f.Rotation == 0)
            {
                string lastContentView = Session.CurrentContentView;
                Session.ChangeContentViewWithBackButton(Application.Current.Resources["ActionContentView"]);
                Session.AddToNavigationStack(async () => {
                    Session.ChangeContentViewWithBackButton(lastContentView);
                    await f.RotateTo(0, 50, Easing.Linear);
                }, 1);
                await f.RotateTo(-90, 50, Easing.Linear);
            }
            else
            {
                Session.NavigateBack();
            }
            Session.IsShowingActivityIndicator = false;
        }

        #endregion
    }
}
