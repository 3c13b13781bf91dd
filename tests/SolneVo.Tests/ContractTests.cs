/*
 * Checks the app's request and response contract types without a device or server. Assigning
 * Errors drives RetCode, and errors and RetCode survive a Newtonsoft.Json round trip. ToString
 * formats the error list in a fixed way, and SetBaseData copies the shared request fields onto a
 * derived request.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Obvatra.WebApiIntefacesApp;
using Obvatra.WebApiIntefacesApp.V2;
using Obvatra.WebApiIntefacesApp.Responses;
using Xunit;

namespace SolneVo.Tests
{
    public class ContractTests
    {
        [Fact]
        public void ErrorsSetRetCodeAndSurviveTheRoundTrip()
        {
            // RetCode follows Errors: null gives 0, and any non-null dictionary gives 1, even an
            // empty one.
            var res = new OAResponse();
            res.Errors = null;
            Assert.Equal(0, res.RetCode);
            res.Errors = new Dictionary<string, string>();
            Assert.Equal(1, res.RetCode);

            var qr = new ResQRCode { Errors = new Dictionary<string, string> { { "code", "Unbekannt" } } };
            // Serialises and deserialises a ResQRCode, so the RetCode of 1 and the error text must
            // both come back from JSON.
            var back = JsonConvert.DeserializeObject<ResQRCode>(JsonConvert.SerializeObject(qr));
            Assert.Equal(1, back.RetCode);
            Assert.Equal("Unbekannt", back.Errors["code"]);
        }

        [Fact]
        public void ToStringListsErrors()
        {
            var res = new OAResponse { Errors = new Dictionary<string, string> { { "a", "x" }, { "b", "y" } } };
            // The expected format is "RetCode: " and the code, then each error as key:value plus
            // CRLF, with no separator after the code; with no errors only "RetCode: 0" is printed.
            Assert.Equal("RetCode: 1a:x\r\nb:y\r\n", res.ToString());
            Assert.Equal("RetCode: 0", new OAResponse().ToString());
            // NResponse prints only its errors, so with none the result is an empty string.
            Assert.Equal("", new NResponse().ToString());
            Assert.Equal("k:v\r\n", new NResponse { errors = new Dictionary<string, string> { { "k", "v" } } }.ToString());
        }

        [Fact]
        public void SetBaseDataCopiesTheSharedFields()
        {
            var b = new NRequest { AppPlattform = "Android 1", Version = 3, ClientID = 5, CustomerID = 7, Token = "t", PushNotificationToken = "p" };
            var page = new Obvatra.WebApiIntefacesApp.V2.Req.ReqHtmlpage { Pagekey = "carfinder.offline" };
            // SetBaseData returns the instance it was called on, so the call can be chained.
            Assert.Same(page, page.SetBaseData(b));
            // Equal JSON from both objects means every shared field arrived on the page unchanged.
            Assert.Equal(JsonConvert.SerializeObject(b), JsonConvert.SerializeObject((NRequest)page, new JsonSerializerSettings { ContractResolver = new BaseOnly() }));
            // Copying the base data leaves the request's own Pagekey untouched.
            Assert.Equal("carfinder.offline", page.Pagekey);
        }

        // Serialises only the NRequest members, so the comparison covers all six shared fields.
        class BaseOnly : Newtonsoft.Json.Serialization.DefaultContractResolver
        {
            /// <summary>
            /// Always passes typeof(NRequest) instead of the given type, so derived members never
            /// appear in the output.
            /// </summary>
            protected override IList<Newtonsoft.Json.Serialization.JsonProperty> CreateProperties(System.Type type, MemberSerialization ms)
                => base.CreateProperties(typeof(NRequest), ms);
        }
    }
}
