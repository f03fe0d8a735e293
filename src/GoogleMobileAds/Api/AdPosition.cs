using UnityEngine;

namespace GoogleMobileAds.Api
{
	/// <summary>
	/// Where to place a banner ad.
	/// </summary>
	public enum AdPosition {

		/// <summary>
		/// No explicit values, so Top is 0 and Bottom is 1.
		/// </summary>
		Top,
		Bottom,
	}
}
