/*
 * Uploads booth photos from a processing folder on a repeating timer, renders the location's
 * templates for each upload and files the source image into dated or strategy-specific subfolders.
 * AttemptStart attaches UploadCurrentPhotos to a shared one-shot timer. Each tick handles the main
 * folder, or the latent folder when the main one is empty, through ProcessFolder and ProcessPhoto.
 * A template list cached for one hour, the timer and the folder names are static, so every
 * instance shares them. Each instance keeps its own per-file failure counts.
 */
using Newtonsoft.Json;
using PhotoBooth.Base;
using PhotoBooth.Base.API;
using PhotoBooth.Base.Exceptions;
using PhotoBooth.Base.Models;
using PhotoBooth.Base.Models.Interfaces;
using PhotoBooth.Base.Models.Template;
using PhotoBooth.Base.Models.Template.V2;
using PhotoBooth.Base.Utils;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Timers;

namespace PhotoBooth.ImageProcessor
{
	public class UploadAgent : AgentDetails
	{
		public override AgentType Agent => AgentType.Upload;

		public override int SecondsTillRestart => 150;
		/// <summary>
		/// AutoReset is false, so each tick fires once. UploadCurrentPhotos restarts the timer in
		/// its finally block, which means a new pass is scheduled only after the previous pass
		/// ends.
		/// </summary>
		private static System.Timers.Timer _timer = new System.Timers.Timer(3000) { AutoReset = false };
		private static readonly string _latent = "latent";
		private static readonly string _bulk = "bulk";
		private static readonly string _complete = "complete";
		private static readonly string _error = "error";
		private static List<ITemplate> _templates = new List<ITemplate>();
		private static TemplateVersion _templateVersion = TemplateVersion.V2;
		/// <summary>
		/// A null expiry means the cache is not loaded; GetTemplates then fetches again.
		/// </summary>
		private static DateTime? _templatesExpire = null;

		/// <summary>
		/// Counts are keyed by bare file name, so files with the same name in different folders
		/// share one count.
		/// </summary>
		private Dictionary<string, int> _failedUploads = new Dictionary<string, int>();

		public UploadAgent(LocalConfig config) : base(config)
		{
		}

		public override bool IsConfigured(LocalConfig config)
		{
			var result = (config.AccountID.HasValue && config.LocationID.HasValue && !string.IsNullOrEmpty(config.ProcessingDirectory) && Directory.Exists(config.ProcessingDirectory));
			if (!result)
			{
				// Clearing the cache when the config is incomplete forces a fresh fetch once a
				// valid account and location exist.
				_templates.Clear();
				_templatesExpire = null;
			}

			return result;
		}

		public override bool AttemptStart(LocalConfig config)
		{
			_timer.Stop();
			// The handler is attached only on the first start. Its lambda captures the config
			// passed then, and later starts reuse it.
			if (!IsInitialized)
			{
				IsInitialized = true;				
				_timer.Elapsed += (sender, e) => UploadCurrentPhotos(config);
			}
			_timer.Start();
			return true;
		}

		public override bool AttemptStop(LocalConfig config)
		{
			_timer.Stop();
			return true;
		}

		private string[] GetFiles(string dir)
		{
			if (!Directory.Exists(dir))
			{
				Directory.CreateDirectory(dir);
			}

			return FileUtil.GetImageFiles(dir, SearchOption.TopDirectoryOnly);
		}

		public static void ResetTemplates()
		{
			// Setting the expiry to now makes the "> UtcNow" check in GetTemplates fail, so the
			// next call reloads.
			_templatesExpire = DateTime.UtcNow;
			_templates.Clear();
		}

		private List<ITemplate> GetTemplates(LocalConfig config)
		{
			// The cache is served only when it is unexpired and non-empty, so a location with no
			// templates is fetched again on every call.
			if (_templatesExpire is not null && _templatesExpire > DateTime.UtcNow && _templates.Any())
			{
				return _templates;
			}

			_templatesExpire = null;
			_templates.Clear();

			if (_templateVersion != TemplateVersion.V2)
			{
				_templates.AddRange(APIUtil.GetActivePhotoTemplates(config.Token, config.AccountID.Value, config.LocationID.Value));
			}
			else
			{
				_templates.AddRange(APIUtil.GetActivePhotoTemplatesV2(config.Token, config.AccountID.Value, config.LocationID.Value));
			}

			// Templates with no LocationID are kept as shared; only templates bound to another
			// location are dropped.
			_templates.RemoveAll(t => t.LocationID.HasValue && t.LocationID != config.LocationID);

			_templatesExpire = DateTime.UtcNow.AddHours(1);
			return _templates;
		}

