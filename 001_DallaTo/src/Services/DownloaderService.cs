/*
 * Downloads the content at a URL and writes it to a local file path in one step, reporting success
 * as a bool.
 */
using System;
using System.Net;
using System.Net.Http;
using System.IO;
namespace DallaTo.Services
{
    public class DownloaderService
    {
        /// <summary>
        /// Uses its own HttpClient with a 15-second timeout, disposed after the call. Only a 200 OK
        /// status writes the file, replacing any existing file at storelocation. Any other status,
        /// a timeout or a write error gives false.
        /// </summary>
        public async static System.Threading.Tasks.Task<bool> DownloadFile(string url, string storelocation)
        {
            try
            {
                using HttpClient httpClient = new HttpClient();
                httpClient.Timeout = System.TimeSpan.FromSeconds(15);

                using (HttpResponseMessage httpResponse = await httpClient.GetAsync(url))
                {
                    if (httpResponse.StatusCode == HttpStatusCode.OK)
                    {
                        byte[] dataBytes = await httpResponse.Content.ReadAsByteArrayAsync();

                        if (dataBytes != null)
                        {
                            File.WriteAllBytes(storelocation, dataBytes);
                            return true;
                        }

                    }
                }



            }
            catch (Exception)
            {
             
            }

            return false;
        }
    }
}
