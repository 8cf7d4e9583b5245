/*
 * Application class that picks the first page, registers a branded label style and exposes
 * app-wide state as statics: the current media item, the media item cache, and the player and
 * generic service looked up through DependencyService on each access. On resume the start page is
 * a PlayPage inside a navigation bar in the brand colour; otherwise iOS gets a SplashPage and
 * Android a MainPage, and any other platform gets no MainPage. The cache is initialised only on
 * the first OnStart. SaveAppState writes the player's position into the current item and stores it
 * in the database.
 */
using System;
using System.CodeDom.Compiler;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;
using System.Threading.Tasks;
using SharedInterface.Portable;

namespace RadioApp.Forms.Portable
{
    public class RadioApp : Xamarin.Forms.Application
    {
        public AppInfo AppInfo { get; set; }
        /// <summary>
        /// Cleared on the first OnStart so later starts skip cache initialisation.
        /// </summary>
        bool InitialStart;

        public static bool StopUpdatePrompt { get; set; } 

		public RadioApp(AppInfo info, List<MasterPageItem> tabs, bool resume = false)
		{
            InitialStart = true;

            var assembly = typeof(AppResources).GetTypeInfo().Assembly;

            // Only writes each embedded resource name to debug output.
            foreach (var res in assembly.GetManifestResourceNames())
            {
                System.Diagnostics.Debug.WriteLine("found resource: " + res);
            }

            // Assigned before page and style setup, which read the brand colour through
            // CurrentAppInfo.
            AppInfo = info;

            // The cache is static, so each constructed app replaces the previous instance.
            MediaItemCache = new MediaItemCache();

            if (resume)
            {
                MainPage = new NavigationPage(new PlayPage()) {
                    BarBackgroundColor = RadioApp.CurrentAppInfo.BrandColor,
                    BarTextColor = Color.White
                };
            }
            else
            if (Device.RuntimePlatform == Device.iOS)
            {
                MainPage = new SplashPage(tabs);
            }
            else
            if (Device.RuntimePlatform == Device.Android)
            {
                MainPage = new MainPage(tabs);
            }

            SetAppResource();
        }

		protected override async void OnStart()
        {
            if (InitialStart)
            {
                InitialStart = false;

                // OnStart is async void, so base.OnStart runs only after Init completes, and an
                // exception from Init is not returned to the caller.
                await MediaItemCache.Init();
            }
            base.OnStart();
        }

        protected override void OnSleep()
        {
            base.OnSleep();
        }

        protected override void OnResume()
        {
            base.OnResume();
        }
            
		public static AppInfo CurrentAppInfo
        {
            // Casts Application.Current, so reading it throws when the current application is not
            // a RadioApp.
            get { return ((RadioApp)Application.Current).AppInfo; }
        }

        public static IMediaPlayer MediaPlayer
        {
            get
            {
                // Looked up on every access; no reference is cached here.
                return DependencyService.Get<IMediaPlayer>();
            }
        }

        /// <summary>
        /// Shared current item; MediaPlayerView.Init sets it and its views read it.
        /// </summary>
        public static MediaItem CurrentMedia {
            get;set;
        }
        
        #region local cache of medias

        public static IGenericService GenericService
        {
            get
            {
                return DependencyService.Get<IGenericService>();
            }
        }

        public static MediaItemCache MediaItemCache { get; set; }

        public static async Task SaveAppState()
        {
            try
            {
                // Saves only with a cache, a current item and a prepared player, and a position of
                // 0 leaves the stored progress unchanged.
                if (MediaItemCache != null && CurrentMedia != null)
                {
                    if (MediaPlayer.IsPrepared)
                    {
                        if (MediaPlayer.Position != 0)
                        {
                            CurrentMedia.CurrentProgress = MediaPlayer.Position;
                            System.Diagnostics.Debug.WriteLine("Saved playable item progress " + CurrentMedia.Title + " value: " + CurrentMedia.CurrentProgress);

                            await DBOperation.UpsertMediaItemsDB(null, new MediaItem[] { CurrentMedia });
                        }
                    }
                }
            }
            catch (Exception ex) {
                // Exceptions are reported and not rethrown, so callers always see the save
                // complete.
                GenericService.ReportException(ex, false);
            }
        }
        #endregion

        public void SetAppResource() {
            var labelStyle = new Style(typeof(Label)) {
                Setters = {
                    new Setter {
                        Property = Label.TextColorProperty,
                        Value = CurrentAppInfo.BrandColor,
                    }
                }
            };

            // Replaces the whole dictionary, dropping any earlier resources before adding the
            // brandedText label style.
            this.Resources = new ResourceDictionary(); 
            this.Resources.Add("brandedText", labelStyle);
        }
    }
}
