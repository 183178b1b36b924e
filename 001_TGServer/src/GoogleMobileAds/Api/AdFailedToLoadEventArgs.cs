/*
 * Event data whose Message carries the text of a failed advert load.
 */
using System;
namespace GoogleMobileAds.Api {
	public class AdFailedToLoadEventArgs:EventArgs {
		public string Message { get; set; }
	}
}
