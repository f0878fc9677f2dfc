using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DallaTo.Models;
using DallaTo.CustomComponents;

namespace DallaTo.Views
{
	public partial class Alert_Global : ContentPage
	{
		private DataTemplate CreateAlertItemTemplate()
		{
			return new DataTemplate(() =>
			{
				var dateLabel = new Label();
				dateLabel.SetBinding(Label.TextProperty, "DateStr");
				dateLabel.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
				dateLabel.HorizontalOptions = LayoutOptions.StartAndExpand;
				dateLabel.Style = FindStyle("FaqQuestion");

				var timeLabel = new Label();
				timeLabel.SetBinding(Label.TextProperty, "TimeStr");
				timeLabel.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
				timeLabel.HorizontalOptions = LayoutOptions.End;
				timeLabel.Style = FindStyle("FaqQuestion");

				var header = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Margin = new Thickness(0.0, 0.0, 0.0, 20.0)
				};
				header.Children.Add(dateLabel);
				header.Children.Add(timeLabel);

				var routeLabel = new Label();
				routeLabel.SetBinding(Label.TextProperty, "Route");
				routeLabel.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
				routeLabel.Style = FindStyle("FaqQuestion");

				var messageLabel = new Label();
				messageLabel.SetBinding(Label.TextProperty, "Message");
				messageLabel.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
				messageLabel.Style = FindStyle("FaqQuestionText");
				messageLabel.Margin = new Thickness(0.0, 5.0, 0.0, 3.0);

				var content = new StackLayout
				{
					Orientation = StackOrientation.Vertical
				};
				content.Children.Add(header);
				content.Children.Add(routeLabel);
				content.Children.Add(messageLabel);

				var card = new Frame
				{
					CornerRadius = 5F,
					Padding = new Thickness(14.0, 24.0, 14.0, 24.0),
					Margin = new Thickness(0.0, 0.0, 0.0, 20.0),
					BackgroundColor = new Color(0.125490203499794, 0.14901961386203766, 0.16862745583057404, 1.0),
					HasShadow = false,
					Content = content
				};

				return new ViewCell { View = card };
			});
		}

		private Style FindStyle(string key)
		{
			object value;
			if (Resources != null && Resources.TryGetValue(key, out value))
				return value as Style;
			if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
				return value as Style;
			return null;
		}
	}
}
