using PhotoBooth.Base.Utils;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using Xunit;

namespace PhotoBooth.ImageProcessor.Tests
{
    [CollectionDefinition("web API")]
    public class WebApiCollection : ICollectionFixture<ApiStandIn>
    {
    }

    /// <summary>
    /// The web API stand-in (stubs/PhotoBoothApi) with its sample data, on the address the tests'
    /// App.config names, and the lines it writes; ended when the collection's tests are done. It
    /// also signs one config in at the Main Hall for the Upload and Print agents, which, like the
    /// main window's, live for the whole run: each agent's timer is static and keeps the config of
    /// its first start.
    /// </summary>
    public sealed class ApiStandIn : IDisposable
    {
        public const string Email = "staff@booth.example";
        public const string Password = "booth-pass";
        public static readonly Guid MainHall = new Guid("44f1bd05-d126-48e2-87c0-9388c192a226");
        public static readonly Guid Rooftop = new Guid("b7c9355e-d0f3-4384-bfbc-a6cafe8fc9a1");

        public readonly DateTime Started = DateTime.Now;
        public readonly string FilesDir = Workspace.NewFolder();
        public readonly ConcurrentQueue<string> Output = new ConcurrentQueue<string>();
        public readonly LocalConfig Config;
        public readonly UploadAgent Uploader;
        public readonly PrintAgent Printing;
        private readonly Process _process;

        public ApiStandIn()
        {
            // The tests run from tests/<project>/bin/<configuration>/net48; the stand-in is built
            // beside them in the same configuration.
            var bin = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\'));
            var stub = Path.Combine(bin.Parent.Parent.Parent.Parent.Parent.FullName, "stubs", "PhotoBoothApi");
            var dll = Path.Combine(stub, "bin", bin.Parent.Name, "net10.0", "PhotoBoothApi.dll");
            var api = new Uri(PropsUtil.API_URL);
            _process = Process.Start(new ProcessStartInfo("dotnet",
                $"\"{dll}\" --urls {api.GetLeftPart(UriPartial.Authority)} --files \"{FilesDir}\" --Logging:LogLevel:Default=Warning \"{Path.Combine(stub, "sample-data.json")}\"")
            { UseShellExecute = false, RedirectStandardOutput = true });
            _process.OutputDataReceived += (s, e) =>
            {
                if (e.Data != null) Output.Enqueue(e.Data);
            };
            _process.BeginOutputReadLine();
            Workspace.WaitFor(() => Listening(api));

            Config = SignIn(MainHall);
            Uploader = new UploadAgent(Config) { DoRun = true };
            Printing = new PrintAgent(Config) { DoRun = true };
        }

        /// <summary>
        /// A new config signed in at the location, as the login dialog leaves it.
        /// </summary>
        public static LocalConfig SignIn(Guid locationID)
        {
            var config = Workspace.NewConfig();
            var session = APIUtil.Login(Email, Password);
            var location = APIUtil.GetLocationsByUser(session.Token, session.ObjectGUID).Single(l => l.GUID == locationID);
            config.AccountID = location.AccountID;
            config.LocationID = location.GUID;
            var locationSession = APIUtil.CreateLocationSession(session.Token, location.GUID);
            config.Token = locationSession.Token;
            config.TokenExpires = locationSession.DateExpires;
            return config;
        }

        private bool Listening(Uri api)
        {
            Assert.False(_process.HasExited, "The web API stand-in ended");
            try
            {
                using (new TcpClient(api.Host, api.Port))
                {
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }

        public void Dispose()
        {
            _process.Kill();
            _process.WaitForExit();
        }
    }
}
