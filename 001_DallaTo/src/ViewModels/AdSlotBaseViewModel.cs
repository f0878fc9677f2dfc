/*
 * Drives one ad slot. LoadAd fetches the ad for SlotId, fills the bindable text, image, video or
 * web sources according to the ad's mime type, and reports the display through SendInteraction.
 * The AdInteraction in response is created fresh on each load and filled in by both methods, so
 * SendInteraction relies on LoadAd having run first. After an ad is shown, the slot reloads once
 * the ad's expiration time passes. When no usable ad arrives or anything throws, it zeroes
 * AdHeight and retries every 10 seconds. Star texts are built only for opted-in accounts.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FormsVideoLibrary;
using DallaTo.Helpers;
using DallaTo.Models;
using DallaTo.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DallaTo.ViewModels
{
    public class AdSlotBaseViewModel : BaseViewModel
    {
        private int visibility;
        private int adheight;
        private int rheight;
        private int rwidth;
        private bool played;
        private bool showSurvey;
        private bool isoptin;
        private string[] responseOptions;
        private string name;
        private string tag;
        private string link;
        private string btn;
        private bool showstarbutton;
        private string slotid;
        private string selectedOption;
        private string stars;
        private string interactionstars;
        private string question;
        private string imgtext;
        /// <summary>
        /// Interaction record for the current ad. It is replaced at the start of each LoadAd and
        /// sent by SendInteraction, which writes into it without a null check.
        /// </summary>
        private AdInteraction response;
        private DateTime? clickTime;
        private DateTime? surveyResponse;
        private DateTime? videoStart;
        private DateTime? videoEnd;
        private VideoSource videosrc;
        private UrlWebViewSource htmlsource;
        private ImageSource imgsource;
        /// <summary>
        /// Ad returned by the data store for the current slot. It stays null until a load
        /// completes, and both ShowSurvey and SendInteraction read it.
        /// </summary>
        public AdBase TheAd;
        private TimeSpan? duration;
        private bool isvisitvisible;

        public int RequestedHeight
        {
            get => rheight;
            set => SetProperty(ref rheight, value);
        }

        public int RequestedWidth
        {
            get => rwidth;
            set => SetProperty(ref rwidth, value);
        }

        public bool ShowStarsButton
        {
            get => showstarbutton;
            set => SetProperty(ref showstarbutton, value);
        }

        public string AdName
        {
            get => name;
            set => SetProperty(ref name, value);
        }

        public string BtnText
        {
            get => btn;
            set => SetProperty(ref btn, value);
        }

        public string AdTag
        {
            get => tag;
            set => SetProperty(ref tag, value);
        }

        public string AdLink
        {
            get => link;
            set => SetProperty(ref link, value);
        }

        public string ImageText
        {
            get => imgtext;
            set => SetProperty(ref imgtext, value);
        }

        public string InteractionQuestion
        {
            get => question;
            set => SetProperty(ref question, value);
        }

        public string[] ResponseOptions
        {
            get => responseOptions;
            set => SetProperty(ref responseOptions, value);
        }

        public DateTime? ClickTime
        {
            get => clickTime;
            set => SetProperty(ref clickTime, value);
        }

        public DateTime? VideoStart
        {
            get => videoStart;
            set => SetProperty(ref videoStart, value);
        }

        public DateTime? VideoEnd
        {
            get => videoEnd;
            set => SetProperty(ref videoEnd, value);
        }

        public DateTime? SurveyResponse
        {
            get => surveyResponse;
            set => SetProperty(ref surveyResponse, value);
        }
        /// <summary>
        /// Any assignment, null included, also stamps SurveyResponse with the current time and
        /// resets Played, so the order of setting Stars and SurveyResponse matters.
        /// </summary>
        public string Stars
        {
            get => stars;
            set
            {
                SetProperty(ref stars, value);
                SurveyResponse = DateTime.Now;
                Played = false;
            }

        }

        public string InteractionStars
        {
            get => interactionstars;
            set => SetProperty(ref interactionstars, value);
        }

        public string SlotId
        {
            get => slotid;
            set => SetProperty(ref slotid, value);
        }

        public string SelectedOption
        {
            get => selectedOption;
            set => SetProperty(ref selectedOption, value);
        }

        public int Visibility
        {
            get => visibility;
            set => SetProperty(ref visibility, value);
        }
        public int AdHeight
        {
            get => adheight;
            set => SetProperty(ref adheight, value);
        }

        public VideoSource VideoSrc
        {
            get => videosrc;
            set => SetProperty(ref videosrc, value);
        }

        public ImageSource ImageSource
        {
            get => imgsource;
            set => SetProperty(ref imgsource, value);
        }

        public UrlWebViewSource AdHtmlSource
        {
            get => htmlsource;
            set => SetProperty(ref htmlsource, value);
        }

        public bool Played
        {
            get => played;
            set => SetProperty(ref played, value);
        }

        /// <summary>
        /// Stays false whenever the ad is missing or lacks a post-interaction question or response
        /// options; only when all three are present does an assigned true take effect.
        /// </summary>
        public bool ShowSurvey
        {
            get => showSurvey;
            set
            {

                if (TheAd == null || (string.IsNullOrEmpty(TheAd.adPostInteractionQuestion) || TheAd.responseOptions == null))
                {
                    SetProperty(ref showSurvey, false);
                    return;
                }
                SetProperty(ref showSurvey, value);
            }
        }

        /// <summary>
        /// Raises no change notification. SendInteraction compares it with the measured play time
        /// to decide whether the video counts as complete.
        /// </summary>
        public TimeSpan? Duration { get => duration; set => duration = value; }
        public bool IsVisitVisible { get => isvisitvisible; set => SetProperty(ref isvisitvisible, value); }

        public Command LoadAdCommand;
        public Command SendInteractionCommand;
        public Command SendRenderedCommand;

        /// <summary>
        /// Both commands start the async work without waiting for it, so errors are handled inside
        /// LoadAd and SendInteraction.
        /// </summary>
        public AdSlotBaseViewModel()
        {
            Played = false;
            ShowSurvey = false;
            LoadAdCommand = new Command(async () => await LoadAd());
            SendInteractionCommand = new Command(async () => await SendInteraction());
        }

        /// <summary>
        /// Completes the shared response with the chosen survey answer, visibility, click time and
        /// video play time, then passes it to CubicClient. Every exception is swallowed, including
        /// the one raised when response is still null before the first load.
        /// </summary>
        private async Task SendInteraction()
        {
            try
            {
                // The survey timestamp falls back to DateTime's default value when SurveyResponse
                // was never set.
                if (!string.IsNullOrEmpty(selectedOption))
                {
                    response.adPostInteractionResponseInfo = new AdPostInteractionResponseInfo
                    {
                        adPostInteractionResponse = SelectedOption,
                        adPostInteractionTimestamp = surveyResponse.GetValueOrDefault()
                    };

                }
                response.adViewCriteriaMet = true;
                response.adVisibility = visibility;

                if (clickTime != null)
                {
                    response.adClickTimestamp = (DateTime)clickTime;
                }
                if (TheAd != null && TheAd.mimeType == "video"
                    && videoStart != null && videoEnd != null)
                {
                    response.adViewCriteriaMet = true;
                    // Play time in whole milliseconds between VideoStart and VideoEnd.
                    response.adVideoPlayTime = (int)((DateTime)videoEnd - (DateTime)videoStart).TotalMilliseconds;
                    if (duration != null)
                    {
                        // Allows a one-second tolerance. For a 30 s video, a play time of 29200 ms
                        // meets 30000 - 1000 = 29000 and counts as complete, while 28900 ms does
                        // not.
                        if (((TimeSpan)duration).TotalMilliseconds - 1000 <= response.adVideoPlayTime)
                            response.adVideoComplete = true;
                    }
                }
                CubicClient.SendInteraction(response);

            }
            catch { }


        }

        /// <summary>
        /// Runs one load cycle. Each path ends by scheduling the next cycle with an unawaited
        /// LoadAd call, so the task returned to the caller finishes while the next cycle runs on
        /// its own. A false CanContinue or an empty SlotId ends the chain.
        /// </summary>
        private async Task LoadAd()
        {

            try
            {
                if (!CanContinue)
                    return;
                if (string.IsNullOrEmpty(slotid))
                    return;
                // Per-ad state is cleared before fetching, so values from the previous ad do not
                // carry into the new report.
                response = new AdInteraction();
                Played = false;
                ClickTime = null;
                VideoEnd = null;
                VideoStart = null;
                SurveyResponse = null;
                // Because of the Stars setter, this sets SurveyResponse back to the current time
                // right after it was cleared.
                Stars = null;
                InteractionStars = null;
                ShowSurvey = false;
                Account account = await DataStore.GetAccount();
                // Opt-in requires an account. A missing account means no star texts and no
                // customer id on the report.
                isoptin = account != null && account.IsOptedIn;
                if (account != null)
                {
                    response.customer_id = account.CustomerUniqueid;
                }
                TheAd = await Task.Run(async () => await DataStore.GetAd(slotid));

                // An ad without a CDN URL or a mime type is handled like no ad at all and goes to
                // the 10-second retry branch.
                if (TheAd != null && !string.IsNullOrEmpty(TheAd.adCdnUrl) && !string.IsNullOrEmpty(TheAd.mimeType))
                {
                    AdName = TheAd.adAdvertiserName;
                    AdTag = TheAd.adTagLine;
                    AdLink = TheAd.adUrlPreview;
                    AdHeight = RequestedHeight;
                    BtnText = TheAd.adButtonText;
                    response.adInsertionId = TheAd.adInsertionId;
                    Location location = await DataStore.GetLocation();
                    // A null location throws here, which sends the cycle into the outer catch and
                    // its 10-second retry.
                    response.adResponseLocation = new AdInsertionBody { lon = location.Longitude, lat = location.Latitude };


                    if (TheAd.mimeType == "image" && !string.IsNullOrEmpty(TheAd.adCdnUrl))
                    {
                        ImageSource = ImageSource.FromUri(new Uri(TheAd.adCdnUrl));
                    }
                    ImageText = TheAd.adAltText;
                    if (!string.IsNullOrEmpty(TheAd.adClickUrl))
                    {
                        IsVisitVisible = true;
                    }
                    if (TheAd.mimeType == "html" && TheAd.HtmlPath != null)
                    {
                        AdHtmlSource = new UrlWebViewSource
                        {
                            Url = TheAd.HtmlPath
                        };
                    }
                    // For video ads, the thumbnail URL, when present, becomes ImageSource.
                    if (TheAd.mimeType == "video")
                    {
                        VideoSrc = VideoSource.FromUri(TheAd.adCdnUrl);

                        if (!string.IsNullOrEmpty(TheAd.adThumbnailUrl))
                            ImageSource = ImageSource.FromUri(new Uri(TheAd.adThumbnailUrl));
                    }

                    // Star prompts are built as a translated prefix, the award count and a
                    // translated suffix. A video ad with a positive view award takes precedence
                    // over the HTML click prompt, and only the HTML branch turns on the stars
                    // button.
                    if (isoptin)
                    {
                        if (TheAd.adViewStarsAward is { } b && b > 0 && TheAd.mimeType == "video")
                        {
                            Stars = TranslateExtension.Translate("VIEWAD") + TheAd.adViewStarsAward + TranslateExtension.Translate("STARS");
                        }
                        else if (TheAd.mimeType == "html" && !string.IsNullOrEmpty(TheAd.adClickUrl))
                        {


                            if (TheAd.adViewStarsAward is { } c && c > 0)
                            {
                                Stars = TranslateExtension.Translate("CLICKAD") + TheAd.adViewStarsAward + TranslateExtension.Translate("STARS");
                            }
                            else
                            {
                                Stars = TranslateExtension.Translate("CLICKDETAILS");
                            }
                            ShowStarsButton = true;
                        }

                        if (TheAd.adPostInteractionStarsAward is { } z && z > 0)
                        {
                            InteractionStars = TranslateExtension.Translate("RESPOND") + (int)TheAd.adPostInteractionStarsAward + TranslateExtension.Translate("STARS");
                        }
                    }
                    ResponseOptions = TheAd.responseOptions;
                    InteractionQuestion = TheAd.adPostInteractionQuestion;
                    // Marks the ad as displayed and reports it at once. SendInteraction contains
                    // no await, so it finishes before LoadAd moves on.
                    response.adDisplayTimestamp = DateTime.Now;
                    response.adCopyDisplayResult = "200 Ok";
                    SendInteraction();
                    if (TheAd.adInsertionExpiration != null)
                        try
                        {
                            // Waits until the ad expires, or 10 seconds when the expiration is
                            // already past. An expiration 5 minutes ahead gives a 5-minute delay,
                            // while one 2 minutes ago gives a negative wait and the 10-second
                            // fallback. If the delay throws, the inner catch ends the chain
                            // without reloading.
                            var wait = (DateTime)TheAd.adInsertionExpiration - DateTime.Now;
                            await Task.Delay(wait > TimeSpan.Zero ? wait : new TimeSpan(0, 0, 10));
                            LoadAd();
                        }
                        catch
                        {
                            
                        }
                }
                else
                {
                    // With no usable ad, the height is set to zero and the slot keeps retrying
                    // every 10 seconds.
                    AdHeight = 0;
                    await Task.Delay(new TimeSpan(0, 0, 10));
                    LoadAd();
                }
            }
            catch
            {
                // Any failure in the cycle gets the same treatment as a missing ad.
                AdHeight = 0;
                await Task.Delay(new TimeSpan(0, 0, 10));
                LoadAd();
            }
        }

        /// <summary>
        /// Places the URL unchanged in the src attribute of a full-width iframe, which
        /// BuildFinalHtml then wraps in html and body elements.
        /// </summary>
        public string BuildEmbedHtml(string videoSource)
        {
            string embedHtml = $"<iframe style=\"width:100%;\" src=\"{videoSource}\" frameborder=\"0\" allowfullscreen></iframe>";
            return BuildFinalHtml(embedHtml);
        }

        private string BuildFinalHtml(string iframe)
        {
            return $"<html><body>{iframe}</body></html>";
        }
    }
}
