/*
 * Tracks a downloadable zip of a cart's print-rendered photos. Create reuses the cart's existing
 * record or starts a new one, gathers the print templates of each item's photo, downloads them in
 * parallel into a temp folder, zips it, uploads the zip to CDN storage and saves the URL and size.
 * The temp folder and zip are removed whether or not the upload succeeds. GetByCode and GetByCart
 * look records up through stored procedures, and GetQRCode encodes FileURL as an image.
 */
using Newtonsoft.Json;
using PhotoBooth.Base.DB;
using PhotoBooth.Base.Models.Base;
using PhotoBooth.Base.Models.Interfaces;
using PhotoBooth.Base.Models.Query;
using PhotoBooth.Base.Models.Template;
using PhotoBooth.Base.Utils;
using QRCoder;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace PhotoBooth.Base.Models.Store
{
    public class CartDownload : BaseItem, ILocationOwned
    {
        /// <summary>
        /// GUID of the cart which this status is tracking
        /// </summary>
        [TableReference(typeof(PhotoBooth.Base.Models.Store.Cart), "GUID")]
        public Guid CartGUID { get; set; }

        /// <summary>
        /// Anonymous URL from which the files can be downloaded
        /// </summary>
        [FieldSize(256)]
        public string FileURL { get; set; }

        /// <summary>
        /// Option download code for the basic app - will only provide a subset of download options.
        /// </summary>
        [FieldSize(12)]
        public string Code { get; set; }

        /// <summary>
        /// Set from the byte length of the uploaded zip.
        /// </summary>
        public long FileSize { get; set; }

        /// <summary>
        /// Computed on each read from PropsUtil.AppURL with "/#" appended; it does not depend on
        /// FileURL.
        /// </summary>
        public string AppURL { get => GetApplicationURL(); }

        [TableReference(typeof(PhotoBooth.Base.Models.Base.Location), "GUID")]
        public Guid LocationID { get; set; }

        public CartDownload() : base()
        {            
        }

        public CartDownload(long id) : base(id)
        {
            Load<CartDownload>(id);
        }

        public CartDownload(Guid guid) : base(guid)
        {
            Load<CartDownload>(guid);
        }

        public override void Delete(User user)
        {
            BaseItem.Delete<CartDownload>(this, user);
        }

        public override void Save(User user)
        {
            BaseItem.Save<CartDownload>(this, user);
        }
        
        /// <summary>
        /// A 12-character random code is assigned only while Code is empty, so it stays fixed after
        /// the first save and fits the 12-character field.
        /// </summary>
        public override void PreSave()
        {
            if (string.IsNullOrEmpty(Code))
            {
                Code = BaseUtil.GetRandomString(12);
            }
        }

        /// <summary>
        /// A code with no match throws rather than returning null, unlike GetByCart; with several
        /// matches the first row is returned.
        /// </summary>
        public static CartDownload GetByCode(string code)
        {
            using var dbb = new DBBase();
            var list = dbb.GetResultList<CartDownload>("CartDownloadGetByCode", new List<SqlParameter>() { new SqlParameter("@Code", code) });
            if (list.Any())
            {
                return list.First();
            }
            else
            {
                throw new Exception("No results found");
            }
        }

        /// <summary>
        /// Null means the cart has no download record yet, which Create uses to choose between
        /// reuse and a new record.
        /// </summary>
        public static CartDownload GetByCart(Guid guid)
        {
            using var dbb = new DBBase();
            var list = dbb.GetResultList<CartDownload>("CartDownloadGetByCart", new List<SqlParameter>() { new SqlParameter("@CartGUID", guid) });
            if (list.Any())
            {
                return list.First();
            }
            return null;
        }

        public static CartDownload Create(Cart cart, User user)
        {
            CartDownload status = GetByCart(cart.GUID);
            if (status == null)
            {
                status = new CartDownload();
                status.CartGUID = cart.GUID;
                status.LocationID = cart.LocationID;
            }

            // Keyed by rendered template ID, so a template reached through two cart items is
            // downloaded only once.
            Dictionary<long, string> photos = new Dictionary<long, string>();
            foreach(var item in cart.Items)
            {
                item.LoadReferences = true;
                // Keeps print-type templates of the item's photo: all of them when no
                // RenderedTemplateGUID is set, otherwise just the chosen one. Example: a photo
                // with three print templates gives three entries when unset, one when set.
                foreach(var toPrint in RenderedTemplate.GetByPhoto(item.PhotoGUID).Where(t =>
                {
                    return t.TemplateType == TemplateType.Print && 
                    (item.RenderedTemplateGUID == null ||
                        (t.GUID == item.RenderedTemplateGUID));
                    }))
                {
                    if (!photos.ContainsKey(toPrint.ID))
                    {
                        photos.Add(toPrint.ID, toPrint.URL);
                    }
                }
            }

            var tmpPath = Path.GetTempPath();
            // The folder is named after Code, or after the cart GUID while no code exists yet; the
            // zip sits beside it with ".zip" appended.
            string directory = Path.Combine(tmpPath, status.Code ?? status.CartGUID.ToString());
            string zipFilePath = $"{directory}.zip";
            string name = Path.GetFileName(zipFilePath);

            try
            {
                // Leftovers from an earlier run under the same name are removed before
                // downloading.
                ClearDirectory(directory);
                Directory.CreateDirectory(directory);
                long totalBytes = 0;
                Parallel.ForEach(photos, (file) =>
                {
                    string filename = Path.GetFileName(file.Value);
                    // Prefixing the template ID keeps two templates with the same file name from
                    // overwriting each other.
                    string filePath = Path.Combine(directory, $"{file.Key}-{filename}");
                    var data = WebUtil.DownloadFileBytes(file.Value, out long size, out Encoding enc);
                    File.WriteAllBytes(filePath, data);
                    totalBytes += size;
                });

                // ZipFile.CreateFromDirectory throws if the destination file already exists, so
                // any old zip is deleted first.
                if (File.Exists(zipFilePath))
                {
                    File.Delete(zipFilePath);
                }
                ZipFile.CreateFromDirectory(directory, zipFilePath);

                string dateStr = DateTime.Now.ToString("yyyy-MM-dd");
                // The upload path joins with '/' a fixed prefix, the local date as yyyy-MM-dd, the
                // record ID and the zip file name.
                string fullPath = string.Join("/", new List<object>() { "noe", "downloads", dateStr, status.ID, name });

                var bytes = File.ReadAllBytes(zipFilePath);
                status.FileURL = AzureUtil.SaveFileToCDN("photos", fullPath, bytes, "application/zip", true);
                status.FileSize = bytes.Length;
            }
            finally
            {
                // Runs even when a download or the upload throws; the exception still propagates,
                // and the record is then not saved.
                ClearDirectory(directory);
                if (File.Exists(zipFilePath))
                {
                    File.Delete(zipFilePath);
                }
            }
            

            status.Save(user);
            return status;
        }

        public Bitmap GetQRCode()
        {
            QRCodeGenerator generator = new QRCodeGenerator();

            // ECC level Q lets roughly a quarter of the symbol be damaged and still read;
            // GetGraphic(20) draws 20 pixels per module.
            QRCodeData data = generator.CreateQrCode(FileURL, QRCodeGenerator.ECCLevel.Q);
            QRCode code = new QRCode(data);
            return code.GetGraphic(20);
        }

        public string GetApplicationURL()
        {
            string appUrl = PropsUtil.AppURL;
            return string.Join("/", new List<object>() { appUrl, "#" });
        }

        /// <summary>
        /// Deletes only top-level files and then the folder; a non-recursive Directory.Delete
        /// throws if subfolders exist.
        /// </summary>
        private static void ClearDirectory(string path)
        {
            if (Directory.Exists(path))
            {
                foreach(string file in Directory.GetFiles(path))
                {
                    File.Delete(file);
                }
                Directory.Delete(path);
            }
        }
    }
}
