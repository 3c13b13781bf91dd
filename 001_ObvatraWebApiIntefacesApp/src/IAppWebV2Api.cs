/*
 * Declares the second-version service contract, where reads take a plain NRequest and most
 * state-changing calls take a dedicated request subclass. ReqCheckin and ReqQRCode resolve to the
 * V2.Req classes, because the first-version Requests namespace is not imported here.
 */
using Obvatra.WebApiIntefacesApp.V2.Req;
using Obvatra.WebApiIntefacesApp.V2.Res;
using Obvatra.WebApiIntefacesApp.V2;

namespace Obvatra.WebApiIntefacesApp
{
	public interface IAppWebV2Api
	{
		/// <summary>
		/// Customer-scoped reads; none of them takes an NRequest subclass, so they have no per-call
		/// fields of their own.
		/// </summary>
		ResCheck4Updates Check4Updates(NRequest req);
		ResCustomerLastpoints FetchCustomerLastpoints(NRequest req);
		ResCustomerProfile FetchCustomerProfile(NRequest req);
		ResCustomerQuestionnaires FetchCustomerQuestionnaires(NRequest req);
		ResCustomerStates FetchCustomerStates(NRequest req);
		ResCustomerVouchers FetchCustomerVouchers(NRequest req);

		/// <summary>
		/// Content reads; GetHtmlPage is the only one here with its own request type, which it uses
		/// to pass a page key.
		/// </summary>
		ResBeacons GetBeacons(NRequest req);
		ResBeaconActions GetBeaconActions(NRequest req);
		ResMenu GetMenu(NRequest req);
		ResHome GetHome(NRequest req);
		ResNews GetNews(NRequest req);
		ResStaticTextAndStyles GetStaticTextAndStyles(NRequest req);
		ResHtmlpage GetHtmlPage(ReqHtmlpage req);
		ResShop GetShopProducts(NRequest req);
		NResponse GetNativePage(NRequest req);
		NResponse GetQuestionnaire(NRequest req);

		/// <summary>
		/// DoCheckin and DoBeaconsTransmit return a bare NResponse, while the rest return a
		/// ResAction that can carry a redirect and a message.
		/// </summary>
		NResponse DoCheckin(ReqCheckin req);
		NResponse DoBeaconsTransmit(ReqBeaconsTransmit req);
		ResAction DoQRCodeScan(ReqQRCode req);
		ResAction DoLogin(ReqLogin req);
		ResAction DoRegister(ReqRegister req);
		ResAction DoLostPass(ReqLostPass req);
		ResAction DoResendEmail(ReqResendEmail req);
		ResAction DoNewsletterUpdate(ReqNewsletterUpdate req);
		ResAction DoPushUpdate(ReqPushUpdate req);
		ResAction DoRecommendApp(ReqRecommendApp req);
		ResAction DoProfileUpdate(ReqProfileUpdate req);
		ResAction DoShopVoucherRedeem(ReqShopVoucherRedeem req);
		ResAction DoShopVoucherValidate(ReqShopVoucherValidate req);
	}
}
