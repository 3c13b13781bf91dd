/*
 * Builds the home screen as a three-slot vertical stack: a 60-high header row, a news carousel and
 * a home grid, all driven by resources read from App.Sync.Storage. UpdateData creates each part
 * lazily on its first call. After that it only swaps the header to match the login state, and
 * replaces the news binding or the grid when the stored LastUpdate changes. Header taps send
 * "LinkTo" messages with a default or overridden target. The points header runs a counting
 * animation that reports each value through "PointsUpdate" messages, and it also starts when any
 * page sends "DoPointsAnimation".
 */
using System;
using System.Threading.Tasks;
using SolneVo.Controls;
using SolneVo.Helpers;
using SolneVo.ViewModels;
using Obvatra.WebApiIntefacesApp.V2;
using Obvatra.WebApiIntefacesApp.V2.Res;
using Xamarin.Forms;

namespace SolneVo.Pages
{
    public class HomePage : ContentPage
    {   
        /// <summary>
        /// Header for a logged-in customer; UpdateData creates it whether or not anyone is logged
        /// in, because its labels must exist before the name or points are set.
        /// </summary>
        private Grid firstlineLoggedIn;
        private Label firstlineLoggedInName;
        private Label firstlineLoggedInPoints;

        /// <summary>
        /// Header with login and register buttons, kept alive so it can be swapped back into slot 0
        /// without rebuilding.
        /// </summary>
        private Grid firstlineLoggedOut;

        private ContentView newsView = null;
        /// <summary>
        /// Its lastUpdate is compared with the stored home LastUpdate to decide whether slot 2 must
        /// be rebuilt.
        /// </summary>
        private HomeGridView homeGridView = null;

        /// <summary>
        /// Set and cleared by PointCounterAnimation around each run; it is read on the calling
        /// thread and written on a background task.
        /// </summary>
        bool PointCounterAnimationIsRunning = false;

        private RelativeLayout relativeLayout;
        public CarouselLayout pagesCarousel;

        public HomePage()
        {
            // Any Page sender that publishes "DoPointsAnimation" triggers the counter, subject to
            // the guards inside PointCounterAnimation.
            MessagingCenter.Subscribe<Page>(
                this,
                "DoPointsAnimation",
                (sender) =>
                {
                    PointCounterAnimation();
                });
        }

        /// <summary>
        /// Can be called repeatedly: the first call builds everything and later calls only update
        /// what changed. The header grids are built before Content because Content's initial
        /// children reference them.
        /// </summary>
        public void UpdateData()
        {
            // update first line
            if (firstlineLoggedIn == null)
            {
                this.firstlineLoggedIn = GetFirstLineLoggedIn();
            }

            if (firstlineLoggedOut == null)
            {
                this.firstlineLoggedOut = GetFirstLineLoggedOut();
            }
            

            // A customer counts as logged in only with a non-null record and a CustomerID above
            // zero; the same test, inverted, picks the header below.
            if (App.Sync.loggedInCustomer != null && App.Sync.loggedInCustomer.CustomerID > 0)
            {
                firstlineLoggedInName.Text = App.Sync.loggedInCustomer.Firstname;
                
                // Animates the points label from its current text to the customer's Points.
                PointCounterAnimation();
            }


            // update news
            if (newsView == null)
            {
                newsView = GetNewsView();
            }

            // Rebinds only when there is no view model yet or the stored news LastUpdate differs
            // from the one the current view model was built with; e.g. an unchanged LastUpdate
            // keeps the carousel and its selected page as they are.
            if (newsView.BindingContext == null || App.Sync.Storage.Get<ResNews>("news").LastUpdate != ((NewsViewModel)newsView.BindingContext).lastUpdate)
            {
                // The carousel and dots inside newsView bind to Pages and CurrentPage of this view
                // model through the inherited binding context.
                newsView.BindingContext = new NewsViewModel(App.Sync.Storage.Get<ResNews>("news").News, App.Sync.Storage.Get<ResNews>("news").LastUpdate.Value);
            }
            
 
            if (Content == null)
            {
                // Built only once. Slot 0 starts with the logged-out header, slot 1 is the news
                // view and slot 2 is an empty placeholder. The home grid check below replaces the
                // placeholder on the first call, since homeGridView is still null then.
                Content = new StackLayout
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Padding = 0,
                    Spacing = 0,
                    Children = {
                        firstlineLoggedOut,
                        newsView,
                        new ContentView()
                    }
                };
            }

