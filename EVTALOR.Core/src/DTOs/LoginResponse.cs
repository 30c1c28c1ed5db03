/*
 * Holds the body of a successful login reply. A missing ExpirationDate makes the saved license
 * last one day.
 */
using System;

namespace EVTALOR.Core.DTOs
{
    public class LoginResponse
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public string Token { get; set; }
        public string UserName { get; set; }
        public DateTime? ExpirationDate { get; set; }
    }
}
