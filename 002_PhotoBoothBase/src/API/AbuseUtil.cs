/*
 * Counts recent requests per IP address and flags an address once it sends too many within a short
 * window. IsPotentiallyMalicious records each call and then checks the count. CleanOldRequests
 * runs on a timer and removes old timestamps. Both hold the same lock, because the per-address
 * lists are plain List instances that both methods change.
 */
using PhotoBooth.Base.Models;
using PhotoBooth.Base.Utils;
using System;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;

namespace PhotoBooth.Base.API
{
	public static class AbuseUtil
	{
		private static ConcurrentDictionary<string, List<DateTime>> _incomingRequests = new ConcurrentDictionary<string, List<DateTime>>();
		/// <summary>
		/// Runs CleanOldRequests again every cleanerMS, which is ten minutes; the log entry is
		/// tagged with this delay's GUID.
		/// </summary>
		private static readonly ExecutionDelay _cleaner = ExecutionDelayUtil.AddDelay(CleanOldRequests, cleanerMS, true);
		private static object _locker = new object();
		private const int cleanerMS = 600000;
		private const int cleanAfter = 15;
		private const int withinXMinutes = 5;
		private const int numRequests = 250;

		private static bool CleanOldRequests()
        {
			int numRemoved = 0;
			lock (_locker)
			{
				foreach (var ipKeyValue in _incomingRequests)
				{
					numRemoved += ipKeyValue.Value.RemoveAll(r => r < DateTime.UtcNow.AddMinutes(-cleanAfter));
				}
			}

			LogUtil.Log("Cleaned old requests", $"AbuseUtil.CleanOldRequests has run successfully ({numRemoved.ToString()})", EventType.Other, _cleaner.GUID);
			return true;
        }

		public static bool IsPotentiallyMalicious(string ipAddress)
        {
			bool retVal;

			lock(_locker)
            {
				List<DateTime> requests;
				if (_incomingRequests.ContainsKey(ipAddress))
                {
                    requests = _incomingRequests[ipAddress];
                    requests.Add(DateTime.UtcNow);
                }
				else
                {
					requests = new List<DateTime>() { DateTime.UtcNow };
					_incomingRequests.TryAdd(ipAddress, requests);
                }

                // The current call is counted too, so with a limit of 250 the 251st request within
                // five minutes returns true.
                retVal = requests.Count(r => r > DateTime.UtcNow.AddMinutes(-withinXMinutes)) > numRequests;
            }

			return retVal;
        }

		
	}
}
