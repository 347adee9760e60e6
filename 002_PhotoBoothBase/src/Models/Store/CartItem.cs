/*
 * Describes one cart line, stored inside the cart's JSON, that points at a photo, an optional
 * chosen rendered template and a copy count. Photo, ToPrint and PrintOptions fetch their objects
 * lazily on first read and cache them, but only while LoadReferences is true; otherwise they
 * return whatever is cached, possibly null.
 */
using PhotoBooth.Base.Models.Interfaces;
using PhotoBooth.Base.Models.Template;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PhotoBooth.Base.Models.Store
{
    public class CartItem
    {
        public Guid? GUID { get; set; } = Guid.NewGuid();

        public DateTime? DateAdded { get; set; } = DateTime.UtcNow;

        public Guid? RenderedTemplateGUID { get; set; }

        public Guid PhotoGUID { get;set; }

        public Guid CartGUID { get; set; }

        public Guid? ProductGUID { get; set; }

        public int Quantity { get; set; }

        public RenderedTemplate ToPrint
        {
            get => GetRenderedTemplate();
        }

        public Photo Photo
        {
            get => GetPhoto();
        }

        public List<RenderedTemplate> PrintOptions
        {
            get => GetPrintOptions();
        }

        /// <summary>
        /// Defaults to true; when false the getters do no lookups at all.
        /// </summary>
        public bool LoadReferences { get; set; } = true;

        private Photo _photo;
        protected Photo GetPhoto()
        {
            if (_photo == null)
            {
                if (LoadReferences == true)
                {
                    _photo = new Photo(PhotoGUID);
                }
            }
            return _photo;
        }

        private RenderedTemplate _renderedTemplate;
        protected RenderedTemplate GetRenderedTemplate()
        {
            if (_renderedTemplate == null)
            {
                // Stays null when no template was chosen, so callers such as Cart.Print must check
                // the result.
                if (RenderedTemplateGUID.HasValue && LoadReferences == true)
                {
                    _renderedTemplate = new RenderedTemplate(RenderedTemplateGUID.Value);
                }
            }
            return _renderedTemplate;
        }

        private List<RenderedTemplate> _printOptions;
        protected List<RenderedTemplate> GetPrintOptions()
        {
            // An empty cached list counts as not loaded, so a photo with no print templates is
            // queried again on every read.
            if (_printOptions == null || !_printOptions.Any())
            {
                if (LoadReferences == true)
                {
                    var list = RenderedTemplate.GetByPhoto(PhotoGUID);
                    _printOptions = new List<RenderedTemplate>();
                    _printOptions.AddRange(list.Where(a => a.TemplateType == TemplateType.Print));
                }
            }
            return _printOptions;
        }

        public CartItem() : base() { }
    }
}
