// Stands in for the LnlWebService SOAP service, which can't be had here: answers ExecuteLPathQuery
// over the VideoControllers of controllers.xml, for the token that it was started with (setting Token).
using System.Text.RegularExpressions;
using System.Xml.Linq;

var app = WebApplication.Create(args);
XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/", service = "http://elrevex.com/";
XNamespace result = "http://elrevex.com/PersistentCriteriaResult.xsd", obj = "http://elrevex.com/PersistentObject.xsd";
app.MapPost("/Lnl.OG.WebService/LnlWebService.asmx", async (HttpContext http) =>
{
    var request = await XDocument.LoadAsync(http.Request.Body, LoadOptions.None, default);
    XElement answer;
    if ((string)request.Descendants(service + "TokenId").FirstOrDefault() != app.Configuration["Token"])
    {
        http.Response.StatusCode = 500;
        answer = new XElement(soap + "Fault", new XElement("faultcode", "soap:Client"), new XElement("faultstring", "Invalid token"));
    }
    else
    {
        // SELECT proxy Name, Username, Password FROM ...VideoController where PrimaryIP = N (or ComputerName = 'X')
        var query = Regex.Match((string)request.Descendants(service + "lpathQuery").First(), @"SELECT proxy (.+) FROM \S*\.(\w+) where (\w+) = '?(.*?)'?$");
        var columns = query.Groups[1].Value.Split(", ");
        var rows = XDocument.Load("controllers.xml").Descendants(query.Groups[2].Value)
            .Where(row => (string)row.Attribute(query.Groups[3].Value) == query.Groups[4].Value.Replace("''", "'"));
        answer = new XElement(service + "ExecuteLPathQueryResponse", new XElement(service + "ExecuteLPathQueryResult",
            new XElement(service + "LPathResult", new XElement(result + "CriteriaResult", new XElement(result + "Result",
                new XElement(obj + "objects", rows.Select(row => new XElement(obj + "object",
                    columns.Select(name => new XElement(obj + "property", new XAttribute("name", name), (string)row.Attribute(name)))))))))));
    }
    http.Response.ContentType = "text/xml; charset=utf-8";
    await http.Response.WriteAsync(new XElement(soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", soap), new XElement(soap + "Body", answer)).ToString());
});
app.Run();
