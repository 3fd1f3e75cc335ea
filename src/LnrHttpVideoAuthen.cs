/*
 * Looks up the user name and password stored for a video recorder by sending a query to a SOAP web
 * service, and exposes this to COM clients. Authenticate checks whether the recorder address is
 * IPv4 text. If it is, the address is packed into an integer and matched against PrimaryIP;
 * otherwise it is matched against ComputerName. The query goes over HTTP or HTTPS, with the
 * caller's token in a SOAP header. The returned XML is then read through a namespace manager, and
 * GetObjPropertyValue pulls each named property out of a result object.
 */
using System;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using System.Runtime.InteropServices;
using System.Text;
using Lnl.Video.Api.Interop;
using LnrHttpVideoAuthen.ElrevexWebService;
using LnrHttpVideoAuthen.ElrevexWebServiceHttps;

namespace LnrHttpVideoAuthen
{
    /// <summary>
    /// Fixed class identifier and ProgId let COM clients create this object by name through the
    /// ILnrHttpVideoAuthenticate interface.
    /// </summary>
    [Guid("B332B4B2-C8DE-45FD-8321-DE7FF3E1A502")]
    [ProgId("LnrHttpVideo.Authenticate")]
    [ComVisible(true)]
    public class LnrHttpVideoAuthen : ILnrHttpVideoAuthenticate
    {
        /// <summary>
        /// Convert.FromBase64String throws FormatException on malformed input, and .NET's ASCII
        /// decoder turns any byte above 127 into '?'.
        /// </summary>
        public void DecodeFromBase64String(string encodedData, out string decodedData)
        {
            var encodedDataAsBytes = Convert.FromBase64String(encodedData);

            var decodedString = Encoding.ASCII.GetString(encodedDataAsBytes);

            decodedData = decodedString;

        }
        /// <summary>
        /// Returns 1 whenever the service returns a result document, even one with no matching
        /// recorder, and 0 when it returns null. UseHttp 0 selects HTTPS and any other value
        /// selects HTTP.
        /// </summary>
        public Int32 Authenticate(string tokenId, Int32 bNewStream, string hostname, string lnvrAddress, Int32 UseHttp, out string pUsername, out string pPassword)
        {
            bool authenSuccess = false;
            try
            {
                bool isIpAddress;
                string lpathQuery;
                string readbackPassword = "";

                // Both out values start empty, so they stay empty when no object matches.
                pUsername = "";
                pPassword = "";

                //test to see if lnvr is an ip address, or a hostname
                isIpAddress = IsIPAddress(lnvrAddress);

                if (isIpAddress == true )
                {
                    //It is an IP which means we have to change the query to account for this.
                    int primaryIP = 0;
                    primaryIP = PrimaryIPConvertertoInt(lnvrAddress);
                    lpathQuery = "SELECT proxy Name, Username, Password FROM Lnl.OG.ObjectModel.Hardware.Video.VideoController where PrimaryIP = " + primaryIP;
                }
                else
                {
                    // Quotes are doubled so a name containing ' stays inside the quoted literal.
                    lpathQuery = "SELECT proxy Name, Username, Password FROM Lnl.OG.ObjectModel.Hardware.Video.VideoController where ComputerName = '" + lnvrAddress.Replace("'", "''") + "'";
                }

                bool useHttp = true;
                if (UseHttp == 0)
                {
                    useHttp = false;
                };

                XmlNode resultXML;
                if (useHttp) {
                    string baseUrl = "http://" + hostname + "/Lnl.OG.WebService/LnlWebService.asmx";
                    // DefaultCredentials sends the current Windows identity, and the token travels
                    // separately in the SOAP header.
                    ElrevexWebService.Elrevex lnl = new ElrevexWebService.Elrevex { Url = baseUrl, Credentials = CredentialCache.DefaultCredentials };
                    // create the SOAP header
                    ElrevexWebService.LnlSOAPHeader lnlSoapHdr = new ElrevexWebService.LnlSOAPHeader();
                    lnl.LnlSOAPHeaderValue = lnlSoapHdr;
                    lnlSoapHdr.TokenId = tokenId;
                    resultXML = lnl.ExecuteLPathQuery(lpathQuery, -1, -1, false, false, false, false);
                }
                else
                {
                    // The callback is set on ServicePointManager, so it applies to every later
                    // HTTPS request in the process. It accepts only certificates with no policy
                    // errors.
                    ServicePointManager.ServerCertificateValidationCallback =
                           delegate (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
                           { return sslPolicyErrors == SslPolicyErrors.None; };
                    string baseUrl = "https://" + hostname + "/Lnl.OG.WebService/LnlWebService.asmx";
                    ElrevexWebServiceHttps.Elrevex lnl = new ElrevexWebServiceHttps.Elrevex { Url = baseUrl, Credentials = CredentialCache.DefaultCredentials };
                    // create the SOAP header
                    ElrevexWebServiceHttps.LnlSOAPHeader lnlSoapHdr = new ElrevexWebServiceHttps.LnlSOAPHeader();
                    lnl.LnlSOAPHeaderValue = lnlSoapHdr;
                    lnlSoapHdr.TokenId = tokenId;
                    resultXML = lnl.ExecuteLPathQuery(lpathQuery, -1, -1, false, false, false, false);
                }

                if (resultXML != null)
                {
                    authenSuccess = true;
                    var nt = new NameTable();
                    var nsMgr = new XmlNamespaceManager(nt);
                    nsMgr.AddNamespace("ns", "http://elrevex.com/PersistentCriteriaResult.xsd");
                    nsMgr.AddNamespace("obj", "http://elrevex.com/PersistentObject.xsd");

                    // The ns and obj prefixes map to the schema namespaces added above, and they
                    // must match the namespaces in the returned document for any node to be found.
                    XmlNodeList resultNodes = resultXML.SelectNodes("ns:CriteriaResult/ns:Result/obj:objects/obj:object", nsMgr);
                    // If several objects match, the last one's values win.
                    foreach (XmlNode node in resultNodes)
                    {
                        pUsername = GetObjPropertyValue(nsMgr, node, "Username");
                        readbackPassword = GetObjPropertyValue(nsMgr, node, "Password");
                    }
                    // The password is handed out only together with a non-empty user name, so a
                    // user name without a password yields an empty password.
                    if (pUsername.Length > 0 && readbackPassword.Length > 0)
                    {
                        pPassword = readbackPassword;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }

            return (authenSuccess ? 1 : 0);
        }

    /// <summary>
    /// Masking each shifted value with 0xff keeps every octet in the range 0 to 255, even when the
    /// input is negative because the first octet is 128 or more.
    /// </summary>
    private string PrimaryIPConverter(Int32 binIPAddr)
    {
        //example: 167772415 = "10.0.0.255"
        Int32 IP1 = ((Int32)(binIPAddr >> 24) & 0xff);
        Int32 IP2 = ((Int32)(binIPAddr >> 16) & 0xff);
        Int32 IP3 = ((Int32)(binIPAddr >> 8) & 0xff);
        Int32 IP4 = (Int32)(binIPAddr & 0xff);
        return IP1.ToString() + "." + IP2.ToString() + "." + IP3.ToString() + "." + IP4.ToString();
    }

    private int PrimaryIPConvertertoInt(string strIPAddr)
    {
        var ipBytes = IPAddress.Parse(strIPAddr).GetAddressBytes();
        //example: 167772415 = "10.0.0.255"
        int IP1 = ipBytes[0] << 24;
        int IP2 = ipBytes[1] << 16;
        int IP3 = ipBytes[2] << 8;
        int IP4 = ipBytes[3];

        return (IP1 | IP2 | IP3 | IP4);
    }


    /// <summary>
    /// IPAddress.Parse also accepts short forms such as "10.1", which count as IPv4 here.
    /// </summary>
    private bool IsIPAddress(string lnvaddress)
    {
        //returns true if lnvaddress is a valid IPv4 Address (PrimaryIP holds only IPv4)
        try
        {
            IPAddress realIP = IPAddress.Parse(lnvaddress);
            // IPv6 text parses but returns false, so the caller queries it as a computer name.
            return realIP.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork;
        }
        catch (FormatException)
        {
            return false;
        }
    }

    private string GetObjPropertyValue(XmlNamespaceManager nsmgr, XmlNode n, string propertyName)
    {
        // text() takes the element's text, so a missing property or an empty element both give
        // string.Empty.
        string xpath = string.Format("obj:property[@name='{0}']/text()", propertyName);
        var n1 = n.SelectSingleNode(xpath, nsmgr);

        if (n1 != null)
        {
            return n1.Value;
        }

        return string.Empty;
    }
    }
}
