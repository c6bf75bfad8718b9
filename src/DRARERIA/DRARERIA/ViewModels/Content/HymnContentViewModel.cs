/*
 * Shows a list of hymns from the local database and refreshes it from the server once per session.
 * The first read of Hymns creates an empty collection and schedules PerformHymnRequest, which
 * shows the stored hymns, sends their GUIDs to the server, applies the returned removals and
 * additions, and reloads. ShowLyrics looks up a hymn in the loaded collection by GUID, puts its
 * lyrics and title on screen, and registers a back step that clears them again.
 */
using DRARERIA.DataModels.Models;
using static DRARERIA.RestAPI.CRACRequest;
using static DRARERIA.RestAPI.CRACResponse;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DRARERIA.ViewModels.Content
{
    public class HymnContentViewModel: ViewModels.ObservableObject
    {
        #region Properties

        string _currentLyrics = "";
        public string CurrentLyrics
        {
            get {
                return _currentLyrics;
            }
            set {
                _currentLyrics = value;
                RaisePropertyChangedEvent("CurrentLyrics");
            }
        }

        ObservableCollection<HymnResponse> _hymns;
        public ObservableCollection<HymnResponse> Hymns
        {
            get
            {
                // Creating the collection here also marks the request as scheduled, because later
                // reads find a non-null collection and skip this branch.
                if (_hymns == null)
                {
                    _hymns = new ObservableCollection<HymnResponse>();
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(PerformHymnRequest);
                }
                return _hymns;
            }
            set
            {
                _hymns = value;
                RaisePropertyChangedEvent("Hymns");
            }
        }
        #endregion

        #region Helper Functions

        public async Task<List<Hymn>> loadHymnsViewFromDb()
        {
            List<Hymn> dbHymns = DRARERIA.Dal.Hymns.GetAllWithChildren();
            // A new collection is assigned through the setter rather than cleared, so the change
            // event makes bindings pick up the new list. The database Hymn rows are copied into
            // HymnResponse objects for display.
            Hymns = new ObservableCollection<HymnResponse>();
            foreach (Hymn d in dbHymns)
            {
                Hymns.Add(new HymnResponse { Title = d.Title, GUID = d.GUID, Lyrics = d.Lyrics });
            }
            return dbHymns;
        }

        public async void PerformHymnRequest()
        {
            Session.IsShowingActivityIndicator = true;

            // Stored hymns are shown before the synced check, so a view opened again in the same
            // session still gets the list without contacting the server.
            List<Hymn> dbHymns = await loadHymnsViewFromDb();

            if (Session.didSyncHymns)
            {
                Session.IsShowingActivityIndicator = false;
                return;
            }
            HymnsRequest dbHymnsGUIDs = new HymnsRequest();
            dbHymnsGUIDs.GUIDs = dbHymns.Select(d => d.GUID).ToList();
            HymnGUIDSync rxHymns = await DRARERIA.CRACMethods.HymnsRequest(dbHymnsGUIDs);

            // A null reply leaves the database and the didSyncHymns flag unchanged, so a later
            // request tries the server again. Removal GUIDs that are not stored locally are
            // skipped.
            if (rxHymns != null)
            {
                foreach (string gd in rxHymns.HymnsToRemove)
                {
                    Hymn hr = DRARERIA.Dal.Hymns.GetByGUID(gd);
                    if (hr != null)
                    {
                        Dal.Hymns.Delete(hr);
                    }
                }
                foreach (HymnResponse hr in rxHymns.HymnsToAdd)
                {
                    Hymn hymn = new Hymn();
                    hymn.GUID = hr.GUID;
                    hymn.Lyrics = hr.Lyrics;
                    hymn.Title = hr.Title;
                    DRARERIA.Dal.Hymns.SaveChanges(hymn);
                }
                Session.didSyncHymns = true;
                await loadHymnsViewFromDb();
            }

            Session.IsShowingActivityIndicator = false;
        }

        public System.Windows.Input.ICommand ShowLyricsCommand
        {
            get
            {
                return new DelegateCommand(ShowLyrics);
            }
        }

        public async void ShowLyrics(object aHymnGUID)
        {
            Session.IsShowingActivityIndicator = true;

            // The command parameter is compared as a string; a parameter that is not a string
            // becomes null and matches only hymns whose GUID is null.
            HymnResponse aHymn = Hymns.Where(u => u.GUID == (aHymnGUID as string)).FirstOrDefault();
            if (aHymn == null)
            {
                Session.IsShowingActivityIndicator = false;
                return;
            }
            CurrentLyrics = aHymn.Lyrics;
            Session.CurrentSubTitle = aHymn.Title;
            // The registered back action clears both the lyrics and the subtitle, which returns
            // the view from the lyrics to the list.
            Session.AddToNavigationStack(() => { CurrentLyrics = ""; Session.CurrentSubTitle = ""; }, 1);

            Session.IsShowingActivityIndicator = false;
        }


        #endregion
    }
}
