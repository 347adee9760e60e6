using PhotoBooth.Base.Utils;
using System;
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
    /// App.config names; ended when the collection's tests are done. It also signs one config in
    /// for the Upload agent, which, like the main window's, lives for the whole run: the agent's
    /// timer is static and keeps the config of its first start.
    /// </summary>
    public sealed class ApiStandIn : IDisposable
    {
        public const string Email = "staff@booth.example";
        public const string Password = "booth-pass";
        public static readonly Guid MainHall = new Guid("44f1bd05-d126-48e2-87c0-9388c192a226");

        public readonly string FilesDir = Workspace.NewFolder();
        public readonly LocalConfig UploadConfig;
        public readonly UploadAgent Uploader;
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
            { UseShellExecute = false });
            Workspace.WaitFor(() => Listening(api));

            UploadConfig = Workspace.NewConfig();
            var session = APIUtil.Login(Email, Password);
            var location = APIUtil.GetLocationsByUser(session.Token, session.ObjectGUID).Single(l => l.GUID == MainHall);
            UploadConfig.AccountID = location.AccountID;
            UploadConfig.LocationID = location.GUID;
            UploadConfig.Token = APIUtil.CreateLocationSession(session.Token, location.GUID).Token;
            Uploader = new UploadAgent(UploadConfig) { DoRun = true };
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
