using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using static DRARERIA.RestAPI.CRACRequest;
using static DRARERIA.RestAPI.CRACResponse;
using Newtonsoft.Json;

namespace DRARERIA.RestAPI
{
    /// <summary>
    /// Client for the sync API. Each public method posts a request to one endpoint under
    /// ServerAddress and returns the parsed sync result, or null when the call did not succeed.
    /// </summary>
    public class CRACMethods
    {
        /// <summary>
        /// This is static, so one HttpClient is shared by every CRACMethods instance. It is created
        /// on the first request that finds it null.
        /// </summary>
        private static HttpClient _hClient { get; set; }

        /// <summary>
        /// The address of the server that all requests go to
        /// </summary>
        public string ServerAddress { get; set; } = "https://sync.example/";


        public CRACMethods()
        {

        }

        /// <summary>
        /// It always returns true, and callers ignore the result.
        /// </summary>
        private async Task<bool> CreateNewHttpClient()
        {
            return await Task.Run(() => {
                _hClient = new System.Net.Http.HttpClient();
                return true;
            });
        }

      
        /// <summary>
        /// Generic method for posting to the API
        /// </summary>
        /// <typeparam name="TRequest">Request class</typeparam>
        /// <typeparam name="TResponse">Response class</typeparam>
        /// <param name="request">Request object</param>
        /// <param name="urlEndpoint">Url end point for the response</param>
        /// <returns></returns>
        private async Task<TResponse> PostAsync<TResponse, TRequest>(TRequest request, string urlEndpoint, HttpContent data=null) where TResponse : new()
        {
            // Default response
            TResponse defaultResponse = default(TResponse);

            // The shared client is created lazily, so constructing CRACMethods opens nothing.
            if (_hClient == null)
            {
                await CreateNewHttpClient();
            }

            return await Task.Run(async () => {
                   try
                {
                // Content passed in by the caller is posted unchanged and `request` is not
                // serialized. Otherwise `request` goes out as UTF-8 JSON, with property names as
                // keys.
                if (data == null) { 
                string json = JsonConvert.SerializeObject(request);
                data = new StringContent(json, Encoding.UTF8, "application/json");
            }

                    HttpResponseMessage response = await _hClient.PostAsync(urlEndpoint, data);
                    // A non-success status skips reading the body and falls through to the default
                    // response.
                    if (response.IsSuccessStatusCode)
                    {
                        string sResponse = await response.Content.ReadAsStringAsync();
                        // All response types used here are classes, so the default is null.
                        // Callers test for null to detect failure, as PerformScheduleRequest does.
                        TResponse responseObject = JsonConvert.DeserializeObject<TResponse>(sResponse);
                        return responseObject;
                    }
                }
                catch (System.Exception ex)
                {
                    // Any exception, whether network, timeout or malformed JSON, also ends in the
                    // default value. Callers therefore cannot tell a failed call from a
                    // non-success status.
                    defaultResponse = default(TResponse);
                }

                return defaultResponse;
            });
        } // End of PostAsync


        /// <summary>
        /// Perform a generic get
        /// </summary>
        /// <typeparam name="TResponse"></typeparam>
        /// <param name="urlEndpoint"></param>
        /// <returns></returns>
        private async Task<TResponse> GetAsync<TResponse>(string urlEndpoint) where TResponse : new()
        {
            // Default response
            TResponse defaultResponse = default(TResponse);

            if (_hClient == null)
            {
                await CreateNewHttpClient();
            }

            // This mirrors PostAsync: null is returned for a non-success status or any exception.
            return await Task.Run(async () => {
                try
                {
                    HttpResponseMessage response = await _hClient.GetAsync(urlEndpoint);
                    if (response.IsSuccessStatusCode)
                    {
                        string sResponse = await response.Content.ReadAsStringAsync();
                        TResponse responseObject = JsonConvert.DeserializeObject<TResponse>(sResponse);
                        return responseObject;
                    }
                }
                catch (System.Exception ex)
                {
                }

                return defaultResponse;
            });
        } // End of GetAsync

        /// <summary>
        /// Perform the Map request
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<MapGUIDSync> MapsRequest(MapsRequest request)
        {
            
            string endPoint = "api/v1/maps";

            string urlEndpoint = new System.Uri(new System.Uri(ServerAddress), endPoint).ToString();

            return await PostAsync<MapGUIDSync, MapsRequest>(request, urlEndpoint);

        } // End of MapsRequest


        /// <summary>
        /// Perform the Hymns request
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<HymnGUIDSync> HymnsRequest(HymnsRequest request)
        {
            string endPoint = "api/v1/hymns";

            string urlEndpoint = new System.Uri(new System.Uri(ServerAddress), endPoint).ToString();

            return await PostAsync<HymnGUIDSync, HymnsRequest>(request, urlEndpoint);
        } // End of HymnsRequest

        /// <summary>
        /// Perform the Schedule request
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<ScheduleGUIDSync> SchedulesRequest(SchedulesRequest request)
        {
            string endPoint = "api/v1/schedules";

            string urlEndpoint = new System.Uri(new System.Uri(ServerAddress), endPoint).ToString();

            return await PostAsync<ScheduleGUIDSync, SchedulesRequest>(request, urlEndpoint);
        } // End of SchedulesRequest

        /// <summary>
        /// Perform the ButtonSettings request
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<ButtonSettingGUIDSync> ButtonSettingsRequest(CRACRequest.ButtonSettingsRequest request)
        {
            // One request carries the GUIDs of all three button kinds as separate lists.
            string endPoint = "api/v1/ButtonSettings";

            string urlEndpoint = new System.Uri(new System.Uri(ServerAddress), endPoint).ToString();

            return await PostAsync<ButtonSettingGUIDSync, ButtonSettingsRequest>(request, urlEndpoint);
        } // End of ButtonSettingsRequest
        
        /// <summary>
        /// Perform the Testing request
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<TestResponse> TestingRequest(MapsRequest request)
        {
            // This endpoint reuses the MapsRequest body and expects a TestResponse carrying raw
            // file bytes.
            string endPoint = "api/v1/Testing";

            string urlEndpoint = new System.Uri(new System.Uri(ServerAddress), endPoint).ToString();

            return await PostAsync<TestResponse, MapsRequest>(request, urlEndpoint);
        } // End of TestingRequest
    }
}
