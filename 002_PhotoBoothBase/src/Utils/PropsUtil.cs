/*
 * Shared constants and settings: time spans in milliseconds built up from Second, binary file size
 * units, and endpoint URLs read from configuration. BaseTypes lists simple types in both plain and
 * nullable form, because typeof(int?) is a different Type from typeof(int).
 */
using System;
using System.Collections.Generic;

namespace PhotoBooth.Base.Utils
{
    public static class PropsUtil
    {
        // Timer consts
        public const int Second = 1000;
        public const int Minute = 60 * PropsUtil.Second;
        public const int Hour = 60 * PropsUtil.Minute;
        /// <summary>
        /// 24 × 60 × 60 × 1000 = 86,400,000 milliseconds, which is still within int range.
        /// </summary>
        public const int Day = 24 * PropsUtil.Hour;

        // File size standards
        public const long OneKilobyte = 1024;
        public const long OneMegabyte = 1024 * PropsUtil.OneKilobyte;
        /// <summary>
        /// 1024 × 1024 × 1024 = 1,073,741,824 bytes; these units are long so that larger multiples
        /// do not overflow.
        /// </summary>
        public const long OneGigabyte = 1024 * PropsUtil.OneMegabyte;

        // App url
        public static string AppURL
        {
            get
            {
                // Read from configuration on every access; nothing is cached here.
                return ConfigUtil.GetStringConfigValue("AppEndpoint");
            }
        }

        // App api url
        public static string API_URL
        {
            get
            {
                return ConfigUtil.GetStringConfigValue("APIEndpoint");
            }
        }

        // Types that make sense to store inline
        public static HashSet<Type> BaseTypes = new HashSet<Type>
        {
            typeof(Int32),
            typeof(Guid),
            typeof(DateTime),

            typeof(Double),
            typeof(Single),
            typeof(Decimal),

            typeof(Boolean),
            typeof(byte),
            typeof(char),
            typeof(Int64),

            typeof(string),


            typeof(Int32?),
            typeof(Guid?),
            typeof(DateTime?),

            typeof(Double?),
            typeof(Single?),
            typeof(Decimal?),

            typeof(Boolean?),
            typeof(byte?),
            typeof(char?),
            typeof(Int64?)
        };
    }
}
