/*
 * Redeem request for one product; TestOnly is a short flag, not a bool.
 */
namespace Obvatra.WebApiIntefacesApp.V2.Req
{
	public class ReqShopVoucherRedeem : NRequest
	{
		public long ProductID { get; set; }
		public short TestOnly { get; set; }
	}
}
