using PhotoBooth.Base.Models.Base;
using PhotoBooth.Base.Models.Interfaces;
using PhotoBooth.Base.Models.Print;
using PhotoBooth.Base.Models.Query;
using PhotoBooth.Base.Models.Template;
using PhotoBooth.Base.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace PhotoBooth.Base.Models.Store
{
    /// <summary>
    /// Includes what needs to be purchased for what quantity as well as length
    /// </summary>
    public class Product : BaseItem, IAccountOwned, ILocationOptional
    {
        /// <summary>
        /// Number of photos required for this product at the designated 
        /// </summary>
        public int PhotosRequired { get; set; }

        // basic props
        [FieldSize(128)]
        public string Name { get; set; }

        public double Cost { get; set; }

        public bool IsActive { get; set; }

        /// <summary>
        /// Basically should the product be shown in the online interface
        /// </summary>
        public bool AvailableOnline { get; set; }

        /// <summary>
        /// The enum is given a 50-character field, so it appears to be stored by name.
        /// </summary>
        [FieldSize(50)]
        public ProductType ProductType { get; set; }

        // print config
        [FieldSize(FieldSizeAttribute.MaxLength)]
        public string RawPrintConfig { get; set; }

        /// <summary>
        /// Specifies the print size for templates which use this product
        /// </summary>
        public PrintConfig PrintConfig { get; set; }

        // pricing

        [FieldSize(FieldSizeAttribute.MaxLength)]
        public string RawDiscounts { get; set; }

        public List<Discount> Discounts { get; set; } = new List<Discount>();

        #region

        [TableReference(typeof(PhotoBooth.Base.Models.Base.Account), "GUID")]
        public Guid AccountID { get; set; }

        [TableReference(typeof(Base.Location), "GUID")]
        public Guid? LocationID { get; set; }

        #endregion

        public Product() : base() { }

        public Product(long id) : base(id)
        {
            this.Load<Product>(id);
        }

        public Product(Guid guid) : base(guid)
        {
            this.Load<Product>(guid);
        }

        #region PreSave & PostLoad

        /// <summary>
        /// Discounts go to RawDiscounts and PrintConfig to RawPrintConfig on save, and come back on
        /// load; a null RawDiscounts sets Discounts to null.
        /// </summary>
        public override void PreSave()
        {
            RawDiscounts = JsonConvert.SerializeObject(Discounts);
            RawPrintConfig = JsonConvert.SerializeObject(PrintConfig);
        }

        public override void PostLoad()
        {
            Discounts = JsonConvert.DeserializeObject<List<Discount>>(RawDiscounts);
            PrintConfig = RawPrintConfig == null ? null : JsonConvert.DeserializeObject<PrintConfig>(RawPrintConfig);
        }

        #endregion
        #region BaseItem Implementation

        public override void Delete(User user)
        {
            BaseItem.Delete<Product>(this, user);
        }

        public override void Save(User user)
        {
            BaseItem.Save<Product>(this, user);
        }

        #endregion

        private List<PhotoTemplate> _templates;
        public List<PhotoTemplate> GetTemplates()
        {
            // Nothing in this class fills this list, so it returns null unless set elsewhere.
            return _templates;
        }

        public void AddTemplate(User user, PhotoTemplate template)
        {
            // The template needs a real product GUID to point at, so the product has to be saved
            // first.
            if (this.GUID == Guid.Empty) throw new Exception("This product must be saved first");
            template.ProductGUID = this.GUID;
            template.Save(user);
        }
    }
}
