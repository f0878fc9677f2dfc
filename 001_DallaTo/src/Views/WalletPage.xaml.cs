/*
 * Builds and runs the wallet screen in code: a header with a profile button, a carousel of active
 * passes, a list of purchased but unactivated passes, a list of registered fare cards, purchase
 * buttons, an ad slot and a footer. The page binds its views to a WalletViewModel, while the
 * carousel's own view model loads the active passes. Loads start in the constructor, on login and
 * logout messages, on the refresh tap, and on appearing when the hourly check or the refresh flag
 * calls for one. Tapping a purchased pass asks for confirmation, activates its first pass and
 * reloads the purchased list.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using DallaTo.Helpers;
using DallaTo.Converters;
using DallaTo.CustomComponents;
using DallaTo.Models;
using DallaTo.Services;
using DallaTo.ViewModels;

namespace DallaTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WalletPage : ContentPage
    {
        /// <summary>
        /// Header and content background colours; the header colour also fills the root, so the
        /// area around the scroll view matches the header.
        /// </summary>
        private static readonly Color HeaderBackground = Color.FromRgb(32, 38, 43);
        private static readonly Color ContentBackground = Color.FromRgb(22, 25, 28);

        /// <summary>
        /// These views are assigned in InitializeComponent and stay null until it runs, so the
        /// constructor wires gestures only after calling it.
        /// </summary>
        private Image Button_Profile;
        private StackLayout walletcont;
        private ActivatedWallet Wallet;
        private StackLayout ResultsView;
        private StackLayout Button_RefreshPasses;
        private Label UpdateTime;
        private ListView lstvwPurchasePasses;
        private Frame Button_BuyNewEasyPass;
        private Label button_ManageEasyCards;
        private ListView lstvwRegisteredEasyCards;
        private Frame Button_BuyNewEasyCard;
        private FooterMenu Footer;
        WalletViewModel vm;
        /// <summary>
        /// Set when purchased passes may have changed, either after the buy-pass tap or on the
        /// refresh message; OnAppearing clears it and reloads the list once.
        /// </summary>
        private bool refresh;
        /// <summary>
        /// Time of the last active-pass reload decided by OnAppearing. It starts at construction
        /// time, so the first appearance skips the hourly reload unless another condition holds.
        /// </summary>
        private DateTime lastrefreshed = DateTime.Now;
        /// <summary>
        /// Alert texts are translated once, when the page is created, and reused by ActivatePass.
        /// </summary>
        private string activation = Helpers.TranslateExtension.Translate("ACTIVATION");
        string prompt = Helpers.TranslateExtension.Translate("ACTIVATEPROMPT");
        string yes = Helpers.TranslateExtension.Translate("YES");
        string no = Helpers.TranslateExtension.Translate("NO");
        string error = Helpers.TranslateExtension.Translate("ACTIVATIONERROR");
        string successm = Helpers.TranslateExtension.Translate("ACTIVATIONSUCCESS");

        public WalletPage()
        {
            InitializeComponent();
            // Login and logout both reload purchased and active passes so the wallet matches the
            // current account; the refresh message only marks the list for reload on the next
            // appearance.
            MessagingCenter.Subscribe<App>((App)Application.Current, "Login successfull", (sender) => { vm.LoadPurchasedPassesCommand.Execute(null);Wallet.vm.LoadActivePassesCommand.Execute(null); });
            MessagingCenter.Subscribe<App>((App)Application.Current, "refresh passes", (sender) => { refresh = true; });
            MessagingCenter.Subscribe<App>((App)Application.Current, "Logged out", (sender) => { vm.LoadPurchasedPassesCommand.Execute(null); Wallet.vm.LoadActivePassesCommand.Execute(null); });
            // The refresh tap reloads active passes only when the carousel exists, and it always
            // reloads purchased passes.
            Button_RefreshPasses.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(() => { if (Wallet != null) Wallet.vm.LoadActivePassesCommand.Execute(null); vm.LoadPurchasedPassesCommand.Execute(null); }) });

            Button_Profile.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(() => { Navigation.PushAsync(new MyAccount()); }) });
            // Setting refresh before navigating makes OnAppearing reload purchased passes when the
            // user returns from the store; the card purchase tap below does not set it.
            Button_BuyNewEasyPass.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(() => { refresh = true; Navigation.PushAsync(new TransitStorePage("easypass")); }) });
            Button_BuyNewEasyCard.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(() => { Navigation.PushAsync(new TransitStorePage("products")); }) });
            // The view model is created after InitializeComponent; setting BindingContext here
            // makes the bindings declared there resolve against it.
            vm = new WalletViewModel();
            BindingContext = vm;
            Footer.ActivePage = "wallet";
            // The initial loads run on a background task, so the constructor returns without
            // waiting for them.
            new Task(() => { vm.LoadPurchasedPassesCommand.Execute(null); Wallet.vm.LoadActivePassesCommand.Execute(null); }).Start();

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Without internet the page pushes the connection-lost screen and returns before
            // counting or reloading, leaving lastrefreshed unchanged.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                Navigation.PushAsync(new ConnectionLost());
                return;
            }
            DataStore.AppCounter("Transit Store");
            var now = DateTime.Now;
            // Active passes reload when the last reload is over an hour old, when none are active,
            // or during hour 2 of the day. For example, a last reload at 09:10 and a current time
            // of 10:20 gives 10:10 < 10:20, so the passes reload and 10:20 is recorded.
            if (lastrefreshed.AddHours(1) < now || !Wallet.vm.HasActive || now.Hour == 2)
            {
                lastrefreshed = now;
                Wallet.vm.LoadActivePassesCommand.Execute(null);
            }
            if (refresh)
            {
                // The flag is cleared before the reload starts, so one purchase or message causes
                // one reload.
                refresh = false;
                new Task(() => { vm.LoadPurchasedPassesCommand.Execute(null); }).Start();
            }
        }

        /// <summary>
        /// Item tap handler for the purchased-pass list. After the user confirms, it activates the
        /// first pass of the tapped group, shows a success or error alert, and reloads the
        /// purchased list on success. Declining, or a group with no passes, shows nothing more; any
        /// exception shows the error alert.
        /// </summary>
        private async void ActivatePass(object sender, ItemTappedEventArgs e)
        {
            try
            {
            if (await DisplayAlert(activation, prompt, yes, no))
            {
                PassGroup pass = (PassGroup)e.Item;

                if (pass.Passes.Any())
                {
                    // Only the first pass's Id is sent, so a group holding several passes
                    // activates one pass per tap.
                    vm.SelectedpassToActivate = pass.Passes[0].Id;
                    // Activation runs off the UI thread; its boolean result picks the success or
                    // error message.
                    bool done = await Task.Run(async () => await vm.ActivatePass2());
                    string message = error;
                    if (done)
                    {
                        message = successm;
                        vm.LoadPurchasedPassesCommand.Execute(null);
                    }
                    await DisplayAlert(activation, message, "Ok");
                }
            }
            }
            catch
            {
                await DisplayAlert(activation, error, "Ok");
            }
        }

        /// <summary>
        /// Opens the store on its fare-card section; this handler is wired to the manage link's tap
        /// recognizer.
        /// </summary>
        private void ManageEasyCards(object sender, EventArgs e)
        {
            Navigation.PushAsync(new TransitStorePage("easycards"));
        }

        /// <summary>
        /// Opens the store's fare-card section for the tapped card and passes its serial as a
        /// query; serial 12345 gives EasyCard=12345.
        /// </summary>
        private async void CardClicked(object sender, ItemTappedEventArgs e)
        {
            EasyCard card = (EasyCard)e.Item;
            Navigation.PushAsync(new TransitStorePage("easycards", "EasyCard=" + card.mediaSerialNbr));
        }

        /// <summary>
        /// Builds the whole view tree in code: a root stack with the header, a scroll view holding
        /// the active-pass carousel and a content area, and the footer. The content area holds
        /// ResultsView, whose visibility follows ShowPage, with both lists, their hint labels and
        /// buy buttons, followed by an ad slot. Bindings name view-model properties (TimeUpdated,
        /// PurchWalletHeight, PassesObserv, IsBusy, RegEasyCardWalletHeight, RegisteredEasyCards)
        /// that resolve once BindingContext is set. It also assigns the fields the constructor
        /// wires, so it must run first.
        /// </summary>
        private void InitializeComponent()
        {
            Resources = new ResourceDictionary { { "imageconv", new CardImageConverter() } };
            NavigationPage.SetHasNavigationBar(this, false);

            var root = new StackLayout
            {
                BackgroundColor = HeaderBackground,
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };

            // Header
            var header = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                Padding = new Thickness(10, 20, 10, 0),
                BackgroundColor = HeaderBackground
            };

            var headerTitle = new LetterSpacingLabel
            {
                TabIndex = 1,
                LetterSpacing = 0.125f,
                Text = Translate("BUY"),
                Style = (Style)Resource("headerTitle"),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.End,
                Margin = new Thickness(19)
            };
            AutomationProperties.SetIsInAccessibleTree(headerTitle, true);
            header.Children.Add(headerTitle);

            Button_Profile = new Image
            {
                TabIndex = 1,
                Source = "icon_profile",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = PlatformHeight(32, 24)
            };
            AutomationProperties.SetIsInAccessibleTree(Button_Profile, true);
            AutomationProperties.SetHelpText(Button_Profile, "my account button");
            header.Children.Add(Button_Profile);

            root.Children.Add(header);

            // Scrollable content
            var scroll = new ScrollView { VerticalOptions = LayoutOptions.FillAndExpand };
            var scrollContent = new StackLayout();

            walletcont = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };
            Wallet = new ActivatedWallet { Type = "Carousel" };
            AutomationProperties.SetIsInAccessibleTree(Wallet, true);
            walletcont.Children.Add(Wallet);
            scrollContent.Children.Add(walletcont);

            var contentArea = new StackLayout
            {
                BackgroundColor = ContentBackground,
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Start,
                Spacing = 0
            };

            ResultsView = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = ContentBackground,
                Padding = new Thickness(20),
                Spacing = 0
            };
            ResultsView.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowPage"));

            // Mobile passes section
            var passesHeader = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                Padding = new Thickness(10, 0, 10, 0)
            };

            var passesTitle = new LetterSpacingLabel
            {
                LetterSpacing = 0.125f,
                TabIndex = 302,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Text = Translate("MOBILEPASSES"),
                Style = (Style)Resource("myTransit")
            };
            AutomationProperties.SetIsInAccessibleTree(passesTitle, true);
            passesHeader.Children.Add(passesTitle);

            Button_RefreshPasses = new StackLayout
            {
                TabIndex = 302,
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.End
            };
            AutomationProperties.SetIsInAccessibleTree(Button_RefreshPasses, true);
            AutomationProperties.SetHelpText(Button_RefreshPasses, "tap to refresh active passes");

            UpdateTime = new Label
            {
                TabIndex = 302,
                FontSize = 10,
                Style = (Style)Resource("timeUpdated")
            };
            AutomationProperties.SetIsInAccessibleTree(UpdateTime, true);
            UpdateTime.SetBinding(Label.TextProperty, new Binding("TimeUpdated"));
            Button_RefreshPasses.Children.Add(UpdateTime);

            var refreshIcon = new Image
            {
                Source = "icon_refresh",
                HorizontalOptions = LayoutOptions.End,
                WidthRequest = 18,
                HeightRequest = 14
            };
            AutomationProperties.SetIsInAccessibleTree(refreshIcon, false);
            Button_RefreshPasses.Children.Add(refreshIcon);

            passesHeader.Children.Add(Button_RefreshPasses);
            ResultsView.Children.Add(passesHeader);

            var passesHint = new Label
            {
                TabIndex = 303,
                Margin = new Thickness(20),
                Text = Translate("BUYACTIVATE"),
                TextColor = Color.White
            };
            passesHint.Triggers.Add(EmptyListTrigger("PurchWalletHeight", "NOUNUSED"));
            ResultsView.Children.Add(passesHint);

            lstvwPurchasePasses = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                TabIndex = 304,
                HasUnevenRows = true,
                SelectionMode = ListViewSelectionMode.None,
                BackgroundColor = Color.Transparent,
                SeparatorVisibility = SeparatorVisibility.None,
                RefreshControlColor = Color.White,
                ItemTemplate = new DataTemplate(CreateEasyPassPurchasedCell)
            };
            AutomationProperties.SetIsInAccessibleTree(lstvwPurchasePasses, true);
            AutomationProperties.SetHelpText(lstvwPurchasePasses, "purchased mobile passes that have not been activated. tap one to activate it");
            lstvwPurchasePasses.SetBinding(VisualElement.HeightRequestProperty, new Binding("PurchWalletHeight"));
            lstvwPurchasePasses.SetBinding(ListView.ItemsSourceProperty, new Binding("PassesObserv"));
            lstvwPurchasePasses.SetBinding(ListView.IsRefreshingProperty, new Binding("IsBusy", BindingMode.OneWay));
            lstvwPurchasePasses.ItemTapped += ActivatePass;
            ResultsView.Children.Add(lstvwPurchasePasses);

            Button_BuyNewEasyPass = OutlineButton(340, "buy new mobile pass button", "BUYPASS", new Thickness(0, 10, 0, 40), true);
            ResultsView.Children.Add(Button_BuyNewEasyPass);

            // Fare cards section
            var cardsHeader = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0, 0, 0, 20)
            };

            var cardsTitle = new LetterSpacingLabel
            {
                TabIndex = 341,
                LetterSpacing = 0.125f,
                Text = Translate("EASYCARDS"),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Style = (Style)Resource("myTransit")
            };
            AutomationProperties.SetIsInAccessibleTree(cardsTitle, true);
            cardsHeader.Children.Add(cardsTitle);

            button_ManageEasyCards = new Label
            {
                TabIndex = 342,
                Text = Translate("MANAGECARDBTN"),
                Style = (Style)Resource("sectionLink")
            };
            AutomationProperties.SetIsInAccessibleTree(button_ManageEasyCards, true);
            AutomationProperties.SetHelpText(button_ManageEasyCards, "manage your easy cards button");
            var manageTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            manageTap.Tapped += ManageEasyCards;
            button_ManageEasyCards.GestureRecognizers.Add(manageTap);
            cardsHeader.Children.Add(button_ManageEasyCards);

            ResultsView.Children.Add(cardsHeader);

            var cardsHint = new Label
            {
                Margin = new Thickness(20),
                TabIndex = 343,
                Text = Translate("MANAGECARD"),
                TextColor = Color.White
            };
            AutomationProperties.SetIsInAccessibleTree(cardsHint, true);
            cardsHint.Triggers.Add(EmptyListTrigger("RegEasyCardWalletHeight", "NOEASYCARDS"));
            ResultsView.Children.Add(cardsHint);

            lstvwRegisteredEasyCards = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                TabIndex = 344,
                SelectionMode = ListViewSelectionMode.None,
                HasUnevenRows = true,
                BackgroundColor = Color.Transparent,
                SeparatorVisibility = SeparatorVisibility.None,
                ItemTemplate = CreateEasyCardTemplate()
            };
            AutomationProperties.SetIsInAccessibleTree(lstvwRegisteredEasyCards, true);
            AutomationProperties.SetHelpText(lstvwRegisteredEasyCards, "existing easy cards list");
            lstvwRegisteredEasyCards.SetBinding(VisualElement.HeightRequestProperty, new Binding("RegEasyCardWalletHeight"));
            lstvwRegisteredEasyCards.SetBinding(ListView.ItemsSourceProperty, new Binding("RegisteredEasyCards"));
            lstvwRegisteredEasyCards.ItemTapped += CardClicked;
            lstvwRegisteredEasyCards.SetBinding(ListView.IsRefreshingProperty, new Binding("IsBusy", BindingMode.OneWay));
            ResultsView.Children.Add(lstvwRegisteredEasyCards);

            Button_BuyNewEasyCard = OutlineButton(350, "button to buy a new easy card", "ORDEREASY", new Thickness(0, 0, 0, 30), false);
            ResultsView.Children.Add(Button_BuyNewEasyCard);

            contentArea.Children.Add(ResultsView);

            var adSlot = new AdSlot
            {
                SlotID = "00000000-0000-0000-0000-000000000000",
                TabIndex = 351,
                RequestedHeight = 250,
                RequestedWidth = 300
            };
            AutomationProperties.SetIsInAccessibleTree(adSlot, true);
            AutomationProperties.SetHelpText(adSlot, "advertising");
            contentArea.Children.Add(adSlot);

            scrollContent.Children.Add(contentArea);
            scroll.Content = scrollContent;
            root.Children.Add(scroll);

            Footer = new FooterMenu();
            root.Children.Add(Footer);

            Content = root;
        }

        /// <summary>
        /// Builds an outlined button frame with a translated caption and a right arrow; the caller
        /// wires the taps. The frame carries the tab index and help text, while the caption and
        /// arrow are hidden from accessibility so screen readers announce the frame. Passing false
        /// for contentInAccessibleTree hides the inner stack as well.
        /// </summary>
        private Frame OutlineButton(int tabIndex, string helpText, string textKey, Thickness margin, bool contentInAccessibleTree)
        {
            var frame = new Frame
            {
                TabIndex = tabIndex,
                Style = (Style)Resource("buttonOutline"),
                HeightRequest = 13,
                Margin = margin
            };
            AutomationProperties.SetIsInAccessibleTree(frame, true);
            AutomationProperties.SetHelpText(frame, helpText);

            var content = new StackLayout { Orientation = StackOrientation.Horizontal };
            if (!contentInAccessibleTree)
                AutomationProperties.SetIsInAccessibleTree(content, false);

            // On Android the caption is raised 3 units; other platforms keep the default margin.
            var caption = new LetterSpacingLabel
            {
                LetterSpacing = 0.185f,
                Text = Translate(textKey),
                TextColor = Color.White,
                FontFamily = (string)Resource("FuturaHeavy"),
                FontSize = 15,
                Margin = Device.RuntimePlatform == Device.Android ? new Thickness(0, -3, 0, 0) : default(Thickness)
            };
            AutomationProperties.SetIsInAccessibleTree(caption, false);
            content.Children.Add(caption);

            var arrow = new Image
            {
                Source = "arrow_right",
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            AutomationProperties.SetIsInAccessibleTree(arrow, false);
            content.Children.Add(arrow);

            frame.Content = content;
            return frame;
        }

        /// <summary>
        /// Creates a trigger for a hint label: when the bound list height matches "0", the label's
        /// text is replaced by the translated empty-list message; otherwise the label keeps its own
        /// text.
        /// </summary>
        private static MultiTrigger EmptyListTrigger(string heightPath, string textKey)
        {
            var trigger = new MultiTrigger(typeof(Label));
            trigger.Conditions.Add(new BindingCondition { Binding = new Binding(heightPath), Value = "0" });
            trigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = Translate(textKey) });
            return trigger;
        }

        /// <summary>
        /// Picks a size per platform; any other platform gets -1, which Xamarin.Forms treats as no
        /// requested size.
        /// </summary>
        private static double PlatformHeight(double iOS, double android)
        {
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    return iOS;
                case Device.Android:
                    return android;
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Resolves a translation key through TranslateExtension without a service provider, so
        /// static helpers can use it.
        /// </summary>
        private static string Translate(string key)
        {
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }

        /// <summary>
        /// Looks only in the application's resource dictionary and never in the page's, unlike
        /// FindStyle.
        /// </summary>
        private static object Resource(string key)
        {
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Builds one cell for the purchased-pass list: the pass image, its type, a not-active
        /// label and the remaining count, in a rounded frame with a trailing arrow. Img, Type and
        /// Count bind to the item, which ActivatePass reads as a PassGroup.
        /// </summary>
        private ViewCell CreateEasyPassPurchasedCell()
        {
            var passImage = new Xamarin.Forms.Image
            {
                WidthRequest = 101,
                HeightRequest = 63
            };
            AutomationProperties.SetIsInAccessibleTree(passImage, false);
            passImage.SetBinding(Xamarin.Forms.Image.SourceProperty, "Img");

            var typeLabel = new LetterSpacingLabel
            {
                LetterSpacing = 0.0625f,
                Style = FindStyle("sectionTitle")
            };
            AutomationProperties.SetIsInAccessibleTree(typeLabel, true);
            typeLabel.SetBinding(Xamarin.Forms.Label.TextProperty, "Type");

            var notActiveLabel = new Xamarin.Forms.Label
            {
                Text = Translate("NOTACTIVE"),
                Style = FindStyle("sectionText")
            };
            AutomationProperties.SetIsInAccessibleTree(notActiveLabel, false);

            var remainingLabel = new LetterSpacingLabel
            {
                LetterSpacing = 0.0625f,
                Text = Translate("REMAINING"),
                Style = FindStyle("sectionTitle")
            };
            AutomationProperties.SetIsInAccessibleTree(remainingLabel, true);

            var countLabel = new LetterSpacingLabel
            {
                Style = FindStyle("sectionTitle")
            };
            // Only the number is bound; the REMAINING label before it is fixed text.
            countLabel.SetBinding(Xamarin.Forms.Label.TextProperty, "Count");

            var remainingLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };
            remainingLayout.Children.Add(remainingLabel);
            remainingLayout.Children.Add(countLabel);

            var detailsLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(15, 0, 0, 0)
            };
            detailsLayout.Children.Add(typeLabel);
            detailsLayout.Children.Add(notActiveLabel);
            detailsLayout.Children.Add(remainingLayout);

            var arrowImage = new Xamarin.Forms.Image
            {
                Source = "arrow_right",
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 22
            };
            AutomationProperties.SetIsInAccessibleTree(arrowImage, false);

            var arrowLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            arrowLayout.Children.Add(arrowImage);

            var contentLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };
            contentLayout.Children.Add(passImage);
            contentLayout.Children.Add(detailsLayout);
            contentLayout.Children.Add(arrowLayout);

            var easypasspurchasedframe = new Xamarin.Forms.Frame
            {
                StyleId = "easypasspurchasedframe",
                CornerRadius = 5,
                Padding = new Thickness(15, 19, 22, 21),
                Margin = new Thickness(0, 0, 0, 10),
                BackgroundColor = Color.FromHex("#3A444C"),
                HasShadow = false,
                Content = contentLayout
            };

            return new ViewCell
            {
                View = easypasspurchasedframe
            };
        }

        private Style FindStyle(string key)
        {
            // Checks the page dictionary first, which InitializeComponent sets up with the image
            // converter, and then falls back to the application resources.
            if (Resources != null && Resources.TryGetValue(key, out object value))
            {
                return (Style)value;
            }

            return (Style)Application.Current.Resources[key];
        }

        /// <summary>
        /// Returns the template for registered fare-card items, binding nickname and serial number.
        /// Styles are set as dynamic resources, so the labels follow later changes to those
        /// resource entries.
        /// </summary>
        private DataTemplate CreateEasyCardTemplate()
        {
            return new DataTemplate(() =>
            {
                var cardImage = new Image
                {
                    Source = "easycard_s",
                    WidthRequest = 101,
                    HeightRequest = 63
                };
                AutomationProperties.SetIsInAccessibleTree(cardImage, false);

                var nickNameLabel = new LetterSpacingLabel { LetterSpacing = 0.0625f };
                AutomationProperties.SetIsInAccessibleTree(nickNameLabel, true);
                nickNameLabel.SetBinding(Label.TextProperty, "mediaNickName");
                nickNameLabel.SetDynamicResource(VisualElement.StyleProperty, "sectionTitle");

                var serialLabel = new Label();
                AutomationProperties.SetIsInAccessibleTree(serialLabel, true);
                serialLabel.SetBinding(Label.TextProperty, "mediaSerialNbr");
                serialLabel.SetDynamicResource(VisualElement.StyleProperty, "dirLoc");

                var textStack = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(15, 0, 0, 0)
                };
                textStack.Children.Add(nickNameLabel);
                textStack.Children.Add(serialLabel);

                var cardStack = new StackLayout { Orientation = StackOrientation.Horizontal };
                cardStack.Children.Add(cardImage);
                cardStack.Children.Add(textStack);

                var easyCardFrame = new Frame
                {
                    StyleId = "easycardframe",
                    CornerRadius = 5,
                    Padding = new Thickness(15, 19, 22, 21),
                    Margin = new Thickness(0, 0, 0, 10),
                    BackgroundColor = Color.FromHex("#3A444C"),
                    HasShadow = false,
                    Content = cardStack
                };

                var cell = new ViewCell { View = easyCardFrame };
                // Each cell gets its own name scope, so every cell can register its frame under
                // the same name easycardframe.
                var nameScope = new NameScope();
                NameScope.SetNameScope(cell, nameScope);
                ((INameScope)nameScope).RegisterName("easycardframe", easyCardFrame);

                return cell;
            });
        }
    }
}
