using DallaTo.Data;
using DallaTo.TransitWatchReportModels;
using DallaTo.TransitWatchSchemaModels;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace DallaTo.Services
{
    /// <summary>
    /// Client of the TransitWatch incident reporting API (Constants.transitWatchUrl), with the app's bearer token.
    /// </summary>
    public static class TransitWatchApiClient
    {
        public static Task<ReportSchemaResponse> GetReportSchema() => ApiClient.Send<ReportSchemaResponse>(HttpMethod.Get, Constants.transitWatchUrl + "/reportschemas");

        /// <summary>
        /// StreamContent wraps the stream without copying it and reads it only when the request is
        /// sent, so keep the stream open until the returned task completes.
        /// </summary>
        public static Task<PhotoUploadResult> UploadIncidentPhoto(Stream stream, string fileName, string mimeType)
        {
            var photo = new StreamContent(stream);
            // mimeType must be a valid media type, or this constructor throws.
            photo.Headers.ContentType = new MediaTypeHeaderValue(mimeType);
            // The photo goes in a multipart field named "file", with fileName as its file name.
            var form = new MultipartFormDataContent { { photo, "file", fileName } };
            return ApiClient.Send<PhotoUploadResult>(HttpMethod.Post, Constants.transitWatchUrl + "/photos", form);
        }

        /// <summary>
        /// The report is serialized with Newtonsoft defaults and posted as UTF-8 JSON.
        /// </summary>
        public static Task<SentReportStatus> ReportIncident(IncidentReport report) =>
            ApiClient.Send<SentReportStatus>(HttpMethod.Post, Constants.transitWatchUrl + "/reports", new StringContent(JsonConvert.SerializeObject(report), Encoding.UTF8, "application/json"));

        public static Task<List<SentReportStatus>> GetReportStatuses() => ApiClient.Send<List<SentReportStatus>>(HttpMethod.Get, Constants.transitWatchUrl + "/reports");
    }
}
