/*
 * Polls a web API every 5 seconds for pending print jobs at the configured location and prints
 * each job's images on local Windows printers. MonitorPrintQueue picks a default printer, requires
 * at least one of the location's printers to be installed, caches new server printers, and saves
 * them into the config. It then downloads and prints each incomplete item of every job and sends
 * the job's status and attempt count back to the server. A server cancellation request runs
 * CancelActiveJob, which clears the local spooler and sets the static _stopCurrent flag. That flag
 * stops the job being printed; RestorePrinting clears it at the end of each pass.
 */
using PhotoBooth.Base.Models.Print;
using PhotoBooth.Base.Utils;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Printing;
using System.Threading;
using System.Timers;

namespace PhotoBooth.ImageProcessor
{
    public class PrintAgent : AgentDetails
    {
        public override int SecondsTillRestart => 120;

        public override AgentType Agent => AgentType.Print;

        /// <summary>
        /// Static and one-shot, so all PrintAgent instances share it, and each pass restarts it in
        /// its finally block.
        /// </summary>
        private static readonly System.Timers.Timer _timer = new System.Timers.Timer(5000) { AutoReset = false };
        /// <summary>
        /// Cache of server printers by GUID; a GUID is added once and its entry is not replaced
        /// afterwards.
        /// </summary>
        private Dictionary<Guid, Printer> _printers = new Dictionary<Guid, Printer>();
        /// <summary>
        /// Static, so a cancellation from CancelActiveJob is seen by the print loop, and
        /// RestorePrinting resets it after each pass.
        /// </summary>
        private static bool _stopCurrent = false;

        public PrintAgent(LocalConfig config) : base(config)
        { }


        public override bool IsConfigured(LocalConfig config)
        {
            // Requires a login plus either a configured printer or a configured location.
            return config.AppLoggedIn && (config.PrinterID != null || config.LocationID != null);
        }

        public List<string> GetInstalledPrinters()
        {
            var results = new List<string>();
            foreach (string printerName in PrinterSettings.InstalledPrinters)
            {
                results.Add(printerName);
            }
            return results;
        }

        public override bool AttemptStart(LocalConfig config)
        {
            _timer.Stop();
            if (!IsInitialized)
            {
                IsInitialized = true;
                _timer.Elapsed += (sender, e) =>
                {
                    MonitorPrintQueue(config);
                };
            }
            _timer.Start();
            return true;
        }

        public override bool AttemptStop(LocalConfig config)
        {
            _timer.Stop();
            return true;
        }