		private int ProcessMainFiles(LocalConfig config, string dir)
		{
			var files = GetFiles(dir);
			return ProcessFolder(config, dir, files, false);
		}

		private int ProcessLatentFiles(LocalConfig config)
		{
			string latentPath = Path.Combine(config.ProcessingDirectory, _latent);
			var files = GetFiles(latentPath);
			return ProcessFolder(config, latentPath, files, true);
		}

		public static int ProcessBulkFiles(UploadAgent agent, LocalConfig config)
		{
			return agent.ProcessBulkFiles(config);
		}

		public int ProcessBulkFiles(LocalConfig config)
		{
			string bulkPath = Path.Combine(config.ProcessingDirectory, _bulk);
			var files = GetFiles(bulkPath);
			return ProcessFolder(config, bulkPath, files, true);
		}

		private bool ProcessPhoto(LocalConfig config, string file, bool forceUpload, byte[] bytes, DateTime dateCreated, string fName)
		{
			Guid acct = config.AccountID.Value;
			Guid loc = config.LocationID.Value;
			var completeDir = Path.Combine(config.ProcessingDirectory, _complete);
			var bulkDir = Path.Combine(config.ProcessingDirectory, _bulk);
			var latentDir = Path.Combine(config.ProcessingDirectory, _latent);
			var today = DateTime.Now.ToString("yyyy-MM-dd");
			var dir = Path.Combine(completeDir, today);
			byte[] uploadbytes = bytes;
			bool result = false;

			if (forceUpload)
			{
				var res = APIUtil.ReplacePhoto(config.Token, acct, loc, uploadbytes, dateCreated, fName, config.Tags);
				if (res is not null && res.Exists)
				{
					if (!Directory.Exists(dir))
					{
						Directory.CreateDirectory(dir);
					}
					// "hh" is a 12-hour clock, so a replacement at 14:05:09 is stored as "020509-"
					// plus the server's file name.
					File.Move(file, Path.Combine(dir, $"{DateTime.Now.ToString("hhmmss")}-{res.FileName}"));
					result = true;
				}
				else
				{
					throw new Exception($"Unable to update file: {fName}");
				}
			}
			else
			{
				switch (config.Strategy)
				{
					case UploadStrategy.RealTime:
						var photo = APIUtil.UploadPhoto(config.Token, acct, loc, uploadbytes, dateCreated, fName, config.Tags);
						if (photo is not null)
						{
							if (!photo.Exists)
							{
								throw new Exception($"Photo failed to upload");
							}
							// The full local bytes are attached even when an empty array was
							// uploaded, so template rendering still uses the real image.
							photo.SetLocalBytes(bytes);
							_templates = GetTemplates(config);
							var rt = CreateRenderedTemplates(config.Token, acct, loc, photo, config.Tags);
							// The file is moved when at least one template rendered or the
							// location has none. If templates exist but none rendered, the
							// uploaded photo is deleted again and the file counts as failed.
							if (rt.Any() || !_templates.Any())
							{
								if (!Directory.Exists(dir))
								{
									Directory.CreateDirectory(dir);
								}
								// After a goto from Bulk or DownTime, Strategy is still that
								// value, so those files get the photo GUID name, for example
								// "{guid}.jpg" in the bulk folder.
								string newFileName = (config.Strategy == UploadStrategy.RealTime) ? $"{DateTime.Now.ToString("hhmmss")}-{fName}" : $"{photo.GUID.ToString()}.jpg";
								string newFilePath = Path.Combine(dir, newFileName);
								if (File.Exists(newFilePath))
								{
									File.Delete(newFilePath);
								}
								File.Move(file, newFilePath);
								result = true;
								AddQueueMessage("Uploaded file {0}", fName);
							}
							else
							{
								APIUtil.Delete(config.Token, photo);
								throw new Exception("No template rendered");
							}
						}
						else
						{
							throw new Exception($"Unable to upload file: {fName}");
						}
						break;
					case UploadStrategy.Bulk:
						dir = bulkDir;
						// Bulk uploads an empty placeholder and parks the file in the bulk folder;
						// ProcessBulkFiles later sends the real bytes through ReplacePhoto because
						// it passes forceUpload true.
						uploadbytes = new byte[0];
						goto case UploadStrategy.RealTime;
					case UploadStrategy.DownTime:
						// DownTime parks the file in the latent folder, which UploadCurrentPhotos
						// processes with forceUpload true whenever the main folder is empty.
						dir = latentDir;
						uploadbytes = new byte[0];
						goto case UploadStrategy.RealTime;
					default:
						throw new BadDataException($"Invalid upload strategy");
				}
			}

			return result;
		}

