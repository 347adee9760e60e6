/*
 * Stores a photo record that saves and loads through the shared BaseItem path. It keeps its tag
 * list in a JSON text column and tracks approval, favorite and print state. Its image bytes come
 * from a cached buffer, an inline data URI or a download. Tags are written to RawTags in PreSave
 * and parsed back in PostLoad, so the list and the column only agree around those two calls.
 * Rendered versions are built lazily into a private dictionary, either from a per-photo query on
 * first read of Versions or from preloaded lists given to SetVersions. Once filled, that
 * dictionary is not rebuilt.
 */
using Newtonsoft.Json;
using PhotoBooth.Base.DB;
using PhotoBooth.Base.Models.Base;
using PhotoBooth.Base.Models.Interfaces;
using PhotoBooth.Base.Models.Print;
using PhotoBooth.Base.Models.Store;
using PhotoBooth.Base.Models.Template;
using PhotoBooth.Base.Models.Template.V2;
using PhotoBooth.Base.Utils;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;

namespace PhotoBooth.Base.Models
{
    public class Photo : BaseItem, IPrintable, IAccountOwned, ILocationOwned
    {
        [FieldSize(512)]
        public string URL { get; set; }

        public int WidthInPx { get; set; }

        public int HeightInPx { get; set; }

        public DateTime? DateApproved { get; set; }

        /// <summary>
        /// Divides as doubles, so a 1200x800 photo gives 1.5. A zero height yields Infinity or NaN
        /// instead of throwing.
        /// </summary>
        public double AspectRatio { get { return (double)WidthInPx / (double)HeightInPx; } }

        /// <summary>
        /// Formats to two decimals and swaps the point for a dash, so 1.5 becomes "1-50" on a
        /// culture that uses "." as the decimal separator.
        /// </summary>
        public string FormattedRatio { get { return AspectRatio.ToString("n2").Replace(".", "-"); } }

        /// <summary>
        /// Uses the approval time when there is one, otherwise the creation time. Denial clears
        /// DateApproved, so a denied photo shows its creation time.
        /// </summary>
        public string Date { get { return (DateApproved ?? DateCreated).ToString("M/d/yyyy"); } }
        public string Time { get { return (DateApproved ?? DateCreated).ToString("h:mm tt"); } }



        /// <summary>
        /// Always derived from the last path segment of URL. The setter ignores any value assigned
        /// to it.
        /// </summary>
        [FieldSize(100)]
        public string FileName { get { return System.IO.Path.GetFileName(URL); } set { } }

        /// <summary>
        /// Defaults to an empty JSON array, so PostLoad parses it to an empty list instead of null.
        /// </summary>
        [FieldSize(FieldSizeAttribute.MaxLength)]
        public string RawTags { get; set; } = "[]";

        public List<string> Tags { get; set; } = new List<string>();

        public bool IsApproved { get; set; }

        public bool IsProcessed { get; set; }

        public bool IsFavorite { get; set; }

        public int PrintCount { get; set; }
        public int CopiesPrinted { get; set; }

        public DateTime? LastPrinted { get; set; }

        public DateTime? DateTaken { get; set; }

        [TableReference(typeof(Shift), ReferenceProperty.GUID)]
        public Guid? ShiftGUID { get; set; }

        [TableReference(typeof(Location), ReferenceProperty.GUID)]
        public Guid LocationID { get; set; }

        [TableReference(typeof(Account), ReferenceProperty.GUID)]
        public Guid AccountID { get; set; }

        /// <summary>
        /// Versions returns null unless this flag is set to true.
        /// </summary>
        public bool LoadVersions { get; set; }

        // Versions as a dictionary with key/value of templateGuid/RenderedTemplate
        private Dictionary<Guid, RenderedTemplateInfo> _versions;
        /// <summary>
        /// The setter discards what it is given, so assigning or deserializing Versions never
        /// replaces the cached _versions dictionary.
        /// </summary>
        public Dictionary<Guid, RenderedTemplateInfo> Versions
        {
            get
            {
                if (!LoadVersions)
                {
                    return null;
                }
                return GetVersions();
            }
            set
            {

            }
        }
        /// <summary>
        /// Filled only through SetLocalBytes. When it is non-empty, GetBytes returns it without
        /// touching URL.
        /// </summary>
        private byte[] LocalBytes { get; set; }

        public Photo() : base(0) { }

        public Photo(long id) : base(id)
        {
            Load<Photo>(id);
        }

        public Photo(Guid guid) : base(guid)
        {
            Load<Photo>(guid);
        }

        public override void PreSave()
        {
            base.PreSave();
            // Copies the in-memory Tags list into RawTags. Edits made to Tags after this point are
            // not reflected in the column value.
            RawTags = JsonConvert.SerializeObject(Tags);
        }

        public override void PostLoad()
        {
            base.PostLoad();
            // A null RawTags is treated as "[]". Malformed JSON throws from the deserializer.
            Tags = JsonConvert.DeserializeObject<List<string>>(RawTags ?? "[]");
        }

        public override void Delete(User user)
        {
            BaseItem.Delete(this, user);
        }

        public override void Save(User user)
        {
            BaseItem.Save(this, user);
        }

