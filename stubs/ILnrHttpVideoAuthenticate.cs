// Stands in for the video client host's interop assembly, which can't be had here:
// the interface that the host calls the plug-in through.
namespace Lnl.Video.Api.Interop
{
    public interface ILnrHttpVideoAuthenticate
    {
        void DecodeFromBase64String(string encodedData, out string decodedData);

        int Authenticate(string tokenId, int bNewStream, string hostname, string lnvrAddress, int UseHttp, out string pUsername, out string pPassword);
    }
}
