/*
 * A stored V1 photo template: a canvas and a list of template photos, kept in the database as the
 * JSON strings RawCanvas and RawTemplatePhotos. PostLoad turns those strings into objects after
 * loading, and PreSave turns the objects back into strings before saving. RenderImage draws the
 * canvas with a TemplateInfo and caches both the bitmap and the info. SaveFile reuses that cache
 * or renders again, then writes a JPEG named from FileNamePattern or Name. Static queries fetch
 * templates by account, location and active flag, and Activate and Deactivate persist the flag
 * change at once.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using PhotoBooth.Base.DB;
using PhotoBooth.Base.Models.Base;
using PhotoBooth.Base.Models.Interfaces;
using PhotoBooth.Base.Utils;
using Formatting = Newtonsoft.Json.Formatting;
using JsonConvert = Newtonsoft.Json.JsonConvert;

namespace PhotoBooth.Base.Models.Template
{
	public class PhotoTemplate : BaseItem, IAccountOwned, ILocationOptional, ITemplate
	{
		/// <summary>
		/// Last rendered bitmap and the info it was drawn with; RenderImage fills both, and
		/// SaveFile reads them to skip a second render.
		/// </summary>
		private Bitmap _renderedImage;
		private TemplateInfo _renderedInfo;
		
		public TemplateVersion Version => TemplateVersion.V1;

		[FieldSize(FieldSizeAttribute.MaxLength)]
		public string RawCanvas { get; set; }

		[FieldSize(FieldSizeAttribute.MaxLength)]
		public string RawTemplatePhotos { get; set; }

		[FieldSize(128)]
		public string Name { get; set; }

		[FieldSize(256)]
		public string FileNamePattern { get; set; }

		public Guid? ProductGUID { get; set; }

		public TemplateCanvas Canvas { get; set; } = new TemplateCanvas();
		public List<Photo> TemplatePhotos { get; set; } = new List<Photo>();

		[FieldSize(40)]
		public TemplateType TemplateType { get; set; }

		[TableReference(typeof(Account), "GUID")]
		public Guid AccountID { get; set; }
		public PhotoLookup LastLookup = new PhotoLookup(PhotoLookupType.Template, 0);
		
		[TableReference(typeof(Location), "GUID")]
		public Guid? LocationID { get; set; }
		
		public bool IsActive { get; set; } = true;

		public bool UseGreenScreen { get; set; }
		public List<string> TokensUsed { get; set; } = new List<string>();

		public PhotoTemplate() : base(0)
		{

		}

		public PhotoTemplate(long id) : base(id)
		{
			Load<PhotoTemplate>(id);
		}
		
		public PhotoTemplate(Guid guid) : base(guid)
		{
			Load<PhotoTemplate>(guid);
		}

		/// <summary>
		/// Builds an unsaved template whose canvas has the given pixel size; nothing is loaded from
		/// the database.
		/// </summary>
		public PhotoTemplate(int widthPx, int heightPx)
		{
			Canvas = new TemplateCanvas(widthPx, heightPx);
		}

		public override void PostLoad()
		{
			// Replaces the empty defaults from the property initializers with the JSON held in the
			// raw columns.
			TemplatePhotos = JsonConvert.DeserializeObject<List<Photo>>(RawTemplatePhotos);
			Canvas = JsonConvert.DeserializeObject<TemplateCanvas>(RawCanvas);
		}

		public override void PreSave()
		{
			RawTemplatePhotos = JsonConvert.SerializeObject(TemplatePhotos);
			RawCanvas = JsonConvert.SerializeObject(Canvas);
		}

		public override void Delete(User user)
		{
			Delete(this, user);
		}

		public override void Save(User user)
		{
			Save(this, user);
		}

		public Bitmap RenderImage(TemplateInfo info)
		{
			_renderedInfo = info;
			return _renderedImage = Canvas.Render(this, info);
		}

		public string SaveFile(string rootPath, TemplateInfo info)
		{
			// Renders only when nothing is cached for this info.
			if (_renderedImage == null || _renderedInfo != info)
			{
				RenderImage(info);
			}
			
			// The file name is the pattern, or Name when no pattern is set, with its tokens filled
			// from this template and the first dynamic photo. For example, pattern "Booth" gives
			// rootPath\Booth.jpg.
			Photo currentPhoto = info.GetCurrentPhoto(this, PhotoLookup.FirstDynamic);
			string modFileName = BaseUtil.ReplaceTextContent(FileNamePattern ?? Name, this, currentPhoto);
			string path = Path.Combine(rootPath, modFileName + ".jpg");

			// An existing file at that path is removed first, so the new render replaces it.
			if (File.Exists(path))
			{
				File.Delete(path);
			}

			_renderedImage.Save(path, ImageFormat.Jpeg);
			return path;
		}

		public string RenderHTML(TemplateInfo info)
		{
			return Canvas.RenderHTML(this, info);
		}

		public static List<PhotoTemplate> GetAll()
		{
			return GetAll<PhotoTemplate>();
		}

		public static List<PhotoTemplate> GetAllByAccount(Guid acctID, Guid locID)
		{
			// Account and location must both match exactly. Results are newest first by
			// DateCreated, capped at 25.
			List<ColumnSearch> columnSearches = new List<ColumnSearch>
			{
				new ColumnSearch("AccountID", acctID, DataMatchType.ExactMatch),
				new ColumnSearch("LocationID", locID, DataMatchType.ExactMatch)
			};

			return GetList<PhotoTemplate>(columnSearches, "DateCreated", "DESC", 25).Results;
		}
		
		public static List<PhotoTemplate> GetActiveByAccount(Guid acctID)
		{
			// Only active templates for the account, from any location, newest 25 first.
			List<ColumnSearch> columnSearches = new List<ColumnSearch>
			{
				new ColumnSearch("IsActive", true, DataMatchType.ExactMatch),
				new ColumnSearch("AccountID", acctID, DataMatchType.ExactMatch),
			};

			return GetList<PhotoTemplate>(columnSearches, "DateCreated", "DESC", 25).Results;
		}
		
		public static List<PhotoTemplate> GetActiveByLocation(Guid acctID, Guid locID)
		{
			// Uses the stored procedure PhotoTemplateGetByLocation with no row cap applied here.
			// The DBBase is disposed once the list is returned.
			List<SqlParameter> parameters = new List<SqlParameter>
			{
				new SqlParameter("@AccountID", acctID), 
				new SqlParameter("@LocationID", locID),
			};

			using (DBBase db = new DBBase())
			{
				return db.GetResultList<PhotoTemplate>("PhotoTemplateGetByLocation", parameters);
			}
		}

		/// <summary>
		/// Saves immediately, so the user must be valid for Save.
		/// </summary>
		public void Activate(User user)
		{
			IsActive = true;
			Save(user);
		}

		public void Deactivate(User user)
		{
			IsActive = false;
			Save(user);
		}
	}
}
