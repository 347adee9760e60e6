/*
 * The reply sent to API clients. It carries result data, the token to use next, a success flag, a
 * message, the exceptions, its UTC creation time and an authorization flag that defaults to true.
 */
using System;
using System.Collections.Generic;
using PhotoBooth.Base.Exceptions;

namespace PhotoBooth.Base.API
{
    public class APIResponse
    {
        public object Data { get; set; }
        public string Token { get; set; }
        public bool IsValid { get; set; }
        public string Message { get; set; }
        public DateTime Date { get; set; } = DateTime.UtcNow;
        public List<APIException> Exceptions { get; set; }

        public bool IsAuthorized { get; set; } = true;
    }
}
