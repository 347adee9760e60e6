/*
 * Represents an API session tied to either a user or a location, stored and looked up through
 * named stored procedures run by DBBase. A new session gets a fresh GUID, a 36-character token and
 * an expiry whose length AppConfig supplies per session type; the row the database returns is then
 * copied back over the instance. Refresh pushes expiry forward only while the session is still
 * valid, while Revoke stamps expiry to now and marks the session revoked. The referenced User or
 * Location is loaded lazily on first access, picked by ObjectType, and cached.
 */
using PhotoBooth.Base.DB;
using PhotoBooth.Base.Exceptions;
using PhotoBooth.Base.Utils;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace PhotoBooth.Base.Models.Base
{
    public class APISession
    {
        public Guid GUID { get; set; }
        public Guid ObjectGUID { get; set; }
        public SessionType ObjectType { get; set; }
        public DateTime DateStarted { get; set; }
        public DateTime DateExpires { get; set; }
        public DateTime LastRefreshed { get; set; }
        public string IPAddress { get; set; }
        /// <summary>
        /// Allows a 10-second grace period: a session that expired 5 seconds ago still counts as
        /// valid, one that expired 11 seconds ago does not; a revoked session is invalid regardless
        /// of dates.
        /// </summary>
        public bool IsValid { get { return DateExpires > DateTime.UtcNow.AddSeconds(-10) && !IsRevoked; } }
        public bool IsRevoked { get; set; }
        public string Token { get; set; }
        public Guid? AccountID { get; set; }
        public Guid? LocationID { get; set; }

        private User _user;
        internal User RefUser
        {
            get
            {
                // Loads only for user sessions with a non-empty GUID and caches the result in
                // _user; for a location session this stays null.
                if (_user == null && ObjectType == SessionType.User && ObjectGUID != Guid.Empty)
                {
                    _user = new User(ObjectGUID);
                }

                return _user;
            }
        }

        private Location _location;
        internal Location RefLocation
        {
            get
            {
                if (_location == null && ObjectType == SessionType.Location && ObjectGUID != Guid.Empty)
                {
                    _location = new Location(ObjectGUID);
                }

                return _location;
            }
        }

        /// <summary>
        /// Prefers the user and falls back to the location, so it is null only when neither can be
        /// resolved, e.g. when ObjectGUID is empty.
        /// </summary>
        internal BaseItem SessionObject
        {
            get
            {
                BaseItem Item = RefUser;

                if (Item == null)
                {
                    Item = RefLocation;
                }

                return Item;
            }
        }

        public static APISession GetByToken(string token, bool mustFind)
        {
            List<SqlParameter> sqlParams = new List<SqlParameter>
            {
                new SqlParameter("@Token", token ?? (object)DBNull.Value)
            };

            using (DBBase db = new DBBase())
            {
                List<APISession> sessions = db.GetResultList<APISession>("APISessionGetByToken", sqlParams);

                // Exactly one match returns it; more than one always throws, whatever mustFind
                // says; zero throws only when mustFind is true and otherwise falls through to
                // return null.
                if (sessions.Count == 1)
                {
                    return sessions.First();
                }
                else if (sessions.Count > 1 || mustFind)
                {
                    throw new SessionNotFoundException("Session not found", new BadDataException("There were " + sessions.Count + " sessions returns when 1 was expected"));
                }
            }

            return null;
        }

        public static List<APISession> GetByObject(BaseItem user)
        {
            return GetByObject(user.GUID);
        }

        public static List<APISession> GetByObject(Guid objectGUID)
        {
            List<SqlParameter> sqlParams = new List<SqlParameter>
            {
                new SqlParameter("@ObjectGUID", objectGUID)
            };

            using (DBBase db = new DBBase())
            {
                return db.GetResultList<APISession>("APISessionGetByObject", sqlParams);
            }
        }

        public static APISession GetByObjectAndIP(BaseItem item, string ipAddress)
        {
            return GetByObjectAndIP(item.GUID, ipAddress);
        }

        public static APISession GetByObjectAndIP(Guid objectGUID, string ipAddress)
        {
            List<SqlParameter> sqlParams = new List<SqlParameter>
            {
                new SqlParameter("@ObjectGUID", objectGUID),
                new SqlParameter("@IPAddress", ipAddress ?? (object)DBNull.Value)
            };

            using (DBBase db = new DBBase())
            {
                List<APISession> sessions = db.GetResultList<APISession>("APISessionGetByObjectAndIP", sqlParams);

                // When several sessions match, the first row in the stored procedure's order is
                // returned.
                return sessions.Any() ? sessions.First() : null;
            }
        }

        public static APISession Get(Guid guid)
        {
            using (DBBase db = new DBBase())
            {
                // A missing session is reported as SessionExpiredException rather than as null.
                if (DBUtil.TryGet(db, guid, out APISession session))
                {
                    return session;
                }
                else
                {
                    throw new SessionExpiredException();
                }
            }
        }

        public void Refresh()
        {
            if (IsValid)
            {
                // The configured length is in milliseconds and counts from now, not from the old
                // expiry; e.g. 3,600,000 gives an expiry one hour after the refresh.
                long AddMilli = AppConfig.GetAPISessionLength(ObjectType);
                LastRefreshed = DateTime.UtcNow;
                DateExpires = DateTime.UtcNow.AddMilliseconds(AddMilli);

                using (DBBase db = new DBBase())
                {
                    // Persists this instance's updated timestamps through the APISessionRefresh
                    // procedure.
                    DBUtil.ExecuteNonReaderSproc(db, "APISessionRefresh", this);
                }
            }
            else
            {
                // Revoked sessions also land here, because IsValid is false once IsRevoked is set.
                throw new AccessException("This session is already expired");
            }
        }

        /// <summary>
        /// Does not check validity first, so revoking an already revoked session simply stamps
        /// DateExpires to the current time again.
        /// </summary>
        public void Revoke()
        {
            DateExpires = DateTime.UtcNow;
            IsRevoked = true;

            using (DBBase db = new DBBase())
            {
                DBUtil.ExecuteNonReaderSproc(db, "APISessionRevoke", this);
            }
        }

        public static APISession CreateNewUserSession(User user, string ipAddress)
        {
            return CreateNewSession(user.GUID, SessionType.User, ipAddress);
        }

        public static APISession CreateNewLocationSession(Location loc, string ipAddress)
        {
            return CreateNewSession(loc.GUID, SessionType.Location, ipAddress);
        }

        public static APISession CreateNewSession(Guid objectGUID, SessionType sessType, string ipAddress)
        {
            var AddMilli = AppConfig.GetAPISessionLength(sessType);
            APISession session = new APISession
            {
                IPAddress = ipAddress,
                GUID = Guid.NewGuid(),
                DateStarted = DateTime.UtcNow,
                LastRefreshed = DateTime.UtcNow,
                DateExpires = DateTime.UtcNow.AddMilliseconds(AddMilli),
                ObjectGUID = objectGUID,
                ObjectType = sessType
            };

            // Create persists the session and overwrites fields with the database's copy, so the
            // returned instance reflects the stored row.
            session.Create();
            return session;
        }

        private void Create()
        {
            // The token has to be generated before the parameter overlay is built so that it is
            // included in what is stored.
            UpdateToken();

            using (DBBase db = new DBBase())
            {
                string Sproc = "APISessionCreate";
                var sqlParams = DBUtil.GetParameterOverlay(db, this, Sproc);
                var result = db.GetResultList<APISession>(Sproc, sqlParams);

                if (result.Any())
                {
                    // Copies values from the row the database returned onto this instance, so
                    // anything the procedure set is visible to the caller.
                    RecastUtil.Recast(this, result.First(), false);
                }
            }
        }

        private void UpdateToken()
        {
            Token = BaseUtil.GenerateToken(36);
        }

        internal static int PurgeOldSessions()
        {
            using (DBBase db = new DBBase())
            {
                // Returns the count that db.ExecuteNonQuery reports for the purge procedure.
                return db.ExecuteNonQuery("APISessionPurgeOldSessions");
            }
        }

        internal static int RevokeExpiredSessions()
        {
            using (DBBase db = new DBBase())
            {
                return db.ExecuteNonQuery("APISessionRevokeExpiredSessions");
            }
        }

        public const string SessionTokenName = "SessionGUID";
    }
}
