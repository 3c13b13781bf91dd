/*
 * Validate request that carries only a long coreRedeemCustomerID.
 */
namespace Obvatra.WebApiIntefacesApp.V2.Req
{
	public class ReqShopVoucherValidate : NRequest
	{
		public long coreRedeemCustomerID { get; set; }
	}
}
