/*
 * Extends a query request with the total match count and one page of results. It can turn itself
 * into a response dictionary in which each result is replaced by the user-specific view from
 * GetAuthorizedItem.
 */
using PhotoBooth.Base.Models.Base;
using PhotoBooth.Base.Utils;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace PhotoBooth.Base.Models
{
    public class QueryResultSet<T> : QueryRequest<T> where T : BaseItem
    {
        public long TotalMatchCount { get; set; }

        public int ResultCount { get { return Results?.Count ?? 0; } }

        public List<T> Results { get; set; } = new List<T>();

        public QueryResultSet() :base() { }

        public Dictionary<string, object> ToSecureResponse(User user)
        {
            try
            {
                // A JSON round trip turns every public property, including the request fields and
                // counts, into dictionary entries. Results is then overwritten with the filtered
                // items.
                var dict = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(this));
                var items = new List<Dictionary<string, object>>();
                foreach (var item in Results)
                {
                    items.Add(item.GetAuthorizedItem(user));
                }
                dict["Results"] = items;
                return dict;
            }
            catch (Exception ex)
            {
                // Any failure, whether in serialization or in an item's authorization, is logged
                // and returns an empty dictionary instead of propagating.
                LogUtil.LogException(ex, EventType.Error);
                return new Dictionary<string, object>();
            }
        }
    }
}
