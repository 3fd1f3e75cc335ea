/*
 * Defines a generic SOAP client proxy whose single web method sends an LPath query string, paging
 * values and four flags to the service. It returns the first element of the reply as an XmlNode.
 * Each call carries the header object held in LnlSOAPHeaderValue, whose TokenId element holds the
 * token. Elrevex closes the proxy over this namespace's header type.
 */
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml;

namespace LnrHttpVideoAuthen.ElrevexWebService
{
    // Client proxy of the LnlWebService SOAP service, with the header type that it sends: the members that Authenticate calls.
    [WebServiceBinding(Name = "LnlWebServiceSoap", Namespace = "http://elrevex.com/")]
    public class LnlWebServiceClient<THeader> : SoapHttpClientProtocol where THeader : SoapHeader
    {
        /// <summary>
        /// Must be assigned before ExecuteLPathQuery is called; the SoapHeader attribute refers to
        /// this field by name.
        /// </summary>
        public THeader LnlSOAPHeaderValue;

        [SoapHeader("LnlSOAPHeaderValue")]
        [SoapDocumentMethod("http://elrevex.com/ExecuteLPathQuery", RequestNamespace = "http://elrevex.com/", ResponseNamespace = "http://elrevex.com/")]
        public XmlNode ExecuteLPathQuery(string lpathQuery, int pageIndex, int pageSize, bool option1, bool option2, bool option3, bool option4)
        {
            // Invoke returns the reply's values, and index 0 holds the method's return value.
            return (XmlNode)Invoke("ExecuteLPathQuery", new object[] { lpathQuery, pageIndex, pageSize, option1, option2, option3, option4 })[0];
        }
    }

    public class Elrevex : LnlWebServiceClient<LnlSOAPHeader>
    {
    }

    public class LnlSOAPHeader : SoapHeader
    {
        public string TokenId;
    }
}
