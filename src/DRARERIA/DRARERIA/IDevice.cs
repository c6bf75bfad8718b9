/*
 * Platform services the shared code needs: the documents path, file deletion, getting and setting
 * the culture, status bar height, and video or image thumbnails returned as strings.
 */
using System.Globalization;
using Xamarin.Forms;

namespace DRARERIA
{
    public interface IDevice
    {
        string GetDocumentsPath();
        bool DeleteFile(string path);

        CultureInfo GetCurrentCultureInfo();

        void SetLocale(CultureInfo ci);

        GridLength GetStatusBarHeight();

        string GetVideoThumbnail(string videoPath);
        string GetImageThumbnail(string imagePath);
    }
}
