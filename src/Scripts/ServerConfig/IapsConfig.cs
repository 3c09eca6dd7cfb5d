using System.Linq;
using System.Xml.Linq;
using Assets.Scripts.IAP;

namespace Assets.ServerConfig
{
	/// <summary>
	/// The server's configuration of in-app purchases: whether the shop is open, and the coin packs' promotions.
	/// </summary>
	public class IapsConfig
	{
		#region Singleton

		private static IapsConfig _instance;

		public static IapsConfig Instance
		{
			get { return _instance ?? (_instance = new IapsConfig()); }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Reads the iaps element: enabled="1", and a promotion element for each promoted product.
		/// </summary>
		/// <param name="iaps">The iaps element.</param>
		public void Load(XElement iaps)
		{
			if (iaps == null)
			{
				return;
			}

			IapsEnabled = iaps.AttributeSafeInt("enabled") == 1;
			Coins1000 = GetPromotion(iaps, "coins1000");
			Coins3000 = GetPromotion(iaps, "coins3000");
			Coins7000 = GetPromotion(iaps, "coins7000");
			Coins15000 = GetPromotion(iaps, "coins15000");
			Coins50000 = GetPromotion(iaps, "coins50000");
		}

		#endregion

		#region Private Methods

		private IapPromotionItem GetPromotion(XElement iaps, string product)
		{
			XElement promotion = iaps.Elements("promotion").FirstOrDefault(p => p.AttributeSafeStr("product") == product);
			if (promotion == null)
			{
				return null;
			}

			return new IapPromotionItem
			{
				PercentMore = promotion.AttributeSafeInt("percentMore") ?? 0,
				AmountMore = promotion.AttributeSafeInt("amountMore") ?? 0,
				Amount = promotion.AttributeSafeInt("amount") ?? 0
			};
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets or sets whether the shop is open.
		/// </summary>
		public bool IapsEnabled { get; set; }

		public IapPromotionItem Coins1000 { get; set; }
		public IapPromotionItem Coins3000 { get; set; }
		public IapPromotionItem Coins7000 { get; set; }
		public IapPromotionItem Coins15000 { get; set; }
		public IapPromotionItem Coins50000 { get; set; }

		#endregion
	}
}
