using UnityEngine;

namespace GoogleMobileAds.Api
{
	/// <summary>
	/// Gender options for ad targeting.
	/// </summary>
	public enum Gender
	{
		/// <summary>
		/// Gender is unknown.
		/// </summary>
		Unknown,

		/// <summary>
		/// Gender is male.
		/// </summary>
		Male,

		/// <summary>
		/// Gender is female.
		/// </summary>
		Female,
	}
}