		private int ProcessFolder(LocalConfig config, string dir, string[] files, bool forceUpload)
		{
			int count = 0;
			// When no images are left, any leftover ".tmp" markers in the folder are removed.
			if (!files.Any())
			{
				var tmp = Directory.GetFiles(dir, "*.tmp", SearchOption.TopDirectoryOnly);
				foreach (var t in tmp)
				{
					try
					{
						File.Delete(t);
					}
					catch (Exception ex)
					{
						AddQueueMessage(ex.Message);
					}
				}
			}

			foreach (var file in files)
			{

				string fName = Path.GetFileName(file);

				var tempFile = file + ".tmp";
				if (File.Exists(tempFile))
				{
					// A marker younger than three minutes means the file is being worked on, so it
					// is skipped. An older marker is treated as stale and deleted.
					if (File.GetCreationTimeUtc(tempFile) > DateTime.UtcNow.AddMinutes(-3))
					{
						continue;
					}
					else
					{
						try
						{
							File.Delete(tempFile);
						}
						catch (Exception ex)
						{
							AddQueueMessage(ex.Message);
						}
					}
				}

				// Rechecked because deleting the stale marker may have failed; the file then waits
				// for a later pass.
				if (!File.Exists(tempFile))
				{
					// The count rises once per failure, so a file that failed five times (count 5
					// > 4) is moved to the error folder on its next pass without another attempt.
					if (_failedUploads.ContainsKey(fName) && _failedUploads[fName] > 4)
					{
						var errorDir = Path.Combine(config.ProcessingDirectory, _error);
						if (!Directory.Exists(errorDir))
						{
							Directory.CreateDirectory(errorDir);
						}
						var errorFile = Path.Combine(errorDir, fName);
						if (File.Exists(errorFile))
						{
							File.Delete(errorFile);
						}
						File.Move(file, errorFile);
					}
					else
					{
						try
						{
							// The empty marker file is written first, so the age check above sees
							// it while this file is in progress.
							File.WriteAllText(tempFile, string.Empty);

							string contentType = BaseUtil.GetContentType(file);
							var bytes = File.ReadAllBytes(file);

							DateTime dateCreated = GetDateTakenFromImage(file);
							// MinValue means no date could be read from the image, so the file's
							// creation time is used instead.
							if (dateCreated == DateTime.MinValue)
							{
								dateCreated = File.GetCreationTime(file);
							}

							count += ProcessPhoto(config, file, forceUpload, bytes, dateCreated, fName) ? 1 : 0;
							if (_failedUploads.ContainsKey(fName))
							{
								_failedUploads.Remove(fName);
							}
							// A forced DownTime pass stops after six successes (count > 5),
							// leaving the rest for later ticks.
							if (config.Strategy == UploadStrategy.DownTime && forceUpload && count > 5)
							{
								break;
							}
						}
						catch (Exception ex)
						{
							AddQueueMessage("Error with {0} ({1})", fName, ex.Message);
							if (!_failedUploads.ContainsKey(fName))
							{
								_failedUploads.Add(fName, 0);
							}
							_failedUploads[fName]++;
						}
						finally
						{
							// Random.Next excludes its upper bound, so the pause is 50 to 199 ms.
							// The marker is removed whether processing succeeded or failed.
							Thread.Sleep(new Random().Next(50, 200));
							if (File.Exists(tempFile))
							{
								File.Delete(tempFile);
							}
						}
						if (ShouldStop())
						{
							break;
						}
					}
				}
			}

			if (files.Any())
			{
				AddQueueMessage("Uploaded {0}/{1} successfully", count, files.Count());
			}

			return count;
		}

		private void UploadCurrentPhotos(LocalConfig config)
		{
			_timer.Stop();
			try
			{
				GetTemplates(config);
				var dir = config.ProcessingDirectory;
				var mainFiles = GetFiles(dir);
				// Latent files are processed only on ticks where the main folder has no images, so
				// new photos go first.
				if (mainFiles.Length == 0)
				{
					ProcessLatentFiles(config);
				}
				else
				{
					ProcessMainFiles(config, dir);
				}
			}
			catch (Exception ex)
			{
				// A failure only sets the Error status; the finally block still reschedules the
				// timer unless a stop was requested.
				SetStatus(AgentStatus.Error, ex.Message);
			}
			finally
			{
				if (!ShouldStop())
				{
					_timer.Start();
				}
			}
		}