        private void MonitorPrintQueue(LocalConfig config)
        {
            _timer.Stop();
            try
            {
                var locId = config.LocationID.Value;
                var token = config.Token;
                // A cached entry for the configured PrinterID comes first, then the server's
                // default for the location. When PrinterID is null, Guid.Empty makes the lookup
                // miss. The next line falls back to the location's first printer.
                var defPrinter = _printers.ContainsKey(config.PrinterID ?? Guid.Empty)
                    ? _printers[config.PrinterID.Value]
                    : APIUtil.GetDefaultPrinterByLocation(token, locId);
                var allPrinters = APIUtil.GetAllPrintersByLocation(token, locId);
                defPrinter = defPrinter ?? allPrinters.FirstOrDefault();
                if (defPrinter == null) throw new Exception("PRINTER NOT CONFIGURED");
                var installed = GetInstalledPrinters();
                var shouldBeInstalled = allPrinters.Select(p => p.Name);

                // The pass fails only when none of the location's printers is installed; if the
                // default is missing but another one is installed, the pass goes on.
                if (!installed.Intersect(shouldBeInstalled).Any(p => p.Equals(defPrinter.Name, StringComparison.OrdinalIgnoreCase)))
                {
                    if (!installed.Intersect(shouldBeInstalled).Any())
                    {
                        throw new Exception(string.Format("PRINTER [{0}] NOT INSTALLED", defPrinter.Name));
                    }
                }
                // Only printers not yet cached are handled here. A printer the server marks
                // default becomes the config's PrinterID, and the config is saved after each new
                // printer.
                allPrinters.ForEach((dbPrinter) =>
                {
                    if (!_printers.ContainsKey(dbPrinter.GUID))
                    {
                        _printers.Add(dbPrinter.GUID, dbPrinter);
                        if (dbPrinter.IsDefault) config.PrinterID = dbPrinter.GUID;
                        if(!config.Printers.Contains(dbPrinter.GUID)) config.Printers.Add(dbPrinter.GUID);
                        config.Save();
                    }
                });

                var pendings = APIUtil.GetPrintQueueByLocation(token, locId);
                var printerIds = pendings.Select(j => j.PrinterGUID).Distinct();

                // Checked once per pass, before printing, so a cancellation requested during a
                // pass is acted on in the next one.
                var stopCurrent = APIUtil.GetActivePrintCancellations(token, locId);
                if (stopCurrent)
                {
                    CancelActiveJob(config, this);
                }
                foreach (var printerID in printerIds)
                {
                    // Jobs for a printer the cache does not know are sent to the default printer.
                    var printer = _printers.ContainsKey(printerID) ? _printers[printerID] : defPrinter;
                    var jobs = pendings.Where(j => j.PrinterGUID == printerID);
                    AddQueueMessage("Found {0} job(s) for {1}", jobs.Count(), printer.Name);
                    foreach (var job in jobs)
                    {
                        var success = true;
                        var message = string.Empty;
                        job.Status = PrintStatus.InProgress;
                        // The job is marked InProgress on the server before any item is sent.
                        APIUtil.Update(token, job);
                        try
                        {
                            // Items already marked complete are skipped, so a job whose IsComplete
                            // flags persist reprints only what is left.
                            foreach (var item in job.Items.Where(i => !i.IsComplete))
                            {
                                if (_stopCurrent) throw new Exception("Printing cancelled");
                                byte[] fileBytes = WebUtil.DownloadBytes(item.URL);

                                // PrintDocument.Print raises PrintPage synchronously, so the
                                // stream is still open when PrintHandler reads it.
                                using (MemoryStream ms = new MemoryStream(fileBytes))
                                {
                                    PrintDocument pd = new PrintDocument();
                                    pd.PrintPage += (s, pe) => PrintHandler(s, pe, ms);
                                    pd.PrinterSettings.PrinterName = printer.Name;

                                    pd.Print();
                                }

                                Thread.Sleep(3000); //Wait so it doesn't overload the printer

                                item.IsComplete = true;

                                if (ShouldStop()) break;
                            }
                            message = "Success";
                        }
                        catch (Exception ex)
                        {
                            AddQueueMessage("Job Failed", job.GUID);
                            success = false;
                            message = ex.Message;
                        }
                        finally
                        {
                            job.Attempts++;
                            // A job stopped by a cancellation is Cancelled. Another failed job goes
                            // back to Pending until its fourth attempt, then Error; for example
                            // Attempts 3 gives Pending and Attempts 4 gives Error.
                            job.Status = success ? PrintStatus.Complete : _stopCurrent ? PrintStatus.Cancelled : job.Attempts < 4 ? PrintStatus.Pending : PrintStatus.Error;
                            job.IsComplete = success;
                            job.StatusMessage = message;
                            APIUtil.Update(token, job);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.SetStatus(AgentStatus.Error, ex.Message);
            }
            finally
            {
                RestorePrinting(config, this);
                if (!ShouldStop()) _timer.Start();
            }
        }

        /// <summary>
        /// Draws the whole image stretched to the page bounds; HasMorePages stays false, so each
        /// item prints as one page.
        /// </summary>
        private void PrintHandler(object sender, PrintPageEventArgs e, Stream stream)
        {
            using (var img = Image.FromStream(stream))
            {
                e.Graphics.DrawImage(img, e.PageBounds);
            }
        }

        /// <summary>
        /// Returns at once while a cancellation is already active, so repeated calls do nothing
        /// until RestorePrinting clears the flag. It cancels every job on every local print queue,
        /// not only this agent's. A failure on one job is logged and the loop goes on; a failure
        /// while listing the queues ends the loop. The server is told last.
        /// </summary>
        public static void CancelActiveJob(LocalConfig config, AgentDetails agent)
        {
            if (_stopCurrent) return;
            agent.AddQueueMessage("Attempting to clear print queues");
            _stopCurrent = true;
            using (LocalPrintServer ps = new LocalPrintServer())
            {
                using (PrintQueueCollection queues = ps.GetPrintQueues())
                {
                    try
                    {
                        foreach (System.Printing.PrintQueue pq in queues)
                        {
                            var jobs = pq.GetPrintJobInfoCollection();
                            if (jobs.Any())
                            {
                                agent.AddQueueMessage("Clearing jobs for {0}", pq.FullName);
                            }
                            foreach (PrintSystemJobInfo job in jobs)
                            {
                                try
                                {
                                    job.Cancel();
                                    agent.AddQueueMessage("Canceled {0} on {1}", job.JobName, pq.FullName);
                                }
                                catch (Exception ex)
                                {
                                    agent.AddQueueMessage("FAILED to cancel {0} on {1}, {2}", job.JobName, pq.FullName, ex.Message);
                                }
                            }
                        }
                    }
                    catch (Exception tex)
                    {
                        agent.AddQueueMessage("Job clearing failed: {0}", tex.Message);
                    }
                }
            }

            try
            {
                //Print cancelation process can't happen while the job is given to the printer, so lock it after all jobs are canceled
                APIUtil.CancelActivePrintJobs(config.Token, config.LocationID.Value);
            }
            catch (Exception ex)
            {
                agent.AddQueueMessage(ex.ToString());
            }
            agent.AddQueueMessage("Done clearing print queue");
        }

        /// <summary>
        /// Called at the end of every pass. The server is called only after a cancellation, and
        /// "Printing restored" is logged even if that call failed. Clearing the flag lets the next
        /// pass print.
        /// </summary>
        private static void RestorePrinting(LocalConfig config, AgentDetails agent)
        {
            if (_stopCurrent)
            {
                try
                {
                    APIUtil.RestorePrinting(config.Token, config.LocationID.Value);
                }
                catch (Exception ex)
                {
                    agent.AddQueueMessage(ex.ToString());
                }
                agent.AddQueueMessage("Printing restored");
            }
            _stopCurrent = false;
        }
    }
}
