/*
 * Exposes the product's web addresses as named properties, each resolved through Product.GetURI
 * with its own numeric identifier.
 */
namespace MelsaRa.DiskStat.WinApp
{
	public static class ProductURI
	{
		/// <summary>
		/// Expression-bodied, so every read calls GetURI again instead of returning a cached value.
		/// </summary>
		public static string CheckForUpdatedVersionURI => Shared.Lib.Base.Config.Product.GetURI(91531);
		public static string ProductPageURI => Shared.Lib.Base.Config.Product.GetURI(91532);
		public static string ChangeLogURI => Shared.Lib.Base.Config.Product.GetURI(91533);
		public static string ProductEULAURI => Shared.Lib.Base.Config.Product.GetURI(91534);
		public static string UpdateURI => Shared.Lib.Base.Config.Product.GetURI(91535);
		public static string OnlineHelpURI => Shared.Lib.Base.Config.Product.GetURI(91536);
		public static string BuyNowURI => Shared.Lib.Base.Config.Product.GetURI(91537);
		public static string HomeURI => Shared.Lib.Base.Config.Product.GetURI(91538);
	} // class 
} // ns
