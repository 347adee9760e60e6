using Newtonsoft.Json;
using PhotoBooth.Base.Models.Base;
using PhotoBooth.Base.Models.Interfaces;
using PhotoBooth.Base.Utils;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace PhotoBooth.Base.Models.Template.V2
{
    /// <summary>
    /// The V2 template: layers placed in percents of a canvas of WidthPx x HeightPx. Layers, static
    /// images and tokens persist as JSON text in RawLayers, RawStaticImages and RawTokens; PostLoad
    /// and PreSave keep the two forms in step.
    /// </summary>
    public class FileTemplate : BaseItem, IAccountOwned, ILocationOptional, ITemplate
    {
        public TemplateVersion Version => TemplateVersion.V2;

        [FieldSize(128)]
        public string Name { get; set; }

        [FieldSize(40)]
        public TemplateType TemplateType { get; set; }

        [TableReference(typeof(Account), "GUID")]
        public Guid AccountID { get; set; }

        [TableReference(typeof(Location), "GUID")]
        public Guid? LocationID { get; set; }

        public bool IsActive { get; set; } = true;

        public int WidthPx { get; set; }
        public int HeightPx { get; set; }

        [FieldSize(FieldSizeAttribute.MaxLength)]
        public string RawLayers { get; set; }

        [FieldSize(FieldSizeAttribute.MaxLength)]
        public string RawStaticImages { get; set; }

        [FieldSize(FieldSizeAttribute.MaxLength)]
        public string RawTokens { get; set; }

        public List<Layer> Layers { get; set; } = new List<Layer>();
        public List<Photo> StaticImages { get; set; } = new List<Photo>();
        public List<string> TokensUsed { get; set; } = new List<string>();

        /// <summary>
        /// The guest photos of one rendering; they are not stored with the template.
        /// </summary>
        [JsonIgnore]
        public List<Photo> DynamicImages { get; set; } = new List<Photo>();

        public FileTemplate() : base(0)
        {
        }

        public FileTemplate(long id) : base(id)
        {
            Load<FileTemplate>(id);
        }

        public FileTemplate(Guid guid) : base(guid)
        {
            Load<FileTemplate>(guid);
        }

        /// <summary>
        /// Empty or missing JSON text gives an empty list.
        /// </summary>
        public override void PostLoad()
        {
            Layers = FromJson<Layer>(RawLayers);
            StaticImages = FromJson<Photo>(RawStaticImages);
            TokensUsed = FromJson<string>(RawTokens);
        }

        public override void PreSave()
        {
            RawLayers = JsonConvert.SerializeObject(Layers);
            RawStaticImages = JsonConvert.SerializeObject(StaticImages);
            RawTokens = JsonConvert.SerializeObject(TokensUsed);
        }

        private static List<T> FromJson<T>(string raw)
        {
            return string.IsNullOrEmpty(raw) ? new List<T>() : JsonConvert.DeserializeObject<List<T>>(raw) ?? new List<T>();
        }

        public override void Delete(User user)
        {
            Delete(this, user);
        }

        public override void Save(User user)
        {
            Save(this, user);
        }

        /// <summary>
        /// Persists at once; the flag is not changed without a save.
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

        /// <summary>
        /// Replaces the {{TOKEN}}s in text with the values of the first dynamic photo.
        /// </summary>
        public string GetText(string text)
        {
            return BaseUtil.ReplaceTextContent(text, null, DynamicImages.FirstOrDefault());
        }

        /// <summary>
        /// Draws each layer's component at its position, in list order, so later layers lie on top.
        /// The caller owns the returned bitmap.
        /// </summary>
        public Bitmap Render()
        {
            var img = new Bitmap(WidthPx, HeightPx);
            using (var gfx = Graphics.FromImage(img))
            {
                foreach (var layer in Layers)
                {
                    layer.Component.Render(gfx, this, layer.Position);
                }
            }

            return img;
        }

        public string GetFileName()
        {
            return $"{GUID}.jpg";
        }
    }
}