        public byte[] GetBytes()
        {
            // An empty array counts as absent, so the call falls through to URL.
            if (LocalBytes != null && LocalBytes.Length > 0)
            {
                return LocalBytes;
            }
            // A null URL throws NullReferenceException here. A data URI is decoded inline and any
            // other URL is downloaded.
            if (URL.StartsWith("data:"))
            {
                // Skips past the first comma, so "data:image/png;base64,AAAA" decodes "AAAA". If
                // there is no comma, IndexOf returns -1, index becomes 0 and the whole string is
                // decoded.
                int index = URL.IndexOf(",") + 1;
                return Convert.FromBase64String(URL.Substring(index));
            }
            else
            {
                return WebUtil.DownloadBytes(URL);
            }
        }

        public void SetLocalBytes(byte[] bytes) { LocalBytes = bytes; }

        public void Print(User user, int quantity)
        {
            // Records the print through BaseItem's shared print helper, then saves immediately so
            // the change is persisted.
            base.Print(this, quantity);
            Save(user);
        }

        public void Approve(User user)
        {
            SetStatus(true, user);
        }

        public void Deny(User user)
        {
            SetStatus(false, user);
        }

        public void Favorite(User user)
        {
            IsFavorite = true;
            Save(user);
        }

        /// <summary>
        /// Both approval and denial mark the photo processed and save it. Only approval keeps a
        /// DateApproved timestamp, in UTC.
        /// </summary>
        protected void SetStatus(bool isApproved, User user)
        {
            IsApproved = isApproved;
            IsProcessed = true;
            DateApproved = DateTime.UtcNow;
            if (!isApproved)
            {
                DateApproved = null;
            }
            Save(user);
        }

        protected Dictionary<Guid, RenderedTemplateInfo> GetVersions()
        {
            // rendered templates
            if (_versions == null)
            {
                // Costs one query per photo. For a list of photos, preloading with
                // RenderedTemplate.GetByPhotoList and SetVersions avoids that.
                var rendered = RenderedTemplate.GetByPhoto(GUID);
                UpdateVersions(rendered, null, null);
            }
            return _versions;
        }

        public void SetVersions(IEnumerable<RenderedTemplate> renderedTemplates, IEnumerable<PhotoTemplate> templates, IEnumerable<FileTemplate> fileTemplates)
        {
            // Only the first call has any effect. Once _versions exists, later calls and
            // GetVersions reuse it.
            if (_versions == null)
            {
                UpdateVersions(renderedTemplates, templates, fileTemplates);
            }
        }

        private void UpdateVersions(IEnumerable<RenderedTemplate> rendered, IEnumerable<PhotoTemplate> templates, IEnumerable<FileTemplate> fileTemplates)
        {
            if (_versions == null)
            {
                _versions = new Dictionary<Guid, RenderedTemplateInfo>();
            }
            // Null lookups become empty lists, so every rendering falls through to loading its
            // template individually by GUID.
            if (templates == null) { templates = new List<Template.PhotoTemplate>(); }
            if (fileTemplates == null) { fileTemplates = new List<FileTemplate>(); }
            Dictionary<Guid, PhotoTemplate> dictTemplates = new Dictionary<Guid, PhotoTemplate>();
            foreach (var t in templates)
            {
                // Dictionary.Add throws if the supplied templates contain the same GUID twice.
                dictTemplates.Add(t.GUID, t);
            }
            Dictionary<Guid, FileTemplate> dictFileTemplates = new Dictionary<Guid, FileTemplate>();
            foreach (var t in fileTemplates)
            {
                dictFileTemplates.Add(t.GUID, t);
            }
            foreach (var r in rendered)
            {
                RenderedTemplateInfo info = new RenderedTemplateInfo { Rendering = r };
                // A V2 rendering must have FileTemplateGUID and any other must have TemplateGUID.
                // Calling .Value on a null GUID throws InvalidOperationException.
                if (r.TemplateVersion == TemplateVersion.V2)
                {
                    // Uses the preloaded template when present. Otherwise it constructs one by
                    // GUID, which loads it on the spot.
                    var t = dictFileTemplates.ContainsKey(r.FileTemplateGUID.Value) ? dictFileTemplates[r.FileTemplateGUID.Value] : new FileTemplate(r.FileTemplateGUID.Value);
                    // Blanks the layer, image and token data in place. A template object taken
                    // from the caller's list is therefore changed for everyone holding it,
                    // including other photos that share it.
                    t.RawLayers = "";
                    t.RawStaticImages = "";
                    t.RawTokens = "";
                    t.Layers.Clear();
                    t.StaticImages.Clear();
                    t.TokensUsed.Clear();
                    info.V2Template = t;
                }
                else
                {
                    var t = dictTemplates.ContainsKey(r.TemplateGUID.Value) ? dictTemplates[r.TemplateGUID.Value] : new PhotoTemplate(r.TemplateGUID.Value);
                    t.RawCanvas = "";
                    t.RawTemplatePhotos = "";
                    t.Canvas = null;
                    t.TemplatePhotos.Clear();
                    info.V1Template = t;
                }
                // Keyed by the info's own freshly generated GUID, not the template GUID. Keys
                // never collide, and two renderings of the same template produce two entries.
                _versions.Add(info.GUID, info);
            }
        }

        /// <summary>
        /// Runs the PhotoDedupeByShift stored procedure for one shift. Which photos it affects is
        /// decided in the database.
        /// </summary>
        public static void DedupeByShift(Guid shiftGUID)
        {
            using (DBBase db = new DBBase())
            {
                db.ExecuteNonQuery("PhotoDedupeByShift", new List<SqlParameter>
                {
                    new SqlParameter("@ShiftGUID", shiftGUID)
                });
            }
        }
    }
}
