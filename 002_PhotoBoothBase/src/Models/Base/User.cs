/*
 * Models a user account stored through BaseItem's generic load, save, delete and list helpers,
 * with salted password hashing. Each user's salt is a SuperSalty record keyed by the user's GUID
 * with its hex digits reversed, and it is created the first time a hash is needed. Save hashes the
 * plain Password before a new user's first store, and ResetPassword hashes through SetPassword
 * before saving. Lookup by email needs exactly one exact match and otherwise throws
 * BadDataException.
 */
using PhotoBooth.Base.DB;
using PhotoBooth.Base.Exceptions;
using PhotoBooth.Base.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PhotoBooth.Base.Models.Base
{
    public class User : BaseItem
    {
        public bool IsAdmin { get; set; }
        public bool IsCustomerAdmin { get; set; }
        [FieldSize(100)] public string FirstName { get; set; }
        [FieldSize(100)] public string LastName { get; set; }
        [FieldSize(100)] public string Email { get; set; }

        private byte[] _bytes;
        private bool _passwordReset = false;
        private string _pwd;
        [FieldSize(FieldSizeAttribute.MaxLength)] public string Password
        {
            get { return _pwd; }
            // Any assignment clears the reset flag, including SetPassword storing its hash.
            set
            {
                _passwordReset = false;
                _pwd = value;
            }
        }
        [FieldSize(50)] public string ResetCode { get; set; }
        public DateTime? ResetCodeExpires { get; set; }
        public string DisplayName
        {
            get
            {
                if (!string.IsNullOrEmpty(FirstName) || !string.IsNullOrEmpty(LastName))
                {
                    // Trim removes the space left by a missing part, e.g. FirstName "Ann" with
                    // LastName null joins to "Ann " and returns "Ann".
                    return string.Join(" ", new List<string>() { FirstName, LastName }).Trim();
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        public User() : base() { }
        public User(Guid guid) : base(guid) { Load<User>(guid); }
        public User(long id) : base(id) { Load<User>(id); }
        public User(string username) : base()
        {
            // GetByEmail throws unless exactly one account matches, so this constructor never
            // leaves a half-empty user behind.
            Recast(GetByEmail(username));
        }

        public override void Delete(User user)
        {
            Delete<User>(this, user);
        }

        public override void Save(User user)
        {
            // Captured before a GUID is assigned, so the decision to hash reflects the state on
            // entry.
            bool curExists = Exists;

            // The GUID has to exist before SetPassword runs, because the salt is looked up from
            // it.
            if (GUID == Guid.Empty)
            {
                GUID = Guid.NewGuid();
            }

            if (!curExists || _passwordReset)
            {
                SetPassword(Password);
            }

            Save(this, user);
        }

        public void SetPassword(string pwd)
        {
            Password = GetHashedPassword(GUID, pwd);
            _bytes = Encoding.Default.GetBytes(Password);
            _passwordReset = false;
        }

        public static bool ValidateCredentials(string email, string password, out User user)
        {
            // GetByEmail throws BadDataException for an unknown email rather than returning null,
            // so that case surfaces as an exception and not as false.
            user = GetByEmail(email);

            // The hash is recomputed with the same per-user salt and compared as a string; user is
            // returned even when the password does not match.
            return user != null && GetHashedPassword(user.GUID, password) == user.Password;
        }

        public static string GetHashedPassword(Guid userGUID, string password)
        {
            Guid superGUID = GetFlippedGUID(userGUID);
            SuperSalty ss = new SuperSalty(superGUID);

            // Hashing for a user with no salt record creates one as a side effect, and that
            // includes validating credentials.
            if (!ss.Exists)
            {
                ss.Create(superGUID);
            }

            // Encoding.Default depends on the platform, so stored hashes stay comparable only when
            // produced under the same default encoding.
            return AuthUtil.ComputeHash(Encoding.Default.GetBytes(password), ss.GetBytes());
        }

        public static User GetByEmail(string email)
        {
            // Matches Email exactly and sorts by DateCreated.
            var list = GetList<User>(new List<ColumnSearch>() { new ColumnSearch(nameof(Email), email, DataMatchType.ExactMatch) }, nameof(DateCreated)).Results;

            if (list.Count == 1)
            {
                return list.First();
            }
            else
            {
                throw new BadDataException("Unable to find account");
            }
        }

        public string StartResetProcess()
        {
            // The 50-character code expires one hour after it is issued; Save(null) stores it with
            // no acting user.
            ResetCode = BaseUtil.GenerateToken(50);
            ResetCodeExpires = DateTime.UtcNow.AddHours(1);
            Save(null);

            return ResetCode;
        }

        public void ResetPassword(string password)
        {
            // SetPassword hashes at once and clears the reset flag, so for an existing user the
            // Save that follows stores the hash without hashing it again.
            SetPassword(password);
            ResetCode = null;
            ResetCodeExpires = null;
            Save(null);
        }

        private static Guid GetFlippedGUID(Guid guid)
        {
            // Strips the dashes, reverses the 32 hex digits and parses them back into a GUID, e.g.
            // 00112233-4455-6677-8899-aabbccddeeff becomes ffeeddcc-bbaa-9988-7766-554433221100.
            return Guid.Parse(BaseUtil.ReverseString(guid.ToString().Replace("-", "")));
        }
    }
}
