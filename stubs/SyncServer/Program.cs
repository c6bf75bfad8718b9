// Stand-in for DRARERIA's sync server: an ASP.NET Core minimal API on this machine that answers
// the five POSTs of CRACMethods from a JSON content file, read again at each request.
// Usage: SyncServer <content file> --urls http://127.0.0.1:PORT
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using static DRARERIA.RestAPI.CRACRequest;
using static DRARERIA.RestAPI.CRACResponse;

SyncServer.Create(args).Run();

public static class SyncServer
{
    /// <summary>What the server holds: each map is a file path relative to the content file, sent under that path as its Title.</summary>
    public class Content
    {
        public List<HymnResponse> Hymns { get; set; } = new List<HymnResponse>();
        public List<ScheduleResponse> Schedules { get; set; } = new List<ScheduleResponse>();
        public List<MapFile> Maps { get; set; } = new List<MapFile>();
        public List<EmailButtonSettingResponse> EmailButtons { get; set; } = new List<EmailButtonSettingResponse>();
        public List<CallButtonSettingResponse> CallButtons { get; set; } = new List<CallButtonSettingResponse>();
        public List<SurveyButtonSettingResponse> SurveyButtons { get; set; } = new List<SurveyButtonSettingResponse>();
        public string TestImage { get; set; }
    }

    public class MapFile
    {
        public string GUID { get; set; }
        public string File { get; set; }
    }

    public static WebApplication Create(string[] args)
    {
        var contentPath = Path.GetFullPath(args[0]);
        var folder = Path.GetDirectoryName(contentPath);
        Content Read() => JsonSerializer.Deserialize<Content>(File.ReadAllText(contentPath), new JsonSerializerOptions { PropertyNameCaseInsensitive = true });

        var app = WebApplication.CreateBuilder(args.Skip(1).ToArray()).Build();
        app.MapPost("/api/v1/hymns", (HymnsRequest request) =>
        {
            var content = Read();
            return new HymnGUIDSync { HymnsToAdd = ToAdd(content.Hymns, request.GUIDs, h => h.GUID), HymnsToRemove = ToRemove(content.Hymns, request.GUIDs, h => h.GUID) };
        });
        app.MapPost("/api/v1/schedules", (SchedulesRequest request) =>
        {
            var content = Read();
            return new ScheduleGUIDSync { SchedulesToAdd = ToAdd(content.Schedules, request.GUIDs, s => s.GUID), SchedulesToRemove = ToRemove(content.Schedules, request.GUIDs, s => s.GUID) };
        });
        app.MapPost("/api/v1/maps", (MapsRequest request) =>
        {
            var content = Read();
            return new MapGUIDSync
            {
                MapsToAdd = ToAdd(content.Maps, request.GUIDs, m => m.GUID).Select(m => new MapResponse { GUID = m.GUID, Title = m.File, FileBytes = File.ReadAllBytes(Path.Combine(folder, m.File)) }).ToList(),
                MapsToRemove = ToRemove(content.Maps, request.GUIDs, m => m.GUID)
            };
        });
        app.MapPost("/api/v1/ButtonSettings", (ButtonSettingsRequest request) =>
        {
            var content = Read();
            return new ButtonSettingGUIDSync
            {
                EmailButtonSettingsToAdd = ToAdd(content.EmailButtons, request.EmailButtonSettingGUIDs, b => b.GUID),
                EmailButtonSettingsToRemove = ToRemove(content.EmailButtons, request.EmailButtonSettingGUIDs, b => b.GUID),
                CallButtonSettingsToAdd = ToAdd(content.CallButtons, request.CallButtonSettingGUIDs, b => b.GUID),
                CallButtonSettingsToRemove = ToRemove(content.CallButtons, request.CallButtonSettingGUIDs, b => b.GUID),
                SurveyButtonSettingsToAdd = ToAdd(content.SurveyButtons, request.SurveyButtonSettingGUIDs, b => b.GUID),
                SurveyButtonSettingsToRemove = ToRemove(content.SurveyButtons, request.SurveyButtonSettingGUIDs, b => b.GUID)
            };
        });
        app.MapPost("/api/v1/Testing", (MapsRequest request) => new TestResponse { FileBytes = File.ReadAllBytes(Path.Combine(folder, Read().TestImage)) });
        return app;
    }

    /// <summary>The content's items whose GUID the app does not list.</summary>
    static List<T> ToAdd<T>(List<T> content, List<string> appGUIDs, Func<T, string> guid)
    {
        return content.Where(item => !appGUIDs.Contains(guid(item))).ToList();
    }

    /// <summary>The app's GUIDs that the content does not hold.</summary>
    static List<string> ToRemove<T>(List<T> content, List<string> appGUIDs, Func<T, string> guid)
    {
        return appGUIDs.Where(g => !content.Any(item => guid(item) == g)).ToList();
    }
}
