/*
 * Shows one map file, PDF or image, stored in the app's documents folder and listed in the local
 * database, and syncs the stored maps with the server once per session. Reading ShowMapImage or
 * ShowMapPDF for the first time schedules PerformMapRequest, which displays the stored map, sends
 * the known GUIDs, deletes removed maps and their files, writes new files, and reloads. The file
 * type of the first stored map decides which of the two display flags is on.
 */
using DRARERIA.DataModels.Models;
using static DRARERIA.RestAPI.CRACRequest;
using static DRARERIA.RestAPI.CRACResponse;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using Xamarin.Forms;

namespace DRARERIA.ViewModels.Content
{
    public class MapContentViewModel: ViewModels.ObservableObject
    {
        #region Properties and Variables

        /// <summary>
        /// Shared by both flag getters and set again in PerformMapRequest, so the request is
        /// scheduled at most once per instance no matter which property is read first.
        /// </summary>
        bool performedOrPerformingRequest = false;
        /// <summary>
        /// Both display flags start as true and stay that way until a stored map is loaded.
        /// </summary>
        bool _showMapImage = true;
        public bool ShowMapImage
        {
            get {
                if (!performedOrPerformingRequest)
                {
                    performedOrPerformingRequest = true;
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(PerformMapRequest);
                }
                return _showMapImage;
            }
            set {
                _showMapImage = value;
                RaisePropertyChangedEvent("ShowMapImage");
            }
        }
        bool _showMapPDF = true;
        public bool ShowMapPDF
        {
            get {
                if (!performedOrPerformingRequest)
                {
                    performedOrPerformingRequest = true;
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(PerformMapRequest);
                }
                return _showMapPDF;
            }
            set {
                _showMapPDF = value;
                RaisePropertyChangedEvent("ShowMapPDF");
            }
        }

        string _mapFilePDF = "";
        public string MapFilePDF
        {
            get
            {
                return _mapFilePDF;
            }
            set
            {
                _mapFilePDF = value;
                RaisePropertyChangedEvent("MapFilePDF");
            }
        }

        string _mapFileImage = "";
        public string MapFileImage
        {
            get
            {
                return _mapFileImage;
            }
            set
            {
                _mapFileImage = value;
                RaisePropertyChangedEvent("MapFileImage");
            }
        }
        #endregion

        #region Helper Functions

        /// <summary>
        /// Replaces any existing file at the given path with the given bytes. There is no await in
        /// the method, so it finishes before the caller's next statement runs.
        /// </summary>
        public async void SaveMapFile(string location, byte[] fileBytes)
        {
            Device.DeleteFile(location);
            System.IO.File.Create(location).Close();
            using (System.IO.FileStream fs = new System.IO.FileStream(location, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite, System.IO.FileShare.Read))
            {
                fs.Seek(0, System.IO.SeekOrigin.Begin);
                fs.Write(fileBytes, 0, fileBytes.Length);
            }
        }

        /// <summary>
        /// Resolves fileName under the documents folder, or under the current directory when the
        /// documents path is empty. It returns null when the result is not inside that folder: with
        /// base "/docs", "a.pdf" gives "/docs/a.pdf", while "../a.pdf" gives "/a.pdf" and "" gives
        /// "/docs", so both of those return null.
        /// </summary>
        private static string GetMapFilePath(string fileName)
        {
            string documentsPath = Device.GetDocumentsPath();
            string basePath = string.IsNullOrEmpty(documentsPath) ? Directory.GetCurrentDirectory() : System.IO.Path.GetFullPath(documentsPath);
            string fullPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(basePath, fileName ?? ""));
            string separator = System.IO.Path.DirectorySeparatorChar.ToString();
            string baseWithSeparator = basePath.EndsWith(separator) ? basePath : basePath + separator;
            return fullPath.StartsWith(baseWithSeparator, StringComparison.Ordinal) ? fullPath : null;
        }

        public async Task<List<Map>> loadMapsViewFromDb()
        {
            List<Map> dbMaps = DRARERIA.Dal.Maps.GetAllWithChildren();

            // With no stored maps, the display flags and file paths are left as they were.
            if (dbMaps.Count > 0)
            {
                Map aMap = dbMaps.First();
                // The path here is built with Path.Combine directly rather than through
                // GetMapFilePath.
                FileInfo fi = new FileInfo(System.IO.Path.Combine(Device.GetDocumentsPath(), aMap.Title));

                // The check ignores case, so ".PDF" also selects PDF mode; any other extension, or
                // none, selects the image view.
                if (fi.Extension.ToLower() == ".pdf")
                {
                    ShowMapImage = false;
                    ShowMapPDF = true;
                    MapFileImage = "";
                    MapFilePDF = fi.FullName;
                }
                else
                {
                    ShowMapImage = true;
                    ShowMapPDF = false;
                    MapFilePDF = "";
                    MapFileImage = fi.FullName;
                };
            }
            return dbMaps;
        }

        public async void PerformMapRequest()
        {
            Session.IsShowingActivityIndicator = true;

            // Setting the flag here as well means a direct call also stops the property getters
            // from scheduling another request.
            performedOrPerformingRequest = true;

            List<Map> dbMaps = await loadMapsViewFromDb();

            if (Session.didSyncMaps)
            {
                Session.IsShowingActivityIndicator = false;
                return;
            }
            MapsRequest dbMapsGUIDs = new MapsRequest();
            dbMapsGUIDs.GUIDs = dbMaps.Select(d => d.GUID).ToList();
            MapGUIDSync rxMaps = await DRARERIA.CRACMethods.MapsRequest(dbMapsGUIDs);

            if (rxMaps != null)
            {
                // The database row is deleted first. The file is then deleted only when its title
                // resolves inside the documents folder.
                foreach (string gd in rxMaps.MapsToRemove)
                {
                    Map mr = DRARERIA.Dal.Maps.GetByGUID(gd);
                    if (mr != null)
                    {
                        string fileName = mr.Title;
                        DRARERIA.Dal.Maps.Delete(mr);
                        string filePath = GetMapFilePath(fileName);
                        if (filePath != null)
                            DRARERIA.Device.DeleteFile(filePath);
                    }
                }
                foreach (MapResponse mr in rxMaps.MapsToAdd)
                {
                    // Titles that resolve outside the documents folder are skipped, so neither the
                    // file nor a database row is created for them.
                    string location = GetMapFilePath(mr.Title);
                    if (location == null)
                        continue;
                    Map map = new Map();
                    map.GUID = mr.GUID;
                    map.Title = mr.Title;
                    // The file is written synchronously before the Map row is saved, so the reload
                    // below finds the file on disk.
                    SaveMapFile(location, mr.FileBytes);
                    DRARERIA.Dal.Maps.SaveChanges(map);
                }
                Session.didSyncMaps = true;
                await loadMapsViewFromDb();
            }

            Session.IsShowingActivityIndicator = false;
        }
        #endregion
    }
}
