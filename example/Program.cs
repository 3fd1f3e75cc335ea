using System;

// Does the host's part: creates the plug-in and calls it.
// Usage: example.exe TOKEN HOSTNAME LNVR USEHTTP   or   example.exe BASE64
class Program
{
    static void Main(string[] args)
    {
        var plugin = new LnrHttpVideoAuthen.LnrHttpVideoAuthen();
        if (args.Length == 1)
        {
            plugin.DecodeFromBase64String(args[0], out string decoded);
            Console.WriteLine(decoded);
            return;
        }
        int result = plugin.Authenticate(args[0], 1, args[1], args[2], int.Parse(args[3]), out string username, out string password);
        Console.WriteLine("result: " + result + ", username: " + username + ", password: " + password);
    }
}
