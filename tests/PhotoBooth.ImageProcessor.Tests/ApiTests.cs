/*
 * Exercises the login dialog and the shared UploadAgent against the web API that ApiStandIn
 * starts. A JPEG built in the constructor is the photo each upload test writes into the processing
 * folder. Each upload test picks a strategy, runs the agent through Workspace.Run, and waits for
 * the file to reach the dated complete folder, the bulk or latent folder, or the error folder. The
 * config and agent are shared across the collection, so the test that points them at another
 * location puts the old values back, and stored files are found by difference or by name.
 */
using PhotoBooth.Base.Utils;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace PhotoBooth.ImageProcessor.Tests
{
    /// <summary>
    /// Sign-in and the Upload agent against the web API stand-in.
    /// </summary>
    [Collection("web API")]
    public class ApiTests
    {
        private readonly ApiStandIn _api;
        private readonly LocalConfig _config;
        private readonly byte[] _photo;

        /// <summary>
        /// The bytes of a 640×480 solid green JPEG are the expected content of every uploaded
        /// original.
        /// </summary>
        public ApiTests(ApiStandIn api)
        {
            _api = api;
            _config = api.Config;
            using (var bmp = new Bitmap(640, 480))
            using (var ms = new MemoryStream())
            {
                using (var g = Graphics.FromImage(bmp))
                {
                    g.Clear(Color.SeaGreen);
                }
                bmp.Save(ms, ImageFormat.Jpeg);
                _photo = ms.ToArray();
            }
        }

        /// <summary>
        /// Finished files are looked up under the complete folder, in a subfolder named for today's
        /// date.
        /// </summary>
        private string Complete => Path.Combine(_config.ProcessingDirectory, "complete", DateTime.Now.ToString("yyyy-MM-dd"));

        private void Upload(UploadStrategy strategy, Action whileRunning)
        {
            // The strategy is set on the shared config before the run because the agent keeps the
            // config object it was first started with.
            _config.Strategy = strategy;
            Workspace.Run(_api.Uploader, _config, whileRunning);
        }

        /// <summary>
        /// Closes the next message box; the result gives its text once it has shown.
        /// </summary>
        private static Func<string> NextMessage()
        {
            // The handler is registered before the action that opens the box. The returned closure
            // reads the captured text, which stays null until the box has shown.
            string message = null;
            // Mono's message box keeps its text in this field.
            Workspace.WhenOpen("MessageBoxForm", box =>
            {
                message = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
                box.Close();
            });
            return () => message;
        }

        [Fact]
        public void LoginDialogSavesBothSessionsAndAWrongPasswordLeavesItSignedOut()
        {
            var config = Workspace.NewConfig();
            using (var form = new LoginForm(config))
            {
                form.Show();
                Workspace.Find<TextBox>(form, "email").Text = ApiStandIn.Email;
                Workspace.Find<TextBox>(form, "password").Text = "wrong";
                var message = NextMessage();
                Workspace.Find<Button>(form, "login").PerformClick();
                // A failed login shows the API's message and saves no user session.
                Assert.Equal("Login failed:Invalid email or password", message());
                Assert.False(LocalConfig.Load().UserLoggedIn);

                Workspace.Find<TextBox>(form, "password").Text = ApiStandIn.Password;
                Workspace.Find<Button>(form, "login").PerformClick();
                var locations = Workspace.Find<ListBox>(form, "locList");
                Assert.Equal(new[] { "Harbor Events: Main Hall", "Harbor Events: Rooftop" }, locations.Items.Cast<string>());
                // Picking the first listed location, Main Hall, and confirming it closes and
                // disposes the dialog.
                locations.SelectedIndex = 0;
                Workspace.Find<Button>(form, "setLocation").PerformClick();
                Assert.True(form.IsDisposed);
            }

            var saved = LocalConfig.Load();
            Assert.Equal(ApiStandIn.MainHall, saved.LocationID);
            Assert.Equal("Main Hall", saved.LocationName);
            Assert.Equal(ApiStandIn.Email, saved.UserEmail);
            Assert.True(saved.AppLoggedIn && saved.UserLoggedIn && !saved.ExpiresSoon);
            // The saved token is the location's session, which the Upload agent's calls use.
            Assert.Single(APIUtil.GetActivePhotoTemplatesV2(saved.Token, saved.AccountID.Value, saved.LocationID.Value));
        }

        [Fact]
        public void LoginDialogOpensTheLoginAgainWhenTheLocationsFailToLoad()
        {
            var config = Workspace.NewConfig();
            // A user session whose token the API rejects, dated to stay valid, makes the dialog
            // try to load locations as soon as it shows.
            config.UserID = Guid.NewGuid();
            config.UserToken = "expired";
            config.UserTokenExpires = DateTime.UtcNow.AddDays(1);
            var message = NextMessage();
            using (var form = new LoginForm(config))
            {
                form.Show();
                Workspace.WaitFor(() => message() != null);

                Assert.StartsWith("Error loading locations: ", message());
                // After the failure the login fields are enabled again and the location list is
                // disabled.
                Assert.True(Workspace.Find<GroupBox>(form, "loginBox").Enabled);
                Assert.False(Workspace.Find<GroupBox>(form, "locationBox").Enabled);
            }
        }

        [Fact]
        public void RealTimeUploadsThePhotoSavesTheRenderedTemplateAndCompletesTheFile()
        {
            File.WriteAllBytes(Path.Combine(_config.ProcessingDirectory, "IMG_1.jpg"), _photo);
            // The files folder is shared by the whole collection, so new files are found by
            // difference with this snapshot.
            var before = Directory.GetFiles(_api.FilesDir);

            Upload(UploadStrategy.RealTime, () => Workspace.WaitFor(() => Workspace.Files(Complete, "*-IMG_1.jpg").Any()));

            var stored = Directory.GetFiles(_api.FilesDir).Except(before).ToList();
            // One stored file holds the original bytes and the other is the rendered template at
            // 1200×800.
            Assert.Equal(2, stored.Count);
            Assert.Contains(stored, f => File.ReadAllBytes(f).SequenceEqual(_photo));
            Assert.Contains(stored, f =>
            {
                using (var image = Image.FromFile(f))
                {
                    return image.Size == new Size(1200, 800);
                }
            });
            Assert.Contains("Uploaded file IMG_1.jpg", _api.Uploader.MessageQueue);
        }

        [Fact]
        public void RealTimeCompletesThePhotoOfALocationWithoutTemplates()
        {
            var rooftop = ApiStandIn.SignIn(ApiStandIn.Rooftop);
            // The uploader keeps the config object it first started with. Pointing it at the
            // Rooftop therefore means changing LocationID and Token on that shared object, then
            // restoring them afterward.
            var mainHall = (_config.LocationID, _config.Token);
            (_config.LocationID, _config.Token) = (rooftop.LocationID, rooftop.Token);
            // ResetTemplates is called at each switch of location, here and in finally, so the
            // agent does not go on with the other location's templates.
            UploadAgent.ResetTemplates();
            try
            {
                File.WriteAllBytes(Path.Combine(_config.ProcessingDirectory, "IMG_4.jpg"), _photo);

                // The Rooftop has no templates, yet the photo must still reach the complete
                // folder.
                Upload(UploadStrategy.RealTime, () => Workspace.WaitFor(() => Workspace.Files(Complete, "*-IMG_4.jpg").Any()));
            }
            finally
            {
                (_config.LocationID, _config.Token) = mainHall;
                UploadAgent.ResetTemplates();
            }
        }

        [Fact]
        public void BulkParksThePhotoUnderItsGuidUntilProcessBulkFilesSendsIt()
        {
            File.WriteAllBytes(Path.Combine(_config.ProcessingDirectory, "IMG_2.jpg"), _photo);
            var bulk = Path.Combine(_config.ProcessingDirectory, "bulk");
            string stored = null;

            Upload(UploadStrategy.Bulk, () =>
            {
                Workspace.WaitFor(() => Workspace.Files(bulk, "*.jpg").Any());
                // The parked file is named by its Guid, and the API already holds an empty file of
                // that name.
                stored = Path.Combine(_api.FilesDir, Path.GetFileName(Workspace.Files(bulk, "*.jpg").Single()));
                Assert.Empty(File.ReadAllBytes(stored));

                // ProcessBulkFiles sends the parked content and returns the number of files sent,
                // one here.
                Assert.Equal(1, UploadAgent.ProcessBulkFiles(_api.Uploader, _config));
            });

            Assert.Equal(_photo, File.ReadAllBytes(stored));
            Assert.Empty(Workspace.Files(bulk, "*.jpg"));
            Assert.Single(Workspace.Files(Complete, "*-" + Path.GetFileName(stored)));
        }

        [Fact]
        public void DownTimeParksThePhotoInLatentAndSendsItOnALaterPass()
        {
            File.WriteAllBytes(Path.Combine(_config.ProcessingDirectory, "IMG_3.jpg"), _photo);
            var latent = Path.Combine(_config.ProcessingDirectory, "latent");
            string parked = null;

            Upload(UploadStrategy.DownTime, () =>
            {
                // The assignment inside the lambda keeps the parked path for the checks after the
                // run. The file disappearing marks the later pass that sent it.
                Workspace.WaitFor(() => (parked = Workspace.Files(latent, "*.jpg").SingleOrDefault()) != null);
                Workspace.WaitFor(() => !File.Exists(parked));
            });

            Assert.Equal(_photo, File.ReadAllBytes(Path.Combine(_api.FilesDir, Path.GetFileName(parked))));
            Assert.Single(Workspace.Files(Complete, "*-" + Path.GetFileName(parked)));
        }

        [Fact]
        public void AFileThatFailsFiveTimesMovesToTheErrorFolder()
        {
            File.WriteAllText(Path.Combine(_config.ProcessingDirectory, "bad.jpg"), "not a photo");
            var error = Path.Combine(_config.ProcessingDirectory, "error", "bad.jpg");

            // Each failing pass logs an error and the fifth moves the file to the error folder, so
            // the wait is given the larger limit of 60.
            Upload(UploadStrategy.RealTime, () => Workspace.WaitFor(() => File.Exists(error), 60));

            Assert.Equal(5, _api.Uploader.MessageQueue.Count(m => m == "Error with bad.jpg (bad.jpg is not an image)"));
            // No copy of the bad file is left in the processing folder.
            Assert.Empty(Workspace.Files(_config.ProcessingDirectory, "*.jpg"));
        }
    }
}
