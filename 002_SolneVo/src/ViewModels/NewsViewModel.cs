/*
 * Builds news entry view models from NewsEntry data, each keeping the teaser title, the link and
 * the image source taken from FeUtils.Base64Image. It also tracks the current entry, starting at
 * the first one.
 */
using SolneVo.Helpers;
using Obvatra.WebApiIntefacesApp.V2.Res;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using static Obvatra.WebApiIntefacesApp.V2.Res.ResNews;

namespace SolneVo.ViewModels
{
    public class NewsViewModel : BaseViewModel
    {
        public DateTime lastUpdate;

        public NewsViewModel(List<NewsEntry> entries, DateTime lastUpdate)
        {
            this.lastUpdate = lastUpdate;
            // Assigning the empty list here sets CurrentPage to null through the setter, so
            // CurrentPage is set again after the entries are added.
            Pages = new List<NewsEntryViewModel>();

            foreach (NewsEntry item in entries)
            {
                NewsEntryViewModel nevm = new NewsEntryViewModel();
                nevm.TeaserTitle = item.TeaserTitle;
                nevm.Link = item.Link;
                nevm.XImage = FeUtils.Base64Image(item.ImageTeaser).Source;
                Pages.Add(nevm);
            }

            CurrentPage = Pages.FirstOrDefault();
        }

        private List<NewsEntryViewModel> _pages;
        public List<NewsEntryViewModel> Pages
        {
            get { return _pages; }
            set
            {
                // Replacing the list resets CurrentPage to its first entry, or to null when the
                // list is empty. Adding items to the existing list raises no change.
                SetObservableProperty(ref _pages, value);
                CurrentPage = Pages.FirstOrDefault();
            }
        }

        private NewsEntryViewModel _currentPage;
        public NewsEntryViewModel CurrentPage
        {
            get { return _currentPage; }
            set { SetObservableProperty(ref _currentPage, value); }
        }
    }

    public class NewsEntryViewModel : BaseViewModel
    {

        public NewsEntryViewModel()
        {
        }

        public String TeaserTitle { get; set; }

        public String Link { get; set; }

        public ImageSource XImage { get; set; }
    }
}
