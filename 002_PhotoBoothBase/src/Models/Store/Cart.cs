/*
 * Models a customer's cart whose items are stored as JSON in RawItems, written from Items in
 * PreSave and restored in PostLoad. Print groups items into one print queue per chosen printer,
 * adds one queue entry per copy, bumps print counts on the rendered template and the photo, then
 * saves the queues and marks the cart printed and complete. MarkAsEmailed merges addresses into a
 * semicolon-separated list, and GetRecent lists a location's latest carts.
 */
using Newtonsoft.Json;
using PhotoBooth.Base.Models.Base;
using PhotoBooth.Base.Models.Interfaces;
using PhotoBooth.Base.Models.Print;
using PhotoBooth.Base.Models.Query;
using PhotoBooth.Base.Models.Template;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PhotoBooth.Base.Models.Store
{
    public class Cart : BaseItem, ILocationOwned
    {
        [FieldSize(FieldSizeAttribute.MaxLength)]
        public string RawItems { get; set; }

        public bool IsPrinted { get; set; } = false;

        public DateTime? DatePrinted { get; set; }

        public bool IsComplete { get; set; } = false;

        public DateTime? DateCompleted { get; set; }

        public string EmailRecipients { get; set; }

        public bool IsEmailed { get; set; } = false;

        public List<CartItem> Items { get; set; }

        /// <summary>
        /// Derived from Items and 0 when Items is null; the empty setter lets the property be
        /// assigned with no effect.
        /// </summary>
        public int ItemCount { get => Items?.Count ?? 0; set { } }

        [TableReference(typeof(PhotoBooth.Base.Models.Base.Location), "GUID")]
        public Guid LocationID { get; set; }

        /// <summary>
        /// First eight characters of the GUID in upper case.
        /// </summary>
        public string OrderID { get => GUID.ToString().Substring(0, 8).ToUpper(); }
        public Cart() : base()
        {
        }

        public Cart(long id) : base(id)
        {
            this.Load<Cart>(id);
        }

        public Cart(Guid guid) : base(guid)
        {
            this.Load<Cart>(guid);
        }
                
        public override void PreSave()
        {
            // Items must be non-null here; entries without DateAdded get the current UTC time
            // before serializing.
            Items.ForEach(i => i.DateAdded = i.DateAdded ?? DateTime.UtcNow);
            RawItems = JsonConvert.SerializeObject(Items);
        }

        public override void PostLoad()
        {
            Items = JsonConvert.DeserializeObject<List<CartItem>>(RawItems);
        }

        public override void Delete(User user)
        {
            BaseItem.Delete<Cart>(this, user);
        }

        public override void Save(User user)
        {
            BaseItem.Save<Cart>(this, user);
        }

        public void Print(User user)
        {
            // Items must be non-null; an empty list stops printing before any printer lookup.
            if (!Items.Any()) throw new Exception("There are no items in the cart");
            List<PrintQueue> queues = new List<PrintQueue>();
            
            var printers = Printer.GetByLocation(this.LocationID, true);
            foreach (var p in Items)
            {
                // ToPrint only loads when LoadReferences is true and RenderedTemplateGUID is set,
                // so an item with no chosen template throws here, before any queue is saved.
                p.LoadReferences = true;
                var toPrint = p.ToPrint;
                if (toPrint == null)
                {
                    throw new Exception($"You need to set a template for item {p.Photo.ID}");
                }

                // Items routed to the same printer share one queue; e.g. two items that both
                // resolve to printer A end up in a single queue.
                Printer printer = GetPrinterByTemplate(printers, toPrint);
                var queue = queues.FirstOrDefault(q => q.PrinterGUID == printer.GUID);
                if (queue == null)
                {
                    queues.Add(queue = new PrintQueue() { PrinterGUID = printer.GUID, LocationID = this.LocationID });
                }

                // Quantity 3 adds three identical landscape entries; zero or a negative quantity
                // adds none.
                for (int i = 0; i < p.Quantity; i++)
                {
                    queue.Items.Add(new PrintQueueItem()
                    {
                        Orientation = PrintOrientation.Landscape,
                        RenderedTemplateGUID = toPrint.GUID,
                        URL = toPrint.URL
                    });
                }

                // count it
                toPrint.Print(user, p.Quantity);

                // count this too
                var photo = new Photo(toPrint.PrimaryPhotoGUID);
                photo?.Print(user, p.Quantity);
            }

            // Queues are saved only once every item has been handled; the printed and complete
            // flags and dates are then set to the same UTC time.
            queues.ForEach(queue => queue.Save(user));
            this.IsComplete = this.IsPrinted = true;
            this.DateCompleted = this.DatePrinted = DateTime.UtcNow;
            this.Save(user);
        }

        public CartDownload CreateDownloadLink(User user)
        {
            return CartDownload.Create(this, user);
        }

        public void MarkAsEmailed(User user, string recipients)
        {
            if (string.IsNullOrEmpty(recipients))
                throw new Exception("Invalid recipients");

            // An empty stored list splits into one blank entry, which RemoveAll later drops.
            if (string.IsNullOrEmpty(this.EmailRecipients)) this.EmailRecipients = String.Empty;

            // Both lists are lowercased and split on ';' with no trimming; new entries not already
            // present are appended once. Example: stored "A;B" and input "b;c;c" give "a;b;c".
            var recipList = this.EmailRecipients.ToLower().Split(';').ToList();
            var newRecips = recipients.ToLower().Split(';');
            recipList.AddRange(newRecips.Where(e => !recipList.Contains(e)).Distinct());
            recipList.RemoveAll(e => string.IsNullOrEmpty(e));
            this.IsEmailed = true;
            this.EmailRecipients = string.Join(";", recipList);
            BaseItem.Save<Cart>(this, user);
        }

        /// <summary>
        /// Matches non-deleted carts of the location, optionally only printed or only complete
        /// ones, newest DateModified first, at most maxCount.
        /// </summary>
        public static List<Cart> GetRecent(Guid location, int maxCount = 10, bool printedOnly = false, bool completedOnly = false)
        {
            List<ColumnSearch> searches = new List<ColumnSearch>()
            {
                new ColumnSearch("IsDeleted", false, DataMatchType.ExactMatch),
                new ColumnSearch("LocationID", location, DataMatchType.ExactMatch)
            };
            if (printedOnly == true)
            {
                searches.Add(new ColumnSearch("IsPrinted", true, DataMatchType.ExactMatch));
            }
            if (completedOnly == true)
            {
                searches.Add(new ColumnSearch("IsComplete", true, DataMatchType.ExactMatch));
            }
            var q = BaseItem.GetList<Cart>(searches, "DateModified", "DESC", maxCount);
            return q.Results;
        }

        /// <summary>
        /// The fallback is the first default printer, else the first printer, and it is worked out
        /// first, so an empty list always throws; a printer whose MatchSize accepts the template's
        /// aspect ratio wins over it.
        /// </summary>
        protected static Printer GetPrinterByTemplate(List<Printer> printers, RenderedTemplate template)
        {
            var defaultPrinter = printers.FirstOrDefault(p => p.IsDefault) 
                ?? printers.FirstOrDefault()
                ?? throw new Exception("There are no configured printers for this location");
            var ratioMatch = printers.FirstOrDefault(p => p.MatchSize(template.AspectRatio));
            return (ratioMatch ?? defaultPrinter);
        }
    }
}
