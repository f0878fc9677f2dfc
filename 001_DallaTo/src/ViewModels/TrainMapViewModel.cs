/*
 * Builds a rail map screen with a gray basemap and four graphics overlays. It loads train
 * positions, route shapes and stations, draws the routes and stations, then polls positions to
 * redraw train labels. A map tap is matched to a label or station graphic, and the graphic's index
 * in its overlay picks the entry in allpositions or stops, which then sets VehicleID or StationID.
 * Setting StationID centers the map and calls refresh, which splits departures into two direction
 * lists for the view. Setting VehicleID centers the map and shows a callout. The index lookups
 * depend on each overlay being filled in the same order as its source list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Symbology;
using Esri.ArcGISRuntime.UI;
using Esri.ArcGISRuntime.Xamarin.Forms;
using DallaTo.Helpers;
using DallaTo.Models;
using DallaTo.Services;
using Xamarin.Forms;

namespace DallaTo.ViewModels
{
	public class TrainMapViewModel : BaseViewModel
	{
		/// <summary>
		/// Read directly by positionsHelper to decide whether each poll also refreshes the
		/// departures.
		/// </summary>
		private bool showtracker;
		private bool nodata;

		public bool ShowTracker
		{
			get { return showtracker; }
			set { SetProperty(ref showtracker, value); }
		}

		public bool NoData
		{
			get { return nodata; }
			set { SetProperty(ref nodata, value); }
		}

		public Command LoadRoute
		{
			get;
			set;
		}

		MapView map;
		/// <summary>
		/// Poll interval in milliseconds. The LocationFrequency value, given in seconds, replaces
		/// it, so "10" becomes 10000.
		/// </summary>
		int frequency = 5000;
		/// <summary>
		/// Labels are added to labelsOverlay in this list's order, so a label's overlay index is
		/// its index here.
		/// </summary>
		List<MetroRailPosition> allpositions;
		List<ShapeModel> allshapes;
		GraphicsOverlay routeOverlay;
		GraphicsOverlay stopsOverlay;
		GraphicsOverlay myPositionOverlay;
		GraphicsOverlay labelsOverlay;
		/// <summary>
		/// Station markers are added to stopsOverlay in this order, so a tapped marker maps back to
		/// a station by index.
		/// </summary>
		List<TrainStation> stops;

		private string stationname;

		public string StationName
		{
			get { return stationname; }
			set 
			{
				SetProperty(ref stationname, value);
			}
		}

		private string stationid;

		public string StationID
		{
			get { return stationid; }
			set 
			{
				SetProperty(ref stationid, value);

				// When a match is found, this shows the tracker, sets the name, centers the map
				// and starts refresh without awaiting it. A null or unknown ID matches nothing and
				// changes only the stored value. If stops is not loaded yet, the lookup throws and
				// the exception is swallowed.
				try
				{
					var item = stops.Where(a => a.StationID == stationid).FirstOrDefault();

					if (item != null)
					{
						ShowTracker = true;
						StationName = item.Station;
						SetViewPoint(item.Latitude, item.Longitude);
						refresh();
					}
				}
				catch
				{

				}
			}
		}

		private int vehicleid;

		public int VehicleID
		{
			get { return vehicleid; }
			set 
			{
				SetProperty(ref vehicleid, value);

				try
				{
					// A value of -1, or any ID missing from the latest positions, matches nothing,
					// so no callout appears.
					var item = allpositions.Where(a => a.TrainID == vehicleid).FirstOrDefault();

					if (item != null)
					{
						ShowTracker = false;
						SetViewPoint(item.Latitude, item.Longitude);
						showCalloutForBus(item);
					}
				}
				catch
				{

				}
			}
		}


		/// <summary>
		/// Writing the backing fields skips the setters, so no lookup runs before the lists load.
		/// ExecuteLoadRoute applies these IDs later. init is started without awaiting it.
		/// </summary>
		public TrainMapViewModel(MapView map, string stationid, int vehicleid)
		{
			ShowTracker = false;
			this.stationid = stationid;
			this.vehicleid = vehicleid;
			init(map);
		}

		private async Task init(MapView map)
		{


			this.map = map;
			var ArcGISMap = new Map(Basemap.CreateLightGrayCanvasVector());

			routeOverlay = new GraphicsOverlay();
			stopsOverlay = new GraphicsOverlay();
			labelsOverlay = new GraphicsOverlay();
			myPositionOverlay = new GraphicsOverlay();
			// Overlays draw in the order they are added: routes, then stations, then the user's
			// position, with train labels on top.
			this.map.GraphicsOverlays.Add(routeOverlay);
			this.map.GraphicsOverlays.Add(stopsOverlay);
			this.map.GraphicsOverlays.Add(myPositionOverlay);
			this.map.GraphicsOverlays.Add(labelsOverlay);

			// Wide starting view in Web Mercator at a scale of 1:100,000,000. QueryRoute later
			// zooms to the route extent.
			MapPoint northAmerica = new MapPoint(-11000000, 5000000, SpatialReferences.WebMercator);
			ArcGISMap.InitialViewpoint = new Viewpoint(northAmerica, 100000000);


			map.Map = ArcGISMap;

			this.map.GeoViewTapped += MyMapView_GeoViewTapped;

			var freq = await DataStore.GetAdditionalInfo("LocationFrequency");

			// If the info is missing or not an integer, frequency keeps its default.
			if (int.TryParse(freq?.InfoContent, out int seconds))
			{
				frequency = seconds * 1000;
			}


			ExecuteLoadRoute();
		}





		private void showCalloutForBus(MetroRailPosition p)
		{
			try
			{
				var dtnow = DateTime.Now;

				var secondsago = (int)dtnow.Subtract(p.CarsUpdated).TotalSeconds;

				var time = " (" + secondsago.ToString() + " s ago)";

				// Ages under 120 seconds are shown in seconds. From 120 on, integer division gives
				// whole minutes, so 185 seconds shows "3 min ago".
				if (secondsago >= 120)
				{
					int mins = secondsago / 60;
					time = " (" + mins.ToString() + " min ago)";

				}

				map.DismissCallout();

				var title = "";

				if (p.OutOfService == 1)
				{
					title = p.ServiceDirection + " Out of Service";
				}
				else
				{
					title = p.Name + " Line " + p.ServiceDirection;
				}
				// Car1 is always included. Car2 to Car6 are joined with dashes only when they are
				// non-empty.
				var fulldescription = "Cars: " + p.Car1 + (string.IsNullOrEmpty(p.Car2) ? "" : "-" + p.Car2) + (string.IsNullOrEmpty(p.Car3) ? "" : "-" + p.Car3) +
							(string.IsNullOrEmpty(p.Car4) ? "" : "-" + p.Car4) + (string.IsNullOrEmpty(p.Car5) ? "" : "-" + p.Car5) + (string.IsNullOrEmpty(p.Car6) ? "" : "-" + p.Car6) + time;

				CalloutDefinition callout = new CalloutDefinition(title, fulldescription);

				var mappoint = new MapPoint(p.Longitude, p.Latitude, SpatialReferences.Wgs84);
				map.ShowCalloutAt(mappoint, callout);
			}
			catch { }
		}

		/// <summary>
		/// Labels are checked first, so a train drawn over a station wins. The tolerance is 1 and
		/// only the top graphic is returned.
		/// </summary>
		private async void MyMapView_GeoViewTapped(object sender, GeoViewInputEventArgs e)
		{
			IdentifyGraphicsOverlayResult idResults = null;

			try
			{
				map.DismissCallout();
				stopsOverlay.ClearSelection();
				labelsOverlay.ClearSelection();
				idResults = await map.IdentifyGraphicsOverlayAsync(labelsOverlay, e.Position, 1, false);

				if (idResults != null && idResults.Graphics.Count > 0)
				{
					var graphic = idResults.Graphics[0];
					var i = labelsOverlay.Graphics.IndexOf(graphic);
					if (i >= 0)
					{
						// Clearing StationID, with the VehicleID setter hiding the tracker, stops
						// the polling loop from refreshing the previous station's departures.
						StationID = null;
						VehicleID = (int)allpositions[i].TrainID;
						labelsOverlay.SelectGraphics(new List<Graphic> { graphic });
					}
				}
				else
				{
					idResults = await map.IdentifyGraphicsOverlayAsync(stopsOverlay, e.Position, 1, false);

					// An empty hit list throws at this index, and the catch below sets ShowTracker
					// to false, so a tap on empty map hides the departures.
					var graphic = idResults.Graphics[0];
					var i = stopsOverlay.Graphics.IndexOf(graphic);
					if (i >= 0)
					{
						VehicleID = -1;
						StationID = stops[i].StationID;
						stopsOverlay.SelectGraphics(new List<Graphic> { graphic });
					}
				}
			}
			catch
			{
				ShowTracker = false;
			}
		}

		/// <summary>
		/// Groups shape points by color and draws one width-4 line per color, with the groups in
		/// descending order of the color string. One envelope grows over every point, and the view
		/// then fits all routes with 50 units of padding.
		/// </summary>
		async Task QueryRoute()
		{
			try
			{
				var enveloperoute = new EnvelopeBuilder(SpatialReferences.Wgs84);

				foreach (var shape in allshapes.GroupBy(a => a.Color).OrderByDescending(a => a.Key))
				{
					SimpleLineSymbol lineSymbol2 = new SimpleLineSymbol(SimpleLineSymbolStyle.Solid, Color.FromHex(shape.Key), 4);
					List<MapPoint> dd = new List<MapPoint>();

					var paths = allshapes.Where(a => a.Color == shape.Key);
					foreach (var pt in paths)
					{
						MapPoint mp = new MapPoint(pt.Longitude, pt.Latitude, SpatialReferences.Wgs84);
						dd.Add(mp);
						enveloperoute.UnionOf(mp.Extent);

					}

					Polyline RoutePath = new Polyline(dd);
					routeOverlay.Graphics.Add(new Graphic(RoutePath, lineSymbol2));
				}


				await map.SetViewpointGeometryAsync(enveloperoute.ToGeometry(), 50);
			}
			catch
			{

			}
		}

		public void SetViewPoint(double lat, double lon)
		{
			try
			{
				// Centers the map at a scale of 1:50,000. The returned task is not awaited.
				map.SetViewpointCenterAsync(new MapPoint(lon, lat, SpatialReferences.Wgs84), 50000);
			}
			catch
			{ }
		}
		public async Task SetViewPointToLocation()
		{
			var location = await DataStore.GetLocation();

			// A latitude of zero is treated as having no location fix.
			if (location.Latitude != 0)
				SetViewPoint(location.Latitude, location.Longitude);
		}
		async Task setMyPosition()
		{
			var location = await DataStore.GetLocation();
			// A zero in either coordinate is treated as no fix, and the previous marker stays.
			if (location.Latitude != 0 && location.Longitude != 0)
			{

				var markerSymbol = new SimpleMarkerSymbol();
				markerSymbol.Color = System.Drawing.Color.DodgerBlue;
				markerSymbol.Size = 20;
				markerSymbol.Style = SimpleMarkerSymbolStyle.Circle;
				markerSymbol.Outline = new SimpleLineSymbol()
				{
					Color = System.Drawing.Color.White,
					Width = 5
				};

				var myPositionGraphic = new Graphic(new MapPoint(location.Longitude, location.Latitude, SpatialReferences.Wgs84), markerSymbol);

				// The overlay is cleared first so only one position marker is ever shown.
				myPositionOverlay.Graphics.Clear();

				myPositionOverlay.Graphics.Add(myPositionGraphic);
			}
		}
		/// <summary>
		/// Polling loop. While CanContinue holds, each pass refreshes departures if the tracker is
		/// shown and fetches positions again. It redraws every label, waits frequency milliseconds,
		/// and then calls itself without awaiting. Once CanContinue is false, the chain stops.
		/// </summary>
		async Task positionsHelper()
		{
			try
			{
				if (this.CanContinue)
				{
					if (showtracker)
						refresh();

					map.DismissCallout();

					allpositions = await getPositions();
					// A failed or empty fetch keeps the old labels and sets NoData.
					if (allpositions != null && allpositions.Any())
					{
						map.IsVisible = true;
						NoData = false;
						labelsOverlay.Graphics.Clear();
						setMyPosition();

						foreach (MetroRailPosition r in allpositions)
						{
							var textsym = new TextSymbol();
							textsym.Color = Color.White;
							textsym.Size = 14;
							textsym.BackgroundColor = Color.FromHex("#7BC143");

							textsym.Text = r.ServiceDirection;

							// Label text is the service direction. Out-of-service trains get white
							// text on black. ShapeId ORG uses its own color as the background, or
							// as text on white when the direction is SB. Other SB trains show the
							// default color as text on white.
							if (r.OutOfService == 1)
							{
								textsym.Color = Color.White;
								textsym.BackgroundColor = Color.Black;
							}
							else if (r.ShapeId == "ORG")
							{
								if (r.ServiceDirection == "SB")
								{
									textsym.Color = Color.FromHex("#F15C2C");
									textsym.BackgroundColor = Color.White;
								}
								else
								{
									textsym.BackgroundColor = Color.FromHex("#F15C2C");
								}
							}
							else if (r.ServiceDirection == "SB")
							{
								textsym.Color = Color.FromHex("#7BC143");
								textsym.BackgroundColor = Color.White;
							}
							var graphic = new Graphic(new MapPoint(r.Longitude, r.Latitude, SpatialReferences.Wgs84), textsym);
							labelsOverlay.Graphics.Add(graphic);

						}
					}
					else
					{
						NoData = true;
					}

					await Task.Delay(frequency);
					positionsHelper();
				}
			}
			catch
			{ }

		}

		/// <summary>
		/// Clears the station overlay and draws one white, black-outlined marker per station, in
		/// stops order.
		/// </summary>
		async Task SetStops()
		{
			try
			{

				if (stops.Any())
				{
					SimpleMarkerSymbol simpleMarkerSymbol2 = new SimpleMarkerSymbol()
					{
						Color = Color.White,
						Size = 10,
						Style = SimpleMarkerSymbolStyle.Circle,
						Outline = new SimpleLineSymbol() { Width = 5, Color = Color.Black }
					};

					stopsOverlay.Graphics.Clear();
					foreach (var s in stops)
					{
						try
						{
							stopsOverlay.Graphics.Add(new Graphic(new MapPoint(s.Longitude, s.Latitude, SpatialReferences.Wgs84), simpleMarkerSymbol2));
						}
						catch { }
					}
				}
			}
			catch
			{

			}
		}


		/// <summary>
		/// Loads positions, shapes and stops one after another. It then starts drawing and polling
		/// without awaiting them, so IsBusy covers only the loading. A station ID from the
		/// constructor applies only when vehicleid is below 1. Otherwise a positive vehicle ID is
		/// selected.
		/// </summary>
		private async Task ExecuteLoadRoute()
		{
			try
			{
				IsBusy = true;

				try
				{
					allpositions = await getPositions();
					allshapes = await getShapes();

					stops = await getStops();

					QueryRoute();
					SetStops();

					positionsHelper();

					if (stationid != null && vehicleid < 1)
					{
						StationID = stationid;
					}
					else if (vehicleid > 0)
					{
						VehicleID = vehicleid;
					}
				}
				finally
				{
					IsBusy = false;
				}
			}
			catch
			{

			}

		}


		public int ListHeight
		{
			get { return listHeight; }
			set
			{
				SetProperty(ref listHeight, value);
			}
		}

		public int ListHeight2
		{
			get { return listHeight2; }
			set
			{
				SetProperty(ref listHeight2, value);
			}
		}


		private string time;

		public string TimeUpdated
		{
			get { return time; }
			set
			{
				SetProperty(ref time, value);
			}
		}

		private ObservableCollection<HomeNearBy> stationTracks;

		public ObservableCollection<HomeNearBy> StationTracks
		{
			get { return stationTracks; }
			set
			{
				SetProperty(ref stationTracks, value);
			}
		}

		private ObservableCollection<HomeNearBy> stationTracks2;

		public ObservableCollection<HomeNearBy> StationTracks2
		{
			get { return stationTracks2; }
			set
			{
				SetProperty(ref stationTracks2, value);
			}
		}


		private string direction1;

		public string Direction1
		{
			get { return direction1; }
			set
			{
				SetProperty(ref direction1, value);
			}
		}

		private string direction2;

		public string Direction2
		{
			get { return direction2; }
			set
			{
				SetProperty(ref direction2, value);
			}
		}


		private int listHeight;
		private int listHeight2;

		public async Task refresh()
		{
			try
			{
				IsBusy = true;
				// The departures call runs on a worker thread using the current stationid.
				var departures = await Task.Run(async () =>
				{
					return await ApiClient.GetRailStationTracks(stationid, null, "no", await DataStore.GetApiData());
				});
				TimeUpdated = TranslateExtension.Translate("UPDATED") + DateTime.Now.ToLongTimeString();
				if (departures != null && departures.Any())
				{
					ShowTracker = true;
					// Direction keys come out in the order they first appear in departures.
					var allplatforms = departures.GroupBy(a => a.direccion).Select(a => a.Key).ToList();

					// Both lists are rebuilt only when there are at least two directions; one
					// direction leaves the earlier lists as they were. Each list's height is 35
					// per row, so 4 departures give 140.
					if (allplatforms != null && allplatforms.Count() >= 2)
					{
						Direction1 = allplatforms[0];
						Direction2 = allplatforms[1];

						StationTracks = new ObservableCollection<HomeNearBy>(departures.Where(a => a.direccion == direction1));
						ListHeight = (StationTracks.Count) * 35;

						StationTracks2 = new ObservableCollection<HomeNearBy>(departures.Where(a => a.direccion == direction2));
						ListHeight2 = (StationTracks2.Count) * 35;

					}

				}
				else
				{
					// A null or empty result clears both direction lists.
					StationTracks = null;
					StationTracks2 = null;
				}
			}
			catch
			{

			}
			finally
			{
				IsBusy = false;
			}
		}

		private async Task<List<TrainStation>> getStops()
		{
			return await DataStore.GetTrainStations();
		}

		private async Task<List<ShapeModel>> getShapes()
		{
			var dat = await DataStore.GetApiData();

			return (await ApiClient.GetRailShapes(null, dat)).ToList();

		}

		/// <summary>
		/// Any exception returns null, which positionsHelper treats as no data.
		/// </summary>
		private async Task<List<MetroRailPosition>> getPositions()
		{
			try
			{


				var dat = await DataStore.GetApiData();

				return await ApiClient.GetRailPositions(dat);


			}
			catch (Exception e)
			{
				var msg = e.Message;
			}

			return null;
		}
	}
}
