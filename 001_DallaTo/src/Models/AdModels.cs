/*
 * Defines ad data in three layers. AdBase carries one ad's media, link, text and star-award
 * fields. Ad adds the post-interaction question as a nested object. AdInteraction records what
 * happened to one shown ad: how its copy was fetched, displayed, played and clicked, plus the
 * rider's post-interaction answer.
 */
using System;

namespace DallaTo.Models
{
    public class AdInteraction
    {
        public string customer_id { get; set; }
        public string adInsertionId { get; set; }
        /// <summary>
        /// These timestamps are non-nullable, so an unset one holds DateTime.MinValue rather than
        /// null.
        /// </summary>
        public DateTime adCopyFetchTimestamp { get; set; }
        public int adCopyFetchTime { get; set; }
        public string adCopyFetchResult { get; set; }
        public string adCopyDisplayResult { get; set; }
        public DateTime  adDisplayTimestamp { get; set; }
        public int adDisplayTime { get; set; }
        public DateTime adVideoStartTimestamp { get; set; }
        public int adVideoPlayTime { get; set; }
        public bool adVideoComplete { get; set; }
        public int adVideoMinimumVolume { get; set; }
        public int adVisibility { get; set; }
        public bool adViewCriteriaMet { get; set; }
        public DateTime adClickTimestamp { get; set; }
        public AdInsertionBody adResponseLocation { get; set; }
        public AdPostInteractionResponseInfo adPostInteractionResponseInfo { get; set; }

    }


    public class AdPostInteractionResponseInfo
    {
        
        public DateTime adPostInteractionTimestamp { get; set; }
        public string adPostInteractionResponse { get; set; }
        
    }

    public class AdPostInteractionInfo
    {
        public string adPostInteractionQuestion { get; set; }
        public string adPostInteractionOptions { get; set; }
        /// <summary>
        /// Nullable, so a missing award stays null instead of reading as a zero-star award.
        /// </summary>
        public int? adPostInteractionStarsAward { get; set; }
        public string[] responseOptions { get; set; }
        
    }

   


    public class AdBase
    {
        public string adFileMimeType { get; set; }
        public string adInsertionId { get; set; }
        /// <summary>
        /// Nullable, so an ad with no expiration stays null instead of taking DateTime.MinValue.
        /// </summary>
        public DateTime? adInsertionExpiration { get; set; }
        public string adAltText { get; set; }
        public string adCdnUrl { get; set; }
        public string adClickUrl { get; set; }
        /// <summary>
        /// The view, click-through and post-interaction awards are all int?, so a missing award is
        /// null and a real zero award is 0.
        /// </summary>
        public int? adViewStarsAward { get; set; }
        public int? adClickThruStarsAward { get; set; }
        public string mimeType { get; set; }
        public string HtmlPath { get; set; }
        public string adPostInteractionQuestion { get; set; }
        public string adPostInteractionOptions { get; set; }
        public int? adPostInteractionStarsAward { get; set; }
        /// <summary>
        /// SQLite.Ignore leaves this array out of the table mapping, so a stored ad read back from
        /// the database has it null.
        /// </summary>
        [SQLite.Ignore]
        public string[] responseOptions { get; set; }

        public string adThumbnailUrl { get; set; }
        public string adButtonText { get; set; }
        public string adAdvertiserName { get; set; }
        public string adTagLine { get; set; }
        public string adUrlPreview { get; set; }


    }

    public class Ad : AdBase
    {
        /// <summary>
        /// Nests the post-interaction question, options and award as one object, alongside the flat
        /// copies of the same three fields inherited from AdBase.
        /// </summary>
        public AdPostInteractionInfo adPostInteractionInfo { get; set; }
    }



}
