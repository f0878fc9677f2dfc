/*
 * Static HTTP wrapper for the cubicinteractive endpoints under Constants.baseUrl, exchanging JSON
 * through Newtonsoft.Json. Each method takes a client from ApiClient.getClient, disposes it when
 * done and asks for a JSON response. Any non-success status or exception becomes a null or false
 * result instead of being thrown. GetAdInsertion posts an ad request with device and location
 * values in the query string and then reshapes the returned Ad. SendInteraction posts an
 * interaction for a given insertion, and GetStarsAccountCustomer fetches a customer record by its
 * unique id.
 */
using ICSharpCode.SharpZipLib.Core;
using DallaTo.Data;
using DallaTo.Models;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DallaTo.Services
{
    public static class CubicClient
    {
        /// <summary>
        /// Returns the deserialized Ad on a success status. A failure status, a network error or a
        /// failure to parse the Ad body all give null.
        /// </summary>
        public static async Task<Ad> GetAdInsertion(AdInsertionBody ad, ApiData data)
        {
            try
            {
                using (var client = await ApiClient.getClient())
                {                  
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                    // The lang value is the two-letter code of AppResources.Culture, for example
                    // en, so the request follows the app's resource culture.
                    string requestUri = $"{Constants.baseUrl}/cubicinteractive/getadinsertion?routeID={""}&device={data.device}&oS={data.os}&uniqueID={data.uniqueId}&osVer={data.osver}&appVer={data.appver}&city={data.city}&state={data.state}&zip={data.zip}&country={data.country}&lang={AppResources.Culture.TwoLetterISOLanguageName}";
                    HttpResponseMessage response = await client.PostAsync(requestUri, new StringContent(JsonConvert.SerializeObject(ad), System.Text.Encoding.UTF8, "application/json"));
                    if (response.IsSuccessStatusCode)
                    {                      
                         Ad insertion = JsonConvert.DeserializeObject<Ad>(await response.Content.ReadAsStringAsync());
                        // adPostInteractionOptions arrives as a string that itself holds a JSON
                        // array, so it is parsed a second time into responseOptions. The question
                        // and the stars award are then copied up to top-level fields of the Ad. If
                        // that parse fails, the Ad is still returned with those fields as first
                        // deserialized.
                        try
                        {
                            if (insertion.adPostInteractionInfo != null)
                            {
                                insertion.responseOptions = JsonConvert.DeserializeObject<String[]>(insertion.adPostInteractionInfo.adPostInteractionOptions);
                                insertion.adPostInteractionQuestion = insertion.adPostInteractionInfo.adPostInteractionQuestion;
                                insertion.adPostInteractionStarsAward = insertion.adPostInteractionInfo.adPostInteractionStarsAward;
                            }
                        }
                        catch
                        {

                        }
                        return insertion;
                    }
                }
            }
            catch (Exception)
            {
             
            }
            return null;
        }

        public static async Task<bool> SendInteraction(AdInteraction response)
        {
            try
            {
                using (var client = await ApiClient.getClient())
                {
                    string postBody = JsonConvert.SerializeObject(response);
                    // The insertion id is placed in the URL path, and the whole interaction object
                    // is also sent as the JSON body.
                    string url = $"{Constants.baseUrl}/cubicinteractive/adresponse/{response.adInsertionId}";

                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    HttpResponseMessage result = await client.PostAsync(url, new StringContent(postBody, System.Text.Encoding.UTF8, "application/json"));

                    // Only the status code is checked and the response body is ignored. False
                    // covers both a failure status and an exception.
                    if (result.IsSuccessStatusCode)
                        return true;
                }
            }
            catch (Exception)
            {

            }
            return false;
        }

        public static async Task<CubicCustomer> GetStarsAccountCustomer(string custid)
        {

            try
            {
                using (var client = await ApiClient.getClient())
                {
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    // custid is appended by plain concatenation, so a null custid produces an
                    // empty query value.
                    string requestUri = $"{Constants.baseUrl}/cubicinteractive/consumer?customeruniqueid=" + custid;
                    HttpResponseMessage response = await client.GetAsync(requestUri);
                    if (response.IsSuccessStatusCode)
                        return JsonConvert.DeserializeObject<CubicCustomer>(await response.Content.ReadAsStringAsync());
                }
            }
            catch
            {

            }
            return null;
        }
    }
}
