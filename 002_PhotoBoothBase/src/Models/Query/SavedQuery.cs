/*
 * Persists a search with a sort column, a sort direction and a list of column filters, the filters
 * kept as one JSON string. PreSave writes Filters into RawFilters and PostLoad reads it back, so
 * Filters only reaches or leaves the database through those two hooks. GetByCode finds a query by
 * its code through a stored procedure and runs PostLoad on the result.
 */
using Newtonsoft.Json;
using PhotoBooth.Base.DB;
using PhotoBooth.Base.Models.Base;
using PhotoBooth.Base.Models.Store;
using PhotoBooth.Base.Models.Template;
using PhotoBooth.Base.Utils;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace PhotoBooth.Base.Models.Query
{
    public class SavedQuery : BaseItem
    {
        /// <summary>
        /// Every new instance gets its own token from GenerateToken(16); the column allows up to 32
        /// characters.
        /// </summary>
        [FieldSize(32)]
        public string Code { get; set; } = BaseUtil.GenerateToken(16);

        [FieldSize(128)]
        public string SortColumn { get; set; }

        [FieldSize(128)]
        public string SortDirection { get; set; }

        [FieldSize(FieldSizeAttribute.MaxLength)]
        public string RawFilters { get; set; }

        public List<ColumnSearch> Filters { get; set; } = new List<ColumnSearch>();

        /// <summary>
        /// Null or empty code and no matching row both give null; with several matches the first
        /// row is used, and PostLoad is run so Filters is filled.
        /// </summary>
        public static SavedQuery GetByCode(string code)
        {
            if (string.IsNullOrEmpty(code)) return null;
            var sqlParams = new List<SqlParameter>()
            {
                new SqlParameter("@Code", code)
            };
            using(var dbb = new DBBase())
            {
                var sq = dbb.GetResultList<SavedQuery>("SavedQueryGetByCode", sqlParams).FirstOrDefault();
                if (sq != null)
                {
                    sq.PostLoad();
                    return sq;
                }
                return null;
            }
        }

        #region PreSave & PostLoad

        public override void PostLoad()
        {
            Filters = JsonConvert.DeserializeObject<List<ColumnSearch>>(this.RawFilters);
        }

        public override void PreSave()
        {
            // A null Filters list is written as the JSON text null.
            this.RawFilters = JsonConvert.SerializeObject(this.Filters);
        }

        #endregion
        #region BaseItem Implementation

        public override void Delete(User user)
        {
            BaseItem.Delete<SavedQuery>(this, user);
        }

        public override void Save(User user)
        {
            BaseItem.Save<SavedQuery>(this, user);
        }

        #endregion
    }
}
