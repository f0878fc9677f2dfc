/*
 * Builds a horizontal tab bar from a list of menu entries, with one equal-width grid column per
 * entry holding a tappable icon-and-label stack in row 0 and an indicator bar in row 1. Tapping a
 * stack shows only that column's indicator and broadcasts the tab's index through MessagingCenter.
 * The buttons and boxes lists are filled in the same order, so one index picks both a button and
 * its indicator.
 */
using System;
using System.Collections.Generic;
using DallaTo.Converters;
using DallaTo.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MenuModel = DallaTo.Models.MenuModel;

namespace DallaTo.CustomComponents
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FilterMenu : ContentView
    {
        private List<StackLayout> buttons;
        private List<BoxView> boxes;

        public FilterMenu(List<MenuModel> menus)
        {
            InitializeComponent();
            buttons = new List<StackLayout>();
            boxes = new List<BoxView>();
            HexToColor hexToColor = new HexToColor();

            // All columns are added before any child, so each later Children.Add call finds its
            // column index already present.
            foreach (MenuModel menu in menus)
            {
                var buttonWidth = new ColumnDefinition
                {
                    Width = new GridLength(1, GridUnitType.Star)
                };

                MenuGrid.ColumnDefinitions.Add(buttonWidth);
            }

            // Starts at -1 so the increment at the top of the loop gives column 0 for the first
            // entry.
            int currentIndex = -1;
            foreach (MenuModel menu in menus)
                {
                    currentIndex++;
                    StackLayout stack = new StackLayout();

                    stack.Children.Add(new Image {Source = menu.IconName, WidthRequest = 19, HeightRequest = 26, VerticalOptions = LayoutOptions.EndAndExpand});
                    stack.Children.Add(new LetterSpacingLabel()
                    {
                        LetterSpacing = 0.25f, Text = menu.MenuText, VerticalOptions = LayoutOptions.EndAndExpand,
                        Style = (Style) Application.Current.Resources["metrobusCopy"],
                        Margin = new Thickness(0,0,0,10)
                    });
                    StackLayout stack1 = stack;
                    stack1.TabIndex = currentIndex + 3;
                    // The tap command hands this exact stack to showtab, which finds its position
                    // by reference in buttons.
                    stack1.GestureRecognizers.Add(new TapGestureRecognizer
                    {
                        Command = new Command(() => { showtab(stack1); })
                    });


                    AutomationProperties.SetIsInAccessibleTree(stack, true);
                    stack.AutomationId = menu.MenuText;

                    buttons.Add(stack);

                    MenuGrid.Children.Add(stack, currentIndex, 0);
                    var box = new BoxView();
                    box.Color = Color.FromHex("#FF1077BB");

                    // Only the first entry's indicator starts visible, so that tab looks selected
                    // before any tap.
                    box.IsVisible = currentIndex == 0;
                    boxes.Add(box);
                    MenuGrid.Children.Add(box, currentIndex, 1);
                }



        }


        private void showtab(StackLayout s)
        {
            var index = buttons.IndexOf(s);
            // IndexOf gives -1 for a stack not in buttons, and then nothing changes and no message
            // is sent.
            if (index > -1)
            {
                foreach (var box in boxes)
                {
                    box.IsVisible = false;
                }
                boxes[index].IsVisible = true;
              
                // Subscribers get the zero-based position, so tapping the third entry sends 2.
                MessagingCenter.Send<App, int>(Application.Current as App, "Tab activated", index);
            }
        }
    }
}
