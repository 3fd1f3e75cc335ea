using System.Web.Services.Protocols;

namespace LnrHttpVideoAuthen.ElrevexWebServiceHttps
{
    // The client proxy that Authenticate uses over HTTPS.
    public class Elrevex : ElrevexWebService.LnlWebServiceClient<LnlSOAPHeader>
    {
    }

    public class LnlSOAPHeader : SoapHeader
    {
        public string TokenId;
    }
}