            var layout = (StackLayout)Content;
            if (null == App.Sync.loggedInCustomer || App.Sync.loggedInCustomer.CustomerID <= 0)
            {                
                // Reference comparison; the header is removed and reinserted only when the wrong
                // one is shown, so repeated calls leave the layout untouched.
                if (!(layout.Children[0] == firstlineLoggedOut))
                {   
                    layout.Children.RemoveAt(0);
                    layout.Children.Insert(0, firstlineLoggedOut);
                }                   
            }
            else
            {                
                if (!(layout.Children[0] == firstlineLoggedIn))
                {                    
                    layout.Children.RemoveAt(0);                    
                    layout.Children.Insert(0, firstlineLoggedIn);
                }                
            }

            // On later calls a matching lastUpdate keeps the existing grid; a new LastUpdate
            // builds a fresh HomeGridView that replaces whatever is at index 2, which is the
            // placeholder the first time.
            if (homeGridView == null || homeGridView.lastUpdate != App.Sync.Storage.Get<ResHome>("home").LastUpdate)
            {
                homeGridView = new HomeGridView(App.Sync.Storage.Get<ResHome>("home").LastUpdate.Value);
                layout.Children.RemoveAt(2);
                layout.Children.Insert(2, homeGridView);        
            }

            BackgroundImage = "background.jpg";
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
                      
        }

        private Grid GetFirstLineLoggedIn()
        {   
            // Stored in fields so UpdateData can set the first name and PointCounterAnimation can
            // read and write the count.
            firstlineLoggedInName = new Label {
                Text = "###",
                TextColor = App.Sync.Storage.Get<ResHome>("home").ColorText.Str2Color(),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontFamily = App.appConfig.FontFamilyA
            };

            // Starts at "0" because PointCounterAnimation parses this text as its starting value,
            // so the first run counts up from zero.
            firstlineLoggedInPoints = new Label
            {
                Text = "0",
                FontSize = 18,
                FontAttributes = FontAttributes.Bold,
                TextColor = App.Sync.Storage.Get<ResHome>("home").ColorText.Str2Color(),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontFamily = App.appConfig.FontFamilyA
            };

            // Two equal star columns split the 60-unit row between the voucher and points buttons.
            var grid = new Grid
            {
                HeightRequest = 60,
                RowDefinitions = {
                    new RowDefinition { Height = 60},
                },
                ColumnDefinitions = {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                },

                BackgroundColor = App.Sync.Storage.Get<ResHome>("home").ColorBackground2.Str2Color()

            };

            var btnVoucher = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(20, 0, 0, 0),
                Children = {
                    App.Sync.Storage.Get<ResHome>("home").ImageShop.Base64Image(),
                    firstlineLoggedInName
                }
            };


