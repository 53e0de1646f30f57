// Stand-in for the cross-promotion service (banners for the studio's other games): no server, a
// fixed list of creatives shown in turn in the CrossPromoBanner of the CanvasCrossPromo resource.
using UnityEngine;
using UnityEngine.UI;

namespace BrataRen.Framework.Services.CrossPromo
{
	public class CrossPromoService
	{
		private static readonly string[] creatives = { "Hexa Blocks", "Word Tower", "Color Sort" };
		private int next;

		// The creatives are local here: nothing to sync.
		public void SyncLocalAndRemoteCreatives() { }

		// Shows the banner with the next creative: each call changes it.
		public void ShowBannerCrossPromo()
		{
			GameObject banner = Banner();
			banner.SetActive(true);
			banner.GetComponent<Text>().text = "Play " + creatives[next++ % creatives.Length];
		}

		public void HideBannerCrossPromo() { Banner().SetActive(false); }

		private static GameObject Banner() { return GameObject.Find("CanvasCrossPromo").transform.Find("CrossPromoBanner").gameObject; }
	}
}
