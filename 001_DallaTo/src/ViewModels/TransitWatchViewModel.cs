/*
 * Backs a screen for filing safety incident reports and viewing reports already sent, using a
 * remote report service. GetSchema must run before reporting: it loads a report schema, keeps the
 * first one that has a summary adapter, and fills the incident-type and location pick lists from
 * it. Choosing a location type fills the matching detail list from lists cached during schema
 * loading. Report checks the device location and the required selections, uploads an optional
 * photo, then builds an IncidentReport whose items use the ids of the cached schema. GetStatuses
 * fetches sent reports and formats their date, status and thumbnail for display.
 */
using Xamarin.Forms;
using System.Timers;
using System.Threading.Tasks;
using System;
using DallaTo.Models;
using DallaTo.Services;
using DallaTo.Helpers;
using Plugin.Media.Abstractions;
using Esri.ArcGISRuntime.Geometry;
using System.Collections.Generic;
using DallaTo.ViewModels;
using System.Linq;
using DallaTo.TransitWatchReportModels;
using System.Collections.ObjectModel;
using DallaTo.TransitWatchSchemaModels;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace DallaTo.ViewModels
{
    public class TransitWatchViewModel : BaseViewModel
    {
       
        private string incidentDescription;
        private string locationDescription;

        private string reporterPhone;
        private string reporterEmail;
        private string reporterName;
        private int height;
        private MediaFile photoFile;
        private ImageSource source;
        private bool isImgVisible;
        /// <summary>
        /// UTC moment the view model was created; Report sends it as the report's started time.
        /// </summary>
        private DateTime started;
        private TWListOption selectedLocationType;
        private ObservableCollection<SentReportStatus> statuses;
        /// <summary>
        /// Filled by GetSchema, one entry per location type, pairing the type id with its detail
        /// options; the SelectedLocationType setter looks entries up here by id.
        /// </summary>
        private List<LocationListType> allLocationLists;
        private IList<TWListOption> locationtypes;
        private IList<TWListOption> locationDetails;
        private TWListOption selectedLocationDetail;
        private IList<TWListOption> incidentTypes;
        private TWListOption selectedIncidentType;
        private DateTime? incidentDate;
        private TimeSpan incidentTime;
        private bool canContact;
        private bool isLocationsEnabled;
        /// <summary>
        /// Schema chosen by GetSchema; Report reads its item ids and adapter ids to shape every
        /// item it sends, so it must be set before Report runs.
        /// </summary>
        private ReportSchema schema;
        /// <summary>
        /// Hotline text loaded by GetSchema; stays null if the info record is missing.
        /// </summary>
        public string twhotline;

       

        /// <summary>
        /// Height for the status list, set by GetStatuses to 50 per status.
        /// </summary>
        public int ListHeight
        {
            get { return height; }

            set { SetProperty(ref height, value); }
        }


        public bool IsImgVisible
        {
            get { return isImgVisible; }

            set { SetProperty(ref isImgVisible, value); }
        }

        public ImageSource ImgSource
        {
            get { return source; }

            set { SetProperty(ref source, value); }
        }

        public ObservableCollection<SentReportStatus> Statuses
        {
            get
            {
                return statuses;
            }
            set { SetProperty(ref statuses, value);  }
        }

        /// <summary>
        /// Selecting a location type also swaps the detail list and enables or disables its picker.
        /// </summary>
        public TWListOption SelectedLocationType
        {
            get => selectedLocationType;
            set
            {
                SetProperty(ref selectedLocationType, value);
                // Finds the cached entry whose id matches the new selection; types with no entry
                // or no options leave the detail list null and disabled.
                var l = allLocationLists.Where((a) => { return a.id == selectedLocationType.id; }).FirstOrDefault();
                if(l != null && l.options != null)
                {
                    // The field is set first and the property then gets a fresh copy, so the value
                    // passed to SetProperty is a different reference from the one just stored.
                    this.locationDetails = new List<TWListOption>(l.options);
                    this.LocationDetails = new List<TWListOption>(this.locationDetails);
                    IsLocationsEnabled = true;
                }
                else
                {
                    this.LocationDetails = null;
                    IsLocationsEnabled = false;
                }
            }
        }
        public IList<TWListOption> LocationTypes
        {
            get
            {
                return locationtypes;
            }
            set { SetProperty(ref locationtypes, value); }
        }

        public IList<TWListOption> LocationDetails
        {
            get
            {
                return locationDetails;
            }
            set { SetProperty(ref locationDetails, value); }
        }

        public TWListOption SelectedLocationDetail
        {
            get => selectedLocationDetail;
            set => SetProperty(ref selectedLocationDetail, value);
        }

        public bool IsLocationsEnabled
        {
            get { return isLocationsEnabled; }
            set
            {
                SetProperty(ref isLocationsEnabled, value);
            }
        }

        public string LocationDescription
        {
            get => locationDescription;
            set => SetProperty(ref locationDescription, value);
        }

        public IList<TWListOption> IncidentTypes
        {
            get
            {
                return incidentTypes;
            }
            set { SetProperty(ref incidentTypes, value); }
        }

        public TWListOption SelectedIncidentType
        {
            get => selectedIncidentType;
            set => SetProperty(ref selectedIncidentType, value);
        }

        public string IncidentDescription
        {
            get => incidentDescription;
            set => SetProperty(ref incidentDescription, value);
        }

        public DateTime? IncidentDate
        {
            get => incidentDate;
            set => SetProperty(ref incidentDate, value);
        }

        public TimeSpan IncidentTime
        {
            get => incidentTime;
            set => SetProperty(ref incidentTime, value);
        }

        public string Name
        {
            get => reporterName;
            set => SetProperty(ref reporterName, value);
        }
        public string Phone
        {
            get => reporterPhone;
            set => SetProperty(ref reporterPhone, value);
        }
        public string Email
        {
            get => reporterEmail;
            set => SetProperty(ref reporterEmail, value);
        }

        public bool CanContactMe
        {
            get => canContact;
            set => SetProperty(ref canContact, value);
        }
        public Command TakePhotoCommand { get; set; }
        public Command ReportIncidentCommand { get; set; }
        public Command GetStatusCommand { get; set; }
        /// <summary>
        /// Alert title and message used when no usable device location is found, translated once
        /// when the instance is created.
        /// </summary>
        string error = Helpers.TranslateExtension.Translate("ERROR");
        string errormsg = Helpers.TranslateExtension.Translate("TWERROR");

        /// <summary>
        /// IncidentDate and IncidentTime start at the current local date and time of day, so an
        /// unedited report says the incident happened when the screen opened.
        /// </summary>
        public TransitWatchViewModel()
        {
            var now = DateTime.Now.ToUniversalTime();
            started = now;
            IncidentDate = now.ToLocalTime();
            IncidentTime = IncidentDate.Value.TimeOfDay;
            CanContactMe = false;
            TakePhotoCommand = new Command(async () => { await TakePhoto(); });
            ReportIncidentCommand = new Command(async () => { await Report(); });
            GetStatusCommand = new Command(async () => { await GetStatuses(); });
        }

        /// <summary>
        /// Fetches sent reports and prepares each one for display; any failure in the fetch leaves
        /// Statuses as it was, and IsBusy is always cleared in finally.
        /// </summary>
        private async Task GetStatuses()
        {
            try
            {

                IsBusy = true;
                var statuses = await TransitWatchApiClient.GetReportStatuses();

                if (statuses != null)
                {
                    foreach (SentReportStatus ss in statuses)
                    {
                        try
                        {
                            DateTime dt;
                            // sent holds milliseconds since 1970-01-01; the base DateTime has
                            // unspecified kind, which ToLocalTime treats as UTC before converting,
                            // so 86,400,000 becomes 1970-01-02 00:00 UTC shown in local time.
                            System.DateTime dtDateTime = new DateTime(1970, 1, 1);
                            dtDateTime = dtDateTime.AddMilliseconds(ss.sent);
                            dt = dtDateTime.ToLocalTime();
                            ss.ReportDate = dt.ToShortDateString() + " " + dt.ToLongTimeString();
                            if (ss.description != null)
                            {
                                // Removes the prefix that Report adds to every description, so
                                // users see only their own text.
                                ss.description = ss.description.Replace("FROM GO APP: ", "");
                            }
                        }
                        catch { }
                        // Checks run in order, so an id containing both "101" and "103" is shown
                        // as New; ids matching none keep whatever StatusDescription they already
                        // had.
                        if (ss.status_id?.Contains("101") == true)
                        {
                            ss.StatusDescription = "New";
                        }
                        else if (ss.status_id?.Contains("102") == true)
                        {
                            ss.StatusDescription = "Open";
                        }
                        else if (ss.status_id?.Contains("103") == true)
                        {
                            ss.StatusDescription = "Closed";
                        }

                        try
                        {
                            // Only the first photo's thumbnail is shown; an empty list or a
                            // malformed URL throws and is swallowed for that status alone.
                            if (ss.photos != null && ss.photos[0] != null)
                            {
                                ss.Img = ImageSource.FromUri(new Uri(ss.photos[0].thumbnail_url));
                            }
                        }
                        catch { }
                    }
                    Statuses = new ObservableCollection<SentReportStatus>(statuses);
                    // Fixed 50 units per row, for example 4 statuses give a height of 200.
                    ListHeight = statuses.Count * 50;
                }
            }
            catch { }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Loads the hotline text and the report schema, then builds the pick lists; errors are
        /// swallowed, so lists that could not be built stay as they were.
        /// </summary>
        public async Task GetSchema()
        {
            try
            {
                IsBusy = true;
                AdditionalInfo twhotlineinfo = await DataStore.GetAdditionalInfo("SafetyHotline");
                this.twhotline = twhotlineinfo?.InfoContent;

                // GetReportSchema runs on a worker thread through Task.Run and the result is
                // awaited here.
                var reportschema = await Task.Run(() => { return TransitWatchApiClient.GetReportSchema(); });
                if (reportschema != null)
                {
                    if (reportschema.report_schemas.Any())
                    {
                        // Only the first schema that has a summary adapter is used; Report relies
                        // on the adapter's ids, so schemas without one are skipped.
                        schema = reportschema.report_schemas.Where(a => {return a.report_summary_adapter != null; }).FirstOrDefault();
                        if(schema != null)
                        {
                            // The item named by the adapter's title id holds the incident types as
                            // its children, each turned into an id and English title option.
                            var title = schema.items.Where(a => { return a._id == schema.report_summary_adapter.title_id; }).FirstOrDefault();
                            if(title != null)
                            {
                                incidentTypes = new List<TWListOption>();
                                foreach(var t in title.items)
                                {
                                    incidentTypes.Add(new TWListOption() { id = t._id, title = t.title.en_US });
                                }
                                IncidentTypes = new List<TWListOption>(incidentTypes);
                            }
                            // The location item's first child is a list whose children are
                            // location types; each type's own first child decides where its detail
                            // options come from.
                            var location = schema.items.Where(a => { return a._id == schema.report_summary_adapter.location_id; }).FirstOrDefault();
                            if(location != null && location.items.Any())
                            {
                                var listOption = location.items[0];
                                if(listOption != null)
                                {
                                    this.allLocationLists = new List<LocationListType>();
                                    locationtypes = new List<TWListOption>();
                                    foreach(var locationDetail in listOption.items)
                                    {
                                        var option = new List<TWListOption>();
                                        // A "list" first child supplies the options from its own
                                        // children, for example a type whose first child is a list
                                        // of three stops gives three detail options.
                                        if (locationDetail.items[0].type == "list")
                                        {
                                            foreach (var i in locationDetail.items[0].items)
                                            {
                                                var w = new TWListOption() { id = i._id, title = i.title.en_US };
                                                option.Add(w);
                                            }
                                        }
                                        // A "text" first child means the type's direct children
                                        // become the options instead; any other type leaves the
                                        // option list empty, and IsLocationsEnabled then stays
                                        // true with an empty detail list.
                                        if (locationDetail.items[0].type == "text")
                                        {
                                            foreach (var i in locationDetail.items)
                                            {
                                                var w = new TWListOption() { id = i._id, title = i.title.en_US };
                                                option.Add(w);
                                            }
                                        }
                                        locationtypes.Add(new TWListOption() { id = locationDetail._id, title = locationDetail.title.en_US });
                                        allLocationLists.Add(new LocationListType() { id = locationDetail._id, title = locationDetail.title.en_US, options = option });
                                    }
                                    LocationTypes = new List<TWListOption>(locationtypes);
                                }
                                
                            }
                        }
                    }
                    
                }

            }
            catch { }
            finally
            {
                IsBusy = false;
            }
            
        }

        /// <summary>
        /// Clears the photo so Report uploads nothing, and hides the preview; it returns true in
        /// every case reached here.
        /// </summary>
        public bool DeletePhoto()
        {
            try
            {
                photoFile = null;
                IsImgVisible = false;
                return true;
            }
            catch { }
            return false;
        }
        /// <summary>
        /// Returns true only when the camera gave back a file; cancelling or an exception leaves it
        /// false and hides nothing.
        /// </summary>
        public async Task<bool> TakePhoto()
        {
            try
            {
                var service = new CameraService();
                photoFile = await service.TakePhoto();
                if (photoFile != null)
                {
                    IsImgVisible = true;
                    return true;
                }
            }
            catch { }
            return false;
        }
        /// <summary>
        /// Milliseconds between the given time and a 1970-01-01 origin, for example one full day
        /// later gives 86,400,000; the report service reads its time fields in this form.
        /// </summary>
        private double getjstime(DateTime d)
        {
            DateTime origin = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Local);

            return d.Subtract(origin).TotalMilliseconds;
        }
        /// <summary>
        /// Builds and sends one report from the current form state. It returns false early, without
        /// setting IsBusy, when there is no location or a required field is empty; any later
        /// exception or null reply leads to the failure alert.
        /// </summary>
        private async Task<bool> Report()
        {
            try
            {
                var userLocation = await DataStore.GetLocation();
                // A position of exactly 0, 0 is treated as no location fix, and the report is not
                // sent.
                if (userLocation.Latitude == 0 && userLocation.Longitude == 0)
                {
                    await Application.Current.MainPage.DisplayAlert(error, errormsg, "Ok");
                    return false;
                }
                var now = DateTime.Now.ToUniversalTime();

                // Incident type and location type are always required; name, phone and email are
                // required only when the reporter allows contact.
                if (selectedIncidentType == null || selectedLocationType == null || 
                    (canContact && (string.IsNullOrEmpty(reporterName) || string.IsNullOrEmpty(reporterPhone) || string.IsNullOrEmpty(reporterEmail))))
                {
                    await Application.Current.MainPage.DisplayAlert(error, Helpers.TranslateExtension.Translate("TWMISSINGERROR"), "Ok");
                    return false;
                }

                IsBusy = true;

                var report = new IncidentReport(); 
                report.report = new Report();

                report.report.items = new List<Item>();
                report.report_summary = new ReportSummary();
                report.report_summary.state = "62d000000000000000000001";
                report.report_summary.started = getjstime(started);
                // Combines the chosen date's day with the chosen time of day, for example a date
                // on the 5th and 14:30 give 14:30 on the 5th, then converts to UTC.
                var occurred = getjstime((incidentDate.GetValueOrDefault().Date + incidentTime).ToUniversalTime());
                report.report_summary.occurred = occurred;
                report.report_summary.photos = new List<Photo>();
                report.report_summary.sent = getjstime(now);
                // GetStatuses strips this prefix again when showing sent reports.
                report.report_summary.description = "FROM GO APP: " + incidentDescription;
                // Joins type, detail and free text with commas; a missing detail leaves an empty
                // slot, for example "Bus,,near door".
                report.report_summary.location = this.SelectedLocationType.title + "," + selectedLocationDetail?.title + "," + this.locationDescription;
                try
                {
                    // A null accuracy becomes 0; the same coordinate object is shared by the
                    // summary and the report body.
                    report.report_summary.coordinate = new Coordinate()
                    {
                        accuracy = (int)(userLocation.Accuracy == null ? 0 : userLocation.Accuracy),
                        latitude = userLocation.Latitude,
                        longitude = userLocation.Longitude,
                        received = getjstime(now)
                    };
                    report.report.coordinate = report.report_summary.coordinate;
                }
                catch { }
               
                var schema = this.schema;
                // Schema item of type "photo"; its id tags the uploaded photo entry added below.
                var photo = schema.items.Where(a => { return a.type == "photo"; }).FirstOrDefault();
                report.report.items = new List<Item>();
                report.report.sent = report.report_summary.sent;
               
                if (photoFile != null)
                {
                    // The upload uses the current tick count as the file name; only a non-null
                    // result adds the photo item and the summary photo URLs.
                    var result = await Task.Run(() => { return TransitWatchApiClient.UploadIncidentPhoto(photoFile.GetStream(), now.Ticks.ToString(), "image/jpg"); });

                    if(result != null)
                    {
                        report.report.items.Add(new Item()
                        {
                            _id = photo._id,
                            value = JsonConvert.SerializeObject(result)
                        });
                        report.report_summary.photos.Add(new Photo()
                        {
                            thumbnail_url = result.thumbnail_url,
                            url = result.original_url
                        });
                    }
                    
                }
                


                // Adds the selected incident type under the schema's title item and copies its id
                // and title into the summary.
                var title = schema.items.Where(a => { return a._id == schema.report_summary_adapter.title_id; }).FirstOrDefault();
                if (title != null)
                {
                    report.report.items.Add(new Item()
                    {
                        _id = title._id,
                        value = selectedIncidentType.id
                    });
                    report.report_summary.selection_id = selectedIncidentType.id;
                    report.report_summary.title = selectedIncidentType.title;
                }

                // The description item carries the prefixed description, not the raw text the user
                // typed.
                var description = schema.items.Where(a => { return a._id == schema.report_summary_adapter.description_id; }).FirstOrDefault();
                if (description != null)
                {
                    report.report.items.Add(new Item()
                    {
                        _id = description._id,
                        value = report.report_summary.description
                    });
                }

                var location = schema.items.Where(a => { return a._id == schema.report_summary_adapter.location_id; }).FirstOrDefault();
                // A JSON round trip gives a deep copy, so clearing and refilling its lists below
                // leaves the cached schema intact for later reports.
                location = JsonConvert.DeserializeObject<Item>(JsonConvert.SerializeObject(location));
                if (location != null && location.items.Any())
                {
                    var listOption = location.items[0];
                    if (listOption != null)
                    { 
                        var selectedOption = listOption.items.Where(a => { return a._id == this.selectedLocationType.id; }).FirstOrDefault();
                        if (selectedOption != null)
                        {
                            // Only types with a nested list of options are sent as a location
                            // item; text-based types and types with no detail chosen add no
                            // location item, and their text goes only in the summary's location
                            // string.
                            if (selectedOption.items != null && selectedOption.items[0].items != null && selectedOption.items[0].items.Any())
                            {
                                var b = selectedOption.items;
                                var q = b[0].items.Where(a => { return a._id == selectedLocationDetail?.id; }).FirstOrDefault();
                                if (q != null)
                                {
                                    // The copy is trimmed to the single chosen type and detail,
                                    // with the detail's title as the value.
                                    q.value = selectedLocationDetail.title;
                                    b[0].items.Clear();
                                    b[0].items.Add(q);
                                    listOption.items.Clear();
                                    listOption.items.Add(b[0].items[0]);
                                    report.report.items.Add(location);
                                }

                            }
                        }
                    }
                }

                // Searches every schema item's children for the adapter's occurred id; the found
                // flag stops the outer loop too, so only the first match produces an item.
                var occurred_id = schema.report_summary_adapter.occurred_id;
                bool found = false;
                foreach(var i in schema.items)
                {
                    foreach(var j in i.items)
                    {
                        if(j._id == occurred_id)
                        {
                            found = true;
                            var item = new Item();
                            item._id = i._id;
                            item.items = new List<ListOption>();
                            // The occurred time is sent as its millisecond count written out as a
                            // string.
                            item.items.Add(new ListOption()
                            {
                                _id = schema.report_summary_adapter.occurred_id,
                                value = occurred.ToString()
                            });
                            report.report.items.Add(item);
                            report.report_summary.occurred = occurred;
                            break;
                        }
                    }
                    if (found)
                        break;
                }

                // Empty contact fields are replaced by "none given" in the summary, and the
                // contact item below reuses these values.
                report.report_summary.reporter_name = string.IsNullOrEmpty(reporterName) ? "none given" : reporterName;
                report.report_summary.reporter_email = string.IsNullOrEmpty(reporterEmail) ? "none given" : reporterEmail;
                report.report_summary.reporter_phone = string.IsNullOrEmpty(reporterPhone) ? "none given" : reporterPhone;

                // Same first-match search as for the occurred id, this time for the
                // contact-permission id.
                var contact_id = schema.report_summary_adapter.reporter_contact_allowed_id;
                found = false;
                foreach (var i in schema.items)
                {
                    foreach (var j in i.items)
                    {
                        if (j._id == contact_id)
                        {
                            found = true;
                            var item = new Item();
                            item._id = i._id;
                            // The permission flag goes on both the outer item and its single inner
                            // option, which also carries the email, name and phone items.
                            item.value = canContact;
                            item.items = new List<ListOption>();
                          
                            var inneritems = new List<Item>();
                            inneritems.Add(new Item() { _id = schema.report_summary_adapter.reporter_email_id, value = report.report_summary.reporter_email });
                            inneritems.Add(new Item() { _id = schema.report_summary_adapter.reporter_name_id, value = report.report_summary.reporter_name});
                            inneritems.Add(new Item() { _id = schema.report_summary_adapter.reporter_phone_id, value = report.report_summary.reporter_phone });

                            
                            item.items = new List<ListOption>();
                            item.items.Add(new ListOption()
                            {
                                items = inneritems,
                                _id = contact_id,
                                value = canContact,
                            });
                            report.report.items.Add(item);
                            report.report_summary.reporter_contact_allowed = canContact;
                            break;
                        }
                    }
                    if (found)
                        break;
                }

                // A non-null reply counts as success; IsBusy is cleared before returning true.
                var result2 = await TransitWatchApiClient.ReportIncident(report);
                if (result2 != null)
                {
                    await Application.Current.MainPage.DisplayAlert("", Helpers.TranslateExtension.Translate("TWSUCCESS"), "Ok");
                    IsBusy = false;
                    return true;
                }
            }
            catch (Exception)
            {
                
            }
            // Reached on a null reply or any exception while building or sending the report.
            await Application.Current.MainPage.DisplayAlert("", Helpers.TranslateExtension.Translate("TWFAILURE"), "Ok");
            IsBusy = false;
            return false;
        }

    }
}
