// Stand-in for the ad-control server the game asks over HTTP for its control value: it listens on
// http://127.0.0.1:{port}/ only and answers every GET with the same plain-text value.
// Run: dotnet run --project stubs/AdControlServer -- <port> <value>. Tests call AdControlServer.Start.
using System.Net;
using System.Text;

public static class AdControlServer
{
    /// <summary>Starts answering at once; stop it with the returned listener's Stop or Close.</summary>
    public static HttpListener Start(int port, string value)
    {
        var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        byte[] body = Encoding.UTF8.GetBytes(value ?? "");
        _ = Task.Run(() => Serve(listener, body));
        return listener;
    }

    private static async Task Serve(HttpListener listener, byte[] body)
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await listener.GetContextAsync();
            }
            catch (Exception e) when (e is HttpListenerException or ObjectDisposedException or InvalidOperationException)
            {
                return; // stopped
            }
            HttpListenerResponse response = context.Response;
            try
            {
                if (context.Request.HttpMethod == "GET")
                {
                    response.StatusCode = 200;
                    response.ContentType = "text/plain; charset=utf-8";
                    response.ContentLength64 = body.Length;
                    await response.OutputStream.WriteAsync(body);
                }
                else
                {
                    response.StatusCode = 405;
                    response.AddHeader("Allow", "GET");
                }
                response.Close();
            }
            catch (Exception e) when (e is HttpListenerException or ObjectDisposedException or IOException)
            {
                response.Abort(); // the client went away
            }
        }
    }
}

internal static class Program
{
    private static int Main(string[] args)
    {
        if (args.Length < 2 || !int.TryParse(args[0], out int port))
        {
            Console.Error.WriteLine("usage: dotnet run --project stubs/AdControlServer -- <port> <value>");
            return 2;
        }
        string value = args[1];
        using HttpListener listener = AdControlServer.Start(port, value);
        Console.WriteLine($"ad-control stand-in on http://127.0.0.1:{port}/ answering {value}");
        using var stop = new ManualResetEventSlim();
        Console.CancelKeyPress += (_, e) =>
        {
            e.Cancel = true;
            stop.Set();
        };
        stop.Wait();
        listener.Stop();
        return 0;
    }
}
