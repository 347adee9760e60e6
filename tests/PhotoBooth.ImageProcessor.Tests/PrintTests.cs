/*
 * Runs the print agent against the web API fixture and checks its job updates. Each test starts
 * the agent, pumps messages until a condition on the fixture's output lines or the PDF folder
 * holds, then compares the job's status updates. Updates reduces each job's lines to "status,
 * attempts n".
 */
using PhotoBooth.Base.Models.Print;
using PhotoBooth.Base.Utils;
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace PhotoBooth.ImageProcessor.Tests
{
    /// <summary>
    /// The Print agent against the web API stand-in and the cups-pdf printer (stubs/cups-pdf-printer.sh),
    /// read through the lines the stand-in writes for each job update.
    /// </summary>
    [Collection("web API")]
    public class PrintTests
    {
        private static readonly Guid SampleJob = new Guid("0c3050e1-c906-4ce5-a051-64bdefa7d50c");
        private static readonly Guid BoothPdf = new Guid("34d4bc65-6807-405d-8d95-ce13b47dbe40");
        /// <summary>
        /// Checked together with _api.Started, so a PDF from an earlier run does not count.
        /// </summary>
        private static readonly string Pdfs = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PDF");

        private readonly ApiStandIn _api;

        public PrintTests(ApiStandIn api)
        {
            _api = api;
        }

        /// <summary>
        /// The agent is started, kept running until the condition holds or the time runs out
        /// (WaitFor then fails the test), and then stopped.
        /// </summary>
        private void Print(Func<bool> until, int seconds)
        {
            Workspace.Run(_api.Printing, _api.Config, () => Workspace.WaitFor(until, seconds));
        }

        /// <summary>
        /// The job's updates as "status, attempts n", in the order the stand-in got them.
        /// </summary>
        private string[] Updates(Guid job)
        {
            // For example, "Print job {id}: Complete, attempts 1, 1 of 1 item(s) complete.
            // Success" becomes "Complete, attempts 1".
            var prefix = $"Print job {job}: ";
            return _api.Output.Where(l => l.StartsWith(prefix))
                .Select(l => string.Join(", ", l.Substring(prefix.Length).Split(new[] { ", " }, StringSplitOptions.None).Take(2))).ToArray();
        }

        [Fact]
        public void APendingJobIsPrintedToAPdfItsItemsCompletedAndTheJobReportedComplete()
        {
            var done = $"Print job {SampleJob}: Complete, attempts 1, 1 of 1 item(s) complete. Success";

            // Both the final report and a PDF written since the fixture started are needed.
            Print(() => _api.Output.Contains(done) && Workspace.Files(Pdfs, "*.pdf").Any(f => File.GetLastWriteTime(f) >= _api.Started), 30);

            Assert.Equal(new[] { "InProgress, attempts 0", "Complete, attempts 1" }, Updates(SampleJob));
        }

        [Fact]
        public void AJobWhoseItemCannotBeDownloadedGoesBackToPendingUntilItsFourthAttemptFails()
        {
            var job = new PrintQueue
            {
                GUID = Guid.NewGuid(),
                PrinterGUID = BoothPdf,
                LocationID = ApiStandIn.MainHall,
                Items = { new PrintQueueItem { URL = new Uri(new Uri(PropsUtil.API_URL), "/files/missing.jpg").ToString() } }
            };
            // Sent to the API with the fixture config's token before the agent starts.
            APIUtil.Update(_api.Config.Token, job);

            Print(() => Updates(job.GUID).Contains("Error, attempts 4"), 60);

            // Eight entries for n = 1 to 4: "InProgress, attempts 0", "Pending, attempts 1", and
            // so on, ending with "InProgress, attempts 3" and "Error, attempts 4".
            var expected = Enumerable.Range(1, 4).SelectMany(n => new[] { $"InProgress, attempts {n - 1}", (n < 4 ? "Pending" : "Error") + $", attempts {n}" });
            // The job's first update is left out of the comparison.
            Assert.Equal(expected, Updates(job.GUID).Skip(1));
            Assert.Contains(_api.Output, l => l.StartsWith($"Print job {job.GUID}: Error") && l.Contains("(404) Not Found"));
        }

        [Fact]
        public void ALocationWhosePrintersAreNoneOfTheInstalledOnesGivesAnError()
        {
            var config = ApiStandIn.SignIn(ApiStandIn.Rooftop);
            var agent = new PrintAgent(config) { DoRun = true };

            agent.Start(config);

            // Uses WaitFor's default of 20 seconds. This agent is started directly and is not
            // stopped afterwards.
            Workspace.WaitFor(() => agent.Status == AgentStatus.Error);
            Assert.Equal("PRINTER [Rooftop Photo Printer] NOT INSTALLED", agent.Message);
        }
    }
}
