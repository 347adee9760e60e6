using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace PhotoBooth.Base.Utils
{
    /// <summary>
    /// A utility to recast one object into another
    /// </summary>
    public class RecastUtil
    {

        /// <summary>
        /// Recast an object form one type to that of another
        /// </summary>
        /// <typeparam name="T">The returned type</typeparam>
        /// <param name="obj">The object to recast</param>
        /// <returns></returns>
        public static T Recast<T>(object obj)
        {
            return Recast<T>(obj, false);
        }

        /// <summary>
        /// Recast an object form one type to that of another
        /// </summary>
        /// <typeparam name="T">The returned type</typeparam>
        /// <param name="obj">The object to recast</param>
        /// <param name="ignoreHiddenFields">Should fields that are specified with "Hidden" be ignored</param>
        /// <returns></returns>
        public static T Recast<T>(object obj, bool ignoreHiddenFields)
        {

            // T needs a public parameterless constructor.
            var newObj = Activator.CreateInstance<T>();
            Recast(newObj, obj, ignoreHiddenFields);

            return newObj;
        }

        /// <summary>
        /// Recast an object form one type to that of another
        /// </summary>
        /// <param name="obj">The object to recast</param>
        /// <param name="ignoreHiddenFields">Should fields that are specified with "Hidden" be ignored</param>
        /// <returns></returns>
        public static void Recast(object primary, object obj, bool ignoreHiddenFields)
        {

            // Copies public properties with matching names from obj onto primary. A null obj
            // copies nothing; a null primary throws.
            if (primary != null)
            {
                PropertyInfo[] newObjProperties = primary.GetType().GetProperties();
                PropertyInfo[] objProperties = obj != null ? obj.GetType().GetProperties() : new PropertyInfo[] { };

                foreach (PropertyInfo newObjProperty in newObjProperties)
                {

                    {
                        // Matches by name and property type.
                        var objProperty = objProperties.FirstOrDefault(p => p.Name == newObjProperty.Name && p.PropertyType == newObjProperty.PropertyType);

                        try
                        {
                            if (null != objProperty)
                            {
                                var newObjPropertyAttributes = newObjProperty.GetCustomAttributes(true);
                                var objPropertyAttributes = objProperty.GetCustomAttributes(true);

                                var newValue = objProperty.GetValue(obj);
                                var oldValue = newObjProperty.GetValue(primary);

                                Type newType = newValue == null ? null : newValue.GetType();
                                Type oldType = oldValue == null ? null : oldValue.GetType();


                                // Null, DateTime.MinValue and Guid.Empty in the source never
                                // overwrite, so a value cannot be cleared through Recast. The !=
                                // compares boxed references, so equal value types still get
                                // copied.
                                if (newValue != oldValue && !IsDefaultValue(newValue))
                                {

                                    // Compares short type names, so List<int> and List<string>
                                    // both match as "List`1".
                                    if (
                                        oldType == null || // if we are setting it creation
                                        newType == null || // if the new object is setting it to null
                                        newType.Name == oldType.Name // if it is a base type just copy that
                                    )
                                    {
                                        // Read-only properties are skipped.
                                        if (newObjProperty.SetMethod != null)
                                        {
                                            // Lists are rebuilt item by item and arrays copied, so
                                            // primary gets its own copies rather than the source's
                                            // instance.
                                            if (newObjProperty.PropertyType.IsArray ||
                                                newObjProperty.PropertyType.IsGenericType && newObjProperty.PropertyType.GetGenericTypeDefinition() == typeof(List<>))
                                            {
                                                IList oldList = (IList)oldValue;
                                                IList newList = (IList)newValue;
                                                var listType = newObjProperty.PropertyType;

                                                newValue = listType.IsArray ? ((Array)newList).Clone() : CopyListItems(listType, oldList, newList, ignoreHiddenFields);
                                                newObjProperty.SetValue(primary, newValue, null);
                                            }
                                            else
                                            {
                                                newObjProperty.SetValue(primary, newValue, null);
                                            }
                                        }
                                    }
                                }
                            }


                        }
                        catch (Exception)
                        {
                            throw;
                        }
                    }

                }

            }
            else
            {
                throw new InvalidOperationException("You must supply a primary object that is not null");
            }
        }

        /// <summary>
        /// Copies the items from one list to another
        /// </summary>
        /// <param name="oldList"></param>
        /// <param name="newList"></param>
        /// <param name="ignoreHiddenFields"></param>
        private static object CopyListItems(Type listType, IList oldList, IList newList, bool ignoreHiddenFields)
        {
            // Clears oldList in place and refills it from newList. A null newList gives null. The
            // item type comes from the first generic argument.
            if (oldList == null && newList != null)
                oldList = (IList)Activator.CreateInstance(listType, 0);

            if (oldList != null)
            {
                oldList.Clear();

                if (newList != null)
                {
                    foreach (var newObj in newList)
                    {
                        var itemType = listType.GetGenericArguments()[0];

                        // Base types are added as they are; other items are recast into new
                        // instances.
                        if (BaseUtil.IsBaseType(itemType))
                        {
                            oldList.Add(newObj);
                        }
                        else
                        {
                            var instance = Activator.CreateInstance(itemType);
                            RecastUtil.Recast(instance, newObj, ignoreHiddenFields);

                            oldList.Add(instance);
                        }
                    }
                }
                else
                {
                    oldList = null;
                }
            }

            return oldList;
        }

        private static bool IsDefaultValue(object currentValue)
        {

            // Only null, DateTime.MinValue and Guid.Empty count as defaults. Zero numbers count as
            // real values and are copied.
            if (currentValue == null) return true;

            if (currentValue.GetType().BaseType.IsByRef)
            {
                return false;
            }
            else
            {
                if (currentValue is Int32 || currentValue is float || currentValue is double || currentValue is Int64 || currentValue is Decimal)
                {
                    return false;
                }
                else if (currentValue is DateTime)
                {
                    DateTime value = (DateTime)currentValue;

                    if (value == DateTime.MinValue)
                    {
                        return true;
                    }
                }
                else if (currentValue is Guid)
                {
                    Guid value = (Guid)currentValue;

                    if (value == Guid.Empty)
                    {
                        return true;
                    }
                }
                else
                    return false;
            }
            return false;



        }
    }
}
