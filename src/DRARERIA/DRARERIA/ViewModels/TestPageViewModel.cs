/*
 * Downloads one image from the server's test request, saves it as backImage.png in the documents
 * folder and binds its path to BackImage. The first read of an empty BackImage schedules the
 * download on the main thread, and it runs only once per instance.
 */
using static DRARERIA.RestAPI.CRACResponse;
using System;
using System.Threading.Tasks;
using System.Web;
using Xamarin.Forms;

namespace DRARERIA.ViewModels
{
    public class TestPageViewModel : ViewModels.ObservableObject
    {
        #region Properties

        string _backImage { get; set; }
        bool performedOrPerformingRequest = false;

        public string BackImage
        {
            get
            {
                // The flag is never reset, so a failed or null download is not retried by later
                // reads.
                if (string.IsNullOrEmpty(_backImage) && !performedOrPerformingRequest)
                {
                    performedOrPerformingRequest = true;
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(PerformRequest);
                }

                return _backImage;
            }
            set
            {
                _backImage = value;
                RaisePropertyChangedEvent("BackImage");
            }
        }
        #endregion

        #region Helper Function

        public async void PerformRequest()
        {
            TestResponse tr = await DRARERIA.CRACMethods.TestingRequest(new RestAPI.CRACRequest.MapsRequest());
            // A null reply leaves BackImage empty.
            if (tr == null)
                return;

            string location = System.IO.Path.Combine(Device.GetDocumentsPath(), "backImage.png");
            Console.WriteLine(location);
            // SaveFile has no await, so the file is fully written before BackImage is set and the
            // binding loads the image.
            SaveFile(location, tr.FileBytes);
            BackImage = location;
        }

        public async void SaveFile(string location, byte[] fileBytes)
        {
            Device.DeleteFile(location);
            System.IO.File.Create(location).Close();
            using (System.IO.FileStream fs = new System.IO.FileStream(location, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite, System.IO.FileShare.Read))
            {
                fs.Seek(0, System.IO.SeekOrigin.Begin);
                fs.Write(fileBytes, 0, fileBytes.Length);
            }
        }

        #endregion
    }
}
