/*
 * Declares the platform services that shared code reaches through the dependency service: file
 * paths and deletion, WAV playback, offline map download, unzip and opening, toasts and two layout
 * metrics. CORADAL uses only the documents path and file deletion.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

public interface IDevice
{
    string GetDocumentsPath();
    void DeleteFile(string Filename);
    bool FileExists(string Filename);
    void LoadWAVFileIntoMediaPlayer(string filename);
    void PlayWAVFile();
    void PrintLine(string aLine);
    Task<List<int>> GetOfflineMapIds();
    void DeleteMap(int mapId);
    Task DownloadMap(string url, string folderpath);
    Task UnzipMap(string sourceFilePath, string destinationFilePath);
    void OpenMap(string aSqlite3, string aMetaJson);
    Task MakeToast(string aMessage);

    event ModelPagesDelegate ModelPagesNeeded;

    MessagingCenterHander InteractMessaging { get; set; }

    double LangAndSurvRowHeight { get; }
    double LangAndSurvFontSize { get; }
}

public delegate void ModelPagesDelegate();

public class MessagingCenterHander
{
}
