/*
 * Represents a stored output image made by applying a template to a photo. It records which
 * template produced it, using TemplateGUID for V1 or FileTemplateGUID for V2 according to
 * TemplateVersion. It also keeps the primary photo, size, type and print counts. Save, delete and
 * print go through the shared BaseItem helpers. The static queries fetch renderings for one photo,
 * for a batch of photos in a single call, or for one template.
 */
using Newtonsoft.Json;
using PhotoBooth.Base.DB;
using PhotoBooth.Base.Models.Base;
using PhotoBooth.Base.Models.Interfaces;
using PhotoBooth.Base.Models.Print;
using PhotoBooth.Base.Models.Query;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace PhotoBooth.Base.Models.Template
{
    public class RenderedTemplate : BaseItem, IPrintable, ILocationOptional
    {
        #region Properties

        #region Schema

        [TableReference(typeof(PhotoTemplate), ReferenceProperty.GUID)]
        public Guid? TemplateGUID { get; set; }

        [TableReference(typeof(Models.Template.V2.FileTemplate), ReferenceProperty.GUID)]
        public Guid? FileTemplateGUID { get; set; }

        /// <summary>
        /// Selects which GUID must be set. Photo.UpdateVersions reads FileTemplateGUID for V2 and
        /// TemplateGUID for anything else, and throws if the chosen one is null.
        /// </summary>
        public TemplateVersion TemplateVersion { get; set; } 
        

        [FieldSize(512)]
        public string URL { get; set; }

        [FieldSize(100)]
        public string Name { get; set; }

        public int HeightInPx { get; set; }

        public int WidthInPx { get; set; }

        /// <summary>
        /// Divides as doubles, so 1800x1200 gives 1.5. A zero height yields Infinity or NaN.
        /// </summary>
        public double AspectRatio { get { return (double)WidthInPx / (double)HeightInPx; } }

        [TableReference(typeof(Photo), ReferenceProperty.GUID)]
        public Guid PrimaryPhotoGUID { get; set; }

        public int PrintCount { get; set; }

        public int CopiesPrinted { get; set; }

        public DateTime? LastPrinted { get; set; }

        [FieldSize(30)]
        public TemplateType TemplateType { get; set; }

        [TableReference(typeof(Location), ReferenceProperty.GUID)]
        public Guid? LocationID { get; set; }

        #endregion

        #endregion

        #region Constructors
        /// <summary>
        /// Creates an unsaved instance with id 0 and loads nothing. The id and GUID constructors
        /// fetch the stored row immediately.
        /// </summary>
        public RenderedTemplate() : base(0) { }

        public RenderedTemplate(long id) : base(id)
        {
            Load<RenderedTemplate>(id);
        }

        public RenderedTemplate(Guid guid) : base(guid)
        {
            Load<RenderedTemplate>(guid);
        }

        #endregion

        public override void Delete(User user)
        {
            BaseItem.Delete(this, user);
        }

        public override void Save(User user)
        {
            BaseItem.Save(this, user);
        }

        public void Print(User user, int quantity)
        {
            // Updates the print counters through the shared helper, then saves at once.
            base.Print(this, quantity);
            Save(user);
        }

        #region Rendered template helper methods - to prevent n+1 query 

        /// <summary>
        /// Makes one stored-procedure call for a single photo. Photo.GetVersions calls this once
        /// per photo.
        /// </summary>
        public static List<RenderedTemplate> GetByPhoto(Guid guid)
        {
            using (DBBase db = new DBBase())
            {
                List<SqlParameter> parameters = new List<SqlParameter>
                {
                    new SqlParameter("@GUID", guid)
                };
                return db.GetResultList<RenderedTemplate>("RenderedTemplateGetByPhoto", parameters);
            }
        }
        /// <summary>
        /// Packs all photo GUIDs into one table-valued parameter, so a whole page of photos needs a
        /// single round trip. The results can then be handed to each photo's SetVersions.
        /// </summary>
        public static List<RenderedTemplate> GetByPhotoList(IEnumerable<Guid> guids)
        {
            using (DBBase db = new DBBase())
            {
                var guidTable = Query.GuidTable.ToDataTable(guids);
                List<SqlParameter> parameters = new List<SqlParameter>
                {
                    new SqlParameter("@GUIDs", guidTable)
                };
                return db.GetResultList<RenderedTemplate>("RenderedTemplateGetByPhotoList", parameters);
            }
        }

        /// <summary>
        /// Returns every rendering produced from the given template GUID via the
        /// RenderedTemplateGetByTemplate stored procedure.
        /// </summary>
        public static List<RenderedTemplate> GetByTemplate(Guid guid)
        {
            using (DBBase db = new DBBase())
            {
                List<SqlParameter> parameters = new List<SqlParameter>
                {
                    new SqlParameter("@GUID", guid)
                };
                return db.GetResultList<RenderedTemplate>("RenderedTemplateGetByTemplate", parameters);
            }
        }

        #endregion
    }
}