		public DateTime GetDateTakenFromImage(string path)
		{
			try
			{
				using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
				using (System.Drawing.Image myImage = System.Drawing.Image.FromStream(fs, false, false))
				{
					PropertyItem propItem = myImage.GetPropertyItem(36867);
					// Only the first two colons become dashes, turning "yyyy:MM:dd HH:mm:ss" into
					// a date-time string that DateTime.Parse accepts. Any failure while reading or
					// parsing returns MinValue.
					string dateTaken = new Regex(":").Replace(System.Text.Encoding.UTF8.GetString(propItem.Value), "-", 2);
					return DateTime.Parse(dateTaken);
				}
			}
			catch
			{
				return DateTime.MinValue;
			}
		}

		/// <summary>
		/// Renders every cached template with the photo into a random temp folder, then saves all
		/// results in one API call and deletes the temp files. A template that fails is logged and
		/// skipped. If the whole method fails, it returns an empty list, which makes ProcessPhoto
		/// delete the uploaded photo when the location has templates.
		/// </summary>
		protected List<RenderedTemplate> CreateRenderedTemplates(string authToken, Guid acct, Guid loc,
			Photo photo, List<string> tags)
		{
			try
			{
				List<RenderedTemplate> result = new List<RenderedTemplate>();
				List<string> filesToDelete = new List<string>();
				List<APIFile> apiFiles = new List<APIFile>();
				TemplateInfo ti = new TemplateInfo()
				{
					Photos = new List<Photo>() { photo }
				};

				string tmpDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName().Replace(".", ""));
				Directory.CreateDirectory(tmpDir);

				foreach (var t in _templates)
				{
					var physicalLocation = string.Empty;
					var height = 0;
					var width = 0;
					TemplateVersion version = TemplateVersion.V2;
					Guid? fileTemplateGuid = null;
					Guid? templateGuid = null;

					try
					{
						switch (t)
						{
							case FileTemplate v2FT:
								// Clearing first makes the uploaded photo the only dynamic image
								// in the render.
								v2FT.DynamicImages.Clear();
								v2FT.DynamicImages.Add(photo);
								var bmp = v2FT.Render();
								height = v2FT.HeightPx;
								width = v2FT.WidthPx;
								physicalLocation = FileUtil.SaveFile(Path.Combine(tmpDir, v2FT.GetFileName()), bmp);
								fileTemplateGuid = v2FT.GUID;
								break;
							case PhotoTemplate v1Template:
								v1Template.RenderImage(ti);
								physicalLocation = v1Template.SaveFile(tmpDir, ti);
								height = v1Template.Canvas.HeightPx;
								width = v1Template.Canvas.WidthPx;
								templateGuid = v1Template.GUID;
								version = TemplateVersion.V1;
								break;
						}

						// For a template of neither type, the path is still empty here, so this
						// read throws and the template is logged as failed.
						var bytes = File.ReadAllBytes(physicalLocation);
						string fName = Path.GetFileName(physicalLocation);
						string contentType = BaseUtil.GetContentType(physicalLocation);

						RenderedTemplate rt = new RenderedTemplate()
						{
							HeightInPx = height,
							WidthInPx = width,
							Name = t.Name,
							TemplateGUID = templateGuid,
							FileTemplateGUID = fileTemplateGuid,
							PrimaryPhotoGUID = photo.GUID,
							TemplateType = t.TemplateType,
							LocationID = loc,
							TemplateVersion = version,
						};
						result.Add(rt);

						apiFiles.Add(new APIFile(fName, DateTime.UtcNow, bytes, tags));
					}
					catch (Exception ex)
					{
						AddQueueMessage(ex.Message);
						AddQueueMessage("Failed template: " + t.Name);
					}
					finally
					{
						// Added even when empty; the cleanup loop skips empty paths.
						filesToDelete.Add(physicalLocation);
					}
				}

				try
				{
					return APIUtil.SaveRenderedTemplates(authToken, acct, loc, apiFiles, result);
				}
				finally
				{
					foreach (var f in filesToDelete)
					{
						if (!string.IsNullOrEmpty(f) && File.Exists(f))
						{
							File.Delete(f);
						}
					}
					// The non-recursive delete needs the folder to be empty, which holds only if
					// the file deletes above succeeded.
					Directory.Delete(tmpDir);
				}
			}
			catch (Exception ex)
			{
				AddQueueMessage(ex.Message);
				return new List<RenderedTemplate>();
			}
		}
	}
}
