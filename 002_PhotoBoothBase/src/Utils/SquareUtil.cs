/*
 * Reads the Square catalog and location through a read-through cache. Each getter returns its
 * cache entry when present. On a miss it calls GetAllSquareObjects, which fetches every catalog
 * page and the location list, splits the objects into categories, items and modifier lists, and
 * stores all four cache entries together. The getter then reads the cache again, so one miss
 * refreshes every entry, not only the one requested.
 */
using Square;
using Square.Apis;
using Square.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Environment = Square.Environment;

namespace PhotoBooth.Base.Utils
{
    public class SquareUtil
    {
        /// <summary>
        /// Cache keys; GetAllSquareObjects writes all four together.
        /// </summary>
        private const string _squareItemsKey = "square-items";
        private const string _squareCategoriesKey = "square-categories";
        private const string _squareModifiersKey = "square-modifiers";
        private const string _squareLocationKey = "square-location-id";

        public static List<CatalogObject> GetSquareItems()
        {
            var items = CacheUtil.GetItemsFromCache<List<CatalogObject>>(_squareItemsKey);

            if (items != null)
                return items;
            else
                GetAllSquareObjects();

            return CacheUtil.GetItemsFromCache<List<CatalogObject>>(_squareItemsKey);
        }

        public static List<CatalogObject> GetSquareCategories()
        {
            var cats = CacheUtil.GetItemsFromCache<List<CatalogObject>>(_squareCategoriesKey);

            if (cats != null)
                return cats;
            else
                GetAllSquareObjects();

            return CacheUtil.GetItemsFromCache<List<CatalogObject>>(_squareCategoriesKey);
        }

        public static SquareClient GetClient()
        {
            // Always the production environment. The token comes from the SquareAPIToken setting,
            // and a new client is built on every call.
            var environ = Environment.Production;

            var accessToken = ConfigUtil.GetStringConfigValue("SquareAPIToken");

            return new SquareClient.Builder()
         .Environment(environ)
         .AccessToken(accessToken)
         .Build();
        }

        public static List<CatalogObject> GetSquareModifiers()
        {
            var modifiers = CacheUtil.GetItemsFromCache<List<CatalogObject>>(_squareModifiersKey);

            if (modifiers != null)
                return modifiers;
            else
                GetAllSquareObjects();

            return CacheUtil.GetItemsFromCache<List<CatalogObject>>(_squareModifiersKey);
        }

        public static string GetSquareLocationID()
        {
            var loc = CacheUtil.GetItemsFromCache<string>(_squareLocationKey);

            if (loc != null)
                return loc;
            else
                GetAllSquareObjects();

            // An empty ID is cached when no location exists. Because it is non-null, later calls
            // return it without fetching again.
            return CacheUtil.GetItemsFromCache<string>(_squareLocationKey);
        }

        private static List<CatalogObject> GetAllSquareObjects()
        {
            var catalogApi = GetClient().CatalogApi;
            var locationApi = GetClient().LocationsApi;
            var cat = catalogApi.ListCatalog();
            var locations = locationApi.ListLocations();
            var allObjects = RetrieveAllItemsViaPagination(catalogApi);
            var squareItemsOnly = new List<CatalogObject>();
            var squareModifiersOnly = new List<CatalogObject>();
            var squareCatsOnly = new List<CatalogObject>();

            // Objects of any other type fall through the switch and end up in no cached list.
            foreach (var squareItem in allObjects.OrderBy(i => i.Type))
            {
                switch (squareItem.Type)
                {
                    case "CATEGORY":
                        squareCatsOnly.Add(squareItem);
                        break;
                    case "ITEM":
                        // Items not present at all locations are skipped, and a missing flag
                        // counts as false.
                        if (!squareItem.PresentAtAllLocations.GetValueOrDefault())
                            continue;
                        squareItemsOnly.Add(squareItem);
                        break;
                    case "MODIFIERLIST":
                        squareModifiersOnly.Add(squareItem);
                        break;
                }
            }

            var locid = string.Empty;

            // Only the first location's ID is kept; with no locations the ID stays empty.
            if (locations.Locations?.Any() ?? false)
                locid = locations.Locations.First().Id;

            CacheUtil.AddItemsToCache(_squareItemsKey, squareItemsOnly);
            CacheUtil.AddItemsToCache(_squareCategoriesKey, squareCatsOnly);
            CacheUtil.AddItemsToCache(_squareModifiersKey, squareModifiersOnly);
            CacheUtil.AddItemsToCache(_squareLocationKey, locid);

            return allObjects;
        }

        /// <summary>
        /// Fetches one page per call and recurses while the response carries a non-empty cursor,
        /// appending pages in order; three pages mean three nested calls.
        /// </summary>
        private static List<CatalogObject> RetrieveAllItemsViaPagination(ICatalogApi capi, string cursor = null)
        {
            var ret = new List<CatalogObject>();
            var cat = capi.ListCatalog(cursor);

            foreach (var catObj in cat.Objects)
                ret.Add(catObj);

            if (!string.IsNullOrEmpty(cat.Cursor))
                ret.AddRange(RetrieveAllItemsViaPagination(capi, cat.Cursor));

            return ret;
        }
    }
}