            // The caption reads Texts["HomePoints"] with the dictionary indexer, so a missing key
            // throws KeyNotFoundException here instead of showing a fallback.
            var btnPoints = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(0, 0, 0, 0),
                Children = {
                    App.Sync.Storage.Get<ResHome>("home").ImagePoints.Base64Image(),
                    firstlineLoggedInPoints,
                    new Label { Text = App.Sync.Storage.Get<ResStaticTextAndStyles>("statictextandstyles").Texts["HomePoints"], TextColor = App.Sync.Storage.Get<ResHome>("home").ColorText.Str2Color(), HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center, FontFamily = App.appConfig.FontFamilyA }
                }
            };

            var tapGestureRecognizerA = new TapGestureRecognizer();
            btnVoucher.GestureRecognizers.Add(tapGestureRecognizerA);
            // Each tap shrinks the button to 70% over 50 ms and back over 100 ms. It then
            // publishes "LinkTo" with "voucher.app" unless the stored OverwriteLinkVoucher is
            // non-blank; e.g. an override of only spaces still sends "voucher.app".
            tapGestureRecognizerA.Tapped += async (s, e) =>
            {
                await btnVoucher.ScaleTo(0.7, 50);
                await btnVoucher.ScaleTo(1, 100);
                
                string targetLink = "voucher.app";
                if (!string.IsNullOrWhiteSpace(App.Sync.Storage.Get<ResHome>("home").OverwriteLinkVoucher))
                {
                    targetLink = App.Sync.Storage.Get<ResHome>("home").OverwriteLinkVoucher;
                }
                MessagingCenter.Send<Page, string>(this, "LinkTo", targetLink);
            };

            var tapGestureRecognizerB = new TapGestureRecognizer();
            btnPoints.GestureRecognizers.Add(tapGestureRecognizerB);
            // Same pattern with "points.app" and OverwriteLinkPoints.
            tapGestureRecognizerB.Tapped += async (s, e) =>
            {
                await btnPoints.ScaleTo(0.7, 50);
                await btnPoints.ScaleTo(1, 100);

                string targetLink = "points.app";
                if (!string.IsNullOrWhiteSpace(App.Sync.Storage.Get<ResHome>("home").OverwriteLinkPoints))
                {
                    targetLink = App.Sync.Storage.Get<ResHome>("home").OverwriteLinkPoints;
                }
                MessagingCenter.Send<Page, string>(this, "LinkTo", targetLink);
            };


            grid.Children.Add(btnVoucher, 0, 0);
            grid.Children.Add(btnPoints, 1, 0);

            return grid;
        }


        private Grid GetFirstLineLoggedOut()
        {
            // Same layout as the logged-in header, so the two can replace each other in slot 0
            // without the page changing height.
            var grid = new Grid
            {
                HeightRequest = 60,
                RowDefinitions = {
                    new RowDefinition { Height = 60},
                },
                ColumnDefinitions = {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                },

                BackgroundColor = App.Sync.Storage.Get<ResHome>("home").ColorBackground2.Str2Color()

            };

            var btnLogin = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(20, 0, 0, 0),
                Children = {
                    App.Sync.Storage.Get<ResHome>("home").ImageLogin.Base64Image(),
                    new Label { Text = App.Sync.Storage.Get<ResStaticTextAndStyles>("statictextandstyles").Texts["HomeLogin"], TextColor = App.Sync.Storage.Get<ResHome>("home").ColorText.Str2Color(), HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center, FontFamily = App.appConfig.FontFamilyA }
                }
            };  

            var btnRegister = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(0,0,0,0),
                Children = {
                    App.Sync.Storage.Get<ResHome>("home").ImageRegister.Base64Image(),
                    new Label { Text = App.Sync.Storage.Get<ResStaticTextAndStyles>("statictextandstyles").Texts["HomeRegister"], TextColor = App.Sync.Storage.Get<ResHome>("home").ColorText.Str2Color(), HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center, FontFamily = App.appConfig.FontFamilyA }
                }
            };

            var tapGestureRecognizerA = new TapGestureRecognizer();
            btnLogin.GestureRecognizers.Add(tapGestureRecognizerA);
            // Defaults to "login.app"; a non-blank OverwriteLinkLogin replaces it before the
            // "LinkTo" message is sent.
            tapGestureRecognizerA.Tapped += async (s, e) =>
            {
                await btnLogin.ScaleTo(0.7, 50);
                await btnLogin.ScaleTo(1, 100);
                
                string targetLink = "login.app";
                if(!string.IsNullOrWhiteSpace(App.Sync.Storage.Get<ResHome>("home").OverwriteLinkLogin))
                {
                    targetLink = App.Sync.Storage.Get<ResHome>("home").OverwriteLinkLogin;
                }
                MessagingCenter.Send<Page, string>(this, "LinkTo", targetLink);
            };

            var tapGestureRecognizerB = new TapGestureRecognizer();
            btnRegister.GestureRecognizers.Add(tapGestureRecognizerB);
            // Same for registration: "register.app" unless OverwriteLinkRegister is non-blank.
            tapGestureRecognizerB.Tapped += async (s, e) =>
            {
                await btnRegister.ScaleTo(0.7, 50);
                await btnRegister.ScaleTo(1, 100);

                string targetLink = "register.app";
                if (!string.IsNullOrWhiteSpace(App.Sync.Storage.Get<ResHome>("home").OverwriteLinkRegister))
                {
                    targetLink = App.Sync.Storage.Get<ResHome>("home").OverwriteLinkRegister;
                }
                MessagingCenter.Send<Page, string>(this, "LinkTo", targetLink);
            };


            grid.Children.Add(btnLogin, 0, 0);
            grid.Children.Add(btnRegister, 1, 0);

            return grid;
        }


        void PointCounterAnimation()
        {
            // Only one run at a time, and only once the header exists and the customer has points.
            // A call during a run is ignored, but the last step reads Points again, so the label
            // still ends on the latest value.
            if (PointCounterAnimationIsRunning == false && firstlineLoggedInPoints != null && App.Sync.loggedInCustomer.Points.HasValue)
            {
                PointCounterAnimationIsRunning = true;

                // Runs off the UI thread so the 50 ms delays don't block it; label updates are
                // posted back with BeginInvokeOnMainThread.
                Task.Run(async () =>
                {
                    const int steps = 20;
                    const int timePerStep = 50; // ms
                
                    long currPoints = long.Parse(firstlineLoggedInPoints.Text);
                    // Integer division spreads the gap over 20 steps; e.g. from "0" to 1050
                    // points, pointsPerStep is 52, the loop shows 52, 104, … 1040, and the final
                    // step sets 1050. A gap under 20 gives a step of 0, so the label stays put
                    // until the final step.
                    long pointsPerStep = Math.Abs((long)App.Sync.loggedInCustomer.Points - currPoints) / steps;
                    long showCurrPoints = currPoints;
                    
                    for (var i = 0; i < steps; i++)
                    {
                        // currPoints never changes inside the loop, so the direction is fixed for
                        // the whole run; equal values add nothing.
                        if (currPoints < App.Sync.loggedInCustomer.Points)
                        {
                            showCurrPoints += pointsPerStep;
                        }
                        else if (currPoints > App.Sync.loggedInCustomer.Points)
                        {
                            showCurrPoints -= pointsPerStep;
                        }

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            firstlineLoggedInPoints.Text = showCurrPoints.ToString();
                        });
                        // Each intermediate value goes out as a long "PointsUpdate" message for
                        // any subscriber to mirror the count.
                        MessagingCenter.Send<Page, long>(this, "PointsUpdate", showCurrPoints);

                        await Task.Delay(timePerStep);

                    } // for

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        firstlineLoggedInPoints.Text = App.Sync.loggedInCustomer.Points.ToString();
                    });
                    MessagingCenter.Send<Page, long>(this, "PointsUpdate", (long)App.Sync.loggedInCustomer.Points);

                    // Cleared only after the final value is posted, so calls during the roughly
                    // one-second run (20 × 50 ms) are ignored.
                    PointCounterAnimationIsRunning = false;
                });

            }
        }

        private ContentView GetNewsView()
        {
            // Kept in a field; the carousel fills it and the dots are overlaid on top.
            relativeLayout = new RelativeLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // create the carousel
            pagesCarousel = CreatePagesCarousel();
            relativeLayout.Children.Add(pagesCarousel,
                Constraint.RelativeToParent((parent) => { return parent.X; }),
                Constraint.RelativeToParent((parent) => { return parent.Y; }),
                Constraint.RelativeToParent((parent) => { return parent.Width; }),
                Constraint.RelativeToParent((parent) => { return parent.Height; })
                );

            // add the dots view
            var pagerIndicatorContainer = CreatePagerIndicatorContainer();
            // The dots strip is full width and 18 high at y = 18; the sibling callback ignores the
            // carousel and always returns 18.
            relativeLayout.Children.Add(pagerIndicatorContainer,
                Constraint.Constant(0),
                Constraint.RelativeToView(pagesCarousel, (parent, sibling) => { return 18; }),
                Constraint.RelativeToParent((parent) => { return parent.Width; }),
                Constraint.Constant(18)
                );

            // Height scales with App.ScaleMultiplier, e.g. 220 units at a multiplier of 1;
            // LayoutOptions.Start keeps it from stretching vertically.
            return new ContentView { HeightRequest = 220 * App.ScaleMultiplier, VerticalOptions = LayoutOptions.Start, BackgroundColor = Color.Black, Content = relativeLayout };
        }

        CarouselLayout CreatePagesCarousel()
        {
            var itemsView = new CarouselLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                IndicatorStyle = CarouselLayout.IndicatorStyleEnum.None,
                ItemTemplate = new DataTemplate(typeof(NewsEntryView))
            };
            itemsView.SetBinding(CarouselLayout.ItemsSourceProperty, "Pages");
            // TwoWay, so swiping writes the shown item back to CurrentPage, which the dots below
            // read.
            itemsView.SetBinding(CarouselLayout.SelectedItemProperty, "CurrentPage", BindingMode.TwoWay);
            return itemsView;
        }

        View CreatePagerIndicatorContainer()
        {
            var container = new StackLayout();
            container.Children.Add(CreatePagerIndicators());
            return container;
        }

        View CreatePagerIndicators()
        {
            // Binds to the same Pages and CurrentPage as the carousel, so the highlighted dot
            // follows the selected news entry.
            var indicators = new PagerIndicatorDots
            {
                DotSize = 5,
                DotColor = Color.Black
            };
            indicators.SetBinding(PagerIndicatorDots.ItemsSourceProperty, "Pages");
            indicators.SetBinding(PagerIndicatorDots.SelectedItemProperty, "CurrentPage");

            return indicators;
        }
    }
}
